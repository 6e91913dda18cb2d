/*
 * Gives other code a method that destroys this component's whole GameObject.
 */
using UnityEngine;

public class DestroyObject : MonoBehaviour
{
    public void DestroyItself()
    {
        Destroy(gameObject);
    }
}
