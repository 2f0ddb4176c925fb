/*
 * Battle intro panel. ResetPanel rebuilds one portrait per distinct character id, for the enemies
 * from EnemyManager and the players from PlayerManager. Show runs a DOTween sequence that slides
 * in the player bars, then v, then the enemy bars, and later slides them all out. That timed
 * slide-out calls the lowercase hide, which only retracts the bars and stops the UI audio source;
 * Hide does the same and also hides the panel.
 */
using JaltaTor;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace JaltaTor
{
    public class UIIntro : UIPanel
    {
        private List<UIEnnemyIcon> ennemyPortraits = new List<UIEnnemyIcon>();
        private List<UIEnnemyIcon> playerPortraits = new List<UIEnnemyIcon>();
        public UISlidingPanel ennemiesBars;
        public UISlidingPanel playersBars;
        public UISlidingPanel v;
        [SerializeField] private Transform EnnemiesGroup;
        public GameObject ennemyPortraitPrefab;
        [SerializeField] private Transform playersGroup;
        public GameObject playerPortraitPrefab;
        /// <summary>
        /// These are start times on one sequence, measured from Show, not durations. With the
        /// defaults the player bars move at 0.1 s, v at 0.8 s, the enemy bars at 1.5 s, and
        /// everything retracts at 2 s.
        /// </summary>
        public float playerPanelTime = 0.1f;
        public float vPanelTime = 0.8f;
        public float enemyPanelTime = 1.5f;
        public float hideTime = 2f;
        /// <summary>
        /// Kept so that hide can kill it; each Show builds a new one.
        /// </summary>
        public Sequence seq;

        public override void ResetPanel()
        {

            for (int i = 0; i < playerPortraits.Count; i++)
            {
                if (playerPortraits[i])
                {
                    Destroy(playerPortraits[i].gameObject);
                }
            }

            for (int i = 0; i < ennemyPortraits.Count; i++)
            {
                if (ennemyPortraits[i])
                {
                    Destroy(ennemyPortraits[i].gameObject);
                }
            }

            // The lists are emptied before the rebuild, so the lookup below only finds portraits
            // created earlier in this same pass.
            playerPortraits.Clear();
            ennemyPortraits.Clear();

            for (int j = 0; j < Singleton<EnemyManager>.Instance.GetAll().Count; j++)
            {
                var enemI = Singleton<EnemyManager>.Instance.GetAll()[j];
                UIEnnemyIcon port = null;
                for (int i = 0; i < ennemyPortraits.Count; i++)
                {
                    // Characters sharing a CharacterId share one portrait: the first creates it
                    // and later ones are registered into it. Two enemies with the same id give one
                    // enemy portrait.
                    if (ennemyPortraits[i].CharacterName == enemI.CharacterData.CharacterId)
                    {
                        port = ennemyPortraits[i];
                        break;
                    }
                }
                if (port != null)
                {
                    port.RegisterInThisPortrait(enemI);
                }
                else
                {
                    UIEnnemyIcon tmp = Instantiate(ennemyPortraitPrefab, EnnemiesGroup).GetComponent<UIEnnemyIcon>();
                    ennemyPortraits.Add(tmp);
                    tmp.RegisterInThisPortrait(enemI);
                }
            }

            // Players are grouped the same way, with UIEnnemyIcon portraits under playersGroup.
            for (int j = 0; j < Singleton<PlayerManager>.Instance.GetAll().Count; j++)
            {
                var enemI = Singleton<PlayerManager>.Instance.GetAll()[j];
                UIEnnemyIcon port = null;
                for (int i = 0; i < playerPortraits.Count; i++)
                {

                    if (playerPortraits[i].CharacterName == enemI.CharacterData.CharacterId)
                    {
                        port = playerPortraits[i];
                        break;
                    }
                }
                if (port != null)
                {
                    port.RegisterInThisPortrait(enemI);
                }
                else
                {
                    UIEnnemyIcon tmp = Instantiate(playerPortraitPrefab, playersGroup).GetComponent<UIEnnemyIcon>();
                    playerPortraits.Add(tmp);
                    tmp.RegisterInThisPortrait(enemI);
                }
            }
        }

        public override void Show()
        {
            base.Show();
            seq = DOTween.Sequence();
            seq.InsertCallback(playerPanelTime, () => { playersBars.Show(); });
            seq.InsertCallback(vPanelTime, () => { v.Show(); });
            seq.InsertCallback(enemyPanelTime, () => { ennemiesBars.Show(); });
            seq.InsertCallback(hideTime, () => { hide(); });
            seq.Play();
            Singleton<SoundManager>.Instance.PlayUISound(Singleton<SoundManager>.Instance.UISfx.UIBattleIntro);
        }

        public override void Hide()
        {
            hide();
            base.Hide();
            Singleton<SoundManager>.Instance.UIDirectAudioSource.Stop();
        }

        public void hide()
        {
            // Kill(false) stops the pending callbacks without completing them, so calling hide
            // early also cancels any bar that has not yet slid in.
            seq.Kill(false);
            v.Hide();
            playersBars.Hide();
            ennemiesBars.Hide();
            Singleton<SoundManager>.Instance.UIDirectAudioSource.Stop();
        }
    }
}
