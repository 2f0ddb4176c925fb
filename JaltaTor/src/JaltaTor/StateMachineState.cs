/*
 * Ten states numbered 0 to 9; GAME_SETUP_DEFAULT is 0 and is therefore the type's default value.
 */
namespace JaltaTor
{
    public enum StateMachineState
    {
        GAME_SETUP_DEFAULT,
        MENU_MAINMENU,
        MENU_SHOP,
        MENU_CAGES,
        MENU_BUILDER,
        BATTLECOOP_STARTUP,
        BATTLE_STARTUP,
        BATTLE_FATALITY,
        BATTLE_PLAYERTURN,
        BATTLE_ENEMYTURN
    }
}
