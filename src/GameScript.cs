/*
 * Runs one trading round over a price plot and tracks the player's open orders. A coroutine calls
 * UpdateTransactions every 0.05 s while a game is pending. That update recomputes each open order
 * against PlotScript's current values, moves closed orders' profit into the realized total, and
 * rebuilds the balance from the starting balance. It also enables or disables the buy and sell
 * buttons by margin, warns on the worst loser when the balance falls to 60% of the margins, and
 * force-closes it below 30%. Orders are only removed inside UpdateTransactions, so closing an
 * order means setting its closed flag and waiting for the next update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameScript : MonoBehaviour
{
    public MainScript mainScript;
    public PlotScript plotScript;
    /// <summary>
    /// Holds open orders and orders that were closed but not yet removed by UpdateTransactions.
    /// </summary>
    public List<Order> orders = new List<Order>();
    public bool isGamePending;
    /// <summary>
    /// Realized profit of orders removed during the current game; open orders' profit is not
    /// included.
    /// </summary>
    public float profit;
    /// <summary>
    /// Set while a loss warning is shown, so the warning is cleared only once after the ratio
    /// recovers.
    /// </summary>
    bool wasMarked;

    /// <summary>
    /// Starts the update coroutine, which runs for this component's lifetime and does nothing until
    /// a game is pending.
    /// </summary>
    public void Initialize()
    {
        StartCoroutine(TransactionTimer());
        plotScript.Initialize(mainScript.controller.gameScreenController);
    }

    IEnumerator TransactionTimer()
    {
        while (true)
        {
            if (isGamePending)
                UpdateTransactions();
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Repeats until the list is empty because CloseAllTransactions only flags orders; each
    /// UpdateTransactions pass removes the flagged ones.
    /// </summary>
    public void OnGameStart(int fileId, int currentTime)
    {
        while (orders.Count > 0)
        {
            CloseAllTransactions();
        }
        isGamePending = true;
        // Reset after the old orders are closed, so their profit from the previous game does not
        // carry over.
        profit = 0f;
        mainScript.currentBalance = mainScript.currentUser.startingBalance;
        mainScript.controller.ShowGameCanvas(mainScript.currentBalance);
        plotScript.gameObject.SetActive(true);
        // The plot is started one time unit earlier than currentTime, and the points come from the
        // resource file chosen by fileId.
        plotScript.StartPlot(mainScript.gameTime, currentTime-1, PlotPointArrayManager.GetPointsFromFile(fileId));
    }

    void SetCurrentBalance(float balance)
    {
        mainScript.currentBalance = balance;
        mainScript.controller.gameScreenController.SetCurrentBalance(balance);
    }

    /// <summary>
    /// EndGame runs first so that closing the open orders folds their last profit into the total
    /// before it is sent and displayed.
    /// </summary>
    public void OnGameEnd()
    {
        EndGame();
        mainScript.connection.send.Result(profit);
        mainScript.controller.resultScreenController.Show(mainScript.currentUser.isTrialUser, !mainScript.currentUser.IsAllDataFilled());
        mainScript.controller.resultScreenController.SetResultText(profit);
        mainScript.controller.ShowScoreCanvas();
    }


    public void EndGame()
    {
        isGamePending = false;
        plotScript.TurnOff();
        CloseAllTransactions();
    }

    public void OnSell()
    {
        StartTransaction(OrderType.sell);
    }

    public void OnBuy()
    {
        StartTransaction(OrderType.buy);
    }

    /// <summary>
    /// The new order's price is the plot's current EUR/USD ratio, and its UI button comes from the
    /// game screen.
    /// </summary>
    void StartTransaction(OrderType orderType)
    {
        UnityEngine.UI.Button orderButton = mainScript.controller.gameScreenController.CreateTransaction(orderType);

        Order newOrder = new Order(orderType, plotScript.currentEurUsd, orderButton, mainScript.controller, plotScript);

        // Margin is one lot of 1000 units at the current EUR value; with currentEur 4.2 and lot 1
        // that is 4200.
        newOrder.margin = plotScript.currentEur * 1000 * newOrder.lot;

        orders.Add(newOrder);
    }

    /// <summary>
    /// Called from the coroutine and from CloseAllTransactions; it also computes the total margin
    /// and profit of the open orders for the checks below.
    /// </summary>
    public void UpdateTransactions()
    {
        float orderMargins = 0;
        float allOrderProfits = 0f;

        for (int i = 0; i < orders.Count; i++)
        {
            Order currentOrder = orders[i];
            // A closed order keeps the profit from its last Calculate, which becomes realized
            // here; i is stepped back after Remove so the element that moved into slot i is not
            // skipped.
            if (currentOrder.closed)
            {
                profit += currentOrder.profit;
                currentOrder.orderController.Destroy();
                orders.Remove(currentOrder);
                i--;
            }
            else
            {
                currentOrder.Calculate(plotScript.currentEurUsd, plotScript.currentUsd);
                allOrderProfits += currentOrder.profit;
                orderMargins += currentOrder.margin;
                currentOrder.orderController.UpdateValue();
            }
        }
        // Example: a starting balance of 10000, open orders at -300 and realized profit of 150
        // give 9850.
        mainScript.currentBalance = mainScript.currentUser.startingBalance + allOrderProfits + profit;
        mainScript.controller.gameScreenController.SetCurrentBalance(mainScript.currentBalance);
        // Disables trading when the margin of one more lot-1 order at the current EUR value would
        // exceed the balance.
        if (orderMargins + plotScript.currentEur * 1000 > mainScript.currentBalance)
        {
            mainScript.controller.gameScreenController.DisableTransactionButtons();
        }
        else
        {
            mainScript.controller.gameScreenController.EnableTransactionButtons();
        }
        // Shown as 0 while there are no open orders; otherwise the balance as a percentage of
        // total margin.
        float percentageAboveThreshold = 0;
        if (orderMargins > 0)
        {
            float relativeSavings = mainScript.currentBalance / orderMargins;
            percentageAboveThreshold = relativeSavings * 100;
            // At exactly 0.6 the warning is neither cleared nor set.
            if (relativeSavings > 0.6 && wasMarked)
            {
                MarkMaxLoss(false);
            }
            // Example: a balance of 4000 against 8400 of margin gives about 0.48, so the worst
            // loser is marked; at 2400 the ratio is about 0.29 and that order is closed on the
            // next update.
            if (relativeSavings < 0.6f)
            {
                MarkMaxLoss(true);
            }
            if (relativeSavings < 0.3f)
            {
                CloseMaxLoss();
            }
        }

        mainScript.controller.gameScreenController.SetPercentageValue(percentageAboveThreshold);

    }

    /// <summary>
    /// With false, clears the warning on every order; with true, marks the order with the largest
    /// loss and leaves the others untouched.
    /// </summary>
    void MarkMaxLoss(bool mark)
    {
        wasMarked = mark;
        if (!mark)
        {
            for (int i = orders.Count - 1; i >= 0; i--)
                orders[i].orderController.DisableWarningMark();
            return;
        }

        // -100 means no order is losing, so nothing is marked.
        int index = GetMaxLossIndex();

        if (index > -100)
        {
            orders[index].orderController.EnableWarningMark();
        }
    }

    /// <summary>
    /// Only flags the order; it is removed and its loss realized on the next UpdateTransactions
    /// pass.
    /// </summary>
    void CloseMaxLoss()
    {
        int index = GetMaxLossIndex();
        if (index > -100)
            orders[index].closed = true;
    }

    /// <summary>
    /// Returns the index of the order with the most negative profit, or -100 when no order is
    /// losing.
    /// </summary>
    int GetMaxLossIndex()
    {
        // The start value is above any negative profit, so the first losing order always replaces
        // it.
        int index = -100;
        float min = 1000000f;

        // Scans from the end with a strict comparison, so among equal losses the most recently
        // added order wins.
        for (int i = orders.Count - 1; i >= 0; i--)
        {
            Order currentOrder = orders[i];
            if (currentOrder.profit < 0)
            {
                if (currentOrder.profit < min)
                {
                    min = currentOrder.profit;
                    index = i;
                }
            }
        }
        return index;
    }

    /// <summary>
    /// Flags every order and, when a user is set, runs one update pass that realizes and removes
    /// them.
    /// </summary>
    void CloseAllTransactions()
    {
        for (int i = 0; i < orders.Count; i++)
        {
            orders[i].closed = true;
        }
        if (mainScript.currentUser != null)
        {
            UpdateTransactions();
        }
    }
}

/// <summary>
/// One position: its opening price, order type and lot size, with profit recomputed from the plot's
/// current values by Calculate.
/// </summary>
public class Order
{
    public float lot = 1f;
    public float k_eurusd;
    public OrderType orderType;
    public float profit;
    public bool closed;
    public bool deleted;
    public float margin;
    public float currentPrice;
    public OrderController orderController;

    /// <summary>
    /// Binds the order to the OrderController on the given button and initializes that controller
    /// with this order.
    /// </summary>
    public Order(OrderType orderType, float currentPrice, UnityEngine.UI.Button button, Controller controller, PlotScript plotScript)
    {
        this.orderType = orderType;
        this.currentPrice = currentPrice;
        orderController = button.GetComponent<OrderController>();
        orderController.Initialize(this, controller, plotScript);
    }

    /// <summary>
    /// Example: a buy opened at 1.3500, now 1.3510 with currentUsdPrice 3.1, moves 0.0010, which is
    /// 10 steps of 0.0001 and gives a profit of about 31; a sell gives about -31.
    /// </summary>
    public void Calculate(float currentPrice, float currentUsdPrice)
    {
        float priceChange = currentPrice - this.currentPrice;
        if (orderType == OrderType.sell)
            priceChange *= -1;

        profit = (priceChange / 0.0001f) * currentUsdPrice;
    }

}
