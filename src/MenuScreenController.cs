/*
 * Runs the main menu. Show picks a slide-in animation from the screen recorded in the controller's
 * CurrentScreen and hides that screen's controller. It then clears the welcome and loading
 * overlays and records MainMenuScreen. Trial users see a register button in place of options.
 * Button callbacks hide the info bar, slide the menu out and pass control to the main script.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuScreenController : MonoBehaviour {

    [SerializeField]
    private GameObject canvas;

    [SerializeField]
    private Animator animator;

    public Button optionsButton;
    public Button registerButton;

    public Button exitButton;
    public Button playButton;

    public Controller controller;

    // BUTTON CALLBACKS
    public void OnPlayButtonClick() {
        this.controller.infoBarController.Hide();
        this.animator.Play("MainMenuCenterLeft");
        this.controller.GetMainScript().EnterGameScreen();
    }

    public void OnOptionsButtonClick() {
        this.controller.infoBarController.Hide();
        this.animator.Play("MainMenuCenterRight");
        this.controller.GetMainScript().Options();
    }

    public void OnExitButtonClick() {
        this.controller.GetMainScript().Exit();
    }
    // END OF BUTTON CALLBACKS

    public void Show(bool isTrialUser = false) {
        this.controller.rankingScreenController.Hide();
        this.canvas.SetActive(true);

        if(this.controller.CurrentScreen == ScreenType.RegisterScreen) {
            this.animator.Play("MainMenuTopCenter");
            this.controller.registerScreenController.Hide(true);
        }
        if(this.controller.CurrentScreen == ScreenType.LoginSelectScreen) {
            this.animator.Play("MainMenuTopCenter");
            this.controller.loginSelectScreenController.Hide();
        }
        // This if starts an else-if chain separate from the two checks above, so at most one of
        // account login, options or game screen is handled here. Arriving from the game screen
        // plays an animation but hides no controller.
        if(this.controller.CurrentScreen == ScreenType.AccountLogin) {
            this.animator.Play("MainMenuTopCenter");
            this.controller.loginScreenController.Hide(true);
        }
        else if(this.controller.CurrentScreen == ScreenType.OptionsScreen) {
            this.animator.Play("MainMenuRightCenter");
            this.controller.optionsScreenController.Hide();
        }
        else if(this.controller.CurrentScreen == ScreenType.GameScreen) {
            this.animator.Play("MainMenuLeftCenter");
        }

        this.controller.HideWelcomeScreen();
        this.controller.loadingScreenController.Hide();
        // CurrentScreen is set only after the checks above have read the previous value.
        this.controller.CurrentScreen = ScreenType.MainMenuScreen;
        this.controller.logoGO.SetActive(true);

        this.optionsButton.gameObject.SetActive(!isTrialUser);
        this.registerButton.gameObject.SetActive(isTrialUser);

        this.controller.infoBarController.Show();
    }

    public void Hide() {
        this.controller.infoBarController.Hide();
        this.animator.Play("MainMenuCenterTop");
    }

    public void OnRegisterButtonClick() {
        this.controller.infoBarController.Hide();
        this.animator.Play("MainMenuCenterRight");
        this.controller.GetMainScript().Register();
    }
}
