/*
 * Fills one ranking row with position, nick and formatted score and picks its background. The
 * player's own row always gets the player sprite, other rows get the above-zero sprite only for a
 * positive score, and a score of exactly 0 uses the below-zero sprite. Clicking a row calls the
 * ranking controller's send-message handler, whatever row was clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreRecordLabel : MonoBehaviour
{
    public Text positionText;
    public Text nickText;
    public Text scoreText;
    RankingScreenController controller;
    [SerializeField] private Image backgroundImage;
    int position;
    string nick;
    public Sprite playerImage;
    public Sprite belowZeroImage;
    public Sprite aboveZeroImage;

    public void SetValues(int position, string nick, float score, bool interactable, RankingScreenController controller, bool isPlayer)
    {
        this.position = position;
        this.controller = controller;
        this.nick = nick;
        this.positionText.text = position.ToString() + ". ";
        this.nickText.text = nick;
        this.scoreText.text = Utils.CurrencyFormat(score);
        GetComponent<Button>().interactable = interactable;
        if(isPlayer)
        {
            this.backgroundImage.sprite = playerImage;
        }
        else if(score > 0)
        {
            this.backgroundImage.sprite = aboveZeroImage;
        }
        else
        {
            this.backgroundImage.sprite = belowZeroImage;
        }
    }

    public void OnClick()
    {
        controller.OnSendMessageButton();
    }
}
