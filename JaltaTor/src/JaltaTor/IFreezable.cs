/*
 * Internal interface exposing one read-write isInpool flag, visible only within its assembly.
 */
namespace JaltaTor
{
    internal interface IFreezable
    {
        bool isInpool { get; set; }
    }
}
