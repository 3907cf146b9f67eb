/*
 * Test fixture and base class for the game's end-to-end tests. TestServer runs once for the whole
 * run: it builds and starts the server, points Config.serverAddress at it, gives PlayerPrefs its
 * own file and registers the main scene before any test runs. Each GameTest reloads main_scene in
 * SetUp and disconnects in TearDown. Until is the only clock: it steps the engine until a
 * condition holds, so each helper presses a controller button and then waits through Until for the
 * screen that follows.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The server stand-in for the whole run, on a free loopback port with short rounds, and the
/// run's own PlayerPrefs file.
/// </summary>
[SetUpFixture]
public class TestServer
{
    static WebApplication server;

    public static WebApplication Start(int port = 0)
    {
        // Port 0 is the fixture's default; a test passes a fixed port only to bring a stopped
        // server back at the same address. Wait blocks until the app is listening, so its Urls are
        // set when Address reads them.
        WebApplication app = Program.Build(new[] { "--port", port.ToString(), "--warmup", "2", "--game", "3", "--result", "3" });
        app.StartAsync().Wait();
        return app;
    }

    public static string Address(WebApplication app)
    {
        return "ws://" + new Uri(app.Urls.Single()).Authority;
    }

    [OneTimeSetUp]
    public void StartServer()
    {
        server = Start();
        Config.serverAddress = Address(server);
        PlayerPrefs.FilePath = Path.Combine(TestContext.CurrentContext.WorkDirectory, "test-playerprefs.json");
        // This must run before any test loads main_scene, because LoadScene throws for a scene
        // name with no registered builder.
        MainScene.Register();
    }

    [OneTimeTearDown]
    public void StopServer()
    {
        server.StopAsync().Wait();
    }
}

/// <summary>
/// Each test starts from main_scene, connected and showing the login choice.
/// </summary>
public abstract class GameTest
{
    protected MainScript main;
    protected Controller controller;

    [SetUp]
    public void OpenGame()
    {
        Load("main_scene");
        Until(() => controller.CurrentScreen == ScreenType.LoginSelectScreen);
    }

    [TearDown]
    public void CloseGame()
    {
        main.connection.Disconnect();
    }

    protected void Load(string scene, bool clearPrefs = true)
    {
        // With clearPrefs false the saved session survives, so the reloaded scene can sign the
        // same user in again.
        Engine.Reset();
        if (clearPrefs)
        {
            PlayerPrefs.DeleteAll();
        }
        SceneManager.LoadScene(scene);
        // GameObject.Find sees only active objects, so this waits until the scene's Game object
        // exists and is active.
        Until(() => GameObject.Find("Game") != null);
        main = GameObject.Find("Game").GetComponent<MainScript>();
        controller = main.GetComponent<Controller>();
    }

    protected static void Until(Func<bool> condition, double seconds = 15)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        // The condition is checked before each frame, so a condition that is already true runs no
        // Step. The 5 ms sleep gives work on other threads time between frames.
        while (!condition())
        {
            Assert.That(DateTime.UtcNow, Is.LessThan(end), "timed out");
            Engine.Step();
            Thread.Sleep(5);
        }
    }

    protected static T Field<T>(object owner, string name)
    {
        // GetField does not find private fields declared in a base class. An unknown name makes
        // GetField return null, so GetValue then throws NullReferenceException.
        return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
    }

    protected static string NewName()
    {
        return "u" + Guid.NewGuid().ToString("N").Substring(0, 9);
    }

    protected void OnMainMenu()
    {
        // The screen alone is not enough: the user's data must also have arrived with a positive
        // startingBalance.
        Until(() => controller.CurrentScreen == ScreenType.MainMenuScreen && main.currentUser != null && main.currentUser.startingBalance > 0);
    }

    protected void PlayAsGuest()
    {
        controller.loginSelectScreenController.OnPlayAsGuestButton();
        OnMainMenu();
    }

    protected void Logout()
    {
        controller.menuScreenController.OnOptionsButtonClick();
        controller.optionsScreenController.OnLogoutButton();
        Until(() => controller.CurrentScreen == ScreenType.LoginSelectScreen && main.connection.IsConnected());
    }

    /// <summary>
    /// Registers through the register screen and waits for the main menu; returns the name.
    /// </summary>
    protected string Register(string name = null, string password = "secret1")
    {
        name = name ?? NewName();
        RegisterScreenController register = controller.registerScreenController;
        controller.loginScreenController.OnRegisterButtonClick();
        register.registerUsernameText.text = name;
        register.registerPasswordText.text = password;
        register.registerConfirmPasswordText.text = password;
        register.registerToggle.isOn = true;
        register.OnRegisterConfirm();
        OnMainMenu();
        return name;
    }
}
