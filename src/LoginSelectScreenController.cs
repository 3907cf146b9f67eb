/*
 * Runs the screen where the player picks guest, account or Facebook login. Show reads the
 * controller's CurrentScreen before overwriting it. It uses that value to choose the slide-in
 * animation and hide the screen being left, then records LoginSelectScreen and shows the info bar.
 * Button callbacks hide the info bar, play a slide-out and hand off to the main script or the
 * login screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginSelectScreenController : MonoBehaviour {

    [SerializeField]
    private Controller controller;

    [SerializeField]
    private GameObject canvas;

    [SerializeField]
    private Animator animator;

    // BUTTON CALLBACKS
    public void OnPlayAsGuestButton() {
        this.controller.infoBarController.Hide();
        this.controller.GetMainScript().LoginAsGuest();
        this.animator.Play("LoginSelectCenterDown");
    }

    public void OnFxGameAccoutLoginButton() {
        this.controller.infoBarController.Hide();
        this.animator.Play("LoginSelectCenterLeft");
        this.controller.loginScreenController.Show();
    }

    public void OnFacebookLoginButton() {
        this.controller.infoBarController.Hide();
        this.controller.GetMainScript().ShowFacebookLogin();
    }
    // END OF BUTTON CALLBACKS

    public void Show() {
        this.controller.rankingScreenController.Hide();
        this.canvas.SetActive(true);

        // These checks must run before CurrentScreen is set below, since they depend on which
        // screen is being left. Coming from register or account login both slide in from the left,
        // and only the matching controller is hidden.
        if(this.controller.CurrentScreen == ScreenType.OptionsScreen) {
            this.controller.optionsScreenController.Hide();
            this.animator.Play("LoginSelectDownCenter");
        }
        if(this.controller.CurrentScreen == ScreenType.MainMenuScreen) {
            this.animator.Play("LoginSelectDownCenter");
            this.controller.menuScreenController.Hide();
        }
        if(this.controller.CurrentScreen == ScreenType.AccountLogin || this.controller.CurrentScreen == ScreenType.RegisterScreen) {
            this.animator.Play("LoginSelectLeftCenter");
        }
        if(this.controller.CurrentScreen == ScreenType.RegisterScreen) {
            this.controller.registerScreenController.Hide(false, false);
        }
        if(this.controller.CurrentScreen == ScreenType.AccountLogin) {
            this.controller.loginScreenController.Hide(false);
        }

        this.controller.welcomeCanvas.SetActive(false);
        this.controller.CurrentScreen = ScreenType.LoginSelectScreen;
        this.controller.logoGO.SetActive(true);

        this.controller.infoBarController.Show();
    }

    public void Hide(bool hideToRight = false) {
        this.controller.infoBarController.Hide();

        // Without hideToRight, the down slide plays only when this screen is current, so a call
        // while another screen is shown just hides the info bar.
        if(hideToRight) {
            this.animator.Play("LoginSelectCenterRight");
        }
        else if(this.controller.CurrentScreen == ScreenType.LoginSelectScreen) {
            this.animator.Play("LoginSelectCenterDown");
        }
    }
}
