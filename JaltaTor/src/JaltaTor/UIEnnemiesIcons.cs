/*
 * Portrait strip for enemies that is rebuilt on every reset. It first destroys the old portraits.
 * It then groups the EnemyManager's current enemies by character id, creating one portrait for
 * each distinct id and registering every enemy with that id into it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JaltaTor
{

    #region Declaration

    public class UIEnnemiesIcons : UIPanel
    {
        #region Variables
        private List<UIEnnemyIcon> ennemyPortraits = new List<UIEnnemyIcon>();
        [SerializeField]
        Transform EnnemiesGroup;

        public GameObject ennemyPortraitPrefab;


        #endregion

        #region Virtuals

        public override void ResetPanel()
        {
            for(int i=0;i< ennemyPortraits.Count;i++)
            {
                // Unity's null check skips portraits whose objects were already destroyed.
                if (ennemyPortraits[i])
                {
                    Destroy(ennemyPortraits[i].gameObject);
                }
            }
            ennemyPortraits.Clear();


            for (int i = 0; i < Singleton<EnemyManager>.Instance.GetAll().Count; i++)
            {
                Enemy ennemy = Singleton<EnemyManager>.Instance.GetAll()[i];
                UIEnnemyIcon uiEnnemyPortrait = null;

                // Linear search for a portrait whose CharacterName equals this enemy's
                // CharacterId. For ids A, A, B the first A creates a portrait, the second A joins
                // it, and B creates a second one, giving two portraits.
                for (int j = 0; j < ennemyPortraits.Count; j++)
                {

                    if (ennemyPortraits[j].CharacterName == ennemy.CharacterData.CharacterId)
                    {
                        uiEnnemyPortrait = ennemyPortraits[j];
                        break;
                    }
                }


                if (uiEnnemyPortrait != null)
                {
                    uiEnnemyPortrait.RegisterInThisPortrait(ennemy);
                }
                else
                {
                    // A new portrait is added to the list before it registers the enemy, so later
                    // enemies with the same id find it.
                    UIEnnemyIcon uiEnnemyPortraitNew = Instantiate(ennemyPortraitPrefab, EnnemiesGroup).GetComponent<UIEnnemyIcon>();
                    ennemyPortraits.Add(uiEnnemyPortraitNew);
                    uiEnnemyPortraitNew.RegisterInThisPortrait(ennemy);
                }
            }
        }

        #endregion
    }
    #endregion
}
