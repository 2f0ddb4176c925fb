/*
 * Flags enum with two single-bit conditions, 1 and 2, which combine into 3.
 */
using System;

namespace JaltaTor
{
    [Flags]
    public enum LevelCompletionEvent
    {
        PROGRESSION_REACHED = 1 << 0,
        NUMBER_BATTLE = 1 << 1
    }
}
