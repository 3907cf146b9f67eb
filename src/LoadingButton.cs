/*
 * Declares a Button subtype whose loading-animation methods have empty bodies.
 */
using UnityEngine.UI;

public class LoadingButton : Button
{
    public void StartLoadingAnimation()
    {
    }

    public void StopLoadingAnimation()
    {
    }
}
