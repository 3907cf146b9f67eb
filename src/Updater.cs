/*
 * Asks the server for the current app version after each connection and, from the reply, either
 * hides the update screen or shows an update popup, forced when the server says so. Optional
 * popups are throttled by a counter kept in PlayerPrefs, and StartUpdate opens the store listing
 * for Config.storeAdressId.
 */
using UnityEngine;

public class Updater : MonoBehaviour 
{
    public MainScript mainScript;
    public int        remindEveryXLaunches = 3;

    public void CheckForUpdates()
    {
        mainScript.GetTransactions().NewTransaction<VersionOut>(mainScript.connection.send.GetVersion(Application.version), OnVersionConfirm);
    }

    public void OnVersionConfirm(Transaction transaction)
    {
        VersionIn response = transaction.GetResponseMessage<VersionIn>();

        // A matching version always hides the update screen; a forced update always shows it, and
        // CanPopup is not called in either case.
        if (response.currentVersion == Application.version)
        {
            mainScript.controller.updateScreenController.HideCanvas();
        }
        else if (response.forceUpdate || CanPopup())
        {
            mainScript.controller.updateScreenController.ShowPopup(response.forceUpdate);
        }
        else
        {
            mainScript.controller.updateScreenController.HideCanvas();
        }
    }

    //returns true if there's a need to trigger updating popup
    private bool CanPopup()
    {
        string patchKeyName = "lastPatchName";
        string remindCounterKeyName = "updateRemindCounter";

        string lastPatchName = PlayerPrefs.HasKey(patchKeyName) ? PlayerPrefs.GetString(patchKeyName) : string.Empty;

        int counter = 0;

        print(PlayerPrefs.GetInt(remindCounterKeyName));

        if (lastPatchName == Application.version)
        {
            if (PlayerPrefs.HasKey(remindCounterKeyName))
            {
                counter = PlayerPrefs.GetInt(remindCounterKeyName);
            }
            else
            { 
                counter = remindEveryXLaunches;
            }

            PlayerPrefs.SetInt(remindCounterKeyName, counter <= 0 ? remindEveryXLaunches : (counter - 1));
        }
        else
        {
            Debug.Log(counter);
            PlayerPrefs.SetInt(remindCounterKeyName, remindEveryXLaunches);
            PlayerPrefs.SetString(patchKeyName, Application.version);
        }

        return counter == 0;
    }

	public void Update () 
	{
	
	}

    public void StartUpdate()
    {
        AndroidUpdate();
    }

    public void AndroidUpdate()
    {
        Application.OpenURL("market://details?id=" + Config.storeAdressId);
    }
}
