/*
 * Error codes with NONE at 0, which is also the default of the type.
 */
namespace JaltaTor
{
    public enum GameError
    {
        NONE,
        ERROR_NOTFOUND,
        ERROR_FOUNDINMULTIPLESCENES
    }
}
