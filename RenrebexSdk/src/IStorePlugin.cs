/*
 * Store contract for buying, restoring and checking for a paying user. StorePlugin parses the JSON
 * strings of the underscore methods into the three purchase events.
 */
namespace Renrebex.Sdk
{
	public interface IStorePlugin
	{
		event HandleSuccessfulPurchase HandleSuccessfulPurchase;
		event HandleFailedPurchase HandleFailedPurchase;
		event PurchasesReady PurchasesReady;

		void _HandleSuccessfulPurchase(string purchaseData);
		void _HandleFailedPurchase(string purchaseData);
		void _PurchasesReady(string purchaseData);

		void PerformBuy(string purchaseId);
		void RestoreInAppPurchases();
		bool UserIsPayingUser();
	}
}
