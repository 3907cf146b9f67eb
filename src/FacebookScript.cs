/*
 * Wraps the Facebook SDK for the rest of the game. Initialize keeps the MainScript reference and
 * starts the SDK, or only activates the app if the SDK is already up. AskForFields chains two
 * asynchronous steps: a login with read permissions, then a Graph API request for the current
 * user's fields. Only a successful login that is neither cancelled nor in error reaches the Graph
 * request. Every failed step runs the optional failure callback instead of the success one.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookScript : MonoBehaviour
{
    private MainScript mainScript;

    /// <summary>
    /// FB.Init is asynchronous, so activation for a fresh start happens in InitCallback once the
    /// SDK reports it is initialized.
    /// </summary>
    public void Initialize(MainScript mainScript)
    {
        this.mainScript = mainScript;
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Returns the user id of the current access token, or an empty string while the SDK is not
    /// initialized.
    /// </summary>
    public string GetFacebookId()
    {
        string id = string.Empty;
        if (FB.IsInitialized)
        {
            id = AccessToken.CurrentAccessToken.UserId;
        }
        return id;
    }

    public bool IsInitializedAndLoggedIn()
    {
        return FB.IsInitialized && FB.IsLoggedIn;
    }

    /// <summary>
    /// Takes permissions as one comma-separated string; the parts are not trimmed, so "email,
    /// public_profile" passes " public_profile" with its leading space.
    /// </summary>
    public void AskForFields(string permissions, string fields, Action<IDictionary<string, object>> successCallback, Action failureCallback = null)
    {
        FB.LogInWithReadPermissions(permissions.Split(','), (ILoginResult loginResult) =>
        {
            // If login was successful, go for result               
            if (FB.IsLoggedIn && !loginResult.Cancelled && loginResult.Error == null)
            {
                // Queries the logged-in user's own node; fields is appended unescaped, for example
                // "id,name" gives "/me?fields=id,name".
                FB.API("/me?fields=" + fields, HttpMethod.GET, (IGraphResult result) =>
                {
                    Debug.Log(result.RawResult);
                    if (result.Error != null || result.Cancelled)
                    {
                        if (failureCallback != null)
                            failureCallback.Invoke();
                    }
                    else
                    {
                        // Login state is checked again when the Graph response arrives, and a
                        // logged-out user counts as a failure even if the request succeeded.
                        if (!FB.IsLoggedIn)
                        {
                            if (failureCallback != null)
                                failureCallback.Invoke();
                        }
                        else
                        {
                            successCallback.Invoke(result.ResultDictionary);
                        }
                    }

                });
            }
            else
            {
                // Cancellation and login errors share this branch, so the failure callback cannot
                // tell them apart.
                if (failureCallback != null)
                    failureCallback.Invoke();
                Debug.Log("User cancelled login");
            }
        });
    }
}
