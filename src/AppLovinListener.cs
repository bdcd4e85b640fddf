/*
 * Turns the string event names sent to onAppLovinEventReceived into C# events; a name not listed
 * in the switch is logged and otherwise ignored. Several reward-failure names share one event, and
 * a reward approval is reported 0.2 seconds late. A hidden interstitial raises OnAdHidden at once
 * and OnLongAfterHidden half a second later.
 */
using System;
using UnityEngine;

internal class AppLovinListener : MonoBehaviour
{
    public event Action OnVideoStarted;

    public event Action OnVideoFinished;

    public event Action OnVideoRewardEarned;

    public event Action OnVideoRewardFailed;

    public event Action OnLoadedRewardVideo;

    public event Action OnLoadFailed;

    public event Action OnAdHidden;

    public event Action OnLongAfterHidden;

    public event Action OnAdDisplayed;

    /// <summary>
    /// Each event is raised only when it has subscribers.
    /// </summary>
    public void onAppLovinEventReceived(string inEvent)
    {
        Debug.Log("AppLovin event: " + inEvent);
        switch (inEvent)
        {
            case "VIDEOBEGAN":
                if (OnVideoStarted != null)
                {
                    OnVideoStarted();
                }
                break;
            case "VIDEOSTOPPED":
                if (OnVideoFinished != null)
                {
                    OnVideoFinished();
                }
                break;
            case "REWARDAPPROVED":
                // Delayed so that listeners reacting to OnVideoFinished don't reset
                // the rewarded item before the reward is reported.
                Invoke("ReportRewardEarned", 0.2f);
                break;

            case "DISPLAYED":
                if (OnAdDisplayed != null)
                {
                    OnAdDisplayed();
                }
                break;

            // Rejection, timeout, over-quota and a declined prompt all raise the same
            // OnVideoRewardFailed event, so handlers cannot tell them apart.
            case "REWARDREJECTED":
            case "REWARDTIMEOUT":
            case "REWARDOVERQUOTA":
            case "USERDECLINED":
                if (OnVideoRewardFailed != null)
                {
                    OnVideoRewardFailed();
                }
                break;

            case "HIDDENINTER":
                if (OnAdHidden != null)
                {
                    OnAdHidden();
                }


                // Invoke finds the method by its name string, so renaming ReportLongAfterAdHidden
                // or ReportRewardEarned without updating these strings silently stops the delayed
                // events.
                Invoke("ReportLongAfterAdHidden", 0.5f);
                break;

            case "LOADEDREWARDED":
                if (OnLoadedRewardVideo != null)
                {
                    OnLoadedRewardVideo();
                }
                break;

            case "LOADFAILED":
                if (OnLoadFailed != null)
                {
                    OnLoadFailed();
                }
                break;
        }
    }

    private void ReportLongAfterAdHidden()
    {
        if (OnLongAfterHidden != null)
        {
            OnLongAfterHidden();
        }
    }

    private void ReportRewardEarned()
    {
        if (OnVideoRewardEarned != null)
        {
            OnVideoRewardEarned();
        }
    }
}
