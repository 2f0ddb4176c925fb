/*
 * An Inspector-edited record for one selectable character: an id, name, description, two sprites
 * and a cost made of a cost type, quantity, region id, special currency id and in-app key. All of
 * it is read-only through properties except currencieId, which is a public field marked with
 * SpecialCurrencyAtribute.
 */
using UnityEngine;

namespace JaltaTor
{
    [System.Serializable]
    public class CharacterSelectionData
    {
        [SerializeField]
        private string _id = string.Empty;

        [SerializeField]
        private string _name = string.Empty;

        [SerializeField]
        private string _description = string.Empty;

        [SerializeField]
        private Sprite _characterImage = null;

        [SerializeField]
        private Sprite _tapAbilityIcon = null;

        [SerializeField]
        private ECharacterCostType costType = ECharacterCostType.Coin;

        [SerializeField]
        private int quantity;

        [SerializeField]
        string region_id = "";

        [SpecialCurrencyAtribute]
        public string currencieId;

        [SerializeField]
        string inAppKey = string.Empty;

        public Sprite CharacterImage => _characterImage;
        public string Id => _id;
        public string Name => _name;
        public string Description => _description;
        public Sprite TapAbilityIcon => _tapAbilityIcon;
        public ECharacterCostType CostType => costType;
        public int Quantity => quantity;
        public string RegionId => region_id;
        public string InAppKey => inAppKey;

        /// <summary>
        /// Unity stores enum fields as their integer values, so changing these numbers would remap
        /// cost types already saved in assets.
        /// </summary>
        public enum ECharacterCostType
        {
            None = -1,
            Coin = 0,
            SpecialCurrensie = 1,
            InApp = 2,
            Region = 3
        }

    }
}
