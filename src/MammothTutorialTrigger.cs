using UnityEngine;

// MammothTutorialTrigger shows a tutorial about jumping when you hit the first mammoth obstacle.
internal class MammothTutorialTrigger : PlayerOrAxeTarget
{
    public bool IsWaitingForJump = false;
	
    /// <summary>
    /// Acts on difficulty: 1 pauses with a jump prompt, 2 clears the message, 3 marks the tutorial
    /// seen; other values do nothing.
    /// </summary>
    public override void HandleHitByMount (RunningMount inMount)
    {
        if (ProceduralStreamingManager.Instance.CurrentStreamedInLevelInfo != null)
        {
            int difficulty = (int)ProceduralStreamingManager.Instance.CurrentStreamedInLevelInfo.Difficulty;

            if (difficulty == 1) // Easy
            {
                IsWaitingForJump = true;
                // The 999 s duration keeps the prompt up until HandleTutorialConfirm hides it.
                NGUIGameHUD.Instance.NonModalMessage.ShowMessage(LM.Localize("JumpTutorial"), 999f);
                NGUIGameHUD.Instance.ShowTapDeviceIcon();
                GameClock.Instance.Pause();
            }
            else if (difficulty == 2) // Harder
            {
                // Make msg fade out right away for harder (watch test run to see no reason displaying for second run)
                NGUIGameHUD.Instance.NonModalMessage.ShowMessage(string.Empty, 0.01f);
            }
            else if (difficulty == 3)
            {
                // Now that they've gotten here once, we don't need to help them jump anymore. They probably just died.
                PersistentPlayerData.Instance.HasSeenMammothTutorial = true;
            }
        }
    }

    public void HandleTutorialConfirm(int inChoiceIndex, NGUIPopupMenu inPopup)
    {
        // Resumes the clock paused in HandleHitByMount and hides the tap icon and prompt shortly
        // after.
        if (GameClock.Instance.IsPaused)
            GameClock.Instance.IsPaused = false;

        if(inPopup)
            inPopup.Hide();

        if (NGUIGameHUD.Instance)
        {
            NGUIGameHUD.Instance.HideTapDeviceIcon();
            NGUIGameHUD.Instance.NonModalMessage.HideAfter(2f);
        }
    }
}
