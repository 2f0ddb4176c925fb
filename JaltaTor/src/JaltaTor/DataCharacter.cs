/*
 * Abstract base asset for every character data type: an id, a localisation key for the display
 * name, and separate prefabs for gameplay and menus, each private field exposed read-only.
 */
using UnityEngine;

namespace JaltaTor
{
    public abstract class DataCharacter : ScriptableObject
    {
        [SerializeField] private string characterId = "";
        [SerializeField] private string characterNameLocalisationKey = "";
        public string CharacterNameLocalisationKey => characterNameLocalisationKey;

        
        [SerializeField] private GameObject characterPrefab;
        public GameObject CharacterPrefab => characterPrefab;
        
        [SerializeField] private GameObject menuCharacterPrefab;
        public GameObject MenuCharacterPrefab => menuCharacterPrefab;


        public string CharacterId => characterId;
    }
}
