/*
 * Loads the main scene in the background and holds its activation until loading reaches Unity's
 * 0.9 ready point and more than four seconds have passed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine(StartSceneLoad());
    }

    public IEnumerator StartSceneLoad()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("main_scene");
        asyncLoad.allowSceneActivation = false;
        yield return new WaitUntil(() => asyncLoad.progress >= 0.9f && Time.time > 4f);
        asyncLoad.allowSceneActivation = true;
    }

    public void Update()
    {
    }
}
