/*
 * Inspector list of special currencies, each pairing an id with an image and a token prefab,
 * searchable by id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    [System.Serializable]
    public class SpecialCurrenciesData
    {
        public string currencieId;
        
        public Sprite currencieImage;
        public GameObject token;
    }
    
    [CreateAssetMenu(fileName = "Database", menuName = "Database/Currencies", order = 1)]
    public class SpecialCurrenciesDatabase : ScriptableObject
    {
        public List<SpecialCurrenciesData> specialCurrencies;

        public SpecialCurrenciesData GetSpecialCurrency(string id)
        {
            foreach (var specialCurrency in specialCurrencies)
            {
                if (specialCurrency.currencieId.Equals(id))
                    return specialCurrency;
            }

            // Throws instead of returning null; the first entry with a matching id wins when ids
            // repeat.
            throw new System.InvalidOperationException($"Cannot get currency with id \"{id}\"");
        }
    }
}
