/*
 * Waits in the menu intro state for the game manager's start request. It then drops its
 * subscription and loads the JungleIntro scene in single mode, which replaces the loaded scenes.
 */
using JaltaTor.Core;
using JaltaTor.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JaltaTor.FSM
{
    public class FSMMenuIntro : StateMachineDefaultBehaviour
    {
        #region Event Management

        protected override void RegisterForEvent()
        {
            base.RegisterForEvent();

            Singleton<GameManager>.Instance.OnStartGameStateRequested += OnIntroRequested;

            // Called on every registration, right after subscribing.
            Singleton<JALNERIA>.Instance.OnWaitForVesselReady();
        }

        protected override void UnRegisterForEvent()
        {
            base.UnRegisterForEvent();

            Singleton<GameManager>.Instance.OnStartGameStateRequested -= OnIntroRequested;
        }

        #endregion

        #region Button Management

        private void OnIntroRequested()
        {
            // Unsubscribes before the scene load so the handler is not left on the GameManager
            // singleton.
            UnRegisterForEvent();
            SceneManager.LoadScene("JungleIntro", LoadSceneMode.Single);
        }

        #endregion
    }
}
