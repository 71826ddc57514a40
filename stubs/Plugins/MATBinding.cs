// Stand-in for the MobileAppTracker install-tracking SDK: keeps and prints its calls.
using System;
using System.Collections.Generic;

public static class MATBinding
{
    public static readonly List<string> Calls = new List<string>();

    static void Keep(string call) { Calls.Add(call); Console.WriteLine("[MAT] " + call); }
    public static void Init(string advertiserId, string conversionKey) => Keep("Init " + advertiserId);
    public static void SetDelegate(bool enable) => Keep("SetDelegate " + enable);
    public static void MeasureSession() => Keep("MeasureSession");
}
