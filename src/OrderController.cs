/*
 * Binds one open order to its on-screen button and chart line. Initialize must run first: it
 * stores the order and controller and asks the plot script for a buy or sell line. UpdateValue
 * recolours and relabels the button from the order's profit. Destroy removes the button from the
 * game screen's matching list and relayouts before destroying the line.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class OrderController : MonoBehaviour {
    private Controller controller;

    public Button button;

    public PlotScript plotScript;

    public Text value;
    public Text captition;
    [SerializeField]
    private Image image;

    public Color defaultColor;
    public Color profitColor;
    public Color lossColor;

    private Order order;
    private GameObject transactionLine;

    public void Initialize(Order order, Controller controller, PlotScript plotScript) {
        this.order = order;
        this.controller = controller;
        this.plotScript = plotScript;

        if(order.orderType == OrderType.buy) {
            this.transactionLine = this.plotScript.GenerateBuyLine();
        }
        else {
            this.transactionLine = this.plotScript.GenerateSellLine();
        }
    }

    public void UpdateValue() {
        // Only a profit above zero gets the profit colour. Zero and losses both reset to the
        // default colour, which also clears any warning colour set by EnableWarningMark.
        if(order.profit > 0) {
            EnableProfitMark();
        }
        else {
            DisableProfitMark();
        }

        this.value.text = Utils.CurrencyFormat(order.profit);
    }

    public void SetCaptition(string captition) {
        this.captition.text = captition;
    }

    public void Destroy() {
        List<Button> buttonGroup;

        if(order.orderType == OrderType.buy) {
            buttonGroup = this.controller.gameScreenController.buyButtons;
        }
        else {
            buttonGroup = this.controller.gameScreenController.sellButtons;
        }

        // A button already absent from the list is skipped, so layout is updated only when one is
        // actually removed.
        int buttonId = buttonGroup.IndexOf(this.button);
        if(buttonId != -1) {
            buttonGroup.RemoveAt(buttonId);
            this.controller.gameScreenController.UpdateTransactionButtonsPositions(buttonGroup);
            this.controller.gameScreenController.UpdateScrollViewSize(order.orderType);

            GameObject.Destroy(this.button.gameObject);
        }

        GameObject.Destroy(this.transactionLine);
        GameObject.Destroy(this.button);
    }

    public void OnButtonClick() {
        // Only flags the order as closed; nothing in this class removes the button or line.
        order.closed = true;
    }

    public void EnableWarningMark() {
        image.color = lossColor;
    }

    public void DisableWarningMark() {
        image.color = defaultColor;
    }

    private void EnableProfitMark() {
        image.color = profitColor;
    }

    private void DisableProfitMark() {
        image.color = defaultColor;
    }
}
