namespace JaltaTor.FSM
{
    /// <summary>
    /// Shop state, entered with Alternate 4 from the states that set a PreviousId first; the
    /// shop's close button leaves it with Previous, back to the state that opened it.
    /// </summary>
    public class FSMShop : MenuStateMachinePanel
    {
        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();
            Singleton<UIMenuManager>.Instance.OnPreviousButton += OnPrevious;
        }

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();
            Singleton<UIMenuManager>.Instance.OnPreviousButton -= OnPrevious;
        }
    }
}
