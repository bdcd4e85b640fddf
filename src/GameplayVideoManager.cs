/*
 * Singleton that drives gameplay video recording through one provider and tracks the recording
 * state and its length. Every call is gated on IsAvailable, which needs a player level index of at
 * least 2 and an available provider. Pause and resume also need the matching state, and sharing
 * needs a finished recording. Paused time is summed across pauses, subtracted from the wall-clock
 * span at EndRecording, and passed to the provider when sharing. DummyGameplayVideoProvider does
 * nothing and reports itself unavailable.
 */
using System;
using UnityEngine;

public class GameplayVideoManager
{
	IGameplayVideoProvider _CurrentProvider;

	public enum VideoRecordingStatus
	{
		None,
		Recording,
		Paused,
		Finished,
	}

	private GameplayVideoManager()
	{
		_CurrentProvider = new KamcordProvider();
	}

	private static GameplayVideoManager _Instance = null;
    public static GameplayVideoManager Instance
    {
		get
		{
			if (_Instance == null)
			{
				_Instance = new GameplayVideoManager();
			}
			return _Instance;
		}
    }
    
    public VideoRecordingStatus RecordingStatus { get; private set; }
	
	public void EnsureLoaded() {}
			
	public void SetEnabled(bool inEnabled) { _CurrentProvider.SetEnabled(inEnabled); }
	public void SetFPS(int inFPS) {_CurrentProvider.SetFPS(inFPS);}

	public int GetFPS() {return _CurrentProvider.GetFPS();}	
	bool IsSharingAllowed()	{return PersistentPlayerData.Instance.PlayerLevelIndex >= 2;}
	public bool IsDeviceSupported() {return _CurrentProvider.IsDeviceSupported();}
    public bool IsAvailable		    {get{return IsSharingAllowed() && (_CurrentProvider == null ? false : _CurrentProvider.IsAvailable());}}
	
	DateTime _StartTime      		= DateTime.MinValue;
	DateTime _PauseStartTime		= DateTime.MinValue;
	double _TotalPausedTime 		= 0;
	double _TotalRecordingTime 		= 0;
	
	void ResetTimeVariables()
	{
		_StartTime          	    = DateTime.MinValue;
		_PauseStartTime 			= DateTime.MinValue;
		_TotalPausedTime 			= 0;
		_TotalRecordingTime			= 0;
	}
	
	/// <summary>
	/// Restarts from any state; the timers are reset after the provider starts, then the start time
	/// is stamped.
	/// </summary>
	public void StartRecording()
	{
		
		if (IsAvailable && _CurrentProvider != null)
		{
			RecordingStatus = VideoRecordingStatus.Recording;
			_CurrentProvider.StartRecording();
			ResetTimeVariables();
			_StartTime = DateTime.Now;
		}
	}
	
	public void PauseRecording()
	{
		if (IsAvailable && _CurrentProvider != null && RecordingStatus == VideoRecordingStatus.Recording)
		{
			RecordingStatus = VideoRecordingStatus.Paused;
			_CurrentProvider.PauseRecording();
			
			_PauseStartTime = DateTime.Now;
		}
	}
	
	public void ResumeRecording()
	{
		if (IsAvailable && _CurrentProvider != null && RecordingStatus == VideoRecordingStatus.Paused)
		{
			RecordingStatus = VideoRecordingStatus.Recording;
			_CurrentProvider.ResumeRecording();
			
			// Adds this pause's length, so pauses of 3s and 4s total 7s.
			_TotalPausedTime += (DateTime.Now - _PauseStartTime).TotalSeconds;
		}
	}
	
	public void EndRecording()
	{
		if (IsAvailable && _CurrentProvider != null)
		{
			// Ends only from Recording or Paused, so a second EndRecording does nothing; a pause
			// still open is counted before the duration is taken.
			if (RecordingStatus == VideoRecordingStatus.Paused || RecordingStatus == VideoRecordingStatus.Recording)
			{
				if (RecordingStatus == VideoRecordingStatus.Paused)
				{
					_TotalPausedTime += (DateTime.Now - _PauseStartTime).TotalSeconds;
				}
				RecordingStatus = VideoRecordingStatus.Finished;

				_CurrentProvider.EndRecording();
				// Started at 0s, paused from 10s to 14s and ended at 30s, this gives 30 − 4 = 26s.
				double RecordingDuration = (DateTime.Now - _StartTime).TotalSeconds - _TotalPausedTime;
				_TotalRecordingTime = RecordingDuration;
			}
			
			
		}
	}
	
	public void ShareRecording()
	{
		if (IsAvailable && _CurrentProvider != null && RecordingStatus == VideoRecordingStatus.Finished)
		{
			_CurrentProvider.ShareRecording(_TotalRecordingTime); 
		}
	}
}

public class DummyGameplayVideoProvider : IGameplayVideoProvider
{
	public DummyGameplayVideoProvider()
	{
	}

	public void StartRecording()
	{
	}

	public void PauseRecording()
	{
	}

	public void ResumeRecording()
	{
	}

	public void EndRecording()
	{
	}
	
	public void ShareRecording(double inRecordingDuration)
	{
	}

	public bool IsAvailable()
	{
		return false;
	}
	
	public bool IsDeviceSupported()
	{
		return false;
	}
	
	public void SetEnabled(bool inEnabled)
	{
	}
	
	public void SetFPS(int inFPS)
	{
	}
	
	public int GetFPS() { return 0; }
}
