/*
 * Runs the shop's purchase flow as a persistent singleton over the shop item database loaded from
 * DataManager. The confirmation panel calls PurchaseStoreItem, which finds the record by ID, lets
 * PurchaseItem deduct coins, keys or region tokens, and then grants coins or keys through
 * ProgressionSystem. In-app purchases are only started here; their rewards arrive later through
 * IapCallback, which is subscribed at awake and unlocks characters or adds keys before saving
 * player data. Store-reported prices and quantities are kept as overrides, and the confirmation
 * panel reads them when it shows iAP items. SingletonAwake must run before the purchase methods,
 * and RegisterPanel before the confirmation panel methods.
 */
using System.Collections.Generic;
using UnityEngine;

using Renrebex.Sdk;

namespace JaltaTor.Shop
{
    /// <summary>
    /// Store-reported data for one in-app purchase product, keyed by IAPID; the confirmation panel
    /// shows IAPLOCALPRICE and IAPQTY instead of the database price and quantity when one exists.
    /// </summary>
    public class ShopDataOverride
    {
        public string IAPID { get; set; }
        public string IAPLOCALPRICE { get; set; }
        public int IAPQTY { get; set; }
    }


    //class managing shop items and purchases
    public class ShopManager : Singleton<ShopManager>
    {

        private ShopItemDatabase _shopdb = null; //shop item database 
        private UIShop _shopPanel;              //Link to the UI Shop

        public ShopManager() : base(true) { } //identify the manager as persistent

        /// <summary>
        /// Filled by SetIAPInfo and emptied only by ClearShopOverrides, so repeated SetIAPInfo
        /// calls for the same ID add duplicate entries.
        /// </summary>
        private List<ShopDataOverride> _shopDataOverride = new List<ShopDataOverride>();


        #region Initialization
        //called when the singleton is instantiated
        protected override void SingletonAwake()
        {
            //load the shop item database
            _shopdb = Singleton<DataManager>.Instance.MemoryData.GetShopItemDatabase();                


            // Purchases started by PurchaseIapItem report back through this event, so iAP rewards
            // are granted in IapCallback rather than in PurchaseStoreItem.
            Singleton<JALNERIA>.Instance.OnPurchaseCallback += IapCallback;
        }



        /// <summary>
        /// Must be called before ShowConfirmationPanel or HideConfirmationPanel, since both of them
        /// dereference the registered panel.
        /// </summary>
        public void RegisterPanel(UIShop shopPanel)
        {
            _shopPanel = shopPanel;
        }

        #endregion 
        #region Manager methods

        //return a reference to the list of all shop item for other classes to pick
        public ShopData[] GetShopItemList()
        {
            // The assertion requires SingletonAwake to have loaded the database; the reference is
            // then reloaded from DataManager on every call.
            Check.IsTrue(_shopdb != null, "shopdb not initialized. Init method must be called before");

            _shopdb = Singleton<DataManager>.Instance.MemoryData.GetShopItemDatabase();
            return _shopdb.StoreItems;
        }

        //method for user to buy an item, will return false if not enough currency
        //and this triggers a pop-up stating not enough money
        bool PurchaseItem(ShopData sd, out int missingQuantity)
        {
            // Only the Key case changes this; coin and region token shortfalls leave it 0, which
            // keeps the not-enough-money popup in the confirmation panel limited to keys.
            missingQuantity = 0; //for keys, return the difference user need to purchase

            //return value
            bool success = false;

            // Each paid case checks the balance before deducting, so a failed check leaves that
            // balance unchanged.
            switch (sd.BuyWith)
            {
                case CurrencyType.Coin:

                    //If user has enough money, take the coins and return true
                    if (Singleton<DataManager>.Instance.PlayerData.GetCoins() >= sd.ValueInCoinKeysOrToken)
                    {

                        // substract the coins from the player
                        Singleton<ProgressionSystem>.Instance.ModifyCoinsNumber(-sd.ValueInCoinKeysOrToken, true);

                        success = true;
                    }
                    break;

                case CurrencyType.Key:

                    //if enough keys exist, take enough keys
                    int k = Singleton<DataManager>.Instance.PlayerData.GetKeys();
                    if (k >= sd.ValueInCoinKeysOrToken)
                    {
                        Singleton<ProgressionSystem>.Instance.ModifyKeysNumber(-sd.ValueInCoinKeysOrToken, true);

                        success = true;
                    }

                    // Example: a price of 30 with 12 keys deducts nothing, sets 18 here and
                    // returns false; with 40 keys it deducts 30 and computes -10, which
                    // PurchaseStoreItem overwrites with 0 on success.
                    missingQuantity = sd.ValueInCoinKeysOrToken-k;
                    break;


                case CurrencyType.RegionToken:


                    //if enough tokens exist, take enough token
                    if (Singleton<DataManager>.Instance.PlayerData.GetCurrency(sd.RegionTokenId) >= sd.ValueInCoinKeysOrToken)
                    {
                        Singleton<ProgressionSystem>.Instance.ModifySpecialCurrency(sd.RegionTokenId, -sd.ValueInCoinKeysOrToken);

                        success = true;
                    }

                    break;
                // Nothing is deducted for free offers; PurchaseStoreItem grants the reward stored
                // in the record's Offer.
                case CurrencyType.FreeOffer:

                    success = true; // always succeeds. 
                    break;

                // success stays false, so PurchaseStoreItem returns false for iAP items, and any
                // reward is granted later in IapCallback.
                case CurrencyType.iAP:

                    Singleton<JALNERIA>.Instance.PurchaseIapItem(sd.ShopItemId);

                    break;
            }

            return success;
        }


        /// <summary>
        /// Both this method and HideConfirmationPanel forward to the panel set by RegisterPanel.
        /// </summary>
        public void ShowConfirmationPanel(ShopData sd)
        {
            _shopPanel.ShowConfirmationPanel(sd);
        }

        public void HideConfirmationPanel()
        {
            _shopPanel.HideConfirmationPanel();
        }




        //Method to make store item purchase
        //Item ID is the name of the object of the store item
        //missing quantity is how many keys is needed if not enough keys exist
        public bool PurchaseStoreItem(string shopItemID, out int missingQuantity)
        {
            Check.IsTrue(_shopdb != null, "shopdb not initialized. Init method must be called before");

            // Linear search by ShopItemId; the first matching record that reaches a return
            // statement decides the result.
            foreach(ShopData shopData in _shopdb.StoreItems)
            {
                //If item found in shop database
                if(shopData.ShopItemId == shopItemID)
                {
                    //buy the item
                    if (PurchaseItem(shopData, out missingQuantity ))
                    {
                        // Clears the negative difference that the Key case computes when the
                        // player had more keys than the price.
                        missingQuantity = 0;

                        //return the corresponding item
                        switch (shopData.ItemType)
                        {
                            // The granted amount is ShopItemQty, whatever currency was paid.
                            case ItemType.Coin:

                                Singleton<ProgressionSystem>.Instance.ModifyCoinsNumber(shopData.ShopItemQty, true);
                                if (shopData.BuyWith == CurrencyType.Key)
                                {

                                    // Analytics is logged only for the keys-to-coins exchange,
                                    // after both the deduction and the grant, with the balances
                                    // read at that point.
                                    O7Analytics.DailyDeal("keys", "keysToCoins", -shopData.ValueInCoinKeysOrToken, Singleton<DataManager>.Instance.PlayerData.GetKeys());
                                    O7Analytics.DailyDeal("coins", "keysToCoins", shopData.ShopItemQty, Singleton<DataManager>.Instance.PlayerData.GetCoins());
                                }
                                return true;
                            case ItemType.Key:
                                Singleton<ProgressionSystem>.Instance.ModifyKeysNumber(shopData.ShopItemQty, true);
                                // Mirrors the coin case: only coins-to-keys exchanges are logged.
                                if (shopData.BuyWith == CurrencyType.Coin)
                                {
                                    O7Analytics.DailyDeal("coins", "coinsToKeys", -shopData.ValueInCoinKeysOrToken, Singleton<DataManager>.Instance.PlayerData.GetCoins());
                                    O7Analytics.DailyDeal("keys", "coinsToKeys", shopData.ShopItemQty, Singleton<DataManager>.Instance.PlayerData.GetKeys());
                                }
                                return true;
                             
                            case ItemType.Other:
                                // For Other items, only free offers grant anything, taken from the
                                // type and quantity of the nested Offer record; any other currency
                                // returns false here.
                                if(shopData.BuyWith == CurrencyType.FreeOffer) //then it should be handled by Ads purchase
                                {
                                    switch (shopData.Offer.ItemType)
                                    {
                                        case ItemType.Coin:
                                            Singleton<ProgressionSystem>.Instance.ModifyCoinsNumber(shopData.Offer.ShopItemQty, true);

                                            return true;
                                        case ItemType.Key:
                                            Singleton<ProgressionSystem>.Instance.ModifyKeysNumber(shopData.Offer.ShopItemQty, true);
                                            return true;

                                        // Falls through to default, so Offer items of type Other
                                        // return false.
                                        case ItemType.Other: //discard all stickers & clothings

                                        default:
                                            return false;

                                    }
                                }
                                return false;
                     
                            default: //discard all stickers & clothings

                                // continue applies to the enclosing foreach, so the search goes on
                                // to the next database entry with this ID and ends in the final
                                // false if no other entry matches.
                                continue;


                        }
                    }

                    // Reached when PurchaseItem fails; missingQuantity keeps the value
                    // PurchaseItem set.
                    return false; //purchase failed

                }
            }
            // No record with this ID: reported as a failure with no shortfall, so the caller shows
            // no popup.
            missingQuantity = 0;
            return false;
        }

        public void ClearShopOverrides()
        {
            _shopDataOverride.Clear();
        }

        /// <summary>
        /// Adds one override for each iAP record whose ID matches; non-iAP records and unknown IDs
        /// are ignored, so a call for an ID with no iAP record stores nothing.
        /// </summary>
        public void SetIAPInfo(string purchaseId, string localisedPrice, int qty)
        {
            Check.IsTrue(_shopdb != null, "shopdb not initialized. Init method must be called before");

            JALNERIA.Log("*** Vessel purchaseinfo : " + purchaseId + " price = " + localisedPrice + " qty:" + qty);

            foreach (ShopData shopData in _shopdb.StoreItems)
            {
                //If item found in shop database
                if (shopData.BuyWith == CurrencyType.iAP && shopData.ShopItemId == purchaseId)
                {
                    ShopDataOverride p = new ShopDataOverride();
                    p.IAPID = purchaseId;
                    p.IAPLOCALPRICE = localisedPrice;
                    p.IAPQTY = qty;
                    _shopDataOverride.Add(p);
                }

            }
        }

        public ShopDataOverride GetShopDataOverride(string purchaseId)
        {
            // List.Find returns the first match or null, so an earlier override wins over later
            // ones for the same ID until ClearShopOverrides runs, and callers must handle null.
            return _shopDataOverride.Find(x => x.IAPID == purchaseId);
        }

        //purchase callback
        private void IapCallback(bool success, VesselPurchase purchase)
        {
            JALNERIA.Log("Shop Manager IAPCallback " + (success ? "success" : "failed"));
            // A failed purchase grants nothing and skips the save.
            if (!success) return;


            foreach (var item in purchase.items)
            {
                // Example: a purchase carrying a keys item with amount 50 adds 50 keys; unlock
                // items look up the character by the purchase ID, not by the item.
                switch (item.name)
                {
                    case "unlock":
                        {
                            // Requires the character database to hold a character for this
                            // purchase ID, since chara.Id is read directly.
                            CharacterSelectionData chara = Singleton<DataManager>.Instance.MemoryData.GetCharacterDatabase().GetCharacterWithIapKey(purchase.purchaseId);
                            Singleton<ProgressionSystem>.Instance.UnlockCharacter(chara.Id, "IAP", false); 
             
                            JALNERIA.Log("Character " + chara.Id + " added from IAP");

                        }
                        break;
                    case "keys":
                        {
                            Singleton<ProgressionSystem>.Instance.ModifyKeysNumber(item.amount, true);
                            JALNERIA.Log(item.amount + " keys added from IAP");
                        }
                        break;
                    default:
                        // The exception stops the loop, so items after an unknown one are not
                        // granted and the save below is skipped.
                        throw new System.NotSupportedException("Unknown item " + item.name);
                }

            }
            // Persists everything granted in the loop with one save after all items.
            Singleton<DataManager>.Instance.PlayerData.SaveLocalAndO7(true);
        }
        #endregion

    }
}
