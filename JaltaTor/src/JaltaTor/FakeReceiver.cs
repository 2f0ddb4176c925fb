/*
 * Gives Unity a component whose public, parameterless methods all have empty bodies. Unity
 * animation events and SendMessage find a method by name on the object's components, so a call to
 * any of these names finds a target here and does nothing. The names follow the sound cues used on
 * menu and battle characters.
 */
using UnityEngine;

namespace JaltaTor 
{
    public class FakeReceiver : MonoBehaviour {
        

        /// <summary>
        /// Menu cues. Each one has an empty body, so a menu animation that calls it plays no sound
        /// from this component.
        /// </summary>
        public void PlayOnoMenuCmon () { }

        public void PlayOnoMenuForce () { }

        public void PlayOnoMenuCageHello () { }

        public void PlayOnoMenuJumpOut () { }

        public void PlayOnoMenuShowLock () { }

        public void PlayOnoMenuSight () { }

        public void PlayOnoMenuFreeHello () { }

        public void PlayOnoMenuStretch () { }

        /// <summary>
        /// Random-variant cues for taunts, hits, stuns and reactions; all are empty here as well.
        /// </summary>
        public void PlayRandomTauntNono () { }

        public void PlayRandomTauntSpanking () { }

        public void PlayRandomFatalitySplash () { }

        public void PlayRandomFolRacHitMidStand () { }

        public void PlayRandomFolRacHitLow () { }

        /// <summary>
        /// Cues for one fixed variant, named with a number, rather than a random one.
        /// </summary>
        public void PlayRacHitLow02 () { }

        public void PlayRacHitLow03 () { }

        public void PlayRacHitLow04 () { }

        public void PlayRacHitHead02 () { }

        public void PlayRacHitHead03 () { }

        public void PlayRandomOnoShakeHead () { }

        public void PlayRandomFolRacHitMid () { }

        public void PlayRandomFolRacHitLowStand () { }

        public void PlayRandomOnoRacStun () { }

        public void PlayRandomGrimaceSfx () { }

        public void PlayRandomLaughSfx () { }

        public void PlayRandomShootBalloon () { }

        public void PlayRandomTakeOut () { }

        public void PlayRandomHitHard () { }

        public void PlayRandomHitSoft () { }

        public void PlayRReactionRaccoon () { }

        /// <summary>
        /// Foley cues. A method that is renamed or removed here leaves any animation event using
        /// that name with no receiver on this object.
        /// </summary>
        public void PlayFolTakeOutBalloon () { }

        public void PlayFolTakeOutLauncher () { }

        public void PlayFolFtstp () { }

        public void PlayFolHitHead () { } 

        public void PlayFolHitHeadStand () { }

        public void PlayFolRaccHitHeadStand () { }

        public void PlayFolHitMidStart () { }

        public void PlayFolHitMidStand () { }

        public void PlayFolHitLowStart () { }

        public void PlayFolHitLowStand () { }

        /// <summary>
        /// Boss-only hit cues.
        /// </summary>
        public void PlayFolBossStandHead () { }

        public void PlayFolBossHitHead03 () { }

        public void PlayFolBossHitHead02 () { }

        public void PlayFolBossHitMid () { }
    }
}
