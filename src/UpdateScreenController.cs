/*
 * Shows the update prompt in two modes. A crucial update gets an OK-only popup with no X, blocked
 * outside clicks and no auto-close, so it stays open after starting the update. An optional one
 * offers Accept and Cancel with auto-close; both hide the canvas, and Accept first starts the
 * update.
 */
using UnityEngine;

public class UpdateScreenController : MonoBehaviour
{
    public GameObject canvas;
    public PopupWindow popupWindow;
    public Controller mainScript;

    public void HideCanvas()
    {
        canvas.SetActive(false);
    }

    public void ShowPopup(bool isUpdateCrucial)
    {
        if (isUpdateCrucial)
        {
            popupWindow.Initialize(Utils.GetLocaleString("necessaryUpdateScreenHeader"), Utils.GetLocaleString("necessaryUpdateScreenText"), true, false, false, false, null, null, OnCrucialUpdateAccept);
        }
        else
        {
            popupWindow.Initialize(Utils.GetLocaleString("updateScreenHeader"), Utils.GetLocaleString("updateScreenText"), false, false, false, true, OnUpdateAccept, HideCanvas);
        }
        popupWindow.Open();
    }

    public void OnCrucialUpdateAccept()
    {
        mainScript.GetMainScript().updater.StartUpdate();
    }

    public void OnUpdateAccept()
    {
        mainScript.GetMainScript().updater.StartUpdate();
        canvas.SetActive(false);
    }
}
