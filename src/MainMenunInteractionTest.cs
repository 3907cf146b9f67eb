/*
 * Checks that clicking main menu buttons switches canvases. SetUp assigns the current user
 * directly instead of logging in. Each click calls the button's onClick listeners synchronously,
 * and the canvas state is read in the same frame.
 */
using NUnit.Framework;
using UnityEngine.TestTools;
using UnityEngine;

public class MainMenunInteractionTest : PlayModeTest
{
    [SetUp]
    public void OpenMainMenuScreen()
    {
        GetController().GetMainScript().currentUser = TestVariables.GetOptionsLookUser();
    }

    [Test]
    public void OptionsButtonClick()
    {
        GetController().menuScreenController.optionsButton.onClick.Invoke();

        Assert.True(GetController().optionsCanvas.activeSelf);
    }

    [Test]
    public void PlayButtonClick()
    {
        GetController().menuScreenController.playButton.onClick.Invoke();

        // Play counts as working if it opens any one of the game, fill-data or ranking canvases.
        Assert.True(
            GetController().gameCanvas.activeSelf || GetController().fillDataCanvas.activeSelf ||
            GetController().rankingCanvas.activeSelf);
    }

    [Test]
    public void ExitButtonClick()
    {
    }

    [Test]
    public void BackButtonPressed()
    {
    }
}
