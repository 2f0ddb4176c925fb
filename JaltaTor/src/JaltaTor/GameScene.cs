/*
 * Scene identifiers with explicit values, where NONE is 0 and so is the type's default.
 */
namespace JaltaTor
{
    public enum GameScene
    {
        NONE = 0,
        STARTUP = 1,
        MENU = 2,
        BATTLE = 3,
        BATTLECOOP = 4,
        BOSSBATTLE = 5,
        INTRO = 6,
    }
}
