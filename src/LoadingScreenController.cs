/*
 * Drives a loading overlay: Show restarts the canvas with a spinner and a caption,
 * EnableWifiAnimation swaps the spinner for the wifi animation, Hide turns the canvas and wifi
 * animation off, and IsActive reports whether the canvas itself is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenController : MonoBehaviour {

    [SerializeField]
    private GameObject canvas;

    [SerializeField]
    private Controller controller;

    [SerializeField]
    private Text actionText;

    [SerializeField]
    private GameObject wifiAnimation;

    [SerializeField]
    private GameObject spinnerAnimation;

    public void Show(string actionName) {
        // Reanimate
        this.canvas.SetActive(false);
        this.canvas.SetActive(true);

        this.spinnerAnimation.SetActive(true);

        this.actionText.text = actionName;
    }

    public void EnableWifiAnimation() {
        this.spinnerAnimation.SetActive(false);
        this.wifiAnimation.SetActive(true);
    }

    public void Hide() {
        this.canvas.SetActive(false);
        this.wifiAnimation.SetActive(false);
    }

    public bool IsActive() {
        return this.canvas.activeSelf;
    }
}
