/*
 * Runs the registration form for either a password account or a Facebook-token account. Show
 * stores the optional token and hides the password fields and terms toggle when a token is given.
 * It then plays a slide-in chosen from the controller's CurrentScreen and records RegisterScreen.
 * OnRegisterConfirm validates through AreAllFieldsCorrect, sends the data to the main script and
 * disables the confirm button until Show enables it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegisterScreenController : MonoBehaviour {
    [SerializeField]
    private Animator animator;

    public InputField registerUsernameText;
    public InputField registerPasswordText;
    public Controller controller;
    public GameObject registerCanvasGameObject;

    public InputField registerConfirmPasswordText;
    public Toggle registerToggle;

    public Button registerConfirmButton;
    /// <summary>
    /// Null for a normal registration. When set, password checks are skipped and the token is sent
    /// in place of an empty password.
    /// </summary>
    private string facebookAppToken;

    public void SetUsernameText(string username) {
        registerUsernameText.text = username;
    }

    // BUTTON CALLBACKS
    public void OnRegisterConfirm() {
        if(AreAllFieldsCorrect()) {
            // The same toggle value is passed for all three consent flags of RegisterConfirm.
            bool isAdvertisementEnabled = registerToggle.isOn;
            // An empty password field with a token present sends the token as the password;
            // otherwise the typed text is sent, even if a token exists.
            string password = this.registerPasswordText.text == string.Empty && facebookAppToken != null ? facebookAppToken : this.registerPasswordText.text;
            // Both password fields are emptied before the data is handed to the main script.
            this.registerPasswordText.text = string.Empty;
            this.registerConfirmPasswordText.text = string.Empty;

            this.controller.GetMainScript().RegisterConfirm(
                registerUsernameText.text,
                password,
                isAdvertisementEnabled,
                isAdvertisementEnabled,
                isAdvertisementEnabled,
                facebookAppToken);
            SetConfirmButtonInteractable(false);
        }
    }
    // END OF BUTTON CALLBACKS

    public void SetConfirmButtonInteractable(bool enabled) {
        this.registerConfirmButton.interactable = enabled;
    }

    public bool AreAllFieldsCorrect() {
        bool isValid = true;

        // Usernames shorter than 4 characters fail. A placeholder message is set only for 1 to 3
        // characters, so an empty field fails without changing its placeholder.
        if(registerUsernameText.text.Length < 4) {
            if(registerUsernameText.text.Length > 0) {
                Debug.Log("Username too short");
                ClearInputFieldAndSetPlaceholder(registerUsernameText, "Username is to short.");
            }
            isValid = false;
        }

        // With a token, only the username is checked.
        if(this.facebookAppToken == null) {
            if(this.registerPasswordText.text.Length < 6) {
                ClearInputFieldAndSetPlaceholder(this.registerPasswordText, "Password is too short.");
                isValid = false;
            }

            // This runs after the length check above, which may already have emptied the password
            // field; its placeholder text replaces the earlier one.
            if(this.registerPasswordText.text != this.registerConfirmPasswordText.text) {
                ClearInputFieldAndSetPlaceholder(this.registerPasswordText, "More than 5 characters.");
                ClearInputFieldAndSetPlaceholder(this.registerConfirmPasswordText, "Password mismatch.");
                isValid = false;
            }

            if(!this.registerToggle.isOn) {
                // A light red tint marks the unchecked terms toggle; OnToggleCheck and
                // ClearRegisterFields restore white.
                this.registerToggle.targetGraphic.color = new Color(1, 0.7f, 0.7f, 1);
                isValid = false;
            }
        }

        return isValid;
    }

    private void ClearInputFieldAndSetPlaceholder(InputField inputField, string placeHolderValue) {
        inputField.text = string.Empty;
        inputField.placeholder.GetComponent<Text>().text = placeHolderValue;
    }

    public void ClearRegisterFields() {
        this.registerUsernameText.placeholder.GetComponent<Text>().text = "More than 3 characters";
        this.registerUsernameText.text = string.Empty;
        this.registerPasswordText.text = string.Empty;
        this.registerConfirmPasswordText.text = string.Empty;
        this.registerToggle.isOn = false;
        this.registerConfirmButton.interactable = false;
        this.registerToggle.targetGraphic.color = Color.white;
    }

    public void OnToggleCheck() {
        this.registerToggle.targetGraphic.color = Color.white;
    }

    /// <summary>
    /// Both parameters are optional; the default username leaves the field blank.
    /// </summary>
    public void Show(string username = "", string facebookAppToken = null) {
        this.facebookAppToken = facebookAppToken;
        this.SetUsernameText(username);

        if(facebookAppToken != null) {
            this.registerConfirmPasswordText.gameObject.SetActive(false);
            this.registerPasswordText.gameObject.SetActive(false);
            this.registerToggle.gameObject.SetActive(false);
        }
        else {
            this.registerConfirmPasswordText.gameObject.SetActive(true);
            this.registerPasswordText.gameObject.SetActive(true);
            this.registerToggle.gameObject.SetActive(true);
        }

        this.registerCanvasGameObject.SetActive(true);

        if(this.controller.CurrentScreen == ScreenType.AccountLogin) {
            this.animator.Play("RegisterRightCenter");
        }

        // Coming from the main menu or the game screen, the form slides in from the left. Coming
        // from login select, the left slide also hides that screen to the right.
        if(this.controller.CurrentScreen == ScreenType.MainMenuScreen || this.controller.CurrentScreen == ScreenType.GameScreen) {
            this.animator.Play("RegisterLeftCenter");
        }

        if(this.controller.CurrentScreen == ScreenType.LoginSelectScreen) {
            this.animator.Play("RegisterLeftCenter");
            this.controller.loginSelectScreenController.Hide(true);
        }

        this.controller.CurrentScreen = ScreenType.RegisterScreen;
        SetConfirmButtonInteractable(true);
    }

    /// <summary>
    /// goLeft takes priority over goToMainMenu, and with neither set the form slides right. Fields
    /// are reset afterwards in every case.
    /// </summary>
    public void Hide(bool goToMainMenu = false, bool goLeft = false) {
        if(goLeft) {
            this.animator.Play("RegisterCenterLeft");
        }
        else if(goToMainMenu) {
            this.animator.Play("RegisterCenterDown");
        }
        else {
            this.animator.Play("RegisterCenterRight");
        }

        this.ClearRegisterFields();
    }

    public bool IsShown() {
        return this.registerCanvasGameObject.activeSelf;
    }

    // BUTTON CALLBACKS
    public void OnTermsButtonClick() {
        Application.OpenURL(Config.tocUrl);
    }

    public void SetLoginTaken() {
        this.registerUsernameText.text = string.Empty;
        this.registerUsernameText.placeholder.GetComponent<Text>().text = "Username already taken";
        // Re-runs validation so the other fields show their messages. Since the username is now
        // empty, the short-username check does not overwrite this placeholder.
        this.AreAllFieldsCorrect();
    }
}
