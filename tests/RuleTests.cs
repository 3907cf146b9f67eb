/*
 * Exercises the game's rules through the scene's components reached via GameTest members such as
 * main and controller. The SetUp gives each test a fresh user with a 10000 balance and fixed
 * prices, and PriceTo moves the price and runs UpdateTransactions, after which the tests read
 * profits, balance, button state, loss marks and forced closes. Other tests drive the register,
 * login, options and ranking screens, feed canned version answers, apply settings with a
 * rewarded-ad time and check state timing. UtilsAndTransactionsTests needs no scene and checks the
 * helpers and id-matched completion of requests.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rules the jobs rest on, through the scene's own components.
/// </summary>
public class RuleTests : GameTest
{
    GameScript game;
    PlotScript plot;

    /// <summary>
    /// Runs before each test. The tests below treat currentUsd (3.1) as the profit per 0.0001 move
    /// of currentEurUsd.
    /// </summary>
    [SetUp]
    public void Trade()
    {
        game = main.gameScript;
        plot = game.plotScript;
        main.currentUser = new User("trader", false) { startingBalance = 10000 };
        plot.currentEurUsd = 1.35f;
        plot.currentEur = 4.2f;
        plot.currentUsd = 3.1f;
    }

    /// <summary>
    /// Setting the price alone changes nothing the tests read; the UpdateTransactions call is what
    /// recomputes orders and screen state.
    /// </summary>
    void PriceTo(float price)
    {
        plot.currentEurUsd = price;
        game.UpdateTransactions();
    }

    [Test]
    public void BalanceCountsOpenProfitsAndClosedOnes()
    {
        game.OnBuy();
        game.OnSell();
        PriceTo(1.351f);
        // A 0.001 move is 10 steps of 0.0001, times 3.1 gives 31: the buy gains it and the sell
        // loses it.
        Assert.AreEqual(31f, game.orders[0].profit, 0.1f);
        Assert.AreEqual(-31f, game.orders[1].profit, 0.1f);

        // After the update the closed buy is expected gone from orders with its 31 moved into
        // game.profit; the open sell at 1.352 is 20 steps down, 20 × -3.1 = -62, so balance is
        // 10000 + 31 - 62.
        game.orders[0].closed = true;
        PriceTo(1.352f);
        Assert.AreEqual(1, game.orders.Count);
        Assert.AreEqual(31f, game.profit, 0.1f);
        Assert.AreEqual(10000f + 31f - 62f, main.currentBalance, 0.2f);
        Assert.AreEqual(Utils.CurrencyFormat(main.currentBalance), controller.gameScreenController.currentBalanceText.text);

        // EndGame is expected to close every open order into profit: 31 from the first buy, -62
        // from the sell, 0 from the buy just opened at the current price.
        game.OnBuy();
        game.EndGame();
        Assert.AreEqual(0, game.orders.Count);
        Assert.AreEqual(31f - 62f, game.profit, 0.2f);
    }

    [Test]
    public void MarginOfOneMoreOrderAboveTheBalanceBlocksNewOrders()
    {
        // One buy still leaves room for another; after the second the tests expect both buttons
        // disabled, and even the button command must add no third order.
        game.OnBuy();
        PriceTo(1.35f);
        Assert.True(controller.gameScreenController.buyButton.interactable);
        game.OnBuy();
        PriceTo(1.35f);
        Assert.False(controller.gameScreenController.buyButton.interactable);
        Assert.False(controller.gameScreenController.sellButton.interactable);
        Commands.Run("GameScreenController.OnBuyButton");
        Assert.AreEqual(2, game.orders.Count);
    }

    [Test]
    public void LowBalanceMarksThenForceClosesTheWorstLoser()
    {
        // Buys at 1.35 and 1.40; at 1.27823 the losses are about 717.7 × 3.1 ≈ 2225 and 1217.7 ×
        // 3.1 ≈ 3775, leaving about 4000, 0.48 of 8400, so the worse order is only marked with its
        // loss color.
        game.OnBuy();
        plot.currentEurUsd = 1.40f;
        game.OnBuy();
        OrderController worst = game.orders[1].orderController;
        Image mark = Field<Image>(worst, "image");

        PriceTo(1.27823f);
        Assert.That(main.currentBalance / 8400f, Is.InRange(0.3f, 0.6f));
        Assert.AreEqual(worst.lossColor, mark.color);
        Assert.False(game.orders.Any(o => o.closed));

        // At 1.24597 the losses reach about 3225 + 4775, leaving about 2000; the worse order is
        // expected closed, then removed on the next update with its loss of (1.24597 - 1.40) /
        // 0.0001 × 3.1 ≈ -4775 in game.profit.
        PriceTo(1.24597f);
        Assert.True(game.orders[1].closed);
        PriceTo(1.24597f);
        Assert.AreEqual(1, game.orders.Count);
        Assert.AreEqual((1.24597f - 1.40f) / 0.0001f * 3.1f, game.profit, 1f);
    }

    /// <summary>
    /// Completes a Transaction locally with a canned JSON reply, so updater.OnVersionConfirm runs
    /// without a request; force selects the forceUpdate value.
    /// </summary>
    void VersionAnswer(bool force)
    {
        new Transaction(new VersionOut(), main.updater.OnVersionConfirm).Complete("{\"currentVersion\":\"9.9.9\",\"forceUpdate\":" + (force ? "true" : "false") + "}");
    }

    [Test]
    public void PlotJoinedAfterItsLastPointStopsThere()
    {
        // Error output is captured so any IndexOutOfRange text written while the plot runs can be
        // checked, and restored in finally so later tests keep it even if the wait throws.
        System.IO.TextWriter stderr = System.Console.Error;
        System.IO.StringWriter errors = new System.IO.StringWriter();
        System.Console.SetError(errors);
        try
        {
            main.gameTime = 60;
            // Joining at 61 with a game time of 60 puts the start past the last point; the test
            // waits until the plot's isRunning field turns false.
            game.OnGameStart(1, 61);
            Until(() => !Field<bool>(plot, "isRunning"));
        }
        finally
        {
            System.Console.SetError(stderr);
        }
        Assert.That(errors.ToString(), Does.Not.Contain("IndexOutOfRange"));
    }

    [Test]
    public void OptionalUpdateIsOfferedOnANewVersionThenAfterThreeLaunchesWithoutIt()
    {
        GameObject popup = controller.popupWindow.windowPanel;
        // The popup is hidden before each answer so activeSelf reflects only that answer; the
        // expected pattern is offered, skipped three times, offered again on the fifth.
        bool[] offered = Enumerable.Range(0, 5).Select(i =>
        {
            popup.SetActive(false);
            VersionAnswer(false);
            return popup.activeSelf;
        }).ToArray();
        CollectionAssert.AreEqual(new[] { true, false, false, false, true }, offered);

        // A forced answer is expected to show the popup without a cancel button, and OK must leave
        // the update screen active.
        popup.SetActive(false);
        controller.updateScreenController.canvas.SetActive(true);
        VersionAnswer(true);
        Assert.True(popup.activeSelf);
        Assert.False(controller.popupWindow.cancelButton.gameObject.activeSelf);
        controller.popupWindow.OnOk();
        Assert.True(controller.updateScreenController.canvas.activeSelf);
    }

    [Test]
    public void RegisterChecksNameLengthPasswordsAndTerms()
    {
        RegisterScreenController register = controller.registerScreenController;
        register.Show();
        register.ClearRegisterFields();
        Assert.False(register.AreAllFieldsCorrect());
        Assert.AreEqual("More than 3 characters", ((Text)register.registerUsernameText.placeholder).text);

        // A three-letter name is rejected, as are mismatched passwords, and the unticked terms
        // toggle is expected tinted (1, 0.7, 0.7).
        register.registerUsernameText.text = "abc";
        register.registerPasswordText.text = "secret1";
        register.registerConfirmPasswordText.text = "secret2";
        Assert.False(register.AreAllFieldsCorrect());
        Assert.AreEqual("Username is to short.", ((Text)register.registerUsernameText.placeholder).text);
        Assert.AreEqual("Password mismatch.", ((Text)register.registerConfirmPasswordText.placeholder).text);
        Assert.AreEqual(new Color(1, 0.7f, 0.7f, 1), register.registerToggle.targetGraphic.color);

        // Even with a four-letter name, matching passwords and the toggle on, the form is expected
        // to fail and the password field to be emptied.
        register.registerUsernameText.text = "abcd";
        register.registerPasswordText.text = register.registerConfirmPasswordText.text = "12345";
        register.registerToggle.isOn = true;
        Assert.False(register.AreAllFieldsCorrect());
        Assert.AreEqual(string.Empty, register.registerPasswordText.text);

        register.Show("abcd", "facebook-id");
        Assert.True(register.AreAllFieldsCorrect());
    }

    [Test]
    public void LoginAsksForBothFieldsBeforeSigningIn()
    {
        InputField login = Field<InputField>(controller.loginScreenController, "loginInputField");
        InputField password = Field<InputField>(controller.loginScreenController, "passwordInputField");
        // With both fields empty each placeholder names its field; after Show, filling only the
        // password must clear its message, keep the login one and start no loading screen.
        controller.loginScreenController.OnLoginButton();
        Assert.AreEqual("Login is empty", ((Text)login.placeholder).text);
        Assert.AreEqual("Password is empty", ((Text)password.placeholder).text);

        controller.loginScreenController.Show();
        password.text = "secret1";
        controller.loginScreenController.OnLoginButton();
        Assert.AreEqual("Login is empty", ((Text)login.placeholder).text);
        Assert.AreEqual(string.Empty, ((Text)password.placeholder).text);
        Assert.False(controller.loadingScreenController.IsActive());
    }

    [Test]
    public void OptionsLockFilledConfirmedAndFacebookFields()
    {
        OptionsScreenController options = controller.optionsScreenController;
        // A set first name, confirmed phone and connected Facebook are each expected to lock their
        // controls, while the empty last name stays editable.
        options.Show(new User("a", false) { firstName = "Ann", email = "ann@example.com", phoneConfirmed = true, facebookConnected = true, hoursTillEmailResend = 30 });
        Assert.False(options.firstNameInputField.interactable);
        Assert.True(options.lastNameInputField.interactable);
        Assert.False(options.phoneNumberInputField.interactable);
        Assert.False(options.phoneCodeInputField.interactable);
        Assert.False(options.resendPhoneConfirmationButton.interactable);
        Assert.False(options.connectWithFacebookButton.interactable);
        Assert.False(options.resendEmailConfirmationButton.interactable);

        // Email resend is expected locked at 23.5 hours, enabled at 24, and locked again once
        // OnEmailChange sees an invalid address.
        options.Show(new User("b", false) { email = "b@example.com", hoursTillEmailResend = 23.5 });
        Assert.False(options.resendEmailConfirmationButton.interactable);
        options.Show(new User("b", false) { email = "b@example.com", hoursTillEmailResend = 24 });
        Assert.True(options.resendEmailConfirmationButton.interactable);
        options.emailInputField.text = "not-an-email";
        options.OnEmailChange();
        Assert.False(options.resendEmailConfirmationButton.interactable);
    }

    [Test]
    public void GuestsAndUnrankedPlayersCannotSendMessages()
    {
        RankingScreenController ranking = controller.rankingScreenController;
        // For a trial player and then an unranked one, sending a message must open no keyboard and
        // only show the matching tip.
        ranking.Show(true);
        ranking.UpdateRanking(new RankingIn() { title = "Ranking", data = new RankingIn.Record[0] }, -1);
        ranking.OnSendMessageButton();
        Assert.Null(TouchScreenKeyboard.Current);
        Assert.AreEqual("Trial players cannot send messages. :(", ranking.tipText.text);

        ranking.Show(false);
        ranking.Hide();
        ranking.OnSendMessageButton();
        Assert.Null(TouchScreenKeyboard.Current);
        Assert.AreEqual("Unranked players cannot send messages. :(", ranking.tipText.text);
    }

    [Test]
    public void AdBonusIsAddedOnlyWithinItsHoursOfTheReward()
    {
        // The reward time is stored as UTC ticks; the expected balance follows
        // Config.rewardedAdResetHours, so the bonus applies at 0.5 hours ago and not at 24.5 while
        // the limit lies between them.
        foreach (double hoursAgo in new[] { 0.5, 24.5 })
        {
            PlayerPrefs.SetString("lastRewardedAdTime", System.DateTime.UtcNow.AddHours(-hoursAgo).Ticks.ToString());
            main.SetSettings(new Settings() { balance = 10000 });
            Assert.AreEqual(hoursAgo < Config.rewardedAdResetHours ? 10000 + Config.rewardedAdBalance : 10000, main.currentUser.startingBalance);
        }
    }

    [Test]
    public void StateTimeCountsDownToTheNextStateAndResultIncludesWarmup()
    {
        main.warmupTime = 10;
        main.gameTime = 60;
        main.resultTime = 5;
        // In the game state 5 seconds in, 60 - 5 = 55 remain and show on the large timer; Until
        // waits for the countdown to reach 54.
        main.SetState(new CurrentState() { state = GameState.game, game_id = 7, time = 5 });
        Assert.AreEqual(55, main.currentStateTime);
        Assert.AreEqual("55", controller.timerLargeText.text);
        Until(() => main.currentStateTime == 54, 3);

        // In the result state 2 seconds in, 5 - 2 = 3 remain, plus the 10-second warmup gives 13.
        main.SetState(new CurrentState() { state = GameState.result, game_id = 7, time = 2 });
        Assert.AreEqual(13, main.currentStateTime);
    }
}

public class UtilsAndTransactionsTests
{
    [Test]
    public void SessionIdsFollowNameAndPasswordAndEmailsAreChecked()
    {
        // Session ids depend on both name and password; an address without a dotted domain or an
        // empty one is rejected; negative amounts format with the minus before the dollar sign,
        // thousands separators and two decimals.
        Assert.AreEqual(Utils.GenerateSessionID("alice", "secret1"), Utils.GenerateSessionID("alice", "secret1"));
        Assert.AreNotEqual(Utils.GenerateSessionID("alice", "secret1"), Utils.GenerateSessionID("alice", "secret2"));
        Assert.AreEqual("900150983cd24fb0d6963f7d28e17f72", Utils.MD5Cipher("abc"));
        Assert.True(Utils.IsValidEmail("ann@example.com"));
        Assert.False(Utils.IsValidEmail("ann@example"));
        Assert.False(Utils.IsValidEmail(string.Empty));
        Assert.AreEqual("-$1,234.50", Utils.CurrencyFormat(-1234.5f));
    }

    [Test]
    public void AnswersReachTheRequestWithTheirId()
    {
        Transactions transactions = new Transactions();
        string answered = string.Empty;
        // Requests are answered in reverse order, yet each callback must see its own request and
        // reply; a second Complete for id 1 returns false because an answered request is removed.
        transactions.NewTransaction(new LoginMessage() { id = 1, login = "first" }, t => answered += t.GetMessage<LoginMessage>().login + t.GetResponseMessage<LoginResponse>().data);
        transactions.NewTransaction(new LoginMessage() { id = 2, login = "second" }, t => answered += t.GetMessage<LoginMessage>().login + t.GetResponseMessage<LoginResponse>().data);
        Assert.True(transactions.Complete(2, "{\"data\":\"0\"}"));
        Assert.True(transactions.Complete(1, "{\"data\":\"1\"}"));
        Assert.False(transactions.Complete(1, "{\"data\":\"1\"}"));
        Assert.AreEqual("second0first1", answered);
    }
}
