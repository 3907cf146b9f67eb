using UnityEngine;

/// <summary>
/// Moves the background after the device's tilt, read from the gyroscope's gravity.
/// </summary>
public class BackgroundGyroscope : MonoBehaviour
{
    public float range = 20f;

    private Vector3 startPosition;
    private bool initialized;

    public void Initialize()
    {
        Input.gyro.enabled = true;
        this.startPosition = this.transform.localPosition;
        this.initialized = true;
    }

    void Update()
    {
        if (this.initialized)
        {
            Vector3 gravity = Input.gyro.gravity;
            this.transform.localPosition = this.startPosition + new Vector3(gravity.x, gravity.y) * this.range;
        }
    }
}
