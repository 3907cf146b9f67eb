using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screens' shared parts: every screen controller, the canvases, the logo, the timers and the
/// info bar, and which screen is shown.
/// </summary>
public class Controller : MonoBehaviour
{
    [Header("Screen controllers")]
    public LoginScreenController loginScreenController;
    public LoginSelectScreenController loginSelectScreenController;
    public LoadingScreenController loadingScreenController;
    public MenuScreenController menuScreenController;
    public OptionsScreenController optionsScreenController;
    public RankingScreenController rankingScreenController;
    public ResultScreenController resultScreenController;
    public RegisterScreenController registerScreenController;
    public GameScreenController gameScreenController;
    public UpdateScreenController updateScreenController;
    public LocalizationController localizationController;
    public PopupWindow popupWindow;
    public InfoBarController infoBarController;

    [Header("Canvases")]
    public GameObject logoGO;
    public GameObject welcomeCanvas;
    public GameObject loginCanvas;
    public GameObject mainMenuCanvas;
    public GameObject optionsCanvas;
    public GameObject rankingCanvas;
    public GameObject registerCanvas;
    public GameObject registerTrialUserCanvas;
    public GameObject scoreCanvas;
    public GameObject gameCanvas;
    public GameObject fillDataCanvas;

    [Header("Timers")]
    public GameObject timerSmallGameObject;
    public Text timerSmallText;
    public Text timerLargeText;
    public Image timerBar;

    public Animator gameScreenAnimator;
    public Animator timerAnimator;

    [Header("Info bar")]
    public float infoBarSpeed = 2f;
    public string infoBarDelimiter = "   ***   ";

    public ScreenType CurrentScreen { get; set; }

    private MainScript mainScript;

    public void Initialize(MainScript mainScript)
    {
        this.mainScript = mainScript;
    }

    public MainScript GetMainScript()
    {
        return this.mainScript;
    }

    public void ShowWelcomeCanvas()
    {
        this.welcomeCanvas.SetActive(true);
        this.logoGO.SetActive(true);
    }

    public void HideWelcomeScreen()
    {
        this.welcomeCanvas.SetActive(false);
    }

    /// <summary>
    /// Shows the seconds left in the current state, and the part of the state they make on the
    /// timer bar.
    /// </summary>
    public void SetGUItimer(int seconds)
    {
        this.timerSmallText.text = seconds.ToString();
        this.timerLargeText.text = seconds.ToString();
        if (this.mainScript.initialTime > 0)
        {
            this.timerBar.fillAmount = (float)seconds / this.mainScript.initialTime;
        }
    }

    /// <summary>
    /// Enters the game screen; what it shows (the chart, the ranking or the result) is opened by
    /// the caller for the current state.
    /// </summary>
    public void ShowGameCanvas()
    {
        this.CurrentScreen = ScreenType.GameScreen;
    }

    public void ShowGameCanvas(float balance)
    {
        this.ShowGameCanvas();
        this.rankingScreenController.Hide();
        this.resultScreenController.Hide();
        this.logoGO.SetActive(false);
        this.timerLargeText.gameObject.SetActive(false);
        this.timerSmallGameObject.SetActive(true);
        this.timerBar.gameObject.SetActive(true);
        this.gameCanvas.SetActive(true);
        this.gameScreenController.SetCurrentBalance(balance);
    }

    public void HideGameCanvas()
    {
        this.gameCanvas.SetActive(false);
        this.rankingScreenController.Hide();
        this.resultScreenController.Hide();
        this.timerLargeText.gameObject.SetActive(false);
        this.timerSmallGameObject.SetActive(false);
        this.timerBar.gameObject.SetActive(false);
    }

    public void ShowScoreCanvas()
    {
        this.scoreCanvas.SetActive(true);
    }

    /// <summary>
    /// Refills the info bar and starts it; it comes up at once where the current screen shows it.
    /// </summary>
    public void UpdateMessagesOfTheDay(string[] messages)
    {
        this.infoBarController.ClearQueue();
        foreach (string message in messages)
        {
            this.infoBarController.QueueLane(message);
        }
        this.infoBarController.Initialize(this.infoBarSpeed, this.infoBarDelimiter);

        if (this.CurrentScreen == ScreenType.LoginSelectScreen || this.CurrentScreen == ScreenType.MainMenuScreen)
        {
            this.infoBarController.Show();
        }
    }
}
