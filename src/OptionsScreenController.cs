/*
 * Fills and runs the account options screen. Show copies a User into the fields, rebuilds the
 * language list and decides which fields and buttons are editable. It then records OptionsScreen
 * and plays the slide-in, while button callbacks pass field values to the main script. The email
 * resend button depends on two things kept here: a valid address in the email field and the
 * lockEmailResendButton flag, both checked by RefreshResendButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsScreenController : MonoBehaviour {
    public Text usernameText;

    public Text startingBalanceValueText;

    public InputField phoneNumberInputField;
    public InputField firstNameInputField;
    public InputField lastNameInputField;
    public InputField emailInputField;
    public InputField phoneCodeInputField;

    public Button resendPhoneConfirmationButton;
    public Button resendEmailConfirmationButton;
    public Button getEmailFromFacebookButton;
    public Button getFirstNameFromFacebookButton;
    public Button getLastNameFromFacebookButton;
    public Button connectWithFacebookButton;

    [SerializeField]
    private Animator animator;

    public Dropdown languageDropdown;
    public Controller controller;

    /// <summary>
    /// Locale identifiers in the same order as the dropdown options, so OnLanguageChange can map
    /// the selected index back to a locale; refilled on each Show.
    /// </summary>
    private string[] localeNames;

    /// <summary>
    /// When true, RefreshResendButton keeps the email resend button disabled whatever the email
    /// field holds; cleared only by UnlockEmailResendButton and recomputed on each Show.
    /// </summary>
    private bool lockEmailResendButton = false;

    public void SetStartingValueText(int value) {
        this.startingBalanceValueText.text = value.ToString();
    }

    public void Show(User user) {
        this.controller.rankingScreenController.Hide();

        this.usernameText.text = user.username;
        this.startingBalanceValueText.text = user.startingBalance.ToString();
        this.emailInputField.text = user.email;
        this.phoneNumberInputField.text = user.phoneNumber;
        this.firstNameInputField.text = user.firstName;
        this.lastNameInputField.text = user.lastName;
        // Each field is editable only while the user has no stored value for it, so a filled-in
        // email or name is shown read-only.
        this.emailInputField.interactable = this.emailInputField.text == string.Empty;
        this.phoneNumberInputField.interactable = this.phoneNumberInputField.text == string.Empty;
        this.firstNameInputField.interactable = this.firstNameInputField.text == string.Empty;
        this.lastNameInputField.interactable = this.lastNameInputField.text == string.Empty;

        // Language select
        this.languageDropdown.ClearOptions();
        localeNames = Utils.GetLocaleNames();
        for(int i = 0; i < localeNames.Length; i++) {
            this.languageDropdown.options.Add(new Dropdown.OptionData() { text = Utils.GetLocaleString(localeNames[i]) });
        }
        // Selects the option whose position matches the current locale in localeNames.
        this.languageDropdown.value = System.Array.IndexOf(localeNames, Utils.GetCurrentLocaleName());
        this.languageDropdown.RefreshShownValue();

        // A confirmed phone locks the number, the code field and its resend button even if the
        // number is empty.
        if(user.phoneConfirmed) {
            this.phoneNumberInputField.interactable = false;
            this.phoneCodeInputField.interactable = false;
            this.resendPhoneConfirmationButton.interactable = false;
        }

        this.connectWithFacebookButton.interactable = !user.facebookConnected;

        // Locked when the account is Facebook-connected, the email is confirmed, or fewer than 24
        // hours are reported until a resend; for example hoursTillEmailResend of 23.5 locks it,
        // while 24 does not.
        lockEmailResendButton = user.facebookConnected || user.emailConfirmed || user.hoursTillEmailResend < 24d;
        RefreshResendButton();

        this.controller.optionsCanvas.SetActive(true);
        this.controller.CurrentScreen = ScreenType.OptionsScreen;
        this.controller.gameScreenAnimator.Play("ShrinkLogo");
        this.animator.Play("OptionsLeftCenter");
        this.controller.logoGO.SetActive(true);
    }

    public void RefreshResendButton() {
        if(!Utils.IsValidEmail(this.emailInputField.text) || lockEmailResendButton) {
            this.resendEmailConfirmationButton.interactable = false;
        }
        else {
            this.resendEmailConfirmationButton.interactable = true;
        }
    }

    public void UnlockEmailResendButton() {
        lockEmailResendButton = false;
    }

    public void Hide() {
        this.controller.gameScreenAnimator.Play("RestoreLogo");
        this.animator.Play("OptionsCenterLeft");
    }

    // BUTTON CALLBACKS
    public void OnLanguageChange() {
        // Relies on localeNames from the last Show for the index mapping.
        this.controller.GetMainScript().SetLanguage(localeNames[this.languageDropdown.value]);
    }

    public void OnSaveButton() {
        // An email that fails Utils.IsValidEmail is sent as an empty string rather than as typed.
        this.controller.GetMainScript().SaveOptions(
            this.phoneNumberInputField.text,
            this.firstNameInputField.text,
            this.lastNameInputField.text,
            Utils.IsValidEmail(this.emailInputField.text) ? this.emailInputField.text : string.Empty,
            this.phoneCodeInputField.text,
            true);
    }

    public void OnLogoutButton() {
        this.controller.gameScreenAnimator.Play("RestoreLogo");
        this.animator.Play("OptionsCenterTop");
        this.controller.GetMainScript().Logout();
    }

    public void OnResendPhoneConfirmationButton() {
        this.controller.GetMainScript().ResendPhoneConfirmationCode();
    }

    public void OnResendEmailConfirmationButton() {
        // After a request is sent, the button and the email field are both locked. They stay
        // locked until UnlockEmailResendButton and MakeEmailInputFieldInteractible are called.
        if(this.emailInputField.text.Length > 0 && Utils.IsValidEmail(this.emailInputField.text)) {
            this.controller.GetMainScript().ResendEmailConfirmation(
            Utils.IsValidEmail(this.emailInputField.text) ? this.emailInputField.text : string.Empty);
            this.resendEmailConfirmationButton.interactable = false;
            this.emailInputField.interactable = false;
            lockEmailResendButton = true;
        }
    }

    public void MakeEmailInputFieldInteractible() {
        this.emailInputField.interactable = true;
    }

    public void OnGetEmailFromFacebookButton() {
        this.controller.GetMainScript().SetEmailFromFacebook(SetEmail);
    }

    public void OnGetFirstNameFromFacebookButton() {
        this.controller.GetMainScript().SetFirstNameFromFacebook(SetFirstname);
    }

    public void OnGetLastNameFromFacebookButton() {
        this.controller.GetMainScript().SetLastNameFromFacebook(SetLastName);
    }

    public void OnConnectWithFacebookButton() {
        this.controller.GetMainScript().ConnectWithFacebook();
    }
    // END OF BUTTON CALLBACKS

    public void SetEmail(string email) {
        this.emailInputField.text = email;
        this.emailInputField.interactable = false;
    }

    public void SetFirstname(string firstName) {
        this.firstNameInputField.text = firstName;
        this.firstNameInputField.interactable = false;
    }

    public void SetLastName(string lastName) {
        this.lastNameInputField.text = lastName;
        this.lastNameInputField.interactable = false;
    }

    /// <summary>
    /// Re-evaluates the resend button on every edit of the email field, so it turns on only once
    /// the text is a valid address and the lock is off.
    /// </summary>
    public void OnEmailChange() {
        this.RefreshResendButton();
    }
}
