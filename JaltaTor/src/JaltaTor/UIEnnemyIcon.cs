/*
 * Keeps a portrait for one character type with a live count of registered enemies or players still
 * alive. Each RegisterInThisPortrait call subscribes to the instance's OnDeath, fills the avatar
 * from the mini icon, records the default background colors and increments the count. The death
 * handlers unsubscribe, drop the instance and decrement the count. UpdateEnnemyCount then shows an
 * xN label above one and tints the whole portrait with EnnemyBgColor when the count reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace JaltaTor
{
    public class UIEnnemyIcon : MonoBehaviour
    {
        /// <summary>
        /// Tint applied to the background, avatar and overlay once no registered character is
        /// alive.
        /// </summary>
        [SerializeField] private Color EnnemyBgColor = Color.white;

        [SerializeField] private TextMeshProUGUI EnnemyCount;

        /// <summary>
        /// Background colors captured at registration so the portrait can be restored from the
        /// dimmed state.
        /// </summary>
        private Color32 DefautlColor;
        private Color32 DefautlColor2;

        [SerializeField] private GameObject EnnemyBg;

        [SerializeField] public GameObject CharacterAvatar;

        [SerializeField] public GameObject EnnemyBgInside;
        [SerializeField] public GameObject EnnemyCount2;

        [SerializeField] private GameObject OverEnemyAvatar;

        private string _characterName;
        public string CharacterName { get { return _characterName; } }

        /// <summary>
        /// One count shared by enemies and players; both the label and the dimming read it.
        /// </summary>
        private int ennemyCount;
        private List<Enemy> enemyRegistered = new List<Enemy>();
        private List<Player> playerRegistered = new List<Player>();

        public void RegisterInThisPortrait(Enemy e)
        {
            _characterName = e.CharacterData.CharacterId;
            e.OnDeath += AmongDeathE;
            enemyRegistered.Add(e);
            this.CharacterAvatar.GetComponent<Image>().sprite = e.CharacterData.CharacterMiniIcon;

            var size = e.CharacterData.CharacterMiniIcon.rect.size;
            // Pivot x is the sprite pivot divided by sprite width and pivot y is 0, so the avatar
            // stands on its bottom edge at the sprite's pivot column. Example: a 100-wide sprite
            // with pivot x 40 gives pivot (0.4, 0).
            this.CharacterAvatar.GetComponent<RectTransform>().pivot = new Vector2(e.CharacterData.CharacterMiniIcon.pivot.x / size.x, 0);
            this.CharacterAvatar.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            // Re-read from the first child's Image on every registration, so the colors restored
            // later are those seen by the last registration.
            DefautlColor = base.transform.GetChild(0).GetComponent<Image>().color;

            if (EnnemyBgInside)
            {
                DefautlColor2 = EnnemyBgInside.GetComponent<Image>().color;
            }

            IncEnnemyCount();
        }

        public void RegisterInThisPortrait(Player e)
        {
            _characterName = e.CharacterData.CharacterId;
            e.OnDeath += AmongDeathP;
            playerRegistered.Add(e);
            Sprite characterSprite = e.CharacterData.CharacterMiniIcon;
            this.CharacterAvatar.GetComponent<Image>().sprite = characterSprite;

            var size = characterSprite.rect.size;
            // Unlike the enemy overload, the player avatar is also resized to the sprite's pixel
            // size.
            this.CharacterAvatar.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, size.y);
            this.CharacterAvatar.GetComponent<RectTransform>().pivot = new Vector2(characterSprite.pivot.x / size.x, 0);
            this.CharacterAvatar.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            DefautlColor = base.transform.GetChild(0).GetComponent<Image>().color;

            if (EnnemyBgInside)
            {
                DefautlColor2 = EnnemyBgInside.GetComponent<Image>().color;
            }

            IncEnnemyCount();
        }

        public void IncEnnemyCount()
        {
            ennemyCount += 1;
            UpdateEnnemyCount();
        }

        public void UpdateEnnemyCount()
        {
            if (EnnemyCount && EnnemyCount2)
            {
                // A single character shows no multiplier; two or more show text such as "x2".
                if (ennemyCount > 1)
                {
                    EnnemyCount2.gameObject.SetActive(true);
                    EnnemyCount.text = "x" + ennemyCount;
                }
                else
                {
                    EnnemyCount2.gameObject.SetActive(false);
                }
            }

            // Example: two registered enemies give x2 in full color; after both die the count is 0
            // and every part takes EnnemyBgColor.
            if (ennemyCount > 0)
            {
                EnnemyBg.GetComponent<Image>().color = DefautlColor;
                CharacterAvatar.GetComponent<Image>().color = Color.white;

                if (EnnemyBgInside)
                {
                    EnnemyBgInside.GetComponent<Image>().color = DefautlColor2;
                }
                if (OverEnemyAvatar)
                {
                    OverEnemyAvatar.GetComponent<Image>().color = Color.white;
                }
            }
            else
            {
                EnnemyBg.GetComponent<Image>().color = EnnemyBgColor;
                CharacterAvatar.GetComponent<Image>().color = EnnemyBgColor;

                if (EnnemyBgInside)
                {
                    EnnemyBgInside.GetComponent<Image>().color = EnnemyBgColor;
                }
                if (OverEnemyAvatar)
                {
                    OverEnemyAvatar.GetComponent<Image>().color = EnnemyBgColor;
                }
            }
        }

        /// <summary>
        /// Only an instance found in enemyRegistered decrements the count, and its handler is
        /// unsubscribed.
        /// </summary>
        public void AmongDeathE(PlayableInstance e)
        {
            for (int i = 0; i < enemyRegistered.Count; i++)
            {
                Enemy tmp = e as Enemy;

                if (enemyRegistered[i] == tmp)
                {
                    this.ennemyCount -= 1;
                    tmp.OnDeath -= AmongDeathE;
                    enemyRegistered.Remove(tmp);
                    UpdateEnnemyCount();
                }
            }
        }

        /// <summary>
        /// Player counterpart of AmongDeathE, working on playerRegistered.
        /// </summary>
        public void AmongDeathP(PlayableInstance e)
        {
            for (int i = 0; i < playerRegistered.Count; i++)
            {
                Player tmp = e as Player;

                if (playerRegistered[i] == tmp)
                {
                    this.ennemyCount -= 1;
                    tmp.OnDeath -= AmongDeathP;
                    playerRegistered.Remove(tmp);
                    UpdateEnnemyCount();
                }
            }
        }
    }
}
