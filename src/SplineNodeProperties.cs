/*
 * Inspector-editable pause length and name attached to a scene object.
 */
using UnityEngine;

public class SplineNodeProperties : MonoBehaviour {

    public float BreakTime;
    public string Name;
}
