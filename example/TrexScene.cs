using System;
using UnityEngine;

public class TrexScene
{
    public static void Play(Action<string> print) { }
}
