/*
 * Gameplay recording contract: recording lifecycle calls, sharing with a duration, support checks,
 * and frame rate.
 */
using UnityEngine;

public interface IGameplayVideoProvider
{
	void StartRecording ();
	void PauseRecording ();
	void ResumeRecording ();
	void EndRecording ();
	void ShareRecording (double inRecordingDuration);
	
	bool IsAvailable ();
	bool IsDeviceSupported ();
	
	void SetEnabled (bool inEnabled);
	
	void SetFPS (int inFPS);
	int GetFPS ();
}
