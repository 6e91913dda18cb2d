/*
 * Shakes the camera by jittering its local position every frame for ShakeTime seconds, then puts
 * it back. Awake publishes the most recently woken instance as Instance. CameraShake resets the
 * countdown and starts the coroutine only when the shaking flag shows none is running.
 */
using System.Collections;
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    public static CameraMovement Instance;

    public float ShakeTime = 0.3f;
    public float ShakeAmount = 0.2f;

    private float shakeLeft;
    private bool shaking;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// A shake while one runs only restarts its timer, so the rest position stays the first one.
    /// </summary>
    public void CameraShake()
    {
        shakeLeft = ShakeTime;
        if (!shaking)
        {
            StartCoroutine(Shake());
        }
    }

    IEnumerator Shake()
    {
        shaking = true;
        Vector3 rest = transform.localPosition;
        while (shakeLeft > 0)
        {
            // Each axis gets an offset within ±ShakeAmount, ±0.2 by default.
            transform.localPosition = rest + new Vector3(Random.Range(-ShakeAmount, ShakeAmount),
                Random.Range(-ShakeAmount, ShakeAmount), Random.Range(-ShakeAmount, ShakeAmount));
            // Counts down by frame time, so 0.3 seconds at 50 frames a second lasts about 15
            // frames.
            shakeLeft -= Time.deltaTime;
            yield return null;
        }
        transform.localPosition = rest;
        shaking = false;
    }
}
