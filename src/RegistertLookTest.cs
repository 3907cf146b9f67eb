/*
 * Checks the registration screen. SetUp calls Register, and the plain [Test] methods then run at
 * once, in the same frame. They check that registerCanvas is the only active screen, the logo
 * state, and the registerScreenController fields named in TestVariables case lists.
 */
using NUnit.Framework;
using UnityEngine.TestTools;
using UnityEngine;
using UnityEngine.UI;

public class RegistertLookTest : PlayModeTest
{
    [SetUp]
    public void OpenRegisterScreen()
    {
        GetController().GetMainScript().Register();
    }

    [Test]
    public void RegisterScreenOnlyActive()
    {
        Assert.True(IsOnlyScreenActive(GetController().registerCanvas));
    }

    [Test]
    public void LogoPresent()
    {
        Assert.True(IsLogoPresent());
    }

    [Test]
    public void LogoActive()
    {
        Assert.True(IsLogoActive());
    }

    private Selectable GetRegisterScreenControllerGameObject(string objectName)
    {
        return (Selectable) GetSelectable(objectName, GetController().registerScreenController);
    }

    [Test]
    [TestCaseSource(typeof(TestVariables), "RegisterLookTestCases")]
    public bool ObjectPresent(string objectName)
    {
        // ObjectPresent and ObjectActive share RegisterLookTestCases; ObjectInteractable reads a
        // separate list, RegisterLookInteractibleTestCases.
        return GetRegisterScreenControllerGameObject(objectName) != null;
    }

    [Test]
    [TestCaseSource(typeof(TestVariables), "RegisterLookTestCases")]
    public bool ObjectActive(string objectName)
    {
        // This returns activeSelf, the object's own flag, which stays true even when a parent is
        // inactive.
        return GetRegisterScreenControllerGameObject(objectName).gameObject.activeSelf;
    }
    
    [Test]
    [TestCaseSource(typeof(TestVariables), "RegisterLookInteractibleTestCases")]
    public bool ObjectInteractable(string objectName)
    {
        return GetRegisterScreenControllerGameObject(objectName).interactable;
    }
}
