/*
 * Flags enum of battle outcomes at bits 1, 2 and 4, so BATTLE_WIN | BATTLE_QUIT combines to 5.
 */
using System;

namespace JaltaTor
{
    [Flags]
    public enum BattleCompletionEvent
    {
        BATTLE_WIN = 1 << 0,
        BATTLE_LOSE = 1 << 1,
        BATTLE_QUIT = 1 << 2
    }
}
