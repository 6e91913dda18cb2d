/*
 * Holds one waypoint of a path: position, rotation, arrival time, pause length and an ease-in/out
 * pair. It can be built from explicit values, copied from another node, or sampled from a
 * Transform.
 */
using UnityEngine;

public class SplineNode
{
    internal string Name;
    internal Vector3 Point;
    internal Quaternion Rot;
    internal float ArrivalTime;
    internal float BreakTime;
    internal Vector2 EaseIO;

    internal SplineNode(string n, Vector3 p, Quaternion q, float tArrival, float tBreak, Vector2 io)
    {
        this.Name = n;
        this.Point = p;
        this.Rot = q;
        this.ArrivalTime = tArrival;
        this.BreakTime = tBreak;
        this.EaseIO = io;
    }

    internal SplineNode(SplineNode o)
    {
        this.Name = o.Name;
        this.Point = o.Point;
        this.Rot = o.Rot;
        this.ArrivalTime = o.ArrivalTime;
        this.BreakTime = o.BreakTime;
        this.EaseIO = o.EaseIO;
    }

    /// <summary>
    /// Arrival time and EaseIO keep their defaults (0 and the zero vector).
    /// </summary>
    internal SplineNode(string n, Transform t, float tBreak)
    {
        this.Name = n;
        this.Point = t.position;
        this.Rot = t.rotation;
        this.BreakTime = tBreak;
    }

    /// <summary>
    /// Leave time is arrival plus pause; arrival 2 and break 1.5 give 3.5.
    /// </summary>
    public float GetLeaveTime()
    {
        return this.ArrivalTime + this.BreakTime;
    }
}
