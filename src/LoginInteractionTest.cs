/*
 * Play-mode tests of the login flow, reaching controllers through the PlayModeTest base: the
 * coroutine tests wait until the connection reports connected and the main menu canvas turns
 * active, then assert that canvas is active.
 */
using NUnit.Framework;
using UnityEngine.TestTools;
using System.Collections;
using UnityEngine;

public class LoginInteractionTest : PlayModeTest {

    [Test]
    public void RegisterButtonClick() {
        RegisterScreenController registerScreenController = GetController().registerScreenController;

        Assert.True(registerScreenController.IsShown());
    }

    [UnityTest]
    public IEnumerator PlayAsGuestButtonClick() {

        // Waiting for the connection first means the menu check runs only after connecting has
        // finished.
        yield return new WaitUntil(() => GetMainScript().connection.IsConnected());
        yield return new WaitUntil(() => GetController().mainMenuCanvas.activeSelf);

        Assert.True(GetController().mainMenuCanvas.activeSelf);
    }

    [UnityTest]
    public IEnumerator ProperLogin() {

        LoginScreenController loginScreenController = GetController().loginScreenController;

        yield return new WaitUntil(() => GetMainScript().connection.IsConnected());
        yield return new WaitUntil(() => GetController().mainMenuCanvas.activeSelf);


        Assert.True(GetController().mainMenuCanvas.activeSelf);
    }

    [Test]
    public void BackButtonPressed() {
    }
}
