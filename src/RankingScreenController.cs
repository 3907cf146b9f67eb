/*
 * Runs the ranking screen with its chat panel. UpdateRanking discards the previous rows,
 * instantiates one prefab row per entry under the scroll view content and sizes the content to
 * fit. Show and Hide toggle the canvas, timer widgets and ad banner. Whether the player may send
 * messages depends on the trial flag stored by Show. Sending goes through the touch keyboard and a
 * coroutine that waits for it to close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class RankingScreenController : MonoBehaviour {
    public Controller controller;

    [SerializeField]
    private Text playerPosition;

    [SerializeField]
    private Text rankingTitle;

    public GameObject scoreRecordPrefab;
    public ScrollRect rankingScrollRect;

    [SerializeField]
    private GameObject canvas;

    /// <summary>
    /// Height of one ranking row, read from the first row instantiated and then reused for every
    /// later layout.
    /// </summary>
    private float labelHeight;

    private List<ScoreRecordLabel> rankingLabels = new List<ScoreRecordLabel>();

    [SerializeField]
    private ScrollRect chatScrollRect;

    public Text chatContent;

    [SerializeField]
    private RectTransform chatPanelRect;

    [SerializeField]
    private RectTransform adFreeChatPanelRect;

    public Text tipText;

    private bool isTrial;

    private int messageTargetId = -1;

    private bool canUserSendMessage;

    private TouchScreenKeyboard keyboard;

    public void ClearChat() {
        this.chatContent.text = string.Empty;
    }

    public void AddToChat(string message) {
        // Adds a newline only when the chat already has text, so the first message has no leading
        // blank line.
        this.chatContent.text += ((chatContent.text.Length > 0) ? "\n" : string.Empty) + message;
        this.chatScrollRect.verticalNormalizedPosition = 1;
        // Content height is the text height plus 50, and position 0 then scrolls the view to the
        // bottom so the newest message is visible.
        this.chatScrollRect.content.sizeDelta = new Vector2(this.chatScrollRect.content.sizeDelta.x, this.chatContent.GetComponent<RectTransform>().sizeDelta.y + 50);
        this.chatScrollRect.verticalNormalizedPosition = 0;
    }

    public void UpdateRanking(RankingIn ranking, int currentPosition) {
        // Set before ResetRankingSettings, which picks the tip text from this flag.
        canUserSendMessage = !isTrial;
        ResetRankingSettings();

        rankingTitle.text = ranking.title;

        float contentHeight = 0f;
        for(int i = 0; i < ranking.data.Length; i++) {
            ScoreRecordLabel recordLabel = Instantiate(scoreRecordPrefab).GetComponent<ScoreRecordLabel>();

            if(this.labelHeight == 0) {
                this.labelHeight = recordLabel.GetComponent<RectTransform>().rect.height;
            }
            contentHeight += this.labelHeight;
            // Rows stack downward from the top: with a row height of 40, row 2 sits at -40*2 - 20
            // - 5 = -105.
            recordLabel.transform.position = new Vector3(0, -this.labelHeight * i - this.labelHeight / 2 - 5);
            recordLabel.transform.SetParent(this.rankingScrollRect.content.transform, false);
            var data = ranking.data[i];
            // Every row except the player's own gets a message option when sending is allowed.
            // currentPosition is a zero-based index, and -1 means the player is unranked.
            recordLabel.SetValues(i + 1,
                                data.user,
                                data.score,
                                this.canUserSendMessage && currentPosition != i,
                                this,
                                i == currentPosition);

            this.rankingLabels.Add(recordLabel);
        }

        // One extra row height is added as margin; three rows of 40 give a content height of 160.
        this.rankingScrollRect.content.sizeDelta = new Vector2(this.rankingScrollRect.content.sizeDelta.x, contentHeight + this.labelHeight);

        if(currentPosition != -1) {
            this.playerPosition.text = "Your rank: " + (currentPosition + 1);
        }
        else {
            this.playerPosition.text = string.Empty;
        }
    }

    public void Show(bool isTrial) {
        this.isTrial = isTrial;
        this.controller.resultScreenController.Hide();
        this.controller.gameCanvas.SetActive(false);
        this.controller.logoGO.SetActive(true);
        this.controller.timerLargeText.gameObject.SetActive(false);
        this.controller.timerSmallGameObject.SetActive(true);
        this.controller.timerBar.gameObject.SetActive(true);
        this.canvas.SetActive(true);

        chatScrollRect.verticalNormalizedPosition = 1;
        rankingScrollRect.verticalNormalizedPosition = 1;

        if(!Config.isAdFree) {
            this.controller.GetMainScript().advertisementsScript.ShowBanner();
        }

        this.chatScrollRect.content.sizeDelta = new Vector2(this.chatScrollRect.content.sizeDelta.x, this.chatContent.GetComponent<RectTransform>().sizeDelta.y);
        this.chatScrollRect.verticalNormalizedPosition = 0;
    }

    public void Hide() {
        this.canvas.SetActive(false);
        canUserSendMessage = false;
        messageTargetId = -1;
        ResetRankingSettings();
        this.playerPosition.text = "unranked";

        if(!Config.isAdFree) {
            this.controller.GetMainScript().advertisementsScript.HideBanner();
        }
    }

    public void OnSendMessageButton() {
        // Does nothing unless UpdateRanking enabled sending, which trial status and Hide both
        // prevent.
        if(this.canUserSendMessage) {
            this.tipText.text = Utils.GetLocaleString("message");

            messageTargetId--;
            this.keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false, false, false, Utils.GetLocaleString("message"));
            StartCoroutine(WaitForInput());
        }
    }

    IEnumerator WaitForInput() {
        // Polls once per frame until the keyboard closes. Text is sent only when the keyboard
        // finished with Done, not when it was cancelled or lost focus.
        while(!this.keyboard.done) {
            yield return null;
        }

        if(this.keyboard.status == TouchScreenKeyboard.Status.Done)
            OnSendMessage(this.keyboard.text);
    }

    public void OnSendMessage(string text) {
        // Empty text is ignored.
        if(text.Length > 0) {
            this.controller.GetMainScript().SendMessage(text);
        }
    }

    public void ResetRankingSettings() {
        for(int i = 0; i < this.rankingLabels.Count; i++) {
            Destroy(this.rankingLabels[i].gameObject);
        }

        this.rankingLabels = new List<ScoreRecordLabel>();

        // Hide clears the send flag before calling this, so a hidden screen is left with the trial
        // or unranked message.
        if(this.canUserSendMessage) {
            this.tipText.text = "Tap chat to write a message ";
        }
        else if(isTrial) {
            this.tipText.text = "Trial players cannot send messages. :(";
        }
        else {
            this.tipText.text = "Unranked players cannot send messages. :(";
        }
    }
}
