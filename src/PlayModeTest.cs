/*
 * Base class for the play-mode UI tests. Before each test its SetUp loads main_scene additively;
 * after each test its TearDown unloads the scene and logs out. NUnit runs these base methods
 * around each subclass's own SetUp and TearDown. The helpers reach the scene through the
 * GameObject named Game, read screen-controller fields by name, and check which canvas is showing.
 */
using NUnit.Framework;
using UnityEngine.TestTools;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayModeTest
{
    private const string MAIN_SCENE_NAME = "main_scene";

    [SetUp]
    public void Setup()
    {
        SceneManager.LoadScene(MAIN_SCENE_NAME, LoadSceneMode.Additive);
    }

    [TearDown]
    public void Teardown()
    {
        // The returned operation is not awaited, so Logout below runs in the same call while the
        // unload is still under way.
        SceneManager.UnloadSceneAsync(MAIN_SCENE_NAME);
        
        Controller controller = GetController();
        controller.GetMainScript().Logout();
    }

    protected Controller GetController()
    {
        // GameObject.Find returns only active objects; if Game is missing or inactive it returns
        // null and the GetComponent call throws.
        return GameObject.Find("Game").gameObject.GetComponent<Controller>();
    }

    protected MainScript GetMainScript()
    {
        return GameObject.Find("Game").gameObject.GetComponent<MainScript>();
    }

    protected bool IsLogoActive()
    {
        return GetController().logoGO.activeSelf;
    }

    protected bool IsLogoPresent()
    {
        return GetController().logoGO != null;
    }

    public object GetSelectable(string objectName, System.Object controllerInstance)
    {
        // GetField finds only public fields; for an unknown name it returns null, and GetValue
        // then throws NullReferenceException.
        return controllerInstance.GetType().GetField(objectName).GetValue(controllerInstance);
    }

    protected IEnumerator WaitForScreenActive(GameObject gameObject, System.Action action)
    {
        yield return new WaitUntil(() => gameObject.activeSelf);
        action();
    }

    protected bool IsOnlyScreenActive(GameObject canvas)
    {
        Controller controller = GetController();

        GameObject[] gameObjects = new GameObject[]
        {
            controller.gameCanvas,
            controller.mainMenuCanvas,
            controller.optionsCanvas,
            controller.rankingCanvas,
            controller.registerCanvas,
            controller.loginCanvas,
            controller.registerTrialUserCanvas,
            controller.scoreCanvas
        };

        // The canvas itself is skipped by reference, and its own active state is never checked;
        // the loop stops at the first other active canvas among the eight listed.
        bool isOnlyActive = true;

        for (int i = 0; i < gameObjects.Length; i++)
        {
            if (gameObjects[i] != canvas && gameObjects[i].activeSelf)
            {
                isOnlyActive = false;
                break;
            }
        }

        return isOnlyActive;
    }
}
