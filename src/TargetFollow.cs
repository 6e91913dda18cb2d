/*
 * Each physics step, eases this object's z toward the target's z with SmoothDamp, keeping its own
 * x and y.
 */
using UnityEngine;

public class TargetFollow : MonoBehaviour {

    public Transform targetToFollow;
    public float dampTime = 0.15f;

    Vector3 velocity = Vector3.zero;

    public void FixedUpdate()
    {
        Vector3 point = targetToFollow.position;
        point.y = transform.position.y;
        point.x = transform.position.x;

        transform.position = Vector3.SmoothDamp(transform.position, point, ref velocity, dampTime);
    }   

}
