/*
 * Play-mode checks of the options screen. SetUp sets the current user from TestVariables and calls
 * Options. The tests then check which canvas is active, the logo, and the options controller
 * fields named in TestVariables case lists. The screen tests go through WaitForOptionsScreenActive
 * first. The field tests run without waiting and return their check as a bool instead of
 * asserting. Fields are read by name with reflection and cast to the UI type each test needs.
 */
using NUnit.Framework;
using UnityEngine.TestTools;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OptionsLookTest : PlayModeTest
{
    [SetUp]
    public void OpenOptionsScreen()
    {
        GetController().GetMainScript().currentUser = TestVariables.GetOptionsLookUser();
        GetController().GetMainScript().Options();
    }

    protected IEnumerator WaitForOptionsScreenActive()
    {
        // This waits until mainMenuCanvas is active and then calls Options a second time, so the
        // screen checks run after that second call.
        yield return WaitForScreenActive(GetController().mainMenuCanvas, () => GetController().GetMainScript().Options());
    }

    [UnityTest] // Pierwszy test musi być UnityTest bo inaczej loguje się jako ostatni użytkownik i Scene nie zostaje zrestartowana.
    public IEnumerator OptionsScreenPresent()
    {
        yield return WaitForOptionsScreenActive();
        Assert.NotNull(GetController().optionsCanvas, "Ekran menu glownego logowania jest obecny");
    }

    [UnityTest]
    public IEnumerator OptionsScreenScreenActive()
    {
        yield return WaitForOptionsScreenActive();
        Assert.True(GetController().optionsCanvas.activeSelf, "Ekran menu glownego jest obecnie aktywny");
    }

    [UnityTest]
    public IEnumerator OptionsScreenScreenOnlyActive()
    {
        yield return WaitForOptionsScreenActive();
        Assert.True(IsOnlyScreenActive(GetController().optionsCanvas));
    }

    [UnityTest]
    public IEnumerator LogoPresent()
    {
        // This yields a single frame only and does not wait on any canvas.
        yield return null;
        Assert.True(IsLogoPresent());
    }

    [UnityTest]
    public IEnumerator LogoActive()
    {
        yield return null;
        Assert.True(IsLogoActive());
    }
    
    private UIBehaviour GetOptionsScreenControllerGameObject(string objectName)
    {
        // It casts to UIBehaviour rather than Selectable, so the same lookup also serves Text
        // fields; callers cast further to the concrete type.
        return (UIBehaviour) GetSelectable(objectName, GetController().optionsScreenController);
    }

    [UnityTest]
    [TestCaseSource(typeof(TestVariables), "OptionsLookTestCases")]
    public bool ObjectPresent(string objectName)
    {
        UIBehaviour gameObject = GetOptionsScreenControllerGameObject(objectName);
        return gameObject != null;
    }

    [UnityTest]
    [TestCaseSource(typeof(TestVariables), "OptionsLookTestCases")]
    public bool ObjectActive(string objectName)
    {
        return GetOptionsScreenControllerGameObject(objectName).gameObject.activeSelf;
    }
    
    [UnityTest]
    [TestCaseSource(typeof(TestVariables), "OptionsLookInteractiveTestCases")]
    public bool ObjectInteractable(string objectName, bool isInteractible)
    {
        // The cast throws InvalidCastException for a named field that is not a Selectable, such as
        // a Text.
        Selectable gameObject = (Selectable) GetOptionsScreenControllerGameObject(objectName);
        return gameObject.interactable == isInteractible;
    }
    
    [UnityTest]
    [TestCaseSource(typeof(TestVariables), "OptionsLookFieldValuesTextTestCases")]
    public bool FieldValues(string objectName, string value)
    {
        Text gameObject = (Text) GetOptionsScreenControllerGameObject(objectName);
        // String == is an ordinal, case-sensitive comparison, so text that differs only in letter
        // case or trailing whitespace gives false.
        return gameObject.text == value;
    }
    
    [UnityTest]
    [TestCaseSource(typeof(TestVariables), "OptionsLookFieldValuesInputFieldTestCases")]
    public bool InputField(string objectName, string value)
    {
        InputField gameObject = (InputField) GetOptionsScreenControllerGameObject(objectName);
        return gameObject.text == value;
    }
}
