/*
 * Play-mode checks that, after logging in with the dedicated test credentials, the main menu
 * canvas becomes the only active screen, the logo is there and active, and the fields named in
 * TestVariables case lists are present, active as expected and interactable. The base class SetUp
 * runs first, then this SetUp logs in. The screen tests wait until mainMenuCanvas turns active,
 * then wait one more end of frame before asserting. Field lookups go by name through GetSelectable
 * on menuScreenController.
 */
using NUnit.Framework;
using UnityEngine.TestTools;
using System.Collections;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;

public class MainMenuLookTest : PlayModeTest
{
    [SetUp]
    public void OpenMainMenuScreen()
    {
        GetController().GetMainScript().Login(TestVariables.mainMenuLookTestLogin, TestVariables.mainMenuLookTestPassword, false);
    }

    [UnityTest] // Pierwszy test musi być UnityTest bo inaczej loguje się jako ostatni użytkownik i Scene nie zostaje zrestartowana.
    public IEnumerator MainMenuScreenPresent()
    {
        // WaitUntil polls every frame and sets no limit of its own, so a login that never shows
        // the menu leaves the test waiting here rather than failing.
        yield return new WaitUntil(() => GetController().mainMenuCanvas.activeSelf);
        yield return new WaitForEndOfFrame();
        Assert.NotNull(GetController().mainMenuCanvas, "Ekran menu glownego logowania jest obecny");
    }

    [UnityTest]
    public IEnumerator MainMenuScreenScreenActive()
    {
        yield return new WaitUntil(() => GetController().mainMenuCanvas.activeSelf);
        yield return new WaitForEndOfFrame();
        Assert.True(GetController().mainMenuCanvas.activeSelf, "Ekran menu glownego jest obecnie aktywny");
    }

    [UnityTest]
    public IEnumerator MainMenuScreenScreenOnlyActive()
    {
        yield return new WaitUntil(() => GetController().mainMenuCanvas.activeSelf);
        yield return new WaitForEndOfFrame();
        Assert.True(IsOnlyScreenActive(GetController().mainMenuCanvas));
    }

    [UnityTest]
    public IEnumerator LogoPresent()
    {
        yield return new WaitUntil(() => GetController().mainMenuCanvas.activeSelf);
        yield return new WaitForEndOfFrame();
        Assert.True(IsLogoPresent());
    }

    [UnityTest]
    public IEnumerator LogoActive()
    {
        yield return new WaitUntil(() => GetController().mainMenuCanvas.activeSelf);
        yield return new WaitForEndOfFrame();
        Assert.True(IsLogoActive());
    }

    private Selectable GetMenuScreenControllerGameObject(string objectName)
    {
        // The explicit cast throws InvalidCastException when the named field holds something that
        // is not a Selectable; a null field value passes through as null.
        return (Selectable) GetSelectable(objectName, GetController().menuScreenController);
    }

    [UnityTest]
    [TestCaseSource(typeof(TestVariables), "MainMenuPermUserLookTestCases")]
    public IEnumerator ObjectPresent(string objectName)
    {
        // Unlike the screen tests, these wait only one end of frame and do not wait for
        // mainMenuCanvas to become active.
        yield return new WaitForEndOfFrame();
        Assert.True(GetMenuScreenControllerGameObject(objectName) != null);
    }

    [UnityTest]
    [TestCaseSource(typeof(TestVariables), "MainMenuPermUserInteractibleLookTestCases")]
    public IEnumerator ObjectActive(string objectName, bool shouldBeActive)
    {
        yield return new WaitForEndOfFrame();
        // Each case supplies a field name and its expected state, so a hidden object passes when
        // shouldBeActive is false.
        Assert.True(GetMenuScreenControllerGameObject(objectName).gameObject.activeSelf == shouldBeActive);
    }

    [UnityTest]
    [TestCaseSource(typeof(TestVariables), "MainMenuPermUserLookTestCases")]
    public IEnumerator ObjectInteractable(string objectName)
    {
        // This reuses the ObjectPresent case list, so every object listed there must also be
        // interactable.
        yield return new WaitForEndOfFrame();
        Assert.True(GetMenuScreenControllerGameObject(objectName).interactable);
    }
}
