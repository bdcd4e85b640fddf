using UnityEngine;

/// <summary>
/// Pauses the game by stopping the engine's time scale, and gives menus a frame time that keeps
/// running while the game is paused. MaxAxeGame ticks it every frame.
/// </summary>
public class GameClock
{
    private static GameClock _Instance = null;
    public static GameClock Instance {
        get {
            if (_Instance == null) {
                _Instance = new GameClock();
            }
            return _Instance;
        }
    }

    private const float kDefaultDeltaTime = 1f / 30f;

    private bool _IsPaused = false;
    private float _TimeScaleBeforePause = 1f;

    private int _LastSampledFrame = -1;
    private float _LastSampledRealTime = 0f;
    private float _PausedDeltaTime = kDefaultDeltaTime;

    private GameClock()
    {
    }

    /// <summary>
    /// Pausing sets Time.timeScale to 0; unpausing restores the scale that was in use before, so a
    /// slow-motion scale survives a pause. Setting the current value again changes nothing.
    /// </summary>
    public bool IsPaused
    {
        get { return _IsPaused; }
        set
        {
            if (value == _IsPaused)
            {
                return;
            }
            _IsPaused = value;
            if (value)
            {
                _TimeScaleBeforePause = Time.timeScale;
                Time.timeScale = 0f;
            }
            else
            {
                Time.timeScale = _TimeScaleBeforePause > 0f ? _TimeScaleBeforePause : 1f;
            }
        }
    }

    public void Pause()
    {
        IsPaused = true;
    }

    /// <summary>
    /// Unscaled seconds of the current frame, so it is never 0, also while paused. Read outside the
    /// game scene (where nothing ticks the clock) it is the average real frame time since the last
    /// reading.
    /// </summary>
    public float PausedDeltaTime
    {
        get
        {
            SampleFrame();
            return _PausedDeltaTime;
        }
    }

    public void Update()
    {
        SampleFrame();
    }

    private void SampleFrame()
    {
        int frame = Time.frameCount;
        if (frame == _LastSampledFrame)
        {
            return;
        }

        float now = Time.realtimeSinceStartup;
        if (_LastSampledFrame >= 0 && frame > _LastSampledFrame && now > _LastSampledRealTime)
        {
            _PausedDeltaTime = (now - _LastSampledRealTime) / (frame - _LastSampledFrame);
        }
        _LastSampledFrame = frame;
        _LastSampledRealTime = now;
    }
}
