/*
 * End-to-end tests for the game client, each covering one player-facing job against the shared
 * server. A test presses screen-controller buttons, writes into their fields (private ones through
 * Field) and waits with Until for the expected screen, game state or text. Several tests reload
 * main_scene with clearPrefs false to check that a saved session signs the same user in again.
 * Tests that change process-wide state undo it in finally; that state includes an environment
 * variable, Config values, the current culture, a file or an extra server.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using Microsoft.AspNetCore.Builder;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One test a job, from the start against the server stand-in.
/// </summary>
public class JobTests : GameTest
{
    [Test]
    public void StartShowsTheLoginChoiceThenRestoresTheSavedSession()
    {
        // This test starts from loading_scene rather than SetUp's main_scene. The login choice
        // counts only once the welcome canvas is hidden.
        Load("loading_scene");
        Until(() => controller.CurrentScreen == ScreenType.LoginSelectScreen && !controller.welcomeCanvas.activeSelf);
        Assert.False(controller.popupWindow.windowPanel.activeSelf);
        string name = Register();

        // Dropping the connection and reloading with clearPrefs false keeps Register's saved
        // session, so the new scene must sign the same user in without any input.
        main.connection.Disconnect();
        Load("main_scene", false);
        OnMainMenu();
        Assert.AreEqual(name, main.currentUser.username);
    }

    [Test]
    public void GuestGetsATrialAccountAndRegisterInsteadOfOptions()
    {
        PlayAsGuest();
        Assert.True(main.currentUser.isTrialUser);
        Assert.True(controller.menuScreenController.registerButton.gameObject.activeSelf);
        Assert.False(controller.menuScreenController.optionsButton.gameObject.activeSelf);
    }

    [Test]
    public void LoginWithNameAndPasswordSavesTheSession()
    {
        string name = Register();
        Logout();

        controller.loginSelectScreenController.OnFxGameAccoutLoginButton();
        // Both fields are private to the login controller, so they are read by reflection.
        InputField login = Field<InputField>(controller.loginScreenController, "loginInputField");
        InputField password = Field<InputField>(controller.loginScreenController, "passwordInputField");
        login.text = name;
        password.text = "wrong-password";
        controller.loginScreenController.OnLoginButton();
        // A failed login is reported in the password field's placeholder, which is a Graphic and
        // must be cast to Text.
        Until(() => ((Text)password.placeholder).text == "Wrong login or password");

        login.text = name;
        password.text = "secret1";
        controller.loginScreenController.OnLoginButton();
        OnMainMenu();
        // The saved session id is derived from the name and password.
        // SigningInElsewhereKicksTheOlderConnection builds the same value to sign in from a second
        // socket.
        Assert.AreEqual(Utils.GenerateSessionID(name, "secret1"), PlayerPrefs.GetString("sessionId"));
    }

    [Test]
    public void RegisterRefusesATakenNameAndCarriesTheGuestScore()
    {
        string taken = Register();
        Logout();
        PlayAsGuest();
        // A positive gameId in the result state means the guest has been through a round. Profit
        // is then set by hand, so the carried score is a known 123.
        Until(() => main.currentGameState == GameState.result && main.gameId > 0);
        main.gameScript.profit = 123f;

        controller.menuScreenController.OnRegisterButtonClick();
        RegisterScreenController register = controller.registerScreenController;
        register.registerUsernameText.text = taken;
        register.registerPasswordText.text = register.registerConfirmPasswordText.text = "secret1";
        register.registerToggle.isOn = true;
        register.OnRegisterConfirm();
        Until(() => ((Text)register.registerUsernameText.placeholder).text == "Username already taken");

        string name = Register();
        main.connection.send.Ranking();
        Until(() => main.ranking != null && main.ranking.data.Any(r => r.user == name && r.score == 123f));
    }

    [Test]
    public void FacebookRegistersAnUnlinkedProfileAndSignsInALinkedOne()
    {
        string profile = Path.Combine(TestContext.CurrentContext.WorkDirectory, "facebook-profile.json");
        File.WriteAllText(profile, "{\"id\":\"" + Guid.NewGuid().ToString("N") + "\",\"name\":\"Jan Kowalski\",\"first_name\":\"Jan\",\"last_name\":\"Kowalski\",\"email\":\"" + NewName() + "@example.com\"}");
        // The random id and email make a profile the server has not seen, so the first login leads
        // to registration. Finally clears the variable so later tests don't see it.
        Environment.SetEnvironmentVariable("FACEBOOK_PROFILE", profile);
        try
        {
            controller.loginSelectScreenController.OnFacebookLoginButton();
            Until(() => controller.CurrentScreen == ScreenType.RegisterScreen);
            RegisterScreenController register = controller.registerScreenController;
            // The username is prefilled from the profile's first and last names joined by an
            // underscore, and no password field is shown.
            Assert.AreEqual("Jan_Kowalski", register.registerUsernameText.text);
            Assert.False(register.registerPasswordText.gameObject.activeSelf);
            register.registerUsernameText.text = NewName();
            register.OnRegisterConfirm();
            OnMainMenu();
            Until(() => main.currentUser.firstName == "Jan" && main.currentUser.lastName == "Kowalski");

            string name = main.currentUser.username;
            Logout();
            // The profile is now linked, so the same button leads straight to the menu as the same
            // user.
            controller.loginSelectScreenController.OnFacebookLoginButton();
            OnMainMenu();
            Assert.AreEqual(name, main.currentUser.username);

            main.connection.Disconnect();
            Load("main_scene", false);
            OnMainMenu();
            Assert.AreEqual(name, main.currentUser.username);
        }
        finally
        {
            Environment.SetEnvironmentVariable("FACEBOOK_PROFILE", null);
        }
    }

    [Test]
    public void RoundShowsTheChartTakesOrdersAndSendsTheResult()
    {
        PlayAsGuest();
        // Play pressed during warmup shows the ranking canvas. The game canvas appears once the
        // round starts.
        Until(() => main.currentGameState == GameState.warmup);
        controller.menuScreenController.OnPlayButtonClick();
        Assert.True(controller.rankingCanvas.activeSelf);

        Until(() => controller.gameCanvas.activeSelf);
        LineRenderer chart = main.gameScript.plotScript.GetComponent<LineRenderer>();
        Until(() => chart.positionCount > 0);
        Assert.That(int.Parse(controller.timerSmallText.text), Is.InRange(1, 3));
        controller.gameScreenController.OnBuyButton();
        controller.gameScreenController.OnSellButton();
        // FindObjectsOfType lists components of active objects in creation order, so index 0 is
        // the first OrderController alive. Its value text fills in on a later frame.
        OrderController order = (OrderController)UnityEngine.Object.FindObjectsOfType(typeof(OrderController))[0];
        Until(() => order.value.text.Length > 0);
        Assert.AreEqual(Utils.CurrencyFormat(main.currentBalance), controller.gameScreenController.currentBalanceText.text);
        order.OnButtonClick();
        Until(() => main.gameScript.orders.Count == 1);

        Until(() => controller.scoreCanvas.activeSelf);
        // The result screen must show the round's profit with open orders cleared. The score must
        // reach the ranking under guest_ plus the guest's username.
        Assert.AreEqual(Utils.CurrencyFormat(main.gameScript.profit), controller.resultScreenController.resultText.text);
        Assert.AreEqual(0, main.gameScript.orders.Count);
        Until(() => main.ranking != null && main.ranking.data.Any(r => r.user == "guest_" + main.currentUser.username));
    }

    [Test]
    public void RankingShowsTheOwnRankAndChatGoesThroughTheKeyboard()
    {
        string name = Register();
        // A result of 50 is sent straight over the connection, so the new user reaches the ranking
        // without playing a round.
        main.connection.send.Result(50f);
        Until(() => main.currentGameState != GameState.game);
        controller.menuScreenController.OnPlayButtonClick();
        Until(() => main.ranking != null && main.ranking.data.Any(r => r.user == name));
        StringAssert.StartsWith("Your rank: ", Field<Text>(controller.rankingScreenController, "playerPosition").text);

        controller.rankingScreenController.OnSendMessageButton();
        // The send button opens the on-screen keyboard. Text submitted through
        // TouchScreenKeyboard.Current must appear in the chat prefixed with the sender's name.
        TouchScreenKeyboard.Current.Submit("hello all");
        Until(() => controller.rankingScreenController.chatContent.text.Contains(name + ": hello all"));
    }

    [Test]
    public void OptionsSaveLocksTheFilledFieldsAndChangeTheLanguage()
    {
        Register();
        controller.menuScreenController.OnOptionsButtonClick();
        OptionsScreenController options = controller.optionsScreenController;
        Assert.True(options.firstNameInputField.interactable);
        // Before the first save the fields are editable. After saving and reopening, the filled
        // fields are locked, and resending the email confirmation disables its button.
        options.firstNameInputField.text = "Ann";
        options.lastNameInputField.text = "Smith";
        options.emailInputField.text = NewName() + "@example.com";
        options.phoneNumberInputField.text = "600100200";
        options.OnSaveButton();
        Until(() => main.currentUser.firstName == "Ann" && main.currentUser.phoneNumber == "600100200");

        controller.menuScreenController.OnOptionsButtonClick();
        Assert.False(options.firstNameInputField.interactable);
        Assert.False(options.emailInputField.interactable);
        Assert.True(options.resendEmailConfirmationButton.interactable);
        options.OnResendEmailConfirmationButton();
        Assert.False(options.resendEmailConfirmationButton.interactable);

        // A value of 1 is kept only if the dropdown holds at least two options; otherwise it is
        // clamped. OnLanguageChange must relabel the menu at once.
        options.languageDropdown.value = 1;
        options.OnLanguageChange();
        Assert.AreEqual("Graj", controller.localizationController.mainMenuPlay.text);
        options.OnLogoutButton();
        Until(() => controller.CurrentScreen == ScreenType.LoginSelectScreen);
        Assert.False(PlayerPrefs.HasKey("sessionId"));
    }

    [Test]
    public void MessagesOfTheDayScrollInTheInfoBar()
    {
        Text bar = controller.infoBarController.contentText;
        Until(() => bar.text.Contains("Welcome to the forex game!"));
        float start = bar.rectTransform.anchoredPosition.x;
        Until(() => bar.rectTransform.anchoredPosition.x < start - 5);
    }

    [Test]
    public void RewardedAdGivesBalanceUntilItsTimeEnds()
    {
        Register();
        float balance = main.currentUser.startingBalance;
        Until(() => main.currentGameState == GameState.game);
        controller.menuScreenController.OnPlayButtonClick();
        Until(() => controller.scoreCanvas.activeSelf);

        controller.resultScreenController.OnWatchAnAddButtonClick();
        // The bonus is added to startingBalance at once, and the countdown starts just under an
        // hour, so its minutes read 59.
        Assert.AreEqual(balance + Config.rewardedAdBalance, main.currentUser.startingBalance);
        Text countdown = Field<Text>(controller.resultScreenController, "watchAnAdText");
        Until(() => countdown.text.StartsWith("Time till ad bonus ends: 59:"));

        // The stored ad time is kept as DateTime ticks. Backdating it to rewardedAdResetHours ago
        // plus one second makes the bonus expire about a second later, after which the balance and
        // the prompt must come back.
        PlayerPrefs.SetString("lastRewardedAdTime", DateTime.UtcNow.AddHours(-Config.rewardedAdResetHours).AddSeconds(1).Ticks.ToString());
        Until(() => main.currentUser.startingBalance == balance);
        Assert.AreEqual("Watch an ad to have extra money for an hour.", countdown.text);
    }

    [Test]
    public void LostConnectionRetriesUntilTheServerIsBack()
    {
        // This test stops a server, so it uses its own one. The shared address and reconnectOffset
        // are swapped in here and restored in finally.
        WebApplication own = TestServer.Start();
        string address = Config.serverAddress;
        float offset = Config.reconnectOffset;
        Config.serverAddress = TestServer.Address(own);
        Config.reconnectOffset = 0.2f;
        try
        {
            main.connection.Disconnect();
            OpenGame();
            PlayAsGuest();
            main.Kick(new Kick());
            Until(() => main.connection.IsConnected());
            Engine.Step();
            own.StopAsync().Wait();
            GameObject wifi = Field<GameObject>(controller.loadingScreenController, "wifiAnimation");
            Until(() => controller.loadingScreenController.IsActive() && wifi.activeSelf);
            Assert.AreEqual("Attempting to reconnect.", Field<Text>(controller.loadingScreenController, "actionText").text);

            // Restarting on the port taken from Config.serverAddress puts the server back at the
            // address the client keeps retrying.
            own = TestServer.Start(new Uri(Config.serverAddress).Port);
            Until(() => main.connection.IsConnected() && !controller.loadingScreenController.IsActive());
            Until(() => controller.CurrentScreen == ScreenType.LoginSelectScreen);

            main.currentStateTime = -100;
            Engine.Pause(true);
            Engine.Pause(false);
            Until(() => main.currentStateTime > 0);
        }
        finally
        {
            // By now own is the restarted server, or the first one if the test failed before the
            // restart.
            own.StopAsync().Wait();
            Config.serverAddress = address;
            Config.reconnectOffset = offset;
        }
    }

    [Test]
    public void SigningInElsewhereKicksTheOlderConnection()
    {
        string name = Register();
        using (ClientWebSocket other = new ClientWebSocket())
        {
            other.ConnectAsync(new Uri(Config.serverAddress), default).Wait();
            // A second raw socket sends a user frame with the session id Register saved, so the
            // same account is signed in twice. The game's older connection must fall back to the
            // login choice with no user.
            string frame = JsonUtility.ToJson(new UserMessage() { type = "user", username = name, sessionId = Utils.GenerateSessionID(name, "secret1") });
            other.SendAsync(Encoding.UTF8.GetBytes(frame), WebSocketMessageType.Text, true, default).Wait();
            Until(() => controller.CurrentScreen == ScreenType.LoginSelectScreen);
        }
        Assert.Null(main.currentUser);
    }

    [Test]
    public void ExitDisconnectsAndQuits()
    {
        controller.menuScreenController.OnExitButtonClick();
        // Exit marks the engine as quitting at once. The disconnect takes frames, so Until waits
        // for it.
        Assert.True(Engine.IsQuitting);
        Until(() => !main.connection.IsConnected());
    }

    [Test]
    public void GeneratedPlotFileIsReadBack()
    {
        // 20 points are written to Resources/900.txt and read back as 60 floats, three per point.
        // Finally removes the file.
        PlotPointArrayManager.GenerateAndSavePoints(20, 900);
        try
        {
            float[] points = PlotPointArrayManager.GetPointsFromFile(900);
            Assert.AreEqual(60, points.Length);
            Assert.AreEqual(points[1] / points[2], points[0], 1e-5);
        }
        finally
        {
            File.Delete(Path.Combine(Application.dataPath, "Resources", "900.txt"));
        }
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Under pl-PL the decimal separator is a comma. Reading file 1 as 1800 floats shows the
        // parsing does not follow the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("pl-PL");
        try
        {
            Assert.AreEqual(1800, PlotPointArrayManager.GetPointsFromFile(1).Length);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        // Steps of 1 come half the time, 2 a quarter, and so on; the largest, 13, about 3 %.
        float[] walk = PlotPointArrayManager.GeneratePoints(3000);
        // j runs from 1 to 2999 and compares the second float of point j with that of point j-1;
        // for example, j = 1 compares walk[4] with walk[1]. Only differences above 12 × 0.00123
        // count, so about 3 % of 2999, near 90, is expected against the bound of 300.
        Assert.That(Enumerable.Range(1, 2999).Count(j => Math.Abs(walk[j * 3 + 1] - walk[j * 3 - 2]) > 12 * 0.00123f), Is.LessThan(300));
    }
}
