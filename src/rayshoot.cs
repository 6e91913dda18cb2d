using UnityEngine;

public class rayshoot : MonoBehaviour
{
    public Vector3 AimPoint;
    public Vector3 StartPoint;

    // Draws the shot as the LineRenderer's line from StartPoint to AimPoint.
    public void DrawRay()
    {
        LineRenderer line = GetComponent<LineRenderer>();
        line.SetPosition(0, StartPoint);
        line.SetPosition(1, AimPoint);
    }
}
