/*
 * Flags enum of twelve tutorial conditions, one bit each from 1 to 2048, so several can combine in
 * one value.
 */
using System;

namespace JaltaTor
{
    [Flags]
    public enum TutoCompletionEvent
    {
        /// <summary>
        /// These use the same bit values 1, 2 and 4 as the three members of BattleCompletionEvent.
        /// </summary>
        BATTLE_WIN = 1 << 0,
        BATTLE_LOSE = 1 << 1,
        BATTLE_QUIT = 1 << 2,
        REWARD_BOX_OPEN = 1 << 3,
        BUILD_ONCE = 1 << 4,
        HAS_SELECTED_A_CHARACTER = 1 << 5,
        FREE_BOX_OPEN = 1 << 6,
        CAGE_ONCE = 1 << 7,
        CLICK_ON_THUMBNAIL = 1 << 8,
        MENU = 1 << 9,
        CLICK_ON_FREEOFFER = 1 << 10,
        OPEN_CHARACTER_SELECT = 1 << 11

    }
}
