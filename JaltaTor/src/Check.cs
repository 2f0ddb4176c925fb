using System;
using UnityEngine;

/// <summary>
/// Checks of conditions the code relies on: a failed check logs its message as an error and
/// throws, so a broken rule stops the caller instead of running on with bad data.
/// </summary>
public static class Check
{
    public static void IsTrue(bool condition)
    {
        IsTrue(condition, "Check failed!");
    }

    public static void IsTrue(bool condition, string message)
    {
        if (!condition)
        {
            Crash(message);
        }
    }

    public static void Crash(string message)
    {
        Debug.LogError(message);
        throw new InvalidOperationException(message);
    }
}
