namespace JaltaTor.FSM
{
    /// <summary>
    /// Marker for the flow states that are gates (the control, intro and menu states). It has
    /// no members.
    /// </summary>
    public interface IStateMachineGate
    {
    }
}
