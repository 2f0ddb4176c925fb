/*
 * Three controller modes, implicitly numbered 0, 1 and 2 in declaration order.
 */
namespace JaltaTor
{
    public enum ControllerType
    {
        Swing,
        SwingNoStrength,
        Metronome
    }
}
