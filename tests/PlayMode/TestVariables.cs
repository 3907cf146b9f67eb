/*
 * Supplies NUnit case sources for the UI look tests, each property yielding TestCaseData that
 * names a scene element, sometimes with an expected flag or text, and usually an expected return
 * of true. The private helpers Cases and Returning build one case per name, and Returning also
 * attaches the expected result. GetOptionsLookUser builds the user whose values the options
 * field-value and interactive cases expect to see, so the two must be changed together.
 */
using System.Collections;
using NUnit.Framework;

/// <summary>
/// Case lists and the test account for the PlayMode tests. The account must exist on the server
/// the tests run against.
/// </summary>
public static class TestVariables
{
    /// <summary>
    /// Login name and password for the main menu look tests, which must match an account on the
    /// server under test.
    /// </summary>
    public static string mainMenuLookTestLogin = "tester";
    public static string mainMenuLookTestPassword = "tester123";

    /// <summary>
    /// Each value here is read back by the options cases below: the username and balance as text,
    /// the names and email in input fields, the empty phone number as empty text. Filled fields are
    /// expected locked and the empty phone field editable.
    /// </summary>
    public static User GetOptionsLookUser()
    {
        User user = new User("tester", false);
        user.firstName = "Jan";
        user.lastName = "Kowalski";
        user.email = "jan@example.com";
        user.phoneNumber = string.Empty;
        user.startingBalance = 10000;
        user.hoursTillEmailResend = 24;
        return user;
    }

    /// <summary>
    /// Each case carries one element name and expects the test method to return true.
    /// </summary>
    public static IEnumerable LoginLookTestCases
    {
        get { return Returning(true, "loginInputField", "passwordInputField"); }
    }

    public static IEnumerable MainMenuPermUserLookTestCases
    {
        get { return Cases("playButton", "optionsButton", "exitButton"); }
    }

    /// <summary>
    /// The second argument is the expected interactable state: for these cases only the register
    /// button is expected not to respond.
    /// </summary>
    public static IEnumerable MainMenuPermUserInteractibleLookTestCases
    {
        get
        {
            yield return new TestCaseData("playButton", true);
            yield return new TestCaseData("optionsButton", true);
            yield return new TestCaseData("registerButton", false);
            yield return new TestCaseData("exitButton", true);
        }
    }

    public static IEnumerable OptionsLookTestCases
    {
        get
        {
            return Returning(true, "phoneNumberInputField", "firstNameInputField", "lastNameInputField", "emailInputField",
                "phoneCodeInputField", "resendPhoneConfirmationButton", "resendEmailConfirmationButton",
                "getEmailFromFacebookButton", "getFirstNameFromFacebookButton", "getLastNameFromFacebookButton",
                "connectWithFacebookButton", "languageDropdown");
        }
    }

    // A filled field is locked, an empty one can be edited.
    public static IEnumerable OptionsLookInteractiveTestCases
    {
        // The second argument is the expected interactable state, matched to GetOptionsLookUser:
        // first name, last name and email are filled so locked, the phone is empty so editable.
        // The user's hoursTillEmailResend of 24 is the value RuleTests shows enabling the resend
        // button.
        get
        {
            yield return new TestCaseData("firstNameInputField", false).Returns(true);
            yield return new TestCaseData("lastNameInputField", false).Returns(true);
            yield return new TestCaseData("emailInputField", false).Returns(true);
            yield return new TestCaseData("phoneNumberInputField", true).Returns(true);
            yield return new TestCaseData("connectWithFacebookButton", true).Returns(true);
            yield return new TestCaseData("resendEmailConfirmationButton", true).Returns(true);
        }
    }

    public static IEnumerable OptionsLookFieldValuesTextTestCases
    {
        get
        {
            // The balance of 10000 is expected as plain "10000", without currency formatting.
            yield return new TestCaseData("usernameText", "tester").Returns(true);
            yield return new TestCaseData("startingBalanceValueText", "10000").Returns(true);
        }
    }

    public static IEnumerable OptionsLookFieldValuesInputFieldTestCases
    {
        get
        {
            yield return new TestCaseData("firstNameInputField", "Jan").Returns(true);
            yield return new TestCaseData("lastNameInputField", "Kowalski").Returns(true);
            yield return new TestCaseData("emailInputField", "jan@example.com").Returns(true);
            yield return new TestCaseData("phoneNumberInputField", string.Empty).Returns(true);
        }
    }

    public static IEnumerable RegisterLookTestCases
    {
        get
        {
            return Returning(true, "registerUsernameText", "registerPasswordText", "registerConfirmPasswordText",
                "registerToggle", "registerConfirmButton");
        }
    }

    public static IEnumerable RegisterLookInteractibleTestCases
    {
        // Returns the same cases as RegisterLookTestCases, so editing that list changes both
        // tests.
        get { return RegisterLookTestCases; }
    }

    /// <summary>
    /// Cases carry only the name and no expected result.
    /// </summary>
    private static IEnumerable Cases(params string[] names)
    {
        foreach (string name in names)
        {
            yield return new TestCaseData(name);
        }
    }

    /// <summary>
    /// Iterator: each enumeration builds fresh TestCaseData objects, one per name, all expecting
    /// the same result.
    /// </summary>
    private static IEnumerable Returning(bool result, params string[] names)
    {
        foreach (string name in names)
        {
            yield return new TestCaseData(name).Returns(result);
        }
    }
}
