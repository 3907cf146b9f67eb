/*
 * Drives the trading screen's UI: it writes price, balance and percentage labels, forwards buy and
 * sell clicks to the game script reached through controller, and lays out spawned transaction
 * buttons. Each CreateTransaction call instantiates the prefab into the sell or buy content,
 * places it in a two-column grid by its list index, appends it to the matching list and resizes
 * that content to fit. Button size is measured once, from the first spawned button, and reused for
 * all later layout. A value mark follows a chart height on screen only while CanEnableValueMark
 * has left it enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameScreenController : MonoBehaviour
{
    [SerializeField]
    private RectTransform valueMark;
    [SerializeField]
    private CanvasScaler mainCanvasScaler;
    [SerializeField]
    private RectTransform chartBackground;

    public Text currentPriceText;
    public Text currentBalanceText;

    public Text percentageValueText;

    public Text maxPriceText;
    public Text minPriceText;

    public Button sellButton;
    public Button buyButton;

    public GameObject sellTransactionScrollViewContent;
    public GameObject buyTransactionScrollViewContent;

    public GameObject transactionPrefab;

    public Controller controller;

    public List<Button> sellButtons = new List<Button>();
    public List<Button> buyButtons = new List<Button>();

    /// <summary>
    /// Stays zero until the first button is spawned, and while it is zero GetButtonPosition returns
    /// the zero vector for every index.
    /// </summary>
    Vector2 transactionButtonSize = new Vector2();

    /// <summary>
    /// Starts true, so SetValueMarkHeight moves the mark even before CanEnableValueMark is first
    /// called.
    /// </summary>
    bool valueMarkEnabled = true;

    /// <summary>
    /// Writes the same label as SetCurrentBalance but uses the float's default ToString instead of
    /// Utils.CurrencyFormat, so whichever runs last decides the text.
    /// </summary>
    public void SetCurrentBalanceText(float balance) {
        currentBalanceText.text = balance.ToString();
    }

    /// <summary>
    /// Both click handlers look up the game script through controller on every click instead of
    /// caching it.
    /// </summary>
    public void OnBuyButton() {
        controller.GetMainScript().gameScript.OnBuy();
    }

    public void OnSellButton() {
        controller.GetMainScript().gameScript.OnSell();
    }

    /// <summary>
    /// Prices show five decimals, so 1.2 becomes "1.20000".
    /// </summary>
    public void SetMinPrice(float value) {
        minPriceText.text = value.ToString("F5");
    }

    public void SetMaxPrice(float value) {
        maxPriceText.text = value.ToString("F5");
    }

    public void SetCurrentPrice(float value) {
        currentPriceText.text = value.ToString("F5");
    }

    public void SetCurrentBalance(float value) {
        currentBalanceText.text = Utils.CurrencyFormat(value);
    }

    /// <summary>
    /// A value of exactly zero hides the label instead of showing "0.00%", while -3.456 shows
    /// "-3.46%".
    /// </summary>
    public void SetPercentageValue(float value) {
        if (value != 0) {
            percentageValueText.text = value.ToString("F2") + "%";
            percentageValueText.enabled = true;
        }
        else {
            percentageValueText.enabled = false;
        }
    }

    public Button CreateTransaction(OrderType transactionType) {
        Button spawnedButton;
        if (transactionType == OrderType.sell) {
            // Count is read before Add, so the new button takes the next index. With three sell
            // buttons already present it gets index 3, the right column of the second row.
            spawnedButton = InstantiateTransactionButton(sellTransactionScrollViewContent, sellButtons.Count);
            sellButtons.Add(spawnedButton);
            // The caption is found by the child name "Captition" under the prefab, and its text
            // comes from the locale key.
            spawnedButton.transform.Find("Captition").GetComponent<Text>().text = Utils.GetLocaleString("sell");
        }
        else {
            spawnedButton = InstantiateTransactionButton(buyTransactionScrollViewContent, buyButtons.Count);
            buyButtons.Add(spawnedButton);
            spawnedButton.transform.Find("Captition").GetComponent<Text>().text = Utils.GetLocaleString("buy");
        }
        // Resizing runs after Add so that the new button counts toward the row total.
        UpdateScrollViewSize(transactionType);
        return spawnedButton;
    }

    Button InstantiateTransactionButton(GameObject TransactionScrollViewContent, int transactionListLength) {
        Button spawnedButton = Instantiate(transactionPrefab, TransactionScrollViewContent.transform).GetComponent<Button>();
        // Only the first instantiated button sets the size. Later buttons reuse it, which assumes
        // every prefab instance has the same rect.
        if (transactionButtonSize == Vector2.zero) {
            Rect transactionRect = spawnedButton.GetComponent<RectTransform>().rect;
            transactionButtonSize = new Vector2(transactionRect.width, transactionRect.height);
        }
        spawnedButton.transform.localPosition = GetButtonPosition(transactionListLength);
        return spawnedButton;
    }

    /// <summary>
    /// Two-column grid: odd indices go to the right column at x = button width, even ones to the
    /// left. Each row is one button height; e.g. height 40 gives index 0 at y -20, index 1 at y
    /// -20, index 2 at y -60, index 3 at y -60, after the offset below.
    /// </summary>
    Vector3 GetButtonPosition(int index) {
        Vector3 buttonPosition = Vector3.zero;
        if (index % 2 != 0) 
        {
            buttonPosition.x = transactionButtonSize.x;
            buttonPosition.y = -(transactionButtonSize.y / 2.0f) * (index - 2);
        }
        else
        {
            buttonPosition.y = -(transactionButtonSize.y / 2.0f) * (index - 1);
        }
        // Shifts by half a width and minus one height; index 0 ends at (w/2, -h/2) relative to
        // the content pivot, so the grid depends on the content's pivot being top-left.
        return buttonPosition + new Vector3(transactionButtonSize.x / 2.0f, -transactionButtonSize.y);
    }

    public void  UpdateScrollViewSize (OrderType orderType) {
        RectTransform scrollViewRecTransform;
        if (orderType == OrderType.sell)
        {
            scrollViewRecTransform = sellTransactionScrollViewContent.GetComponent<RectTransform>();
            // Rows are (Count + 1) / 2 in integer math, so 3 buttons give 2 rows and a height of
            // twice the button height. The width delta stays 0.
            sellTransactionScrollViewContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, (sellButtons.Count + 1) / 2 * transactionButtonSize.y);
            // When the content's anchored y is larger than its own height, the content is
            // translated down by that height.
            if (scrollViewRecTransform.anchoredPosition.y - scrollViewRecTransform.rect.height > 0)
            {
                sellTransactionScrollViewContent.GetComponent<RectTransform>().transform.Translate(0, -scrollViewRecTransform.rect.height, 0);
            }
        }
        else
        {
            scrollViewRecTransform = buyTransactionScrollViewContent.GetComponent<RectTransform>();
            buyTransactionScrollViewContent.GetComponent<RectTransform>().sizeDelta = new  Vector2(0, (buyButtons.Count + 1) / 2 * transactionButtonSize.y);
            if (scrollViewRecTransform.anchoredPosition.y - scrollViewRecTransform.rect.height > 0)
            {
                buyTransactionScrollViewContent.GetComponent<RectTransform>().transform.Translate(0, -scrollViewRecTransform.rect.height, 0);
            }
        }
    }

    /// <summary>
    /// Positions are reassigned from list order, so after a button is removed from either list the
    /// rest close the gap. Content size is not changed here.
    /// </summary>
    public void UpdateTransactionButtonsPositions(List<Button> buttons) {
        for (int i = 0; i < buttons.Count; ++i) {
            buttons[i].transform.localPosition = GetButtonPosition(i);
        }
    }

    public void EnableTransactionButtons() {
        buyButton.interactable = true;
        sellButton.interactable = true;
    }

    public void DisableTransactionButtons() {
        buyButton.interactable = false;
        sellButton.interactable = false;
    }

    public void SetValueMarkHeight(float globalHeight) {
        if (valueMarkEnabled)
        {
            // Converts the world-space height to a screen-pixel y through the main camera, and
            // treats the chart background's anchors as viewport fractions for the bounds.
            float chartLinePosOnScreen = Camera.main.WorldToScreenPoint(new Vector3(0,globalHeight)).y;
            if (chartLinePosOnScreen > Camera.main.ViewportToScreenPoint(chartBackground.anchorMin).y
                && chartLinePosOnScreen < Camera.main.ViewportToScreenPoint(chartBackground.anchorMax).y)
            {
                valueMark.gameObject.SetActive(true);
                // The screen-pixel y is written directly as the anchored y, and the mark stays
                // hidden whenever the line falls outside the chart's vertical range.
                valueMark.anchoredPosition = new Vector3(valueMark.anchoredPosition.x, chartLinePosOnScreen);
            }
            else
            {
                valueMark.gameObject.SetActive(false);
            }
        }
    }

    public void CanEnableValueMark()
    {
        // The mark is enabled only when the reference height divided by Screen.height is exactly
        // 1, for example 1080/1080. With 1080/720 = 1.5 it is hidden, and SetValueMarkHeight then
        // leaves it untouched.
        valueMarkEnabled = mainCanvasScaler.referenceResolution.y / Screen.height == 1;
        valueMark.gameObject.SetActive(valueMarkEnabled);
    }
}
