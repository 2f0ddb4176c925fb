/*
 * Resumes a battle after a watched ad by bringing every player back into play and then advancing
 * at once. Each player is moved back to their last recorded position, or failing that to their
 * terrain spot, healed by 70, and has their transform, layer, physics and death check reset.
 * Animations are then skipped, the sound loop is stopped, models are flipped and character states
 * are reset. Flying coins are placed again, time scale is set back to 1 and the analytics recorder
 * is told that the battle goes on.
 */
using UnityEngine;

namespace JaltaTor.FSM
{
    public class FSMWatchAndAd : GameStateMachinePanel
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, animatorStateInfo, layerIndex);
            JALNERIA.Log("*** AD Enter state Watch");

            for (int i = 0; i < Singleton<PlayerManager>.Instance.GetAll().Count; i++)
            {
                Player player = Singleton<PlayerManager>.Instance.GetAll()[i];

                // Recorded positions are matched to players by index; a player past the end of
                // that list falls back to the terrain spot with the same index.
                if (i < Singleton<ProjectileManager>.Instance.lastPlayersPositions.Count)
                {
                    player.transform.position = Singleton<ProjectileManager>.Instance.lastPlayersPositions[i];
                }
                else
                {
                    JALNERIA.Log("*** Fallback on player spot");
                    if (i < Singleton<Terrain.Ground.TerrainGround>.Instance.TerrainSpots.GetPlayerSpotsNumber)
                    {
                        player.transform.position = Singleton<Terrain.Ground.TerrainGround>.Instance.TerrainSpots.GetPlayerSpot(i);
                    }
                    else
                    {
                        // If neither source has an entry for this index, only a log line is
                        // written and the player keeps their current position.
                        JALNERIA.Log("*** Fallback on player spot didn't work");
                    }
                }

                player.HandleBySequence = false;
                // Adds 70 to the current HP value; no cap is applied in this code.
                player.Health.CurrentHp += 70;
                // Removing before adding leaves exactly one subscription, even if the handler was
                // still attached from earlier in the battle.
                player.Health.OnHealthChanged -= player.CheckForDeathEvent;
                player.Health.OnHealthChanged += player.CheckForDeathEvent;

                player.transform.rotation = Quaternion.identity;
                player.ResetLayer();
                player.physicBehaviour.RestPhysique();
                player.IsActive = true;
            }

            // These run after the per-player reset loop, and the flip and state reset below come
            // after them.
            Singleton<PlayerManager>.Instance.SkipAnimation();
            Singleton<EnemyManager>.Instance.SkipAnimation();
            Singleton<SoundManager>.Instance.StopSfxLoop();

            for (int i = 0; i < Singleton<PlayerManager>.Instance.GetAll().Count; i++)
            {
                Player player = Singleton<PlayerManager>.Instance.GetAll()[i];
                // FlipModel(1) and ResetCharacterState are applied to each player only after the
                // animations have been skipped.
                player.FlipModel(1);
                player.CharacterState.ResetCharacterState();
            }

            Singleton<Terrain.Coins.FlyingCoinsGenerator>.Instance.PlaceCoins(null);

            // Sets the game's time scale back to 1.
            Time.timeScale = 1;

            Singleton<AnalyticsBattleRecorderManager>.Instance.ContinueBattle();

            JALNERIA.Log("*** AD Exit state Watch");
            OnContinue();
        }

        protected override bool SendScreenEnter()
        {
            return false;
        }
    }
}
