/*
 * Static helpers that each build one analytics event with a fixed event id and group id and hand
 * it to the JALNERIA singleton. Callers supply only the varying values; each helper decides which
 * slot each value goes into, and unused slots are filled with null or zero. Currency-change events
 * share the "gc" group and put currency id, item id, change and new balance in the first four
 * slots. Only Click and ScreenEnter mark their events as on-demand.
 */
using JaltaTor.Data;
using JaltaTor.Data.Character;
using JaltaTor.Data.Missions;

namespace JaltaTor
{
    public static class O7Analytics
    {
        /// <summary>
        /// The mission id goes in the second string slot; the first is left null.
        /// </summary>
        public static void Mission(string missionId)
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent(
                "mission",
                "completed",
                null,
                missionId,
                0,
                0,
                null,
                0,
                null,
                false));
        }

        /// <summary>
        /// Slots, in order: currency, box id, change, balance, then the source in the fifth string
        /// slot.
        /// </summary>
        public static void RewardBox(
            string currencyId,
            string rewardBoxId,
            long   currencyChange,
            long   newCurrencyBalance,
            string source)
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("reward-box", "gc", currencyId, rewardBoxId, currencyChange, newCurrencyBalance, source, 0, null,false));
        }
        
        /// <summary>
        /// Two overloads share this event id: this one records an unlock by source in the
        /// "character-info" group, and the four-argument one records the currency spent in the "gc"
        /// group.
        /// </summary>
        public static void CharacterUnlock(string characterId, string source)
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("character-unlock", "character-info", null, characterId, 0, 0, source, 0, null, false));
        }

        public static void CharacterUnlock(string characterId, string currencyId, long currencyChange, long newCurrencyBalance)
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("character-unlock", "gc", currencyId, characterId, currencyChange, newCurrencyBalance, null, 0, null, false));
        }

        public static void CharacterSelect(string previousCharacterId, string newCharacterId)
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("character-select", "character-info", previousCharacterId, newCharacterId, 0, 0, null, 0, null, false));
        }

        /// <summary>
        /// The battle id goes into the second long slot, the level name into the fifth string slot,
        /// and the seed is stored as text in the data slot; for example, seed 42 is sent as data
        /// "42".
        /// </summary>
        public static void Started(string characterId, string worldId, long battleId, string levelName, int levelSeed)
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("started", "battle", characterId, worldId, 0, battleId,levelName , 0, levelSeed.ToString(), false));
        }
        
        /// <summary>
        /// Turn count and battle id take the two long slots, the finish type takes the fifth string
        /// slot, and the duration takes the result slot.
        /// </summary>
        public static void Finish(string characterId, string worldId, long numberOfTurns, long battleId, string finishType, long battleDuration, string data)
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("finish", "battle", characterId, worldId, numberOfTurns, battleId, finishType, battleDuration, data, false));
        }

        public static void Battle(string currencyId, string battleId, long currencyChange, long newCurrencyBalance)
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("battle", "gc", currencyId, battleId, currencyChange, newCurrencyBalance, null, 0, null, false));
        }

        /// <summary>
        /// The two Building overloads differ by group: this currency form puts the world id in the
        /// fifth slot, while the "build" form puts the world id first, upgrades left in the first
        /// long slot and an unlocked world id in the fifth.
        /// </summary>
        public static void Building(string currencyId, string itemId, long currencyChange, long newCurrencyBalance, string worldId  )
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("building", "gc", currencyId, itemId, currencyChange, newCurrencyBalance, worldId, 0, null, false));
        }

        public static void Building(string worldId, string itemId, long upgradesLeft, string unlockedWorldId)
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("building", "build", worldId, itemId, upgradesLeft, 0, unlockedWorldId, 0, null, false));
        }
        

        public static void DailyDeal(string currencyId, string offerId, long currencyChange, long newCurrencyBalance)
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("daily-deal", "gc", currencyId, offerId, currencyChange, newCurrencyBalance, null, 0, null, false));
        }

        /// <summary>
        /// Complete and Click are the pair JALNERIA sends around a rewarded video, each with the
        /// offer type and sequence number; Click is on-demand and Complete is not.
        /// </summary>
        public static void Complete(string offerType,long seqNum)
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("complete", "video-offers", null, offerType, seqNum, 0, null, 0, null, false));
        }
        
        public static void Click(string offerType,long seqNum)
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("click", "video-offers", null, offerType, seqNum, 0, null, 0, null, true));
        }
        
        /// <summary>
        /// Shop entry records the source screen and button; the matching exit event carries no
        /// values.
        /// </summary>
        public static void ScreenEnterShop(string sourceScreen,string sourceButton)
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("screen-enter", "screen-iap", null, sourceScreen, 0, 0, sourceButton, 0, null, false));
        }

        public static void ScreenExitShop()
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("screen-exit", "screen-iap", null, null, 0, 0, null, 0, null, false));
        }
        
        public static void ScreenEnter(string currentScreenId)
        {
            Singleton<JALNERIA>.Instance.AnalyticEvent(new O7AnalyticEvent("screen-enter", "screen", null, currentScreenId, 0, 0, null, 0, null, true));
        }
    }
}
