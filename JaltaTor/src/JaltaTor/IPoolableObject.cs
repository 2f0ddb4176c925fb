/*
 * Declares a single OnReset callback that poolable implementers must provide.
 */
namespace JaltaTor
{
    public interface IPoolableObject
    {
        void OnReset();
    }
}
