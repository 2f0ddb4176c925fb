/*
 * Bridges in-app purchases between the game and native stores. Buy, restore and paying-user calls
 * go out per platform. The underscore methods take JSON strings, which JsonUtility turns into
 * VesselPurchase or VesselPurchaseList objects before the matching event is raised. In the editor
 * nothing is bought and the user never counts as paying.
 */
using System;
using UnityEngine;

namespace Renrebex.Sdk
{
	public class AndroidStorePlugin : StorePlugin
	{
		public override void PerformBuy(string purchaseId)
		{
			AndroidPluginManager.Instance.ActivityCall("performBuy", purchaseId);
		}

		/// <summary>
		/// On Android this does nothing; only iOS forwards a restore request.
		/// </summary>
		public override void RestoreInAppPurchases()
		{
		}

		public override bool UserIsPayingUser()
		{
			return AndroidPluginManager.Instance.ActivityCall<bool>("userIsPayingUser");
		}
	}

	public class EditorStorePlugin : StorePlugin
	{
		public override void PerformBuy(string purchaseId)
		{
		}

		public override void RestoreInAppPurchases()
		{
		}

		public override bool UserIsPayingUser()
		{
			return false;
		}
	}

	public class IosStorePlugin : StorePlugin
	{
		[System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_PerformBuy")]
		extern static private void _PerformBuy(string purchaseId);

		[System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_RestoreIAPs")]
		extern static private void _RestoreIAPs();

		[System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "_UserIsPayingUser")]
		extern static private bool _UserIsPayingUser();

		public override void PerformBuy(string purchaseId)
		{
			_PerformBuy(purchaseId);
		}

		public override void RestoreInAppPurchases()
		{
			_RestoreIAPs();
		}

		public override bool UserIsPayingUser()
		{
			return _UserIsPayingUser();
		}
	}

	public abstract class StorePlugin : MonoBehaviour, IStorePlugin
	{
		public event HandleSuccessfulPurchase HandleSuccessfulPurchase;
		public event HandleFailedPurchase HandleFailedPurchase;
		public event PurchasesReady PurchasesReady;

		internal static Type GetImplementation()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return typeof(AndroidStorePlugin);

				case RuntimePlatform.IPhonePlayer:
					return typeof(IosStorePlugin);

				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.LinuxEditor:
					return typeof(EditorStorePlugin);

				default:
					throw new NotImplementedException();
			}
		}

		public void _HandleSuccessfulPurchase(string purchaseData)
		{
			// JSON is parsed only when someone listens, so with no subscriber even malformed data
			// is dropped silently; with one, malformed JSON makes JsonUtility throw
			// ArgumentException.
			if (HandleSuccessfulPurchase != null)
			{
				// JsonUtility matches fields by name, e.g.
				// {"purchaseId":"p1","localisedPrice":"0.99","items":[{"name":"coins","amount":100}]};
				// absent fields keep their defaults (null, or 0 for amount).
				var purchase = JsonUtility.FromJson<VesselPurchase>(purchaseData);
				HandleSuccessfulPurchase(purchase);
			}
		}

		public void _HandleFailedPurchase(string purchaseData)
		{
			if (HandleFailedPurchase != null)
			{
				var purchase = JsonUtility.FromJson<VesselPurchase>(purchaseData);
				HandleFailedPurchase(purchase);
			}
		}

		public void _PurchasesReady(string purchaseData)
		{
			if (PurchasesReady != null)
			{
				var purchaseList = JsonUtility.FromJson<VesselPurchaseList>(purchaseData);
				PurchasesReady(purchaseList);
			}
		}

		public abstract void PerformBuy(string purchaseId);
		public abstract void RestoreInAppPurchases();
		public abstract bool UserIsPayingUser();
	}

	/// <summary>
	/// JsonUtility needs public fields and [Serializable] to fill these types; renaming a field
	/// changes the JSON key it expects.
	/// </summary>
	[Serializable]
	public class VesselPurchase
	{
		public string purchaseId;
		public string localisedPrice;
		public VesselPurchaseRewardItem[] items;
	}

	[Serializable]
	public class VesselPurchaseList
	{
		/// <summary>
		/// JsonUtility cannot parse a bare top-level array, so the list must arrive wrapped as
		/// {"purchases":[...]}.
		/// </summary>
		public VesselPurchase[] purchases;
	}

	[Serializable]
	public class VesselPurchaseRewardItem
	{
		public string name;
		public int amount;
	}
}
