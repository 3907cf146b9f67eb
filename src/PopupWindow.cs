/*
 * A dialog that is set up with Initialize and then shown with Open. Initialize sets the texts,
 * shows either the OK button or the Accept and Cancel pair, and stores the callbacks and the
 * auto-close flag; it returns the same instance so Open can be chained. The button handlers run
 * their callback, if any, and then close the window only when autoClose is set. The X button
 * closes without any callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupWindow : MonoBehaviour
{
    public Text header;
    public Text content;

    public Button xButton;
    public Button acceptButton;
    public Button cancelButton;
    public Button okButton;

    public Animator animator;

    public GameObject windowPanel;
    public GameObject blockPanel;


    bool autoClose;

    Action onAcceptMethod;
    Action onCancelMethod;
    Action onOkMethod;

    public PopupWindow Initialize(string headerText, string contentText, bool isOkType, bool haveXbutton, bool allowOutsideClick, bool autoClose, Action onAcceptMethod = null, Action onCancelMethod = null, Action onOkMethod = null)
    {
        this.header.text = headerText;
        this.content.text = contentText;
        this.acceptButton.gameObject.SetActive(!isOkType);
        this.cancelButton.gameObject.SetActive(!isOkType);
        this.okButton.gameObject.SetActive(isOkType);
        // The block panel is shown when outside clicks are not allowed.
        this.blockPanel.SetActive(!allowOutsideClick);
        this.xButton.gameObject.SetActive(haveXbutton);
        this.onAcceptMethod = onAcceptMethod;
        this.onCancelMethod = onCancelMethod;
        this.onOkMethod = onOkMethod;
        this.autoClose = autoClose;
        return this;
    }

    public void Open()
    {
        windowPanel.SetActive(true);
        animator.SetTrigger("Popup");
    }

    /// <summary>
    /// Must be run through StartCoroutine: it plays the hide trigger, drops the block panel at once
    /// so input passes through during the animation, waits for a time read from the animator's
    /// current state, and then deactivates the window.
    /// </summary>
    public IEnumerator Close()
    {
        animator.SetTrigger("Hide");
        blockPanel.gameObject.SetActive(false);
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
        windowPanel.gameObject.SetActive(false);

    }

    /// <summary>
    /// The callback runs before the window starts closing; without autoClose the window stays open
    /// after the callback.
    /// </summary>
    public void OnAccept()
    {
        if (onAcceptMethod != null)
        {
            onAcceptMethod();
        }
        if (autoClose)
        {
            StartCoroutine(Close());
        }
    }

    public void OnCancel()
    {
        if (onCancelMethod != null)
        {
            onCancelMethod();
        }
        if (autoClose)
        {
            StartCoroutine(Close());
        }
    }

    public void OnOk()
    {
        if (onOkMethod != null)
        {
            onOkMethod();
        }
        if (autoClose)
        {
            StartCoroutine(Close());
        }
    }

    /// <summary>
    /// Closes regardless of autoClose and runs no callback.
    /// </summary>
    public void OnX()
    {
        StartCoroutine(Close());
    }
}
