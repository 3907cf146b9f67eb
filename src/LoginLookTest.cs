/*
 * Checks how the login screen looks: its canvas exists, becomes active and is the only active
 * screen, the logo is shown, and each named control from the test case list exists, is active and
 * is interactable. A setup step before every test caches the login screen controller, which the
 * case-driven tests search by object name.
 */
using NUnit.Framework;
using System.Collections;
using UnityEngine.TestTools;
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoginLookTest : PlayModeTest {

    private LoginScreenController loginScreenController;
    
    [SetUp]
    public void OpenLoginScreen() {

        loginScreenController = GetController().loginScreenController;
    }

    [Test]
    public void LoginScreenPresent() {
        Assert.NotNull(GetController().loginCanvas, "Ekran logowania jest obecny");
    }

    [UnityTest]
    public IEnumerator LoginScreenActive() {
        yield return new WaitUntil(() => GetController().loginCanvas.activeSelf);
        Assert.True(GetController().loginCanvas.activeSelf, "Ekran logowania jest obecnie aktywny");
    }

    [Test]
    public void LoginScreenOnlyActive() {
        Assert.True(IsOnlyScreenActive(GetController().loginCanvas));
    }

    [Test]
    public void LogoPresent() {
        Assert.True(IsLogoPresent());
    }

    [Test]
    public void LogoActive() {
        Assert.True(IsLogoActive());
    }

    /// <summary>
    /// Looks the control up by name inside the cached controller, so it relies on the setup step
    /// having run first.
    /// </summary>
    private Selectable GetLoginScreenControllerGameObject(String objectName) {
        return (Selectable)GetSelectable(objectName, loginScreenController);
    }

    /// <summary>
    /// Each case returns a bool, which NUnit compares with the expected result given in the case
    /// data.
    /// </summary>
    [Test, TestCaseSource(typeof(TestVariables), nameof(TestVariables.LoginLookTestCases))]
    public bool ObjectPresent(String objectName) {

        return GetLoginScreenControllerGameObject(objectName) != null;
    }

    [Test, TestCaseSource(typeof(TestVariables), nameof(TestVariables.LoginLookTestCases))]
    public bool ObjectActive(String objectName) {

        return GetLoginScreenControllerGameObject(objectName).gameObject.activeSelf;
    }

    [Test, TestCaseSource(typeof(TestVariables), nameof(TestVariables.LoginLookTestCases))]
    public bool ObjectInteractable(String objectName) {

        return GetLoginScreenControllerGameObject(objectName).interactable;
    }
}
