/*
 * Chooses the UI language at startup and fills every on-screen label with the text for that
 * language. Start reads the saved "locale" from PlayerPrefs, or falls back to the first name from
 * Utils.GetLocaleNames, and passes it to Utils.SetLocale. Start only selects the locale; the
 * labels change only when UpdateLanguage runs, which MainScript.SetLanguage calls after saving a
 * new choice. Each serialized Text field must be assigned in the Inspector, since UpdateLanguage
 * writes to all of them without checks.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationController : MonoBehaviour
{
	// LOGIN SCREEN
	[Header("Login Screen")]
	public	Text	username;
	public	Text	password;
	public	Text	loginButtonText;
	public	Text	registerButtonText;
	public	Text	playAsGuestButtonText;

	// FILL DATA SCREEN
	[Header("Fill Data Screen")]
	public	Text	fillDataText;
	public	Text	fillDataButtonText;

	// TRIAL USER SCREEN
	[Header("Trial user Screen")]
	public	Text	trialUserText;
	public	Text	trialUserButtonText;

	// REGISTER SCREEN
	[Header("Register Screen")]
	public	Text	registerUsername;
	public	Text	registerPassword;
	public	Text	registerConfirmPassword;
	public	Text	registerToggleText;
	public	Text	registerConfirmButton;

	// GAME SCREEN
	[Header("Game Screen")]
	public	Text	gameSellButton;
	public	Text	gameBuyButton;

	// SCORE SCREEN
	[Header("Score Screen")]
	public	Text	scoreTimeout;

	// RANKING SCREEN
	[Header("Ranking Screen")]
	public	Text	rankingSend;

	// OPTIONS SCREEN
	[Header("Options Screen")]
	public	Text	optionsStartingBalanceText;
	public	Text	optionsGetMoreBlanceText;
	public	Text	optionsFirstNameText;
	public	Text	optionsLastNameText;
	public	Text	optionsPhoneText;
	public	Text	optionsPhoneCodeText;
	public	Text	optionsEmailText;
	public	Text	optionsResendPhoneConfirmationText;
	public	Text	optionsResendEmailConfirmationText;
	public	Text	optionsLogoutText;
	public	Text	optionsSaveText;

	// MENU SCREEN
	[Header("Menu Screen")]
	public	Text	mainMenuPlay;
	public	Text	mainMenuRegister;
	public	Text	mainMenuOptions;
	public	Text	mainMenuExit;

	private void Start()
	{
		// Both branches below overwrite this value, so a stored locale always wins and the first
		// listed locale is used otherwise.
		string locale = "EN_gb";
		if (PlayerPrefs.HasKey("locale"))
		{
			locale = PlayerPrefs.GetString("locale");
		}
		else
		{
			// On a first launch nothing is written back to PlayerPrefs, so the choice is made
			// again on every start until SetLanguage saves one.
			locale = Utils.GetLocaleNames()[0];
		}
		Utils.SetLocale(locale);
	}

	/// <summary>
	/// Copies the string for each key into its label. Some keys are shared: "registerButton" fills
	/// the login, trial-user, register-confirm and main-menu buttons, and "username" and "password"
	/// fill both the login and register screens. A new label needs a field here and a matching key
	/// in the locale data.
	/// </summary>
	public void UpdateLanguage()
	{
		username.text = Utils.GetLocaleString("username");
		password.text = Utils.GetLocaleString("password");
		loginButtonText.text = Utils.GetLocaleString("loginButton");
		registerButtonText.text = Utils.GetLocaleString("registerButton");
		playAsGuestButtonText.text = Utils.GetLocaleString("playAsGuestButton");

		fillDataText.text = Utils.GetLocaleString("fillData");
		fillDataButtonText.text = Utils.GetLocaleString("fillDataButton");

		// The trial-user prompt uses the "registerText" key, not a key of its own.
		trialUserText.text = Utils.GetLocaleString("registerText");
		trialUserButtonText.text = Utils.GetLocaleString("registerButton");

		registerUsername.text = Utils.GetLocaleString("username");
		registerPassword.text = Utils.GetLocaleString("password");
		registerConfirmPassword.text = Utils.GetLocaleString("confirmPassword");
		registerToggleText.text = Utils.GetLocaleString("tocToggleText");
		registerConfirmButton.text = Utils.GetLocaleString("registerButton");

		gameSellButton.text = Utils.GetLocaleString("sell");
		gameBuyButton.text = Utils.GetLocaleString("buy");

		scoreTimeout.text = Utils.GetLocaleString("timeout");

		rankingSend.text = Utils.GetLocaleString("send");

		optionsStartingBalanceText.text = Utils.GetLocaleString("startingBalance");
		optionsGetMoreBlanceText.text = Utils.GetLocaleString("getMoreBalance");
		optionsFirstNameText.text = Utils.GetLocaleString("firstName");
		optionsLastNameText.text = Utils.GetLocaleString("lastName");
		optionsPhoneText.text = Utils.GetLocaleString("phoneNumber");
		optionsPhoneCodeText.text = Utils.GetLocaleString("phoneCode");
		optionsEmailText.text = Utils.GetLocaleString("email");
		optionsResendPhoneConfirmationText.text = Utils.GetLocaleString("resendPhoneConfirmation");
		optionsResendEmailConfirmationText.text = Utils.GetLocaleString("resendEmailConfirmation");
		optionsLogoutText.text = Utils.GetLocaleString("logout");
		optionsSaveText.text = Utils.GetLocaleString("save");

		mainMenuPlay.text = Utils.GetLocaleString("play");
		mainMenuRegister.text = Utils.GetLocaleString("registerButton");
		mainMenuOptions.text = Utils.GetLocaleString("options");
		mainMenuExit.text = Utils.GetLocaleString("exit");
	}
}
