/*
 * Holds the inspector-assigned array of selectable characters and answers lookups over it by
 * index, id, in-app key and the player's saved selection. The currency queries combine each
 * entry's cost type, currency id and quantity with the balance and unlock state read from
 * DataManager.Instance.PlayerData. That field is set only in DataManager's SingletonAwake, so
 * these queries need it to have run first. Every search scans in array order, so the earliest
 * entry wins when ids or keys repeat.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    [CreateAssetMenu(fileName = "Database", menuName = "Database/Character", order = 1)]
    public class CharacterDatabase : ScriptableObject
    {
        [SerializeField] private CharacterSelectionData[] _characters;
        public int GetCharactersCount => _characters.Length;

        /// <summary>
        /// Plain array access, so an index outside 0 to GetCharactersCount - 1 throws
        /// IndexOutOfRangeException rather than returning null.
        /// </summary>
        public CharacterSelectionData GetCharacterAtIndex(int index)
        {
            return _characters[index];
        }
        
        public CharacterSelectionData GetCharacterWithId(string id)
        {
            for (var index = 0; index < GetCharactersCount; index++)
            {
                if (_characters[index].Id == id)
                {
                    return _characters[index];
                }
            }

            // No match yields null, unlike GetCharacterWithIapKey, which throws, so callers must
            // check the result.
            return null;
        }

        public int GetCurrentSelectedCharacterIndex()
        {
            for(int i = 0; i < _characters.Length; i++)
            {
                if( _characters[i].Id == DataManager.Instance.PlayerData.GetSelectedCharacted())
                    return i;
            }

            // When the saved selection matches no entry, index 0 is returned, so the first
            // character acts as the default.
            return 0;
        }

        /// <summary>
        /// Sums the quantities of every still-locked character priced in this special currency and
        /// returns true when the balance is below that sum. Example: locked costs 50 and 30 give
        /// 80; a balance of 60 returns true and 80 returns false. With no such characters the sum
        /// is 0 and the result is false.
        /// </summary>
        public bool IsACharacterUnlockableWithThisCurrency(string currencyId)
        {
            int totalQty = 0;
        
            for(int i = 0; i < _characters.Length; i++)
            {
                if(_characters[i].CostType == CharacterSelectionData.ECharacterCostType.SpecialCurrensie 
                   && _characters[i].currencieId == currencyId && !DataManager.Instance.PlayerData.IsCharacterUnlocked(_characters[i].Id))
                {
                    totalQty += _characters[i].Quantity;
                }
            }
        
            if(DataManager.Instance.PlayerData.GetCurrency(currencyId) < totalQty)
            {
                return true;
            }
        
            return false;
        }

        /// <summary>
        /// Among locked characters in this currency that cost more than the balance, returns the
        /// cheapest, or null if none qualify. The strict less-than keeps the earliest entry on
        /// ties: balance 20 with costs 50, 30, 30 returns the first 30.
        /// </summary>
        public CharacterSelectionData GetFirstCharacterLockedPlayableWithThisCurrencyBeneathCurrentQuantity(string currencyId)
        {
            int currentCurrency = DataManager.Instance.PlayerData.GetCurrency(currencyId);
            List<CharacterSelectionData> characterNbRemainingUnderCurrentCurrency = new List<CharacterSelectionData>();
        
            for (int i = 0; i < _characters.Length; i++)
            {
                if (_characters[i].CostType == CharacterSelectionData.ECharacterCostType.SpecialCurrensie
                    && _characters[i].currencieId == currencyId &&
                    !DataManager.Instance.PlayerData.IsCharacterUnlocked(_characters[i].Id) && _characters[i].Quantity > currentCurrency)
                {
                    characterNbRemainingUnderCurrentCurrency.Add(_characters[i]);
                }
            }
        
            if (characterNbRemainingUnderCurrentCurrency.Count > 0)
            {
                int characterWithRemainingKeyLessIndex = 0;
                int characterToUnlock = characterNbRemainingUnderCurrentCurrency[0].Quantity;
                
                for (int i = 1; i < characterNbRemainingUnderCurrentCurrency.Count; i++)
                {
          
                    if (characterNbRemainingUnderCurrentCurrency[i].Quantity <  characterToUnlock)
                    {
                        characterWithRemainingKeyLessIndex = i;
                        characterToUnlock = characterNbRemainingUnderCurrentCurrency[i].Quantity;
                    }
                }
        
                return characterNbRemainingUnderCurrentCurrency[characterWithRemainingKeyLessIndex];
            }
        
            return null;
        }
        
        /// <summary>
        /// Only an exact match counts: a locked character in this currency whose quantity equals
        /// the balance, otherwise null.
        /// </summary>
        public CharacterSelectionData GetCharacterUnlockedWithToken(string currencyId)
        {
            int currentCurrency = DataManager.Instance.PlayerData.GetCurrency(currencyId);
        
            for (int i = 0; i < _characters.Length; i++)
            {
                if (_characters[i].CostType == CharacterSelectionData.ECharacterCostType.SpecialCurrensie
                    && _characters[i].currencieId == currencyId &&
                    !DataManager.Instance.PlayerData.IsCharacterUnlocked(_characters[i].Id) && _characters[i].Quantity == currentCurrency)
                {
                    return _characters[i];
                }
            }
            
            return null;
        }

        public CharacterSelectionData GetCharacterWithIapKey(string iapKey)
        {
            foreach (var character in _characters)
            {
                if (character.InAppKey.Equals(iapKey))
                    return character;
            }
            
            // Throws when no entry carries the key, so callers must pass a key present in the
            // array.
            throw new System.InvalidOperationException($"Cannot get character with iap key \"{iapKey}\"");
        }
    }
}
