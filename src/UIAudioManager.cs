/*
 * Plays three kinds of UI audio from one component: one-shot clips through a single source,
 * prioritized combo clips through a pool of sources set in the inspector, and looping music
 * through two sources created in Awake. Each frame, Update fades combo sources by _FadePerSecond,
 * steps each music source's volume toward its target and moves its pitch by its velocity.
 * PlayMusic fades out what is playing and starts the new clip on the quietest music source, so two
 * tracks overlap during a crossfade. _CurrentMusic makes repeat requests for the same clip do
 * nothing and limits level changes to the current track.
 */
using UnityEngine;

public class UIAudioManager : MonoBehaviour
{
    /// <summary>
    /// Wraps one looping AudioSource added at construction. Each Update moves its volume toward
    /// _DesiredVolume at _FadeSpeed units per second and stops the source once both the volume and
    /// the target are zero.
    /// </summary>
    private class MusicAudioSource
    {
        private AudioSource _AudioSource;
        private float _DesiredVolume;
        private float _FadeSpeed;

        public MusicAudioSource(GameObject inGameObject)
        {
            _AudioSource = inGameObject.AddComponent<AudioSource>();
            _AudioSource.volume = 0f;
            _AudioSource.loop = true;
            // Makes the music ignore AudioListener.volume, so its loudness is set only through
            // _DesiredVolume.
            _AudioSource.ignoreListenerVolume = true;
        }

        /// <summary>
        /// Pitch change per second applied in Update. The pitch is clamped to 0..1, and the
        /// velocity is reset to zero when either bound is reached.
        /// </summary>
        public float PitchVelocity { get; set; }

        /// <summary>
        /// Changes only the target volume, keeping the clip and fade speed. A positive target calls
        /// Play on the source again.
        /// </summary>
        public void OverrideAudioSourceVolume(float inDesiredOverride)
        {
            _DesiredVolume = inDesiredOverride;

            if (_DesiredVolume > 0)
            {
                _AudioSource.Play();
            }
        }

        public void Update(float inTimeStep)
        {
            // Despite its name, this is the remaining gap to the target. It is capped at
            // inTimeStep * _FadeSpeed per frame. Example: with a target of 1, a volume of 0.5 and
            // a step of 0.25, the volume moves by 0.25. With a gap of 0.1, it lands exactly on 1.
            float currentVolume = _DesiredVolume - _AudioSource.volume;
            float timeVolumeSpeed = inTimeStep * _FadeSpeed;

            if (currentVolume != 0)
            {
                if (Mathf.Abs(currentVolume) > timeVolumeSpeed)
                {
                    currentVolume = Mathf.Sign(currentVolume) * timeVolumeSpeed;
                }

                _AudioSource.volume += currentVolume;

                // The last step adds exactly the negated remaining volume, so the volume reaches
                // exactly zero and this equality test can stop the source.
                if (_AudioSource.volume == 0 && _DesiredVolume == 0)
                {
                    _AudioSource.Stop();
                }
            }

            if (PitchVelocity != 0f)
            {
                // Example: a velocity of -0.5 with a 0.1 s frame takes the pitch from 1 to 0.95.
                // It keeps falling until it reaches 0, where it stops.
                float pitchThisFrame = PitchVelocity * inTimeStep;
                float newPitch = _AudioSource.pitch + pitchThisFrame;

                if (newPitch <= 0f)
                {
                    PitchVelocity = 0f;
                    newPitch = 0f;
                }
                if (newPitch >= 1f)
                {
                    PitchVelocity = 0f;
                    newPitch = 1f;
                }

                _AudioSource.pitch = newPitch;
            }
        }

        /// <summary>
        /// Resets volume to 0 and pitch to 1 before starting, so every new clip fades in from
        /// silence at the given rate.
        /// </summary>
        public void Play(AudioClip inClip, float inVolume, float inFadeSpeed)
        {
            _DesiredVolume = inVolume;
            _FadeSpeed = inFadeSpeed;
            PitchVelocity = 0f;

            _AudioSource.clip = inClip;
            _AudioSource.volume = 0f;
            _AudioSource.pitch = 1f;

            _AudioSource.Play();
        }

        public void FadeOut(float inFadeSpeed)
        {
            _FadeSpeed = inFadeSpeed;
            _DesiredVolume = 0f;
        }

        /// <summary>
        /// Returns the volume even when the source is not playing. PlayMusic uses this value to
        /// choose the quietest source for the next clip.
        /// </summary>
        public float FadeOutIfPlaying(float inFadeSpeed)
        {
            if (_AudioSource.isPlaying)
            {
                FadeOut(inFadeSpeed);
            }

            return _AudioSource.volume;
        }

        public bool IsClipEqual(AudioClip inClip)
        {
            return _AudioSource.clip == inClip;
        }
    }

    /// <summary>
    /// A pool entry whose AudioSource is set in the inspector. Priority decides which clip may
    /// interrupt which, and an entry that is fading counts as not playing.
    /// </summary>
    [System.Serializable]
    private class ComboAudioSource
    {
        [SerializeField]
        private AudioSource _AudioSource;
        public float Priority { get; private set; }
        public bool ShouldFade { get; private set; }

        public void Play(AudioClip inClip, float inPriority)
        {
            _AudioSource.clip = inClip;
            _AudioSource.volume = 1.2f;
            ShouldFade = false;
            Priority = inPriority;
            _AudioSource.Play();
        }

        public void StartFading()
        {
            ShouldFade = true;
        }

        public bool IsPlaying
        {
            // A fading source counts as free, so PlayComboAudio can take it over at once.
            get { return (!ShouldFade && _AudioSource.isPlaying); }
        }

        public void UpdateFade(float inFadeAmount)
        {
            _AudioSource.volume -= inFadeAmount;

            // Once the source is silent, Priority drops to -1, so a finished entry never blocks a
            // new clip in PlayComboAudio.
            if (_AudioSource.volume <= 0f)
            {
                _AudioSource.Stop();
                ShouldFade = false;
                Priority = -1f;
            }
        }
    }

    [SerializeField]
    private AudioSource _UIAudioSource = null;

    [SerializeField]
    private ComboAudioSource[] _ComboAudioSources = null;

    /// <summary>
    /// The clip last started by PlayMusic. FadeOutMusic sets it to null, so the next PlayMusic
    /// starts any clip, even the same one.
    /// </summary>
    private AudioClip _CurrentMusic;

    [SerializeField]
    private float _FadePerSecond = 5f;
    /// <summary>
    /// Two sources, so an outgoing track can fade out while the new one fades in.
    /// </summary>
    private MusicAudioSource[] _MusicAudioSources = new MusicAudioSource[2];

    public static UIAudioManager Instance { get; set; }

    private void Awake()
    {
        InitMusicAudioSources();
    }

    private void Update()
    {
        UpdateComboAudioSources();
        UpdateMusicAudioSources();
    }

    /// <summary>
    /// Applies the player's music level only to sources holding the current clip. A source fading
    /// out an older clip keeps its zero target.
    /// </summary>
    public void HandleMusicLevelSettingChange()
    {
        for (int i = 0, count = _MusicAudioSources.Length; i < count; ++i)
        {
            if (_MusicAudioSources[i].IsClipEqual(_CurrentMusic))
            {
                _MusicAudioSources[i].OverrideAudioSourceVolume(PersistentPlayerData.Instance.MusicLevel);
            }
        }
    }

    private void InitMusicAudioSources()
    {
        for (int i = 0, count = _MusicAudioSources.Length; i < count; ++i)
        {
            _MusicAudioSources[i] = new MusicAudioSource(gameObject);
        }
    }

    private void UpdateMusicAudioSources()
    {
        float timestep = Time.deltaTime;

        for (int i = 0, count = _MusicAudioSources.Length; i < count; ++i)
        {
            MusicAudioSource source = _MusicAudioSources[i];
            source.Update(timestep);
        }
    }

    private void UpdateComboAudioSources()
    {
        // Every fading combo source loses the same amount this frame. For example, the default 5
        // per second with a 0.02 s frame removes 0.1 volume per frame.
        float fadeAmount = _FadePerSecond * Time.deltaTime;

        for (int i = 0, count = _ComboAudioSources.Length; i < count; ++i)
        {
            ComboAudioSource source = _ComboAudioSources[i];
            if (source.ShouldFade)
            {
                source.UpdateFade(fadeAmount);
            }
        }
    }

    public void PlayUIAudio(AudioClip inClip)
    {
        if (inClip != null)
        {
            _UIAudioSource.PlayOneShot(inClip);
        }
    }

    /// <summary>
    /// Works in two passes. The first refuses the clip if any playing source has a strictly higher
    /// priority. The second picks a slot and starts every playing source fading.
    /// </summary>
    public void PlayComboAudio(AudioClip inClip, float inPriority)
    {
        float lowestPriority = 1e+06f;
        int lowestPriorityIndex = -1;

        for (int i = 0, count = _ComboAudioSources.Length; i < count; ++i)
        {
            // Equal priority does not block, so a new clip can replace a playing one of the same
            // priority.
            if (_ComboAudioSources[i].Priority > inPriority && _ComboAudioSources[i].IsPlaying)
            {
                return;
            }
        }

        for (int i = 0, count = _ComboAudioSources.Length; i < count; ++i)
        {
            ComboAudioSource source = _ComboAudioSources[i];
            // An idle source sets lowestPriority to -1, so a later playing source beats it only
            // with a priority below -1. A later idle source always takes the slot.
            if (!source.IsPlaying)
            {
                lowestPriorityIndex = i;
                lowestPriority = -1f;
            }
            else
            {
                // The source chosen here is also marked fading, but Play clears ShouldFade on it.
                // Example: with A playing at priority 2, B idle and a request at 3, A starts
                // fading and B plays the new clip.
                source.StartFading();
                if (source.Priority < lowestPriority)
                {
                    lowestPriority = source.Priority;
                    lowestPriorityIndex = i;
                }
            }
        }

        // This stays -1 only when the pool is empty.
        if (lowestPriorityIndex != -1)
        {
            _ComboAudioSources[lowestPriorityIndex].Play(inClip, inPriority);
        }
    }

    public void PlayMusic(AudioClip inClip, float inVolume, float inFadeDuration = 0.25f)
    {
        // Turns the duration into a volume rate per second: 0.25 s gives 4 units per second. A
        // duration of 0 gives an infinite rate, so the volume jumps to its target in one frame.
        float fadeSpeed = 1f / inFadeDuration;
        if (inClip != _CurrentMusic)
        {
            // Despite its name, this tracks the lowest volume. Starting at 100, above any source
            // volume, guarantees that some source is chosen.
            float highestVolume = 100f;
            int highestVolumeIndex = -1;

            for (int i = 0, count = _MusicAudioSources.Length; i < count; ++i)
            {
                MusicAudioSource source = _MusicAudioSources[i];
                // Every playing source is told to fade out at the new rate. Its present volume is
                // then compared.
                float thisVolume = source.FadeOutIfPlaying(fadeSpeed);

                // Strict less-than keeps the first source on ties. For example, if both sources
                // are at 0, index 0 is used.
                if (thisVolume < highestVolume)
                {
                    highestVolume = thisVolume;
                    highestVolumeIndex = i;
                }
            }

            if (highestVolumeIndex > -1)
            {
                _MusicAudioSources[highestVolumeIndex].Play(inClip, inVolume, fadeSpeed);
                _CurrentMusic = inClip;
            }
        }
    }

    /// <summary>
    /// The parameter is a rate in volume per second, unlike PlayMusic's duration. The default 0.25
    /// fades a full-volume track over about 4 seconds.
    /// </summary>
    public void FadeOutMusic(float inFadeSpeed = 0.25f)
    {
        for (int i = 0, count = _MusicAudioSources.Length; i < count; ++i)
        {
            MusicAudioSource source = _MusicAudioSources[i];
            source.FadeOut(inFadeSpeed);
        }
        _CurrentMusic = null;
    }

    /// <summary>
    /// Sets the velocity on both sources. Example: -0.5 lowers the pitch from 1 to 0 over 2
    /// seconds, after which the velocity resets to zero.
    /// </summary>
    public void SetMusicPitchVelocity(float inPitchVelocity)
    {
        for (int i = 0, count = _MusicAudioSources.Length; i < count; ++i)
        {
            MusicAudioSource source = _MusicAudioSources[i];
            source.PitchVelocity = inPitchVelocity;
        }
    }
}
