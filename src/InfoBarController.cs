/*
 * Scrolls queued text lines across the screen as one ticker. Lines are queued with QueueLane, and
 * Initialize joins them into the text with the delimiter before each line and after the last.
 * FixedUpdate then moves the text left each step and puts it back at the start once it has passed
 * the left edge. For example, lanes "A" and "B" with delimiter " | " give " | A | B | ".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InfoBarController : MonoBehaviour
{

    public Text contentText;
    List<string> lanes = new List<string>();
    float speed;
    string delimiter;
    [SerializeField] private Animator animator;
    bool isRunning;

    void FixedUpdate()
    {
        if (isRunning)
        {
            contentText.transform.Translate(new Vector2(-speed, 0));
            // The text wraps when its right end is more than one screen width left of its anchor
            // origin.
            if (contentText.rectTransform.anchoredPosition.x + contentText.rectTransform.rect.width < -Screen.width)
            {
                contentText.rectTransform.anchoredPosition = new Vector2(0, 0);
            }
        }
    }

    /// <summary>
    /// With an empty queue nothing is scrolled, and the bar is hidden if its parent is active.
    /// </summary>
    public void Initialize(float speed, string delimiter)
    {
        if (lanes.Count > 0)
        {
            isRunning = true;
            this.speed = speed;
            this.delimiter = delimiter;
            contentText.text = delimiter;
            for (int i = 0; i < lanes.Count; i++)
            {
                contentText.text += lanes[i] + delimiter;
            }
            contentText.rectTransform.anchoredPosition = new Vector2(0, 0);
        }
        else
        {
            if (contentText.transform.parent.gameObject.activeSelf)
            {
                Hide();
            }
        }
    }

    public void QueueLane(string lane)
    {
        lanes.Add(lane);
    }

    /// <summary>
    /// The default argument leaves isRunning set to true; the text keeps its old content until
    /// Initialize rebuilds it.
    /// </summary>
    public void ClearQueue(bool stopRunning = false)
    {
        isRunning = !stopRunning;
        lanes.Clear();
    }

    /// <summary>
    /// Does nothing while the queue is empty.
    /// </summary>
    public void Show()
    {
        if (lanes.Count > 0)
        {
            contentText.transform.parent.gameObject.SetActive(true);
            animator.Play("InfoBarUp");
            isRunning = true;
        }
    }

    public void Hide()
    {
        animator.Play("InfoBarDown");
        isRunning = false;
    }
}
