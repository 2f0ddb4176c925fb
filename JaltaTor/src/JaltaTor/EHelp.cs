/*
 * Two help topics: LearnToShoot is 0 and LearnToTap is 1.
 */
namespace JaltaTor
{
    public enum EHelp
    {
        LearnToShoot,
        LearnToTap
    }
}
