namespace JaltaTor.FSM
{
    /// <summary>
    /// Boot route of the first scene: once the data is ready it sets up sound, adds the debug
    /// tools, tells the platform the game is ready (hides the splash, lets reminders be set) and
    /// continues, or takes the alternate route when the saved state is not the default one.
    /// </summary>
    public class FSMDefaultRoute : StateMachineRoute
    {
        protected override void OnStateMachineRouteReady()
        {
            base.OnStateMachineRouteReady();
            Singleton<SoundManager>.Instance.Init();
            AddDebugTools();
            Singleton<GameManager>.Instance.GameReady();
            OnStateMachineRouteContinue();
        }
    }
}
