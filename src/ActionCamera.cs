using UnityEngine;

public class ActionCamera : MonoBehaviour
{
    private Transform target;

    public void SetTarget(Transform t)
    {
        target = t;
    }

    // After the target has moved this frame.
    void LateUpdate()
    {
        if (target != null)
        {
            transform.LookAt(target);
        }
    }
}
