/*
 * Draws a price series as a line that scrolls left and makes the latest values available to
 * GameScript. StartPlot splits the triplet array into ratio, EUR and USD series and pre-draws the
 * points that came before the start index. It then lets FixedUpdate append one ratio point per
 * tick at the generator position while shifting the whole plot left. Points are kept in a
 * LineRenderer whose oldest point is dropped once it leaves the camera on the left or the count
 * limit is passed. The camera follows the newest point vertically, and TurnOff resets everything
 * for the next StartPlot.
 */
using System.Linq;
using UnityEngine;

public class PlotScript : MonoBehaviour
{
    LineRenderer lineRenderer;
    Vector3 plotGeneratorStartPosition;
    /// <summary>
    /// Start at the opposite extremes so the first point sets both the minimum and the maximum.
    /// </summary>
    float minPrice = float.MaxValue;
    float maxPrice = float.MinValue;
    float[] plotPointsEurUsd;
    float[] plotPointsUsd;
    float[] plotPointsEur;
    /// <summary>
    /// Milliseconds between points.
    /// </summary>
    float singleTickTime;

    public GameObject plotGeneratorStartoPositionGO;
    public GameObject transactionLineBuyPrefab;
    public GameObject transactionLineSellPrefab;
    GameScreenController gameScreenController;
    public float currentEurUsd;
    public float currentUsd;
    public float currentEur;
    bool isRunning;

    public float plotZoomFactor = 10f;
    [Header("Ustawienia generatora wykresu")]
    [Tooltip("Maksymalna ilość widocznych prostych. 0 = infinity")]
    public int maxVisiblePlotLines;//0 = nieskończoność
    [Tooltip("Szybkość przewijania")]
    public float speed = 0.01f;

    [Header("Ustawienia kamery")]
    [Tooltip("Szybkość podążania kamery")]
    public float spanTime = 0.001f;

    float timer;

    int currentPlotPoint;
    Vector3 velocity = Vector3.zero;

    public System.Collections.Generic.List<GameObject> lines;

    void Start()
    {
        timer = Time.time;
        lineRenderer = GetComponent<LineRenderer>();
        plotGeneratorStartPosition = plotGeneratorStartoPositionGO.transform.position;
    }

    public void Initialize(GameScreenController gameScreenController)
    {
        this.gameScreenController = gameScreenController;
    }

    public void StartPlot(int time, int currentTime, float[] plotPoints)
    {
        timer = Time.time;
        // Index modulo 3 separates the triplets in the order written by GeneratePoints: ratio,
        // then EUR, then USD.
        plotPointsEurUsd = plotPoints.Where((x, i) => i % 3 == 0).ToArray();
        plotPointsEur = plotPoints.Where((x, i) => i % 3 == 1).ToArray();
        plotPointsUsd = plotPoints.Where((x, i) => i % 3 == 2).ToArray();
        // Integer division: a time of 60 over 600 points gives 100 ms per point; if time times
        // 1000 is smaller than the point count the result is 0, and Tick stops at once.
        singleTickTime = (time * 1000) / plotPointsEurUsd.Length;
        // The start index is currentTime times 10; currentTime 5 starts at point 50.
        currentPlotPoint = currentTime * 10;
        var plotGeneratorStartPositionX = transform.InverseTransformPoint(plotGeneratorStartPosition).x;
        for (int i = 0; i < currentPlotPoint && i < plotPointsEurUsd.Length; i++)
        {
            // Earlier points sit 0.05 local units apart to the left of the generator, and points
            // left of the viewport are not drawn.
            var startXPos = plotGeneratorStartPositionX - (currentPlotPoint - i) * 0.05f;
            if (UnityEngine.Camera.main.WorldToViewportPoint(transform.position + new Vector3(startXPos, 0)).x > 0)
            {
                CreatePlotPoint(plotPointsEurUsd[i], startXPos);
            }
        }
        // Snaps the camera to the height of the oldest drawn point so the plot starts in view.
        if (lineRenderer.positionCount > 0)
            Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, this.lineRenderer.transform.TransformPoint(lineRenderer.GetPosition(0)).y, Camera.main.transform.position.z);
        isRunning = true;
    }

    void FixedUpdate()
    {
        if (isRunning)
        {
            Tick();
            SmoothCamera(plotPointsEurUsd, currentPlotPoint, plotZoomFactor);
        }
    }

    /// <summary>
    /// Labels and the min and max prices use the raw value; only the drawn position is multiplied
    /// by plotZoomFactor.
    /// </summary>
    void CreatePlotPoint(float y, float xPosition)
    {
        gameScreenController.SetCurrentPrice(y);//Set current price label

        int positionCount = lineRenderer.positionCount;

        if (y > maxPrice)
            SetMaxPrice(y);

        if (y < minPrice)
            SetMinPrice(y);

        y *= plotZoomFactor;

        // When a point is dropped the count stays the same; otherwise it grows by one.
        if (CheckLaneDeletionCondition())
        {
            lineRenderer.SetPositions(InsertValueAsLastAndRemoveFirst(positionCount, new Vector3(xPosition, y)));
        }
        else
        {
            lineRenderer.positionCount++;
            lineRenderer.SetPosition(positionCount, new Vector3(xPosition, y));
        }

        // Moves the value mark to the new point's world height.
        gameScreenController.SetValueMarkHeight(lineRenderer.transform.TransformPoint(new Vector3(0, y)).y);
    }

    private void SetMinPrice(float value)
    {
        minPrice = value;
        gameScreenController.SetMinPrice(value);
    }

    private void SetMaxPrice(float value)
    {
        maxPrice = value;
        gameScreenController.SetMaxPrice(value);
    }

    /// <summary>
    /// Shifts every position one slot toward the front, dropping the oldest, and writes the new
    /// point into the last slot.
    /// </summary>
    Vector3[] InsertValueAsLastAndRemoveFirst(int positionCount, Vector3 newValue)
    {
        Vector3[] newPositions = new Vector3[lineRenderer.positionCount];
        lineRenderer.GetPositions(newPositions);
        for (int i = 0; i < newPositions.Length - 1; i++)
        {
            newPositions[i] = newPositions[i + 1];
        }
        newPositions[newPositions.Length - 1] = newValue;
        return newPositions;
    }

    /// <summary>
    /// The count is checked before the new point is added, so with maxVisiblePlotLines at 50 the
    /// line holds at most 51 points.
    /// </summary>
    bool CheckLaneDeletionCondition()
    {
        bool result = false;
        if (lineRenderer.positionCount > 0)
        {
            result = IsPointOutOfCameraBound(transform.TransformPoint(lineRenderer.GetPosition(0)));
        }
        if (!result && maxVisiblePlotLines != 0)
        {
            result = lineRenderer.positionCount > maxVisiblePlotLines;
        }
        return result;
    }

    bool IsPointOutOfCameraBound(Vector3 point)
    {
        return UnityEngine.Camera.main.WorldToViewportPoint(point).x < 0;
    }

    /// <summary>
    /// Resetting to one first makes lossyScale.y the parents' scale alone, so the y scale gives
    /// that world scale; with parents at 2 and globalScale 4 the local y becomes 2.
    /// </summary>
    public void ChangeZoomScale(float globalScale)
    {
        transform.localScale = Vector3.one;
        transform.localScale = new Vector3(1, globalScale / transform.lossyScale.y);
    }

    /// <summary>
    /// Each call moves the plot left by speed, and a new point is added once singleTickTime has
    /// passed since the last one; it stops the plot when the interval is 0 or no points are left.
    /// </summary>
    void Tick()
    {
        if (singleTickTime != 0 && currentPlotPoint < plotPointsEurUsd.Length)
        {
            if (Time.time - timer > singleTickTime / 1000f)
            {
                timer = Time.time;
                // New points are placed at the generator's position in local space, which moves
                // right in local terms as the plot shifts left.
                CreatePlotPoint(plotPointsEurUsd[currentPlotPoint], this.transform.InverseTransformPoint(plotGeneratorStartPosition).x);
                currentEurUsd = plotPointsEurUsd[currentPlotPoint];
                currentEur = plotPointsEur[currentPlotPoint];
                // The post-increment advances to the next point after the current values are read.
                currentUsd = plotPointsUsd[currentPlotPoint++];
            }
            this.transform.Translate(new Vector3(-speed, 0));
        }
        else
        {
            isRunning = false;
        }
    }

    /// <summary>
    /// With a single point the camera snaps to it, since SmoothDamp needs the velocity field kept
    /// across calls and there is no earlier point to move from.
    /// </summary>
    public void SmoothCamera(float[] plotPoints, int currentPlotPoint, float zoomFactor)
    {
        Vector3 currentCameraPosition = Camera.main.transform.position;
        if (lineRenderer.positionCount == 1)
        {
            Camera.main.transform.position = new Vector3(currentCameraPosition.x, transform.TransformPoint(lineRenderer.GetPosition(0)).y, currentCameraPosition.z);
        }
        else
        {
            currentCameraPosition = Camera.main.transform.position;
            // After the last point currentPlotPoint equals the array length; this runs one more
            // time before Tick stops the plot, on the last point. The camera damps toward having
            // the latest point at 60% of the viewport height.
            var absoluteY = plotPoints[Mathf.Clamp(currentPlotPoint, 0, plotPoints.Length - 1)] * zoomFactor;
            Vector3 currentCameraPositionInViewPort = Camera.main.WorldToViewportPoint(new Vector3(currentCameraPosition.x, absoluteY));
            var difference = absoluteY - Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.6f, currentCameraPositionInViewPort.z)).y;
            Vector3 targetPosition = Camera.main.transform.position + new Vector3(0, difference);
            Camera.main.transform.position = Vector3.SmoothDamp(Camera.main.transform.position, targetPosition, ref velocity, spanTime);
        }

    }

    public GameObject GenerateBuyLine()
    {
        return GenerateTransactionLine(transactionLineBuyPrefab);
    }

    public GameObject GenerateSellLine()
    {
        return GenerateTransactionLine(transactionLineSellPrefab);
    }

    /// <summary>
    /// Places the line at the height of the newest point, half the prefab's world width left of the
    /// camera's x, and needs at least one drawn point.
    /// </summary>
    GameObject GenerateTransactionLine(GameObject prefab)
    {
        var instance = Instantiate(prefab, new Vector3(UnityEngine.Camera.main.transform.position.x - prefab.transform.lossyScale.x / 2, this.transform.TransformPoint(lineRenderer.GetPosition(lineRenderer.positionCount - 1)).y, prefab.transform.position.z), Quaternion.identity);
        lines.Add(instance);
        return instance;
    }

    /// <summary>
    /// Clears the drawn points, the series, the price range and every transaction line, then
    /// deactivates the object; OnGameStart activates it again before StartPlot.
    /// </summary>
    public void TurnOff()
    {
        isRunning = false;
        currentPlotPoint = 0;
        lineRenderer.positionCount = 0;
        plotPointsEurUsd = null;
        minPrice = float.MaxValue;
        maxPrice = float.MinValue;
        for (int i = 0; i < lines.Count; i++)
        {
            Destroy(lines[i]);
        }
        lines.Clear();
        gameObject.SetActive(false);
    }
}
