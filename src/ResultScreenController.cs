/*
 * Shows the screen after a game and runs the rewarded-ad countdown. Show hides the ranking and
 * game canvases, shows the result canvas and one of three sub-canvases, and asks the advertisement
 * script to load its button. HideWatchAnAdButton disables the ad button and starts WatchAnAdTimer.
 * The timer updates the label once a second while the result canvas is visible. When the bonus
 * runs out it calls RemoveBalanceForAd on the main script and re-enables the button through
 * ShowWatchAnAdButton.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class ResultScreenController : MonoBehaviour
{
    public Text resultText;
    [SerializeField] Controller controller;
    [SerializeField] GameObject resultScreenCanvas;
    [SerializeField] Button watchAnAdButton;
    [SerializeField] Button fillDataButton;
    [SerializeField] GameObject fillDataCanvas;
    [SerializeField] GameObject trialUserCanvas;
    [SerializeField] GameObject allDataFilledCanvas;
    [SerializeField] Text watchAnAdText;
    TimeSpan timeSpanTillAdWatch;

    public void SetResultText(float score)
    {
        this.resultText.text = Utils.CurrencyFormat(score);
    }

    /// <summary>
    /// Trial users take precedence over filling in data; only when neither applies is the
    /// all-data-filled canvas shown.
    /// </summary>
    public void Show(bool isTrialUser, bool showFillData)
    {
        controller.rankingScreenController.Hide();
        controller.gameCanvas.SetActive(false);
        resultScreenCanvas.SetActive(true);
        controller.timerAnimator.Play("ShrinkTime");
        if (isTrialUser)
        {
            trialUserCanvas.SetActive(true);
        }
        else if (showFillData)
        {
            fillDataCanvas.SetActive(true);
            fillDataButton.gameObject.SetActive(true);
        }
        else
        {
            allDataFilledCanvas.SetActive(true);
        }
        controller.timerLargeText.gameObject.SetActive(true);
        controller.timerSmallGameObject.SetActive(false);

        controller.GetMainScript().advertisementsScript.LoadAdButtonIfEnabled();

        // Runs after the ad script's load call, so in ad-free mode the button stays hidden
        // whatever that call did.
        if(Config.isAdFree)
        {
            watchAnAdButton.gameObject.SetActive(false);
        }
    }

    public void Hide()
    {
        resultScreenCanvas.SetActive(false);
        trialUserCanvas.SetActive(false);
        controller.fillDataCanvas.SetActive(false);
        fillDataButton.gameObject.SetActive(false);
        allDataFilledCanvas.SetActive(false);
    }

    public void OnRegisterButtonClick()
    {
        controller.GetMainScript().Register();
    }

    public void OnWatchAnAddButtonClick()
    {
        controller.GetMainScript().advertisementsScript.ShowAdMobRewardedAdvertisement();
    }

    public void ShowWatchAnAdButton()
    {
        watchAnAdButton.interactable = true;
        watchAnAdText.text = "Watch an ad to have extra money for an hour.";
    }

    /// <summary>
    /// The button stays disabled until WatchAnAdTimer finds less than one second left.
    /// </summary>
    public void HideWatchAnAdButton(TimeSpan timeSpanTillAdWatch)
    {
        this.timeSpanTillAdWatch = timeSpanTillAdWatch;
        watchAnAdButton.interactable = false;
        StartCoroutine(WatchAnAdTimer());
    }

    /// <summary>
    /// Restarts itself every second instead of looping, and stops silently once the result canvas
    /// is hidden. The label shows the time left from the seconds since the last rewarded ad, and
    /// the bonus ends when less than a second is left.
    /// </summary>
    public IEnumerator WatchAnAdTimer()
    {
        if (resultScreenCanvas.activeSelf)
        {
            // Time left is the reset period in seconds minus the seconds since the last rewarded
            // ad; it is computed before the one-second wait, so the label shows a value one second
            // old.
            TimeSpan timespan = TimeSpan.FromSeconds(Config.rewardedAdResetHours * 3600 - controller.GetMainScript().advertisementsScript.TimeFromRewarderAdWatch().TotalSeconds);
            yield return new WaitForSeconds(1);

            // Only the minutes and seconds parts are shown; 3725 seconds left displays as 02:05.
            watchAnAdText.text = "Time till ad bonus ends: " + string.Format("{0:D2}:{1:D2}", timespan.Minutes, timespan.Seconds);
            if (timespan.TotalSeconds < 1)
            {
                controller.GetMainScript().RemoveBalanceForAd();
                ShowWatchAnAdButton();
            }
            else
            {
                StartCoroutine(WatchAnAdTimer());
            }
        }
    }

    public void OnRegisterButton()
    {
        controller.GetMainScript().Register();
    }
}
