/*
 * Drives a login screen: it checks the login and password fields, writes hints into their
 * placeholders when either is empty, and passes filled-in credentials to the main script obtained
 * through controller. Show activates the canvas, plays the entry animation and marks this screen
 * as current. Hide clears both fields and picks an exit animation by its flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginScreenController : MonoBehaviour
{
    [SerializeField]
    InputField loginInputField;

    [SerializeField]
    InputField passwordInputField;

    public Text versionText;
    public Controller controller;

    [SerializeField]
    GameObject canvas;

    [SerializeField]
    Animator animator;

    public void SetVersion(string versionText)
    {
        this.versionText.text = "Version " + versionText + ".";
    }

    public void ClearAllLoginFields()
    {
        loginInputField.text = string.Empty;
        passwordInputField.text = string.Empty;
    }

    public void ClearPasswordField()
    {
        passwordInputField.text = string.Empty;
    }

    public void OnLoginButton()
    {
        // Both checks run on every click, so an empty login and an empty password each get their
        // own hint at once.
        if (loginInputField.text.Length == 0)
        {
            loginInputField.placeholder.GetComponent<Text>().text = "Login is empty";
        }

        if (passwordInputField.text.Length == 0)
        {
            passwordInputField.placeholder.GetComponent<Text>().text = "Password is empty";
        }
        else if (loginInputField.text.Length > 0)
        {
            controller.GetMainScript().Login(loginInputField.text, passwordInputField.text, false);
        }
    }

    public void OnRegisterButtonClick()
    {
        animator.Play("LoginCenterLeft");
        controller.GetMainScript().Register();
    }

    // Change screen

    public void Show()
    {
        canvas.SetActive(true);
        animator.Play("LoginRightCenter");
        controller.CurrentScreen = ScreenType.AccountLogin;
        // Hints left from an earlier attempt are cleared each time the screen is shown.
        loginInputField.placeholder.GetComponent<Text>().text = string.Empty;
        passwordInputField.placeholder.GetComponent<Text>().text = string.Empty;
        controller.logoGO.SetActive(true);
    }

    public void Hide(bool goToMainMenu = false)
    {
        ClearAllLoginFields();

        if (goToMainMenu)
        {
            animator.Play("LoginCenterDown");
        }
        else
        {
            animator.Play("LoginCenterRight");
        }
    }

    public bool IsShown()
    {
        return canvas.activeSelf;
    }

    public void ShowPasswordMissmatch()
    {
        passwordInputField.placeholder.GetComponent<Text>().text = "Wrong login or password";
    }
}
