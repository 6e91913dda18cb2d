using UnityEngine;

/// <summary>
/// A dummy ahead of the T-Rex (named "Dummy", tagged "Dummy" or "DangerousDummy").
/// </summary>
public class DummyController : MonoBehaviour
{
    public float RunSpeed = 3;
    public GameObject Explosion;

    private bool running;
    private bool caught;

    // Called every physics step while the T-Rex sees the dummy within 20 ahead.
    public void Run()
    {
        if (!caught)
        {
            running = true;
        }
    }

    void FixedUpdate()
    {
        if (running)
        {
            transform.position += Vector3.forward * RunSpeed * Time.deltaTime;
        }
    }

    /// <summary>
    /// Sticks to the T-Rex's head and no longer collides.
    /// </summary>
    public void IsCaught(Transform head)
    {
        running = false;
        caught = true;
        transform.SetParent(head);
        transform.localPosition = Vector3.zero;
        GetComponent<Collider>().enabled = false;
    }

    public void BlowUp()
    {
        Instantiate(Explosion, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
}
