/*
 * Handles a single unlockable product: it saves unlocked product ids in PlayerPrefs, shows alert
 * panels inside a local menu and reacts to GoogleIAB billing events. Awake loads saved unlocks and
 * sets the static instance i used by the static MakePurchase and RestorePurchase. Start subscribes
 * to GoogleIABManager events and initialises billing. If billing has not been reported as
 * supported, the purchase and restore coroutines re-initialise it; the billing-supported handler
 * then queries inventory, whose success handler unlocks owned products and continues the pending
 * operation held in workingPurchaseID. Button methods close the menu and raise OnPurchaseFinished
 * or OnRestoreFinished.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;


public class IAPHandler : MonoBehaviour
{
	public delegate void RestoreFinished (bool wasSuccessful, string productID);
	public delegate void PurchaseFinished (bool wasSuccessful, string productID);

	/// <summary>
	/// Static events shared by all instances; listeners receive a success flag and the product id
	/// that was pending.
	/// </summary>
	public static event IAPHandler.RestoreFinished OnRestoreFinished;
	public static event IAPHandler.PurchaseFinished OnPurchaseFinished;

	public const string FULL_UNLOCK = "dinobook_fullunlock";

	/// <summary>
	/// Static and shared; null until Awake or UnlockProduct creates it.
	/// </summary>
	public static List<string> unlockedProducts;
	/// <summary>
	/// Rebuilt on every successful inventory query; null before the first one.
	/// </summary>
	private static Dictionary<string, string> priceByProductID;

	private static string[] productIDS = { FULL_UNLOCK };
	public static string[] productIDs {
		get { return productIDS; }
	}

	public GameObject mLocalMenu;
	public GameObject alertProcessing;
	public GameObject alertCheckingPurchase;
	public GameObject alertCannotPurchase;
	public GameObject alertPurchaseFail;
	public GameObject alertPurchaseCancelled;
	public GameObject alertPurchaseSuccessful;
	public GameObject alertPurchaseRestored;
	public GameObject alertRestoreFailed;
	public GameObject alertPurchaseNotFound;
	public GameObject alertStoreListFail;


	/// <summary>
	/// Set by RestorePurchase and cleared by the restore buttons; the inventory handler reads it to
	/// choose between reporting a restore and starting a purchase.
	/// </summary>
	private static bool isRestoringPurchase;
	private string key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	/// <summary>
	/// Becomes true only when the billing-supported event arrives.
	/// </summary>
	private bool canMakeRequests;
	/// <summary>
	/// Empty means no operation is pending, which the inventory handler checks before continuing
	/// one.
	/// </summary>
	private string workingPurchaseID = string.Empty;
	/// <summary>
	/// Assigned in Awake; the static entry points go through it, so they need an awakened instance.
	/// </summary>
	public static IAPHandler i;



	#region Instance Wrapper Class


	/// <summary>
	/// Creates the list if needed, ignores ids already present, then rewrites the whole saved
	/// string with each id followed by a comma; unlocking "a" then "b" saves "a,b,".
	/// </summary>
	public void UnlockProduct (string productID)
	{
		if (unlockedProducts == null) {
			unlockedProducts = new List<string> ();
		}
		if (unlockedProducts.Contains (productID)) {
			return;
		}
		unlockedProducts.Add (productID);
		StringBuilder sb = new StringBuilder ();
		foreach (string s in unlockedProducts) {
			sb.Append (s);
			sb.Append (",");
		}
		PlayerPrefs.SetString ("savedUnlocks", sb.ToString ());
	}

	void Awake ()
	{
		i = this;
		mLocalMenu.SetActive (false);
		string productsString = PlayerPrefs.GetString ("savedUnlocks", string.Empty);
		// The trailing comma leaves an empty last piece, which RemoveAll drops: "a,b," gives "a",
		// "b", "" and then "a", "b", while an empty saved string gives an empty list.
		string[] pStrings = productsString.Split (new char[] { ',' });
		unlockedProducts = new List<string> ();
		unlockedProducts.AddRange (pStrings);
		unlockedProducts.RemoveAll ((obj) => {
			return obj.Length == 0;
		});

		StringBuilder sb = new StringBuilder ("unlocked categories: ");
		if (unlockedProducts.Count > 0) {
			foreach (string s in unlockedProducts) {
				sb.Append ("\n");
				sb.Append (s);
			}
		}
		Debug.Log (sb.ToString ());
	}

	void OnDisable ()
	{
		// Disabling closes the menu and every alert, so nothing stays open when the object comes
		// back.
		if (mLocalMenu.activeSelf) {
			mLocalMenu.SetActive (false);
		}
		HideAlertMenus ();
	}

	void OnDestroy ()
	{
		RemoveListeners ();
	}

	/// <summary>
	/// Leaves mLocalMenu itself alone; callers show or hide it separately.
	/// </summary>
	private void HideAlertMenus ()
	{
		// turn off all menu pages
		if (alertProcessing.activeSelf) {
			alertProcessing.SetActive (false);
		}
		if (alertCheckingPurchase.activeSelf) {
			alertCheckingPurchase.SetActive (false);
		}
		if (alertPurchaseFail.activeSelf) {
			alertPurchaseFail.SetActive (false);
		}
		if (alertPurchaseCancelled.activeSelf) {
			alertPurchaseCancelled.SetActive (false);
		}
		if (alertPurchaseSuccessful.activeSelf) {
			alertPurchaseSuccessful.SetActive (false);
		}
		if (alertPurchaseRestored.activeSelf) {
			alertPurchaseRestored.SetActive (false);
		}
		if (alertRestoreFailed.activeSelf) {
			alertRestoreFailed.SetActive (false);
		}
		if (alertPurchaseNotFound.activeSelf) {
			alertPurchaseNotFound.SetActive (false);
		}
		if (alertCannotPurchase.activeSelf) {
			alertCannotPurchase.SetActive (false);
		}
		if (alertStoreListFail.activeSelf) {
			alertStoreListFail.SetActive (false);
		}
	}

	public static void MakePurchase (string productID)
	{
		// Clears old alerts, opens the menu, records the pending id and runs the purchase
		// coroutine on the instance.
		i.HideAlertMenus ();
		i.mLocalMenu.SetActive (true);
		i.workingPurchaseID = productID;
		i.StartCoroutine (i.MakePurchaseCo (productID));

	}

	public static void RestorePurchase (string productID)
	{
		i.HideAlertMenus ();
		i.mLocalMenu.SetActive (true);
		i.workingPurchaseID = productID;
		// Marks the pending operation as a restore for the inventory handler.
		isRestoringPurchase = true;
		i.StartCoroutine (i.RestorePurchaseCo (productID));

	}

	/// <summary>
	/// Reports success to both purchase and restore listeners for the pending id, then clears it
	/// and closes everything.
	/// </summary>
	public void ButtonPurchaseGood ()
	{
		if (OnPurchaseFinished != null) {
			OnPurchaseFinished (true, workingPurchaseID);
		}
		if (OnRestoreFinished != null) {
			OnRestoreFinished (true, workingPurchaseID);
		}
		workingPurchaseID = string.Empty;
		mLocalMenu.SetActive (false);
		HideAlertMenus ();
	}

	public void ButtonPurchaseBad ()
	{
		if (OnPurchaseFinished != null) {
			OnPurchaseFinished (false, workingPurchaseID);
		}
		workingPurchaseID = string.Empty;
		mLocalMenu.SetActive (false);
		HideAlertMenus ();
	}

	public void ButtonRestoreGood ()
	{
		if (OnRestoreFinished != null) {
			OnRestoreFinished (true, workingPurchaseID);
		}
		isRestoringPurchase = false;
		workingPurchaseID = string.Empty;
		mLocalMenu.SetActive (false);
		HideAlertMenus ();
	}

	public void ButtonRestoreBad ()
	{
		if (OnRestoreFinished != null) {
			OnRestoreFinished (false, workingPurchaseID);
		}
		isRestoringPurchase = false;
		workingPurchaseID = string.Empty;
		mLocalMenu.SetActive (false);
		HideAlertMenus ();
	}

	public void ButtonOtherBad ()
	{
		// Drops every subscriber of both events instead of notifying them, so earlier listeners
		// must subscribe again to hear later results.
		OnPurchaseFinished = null;
		OnRestoreFinished = null;
		workingPurchaseID = string.Empty;
		mLocalMenu.SetActive (false);
		HideAlertMenus ();
	}

	#endregion

	void Start ()
	{
		// Handlers are attached before init is called, so they are in place for the events that
		// init leads to.
		SetupListeners ();
		GoogleIAB.init (key);
	}

	#region Google Magix


	/// <summary>
	/// Also runs after the re-init in the coroutines, so a pending purchase or restore carries on
	/// through the inventory query started here.
	/// </summary>
	void HandleGoogleIABManager_billingSupportedEvent ()
	{
		alertProcessing.SetActive (false);
		alertCheckingPurchase.SetActive (true);
		canMakeRequests = true;
		GoogleIAB.queryInventory (IAPHandler.productIDS);
	}

	void HandleGoogleIABManager_billingNotSupportedEvent (string response)
	{
		alertCheckingPurchase.SetActive (false);
		alertCannotPurchase.SetActive (true);
		Debug.Log ("IAB not supported - " + response);
	}

	void HandleGoogleIABManager_queryInventorySucceededEvent (List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		alertCheckingPurchase.SetActive (false);
		string msg = "Query Succeed";
		string debugMsg = string.Empty;
		priceByProductID = new Dictionary<string, string> ();
		foreach (GoogleSkuInfo skuInfo in skus) {
			priceByProductID.Add (skuInfo.productId, skuInfo.price);
			msg += "\n" + skuInfo.productId + " : " + skuInfo.price;
		}
		Debug.Log (msg);

		// Only the Purchased state unlocks; cancelled or refunded entries change nothing and never
		// remove an earlier unlock. The loop's local i hides the static field i here.
		for (int i = 0; i < purchases.Count; i++) {
			GooglePurchase purchase = purchases [i];
			Debug.Log ("PURCHASE STATUS:\n" + purchase);
			switch (purchase.purchaseState) {
			case GooglePurchase.GooglePurchaseState.Purchased:
				// allow purchase
				UnlockProduct (purchase.productId);
				break;
			case GooglePurchase.GooglePurchaseState.Cancelled:
			case GooglePurchase.GooglePurchaseState.Refunded:
				break;
			}
		}
		// With an operation pending, a restore shows restored or not-found against the list just
		// updated, and a purchase is started otherwise.
		if (workingPurchaseID != string.Empty) {
			// buy / restore purchase
			if (isRestoringPurchase) {
				if (IAPHandler.IsProductUnlocked (workingPurchaseID)) {
					alertPurchaseRestored.SetActive (true);
				} else {
					alertPurchaseNotFound.SetActive (true);
				}
			} else {
				GoogleIAB.purchaseProduct (workingPurchaseID);
			}
		}
	}

	void HandleGoogleIABManager_queryInventoryFailedEvent (string error)
	{
		Debug.Log ("Query Error:\n" + error);
		alertCheckingPurchase.SetActive (false);
		// Failure shows the restore-failed alert on both the purchase and the restore path.
		alertRestoreFailed.SetActive (true);
	}

	void HandleGoogleIABManager_purchaseCompleteAwaitingVerificationEvent (string purchaseData, string signature)
	{
		// Only logs; unlocking happens in the purchase-succeeded handler.
		Debug.Log ("Purchase Data: " + purchaseData + "\nSignature: " + signature);
	}

	void HandleGoogleIABManager_purchaseSucceededEvent (GooglePurchase purchase)
	{
		alertProcessing.SetActive (false);
		alertPurchaseSuccessful.SetActive (true);
		UnlockProduct (purchase.productId);
	}

	void HandleGoogleIABManager_purchaseFailedEvent (string error)
	{
		alertProcessing.SetActive (false);
		// Error text containing "1005" shows the cancelled alert, and text containing "response:
		// 7" shows the success alert without calling UnlockProduct; any other error shows the
		// failure alert.
		if (error.Contains ("1005")) {
			alertPurchaseCancelled.SetActive (true);
			Debug.Log ("Purchase Fail Error 1005?:\n" + error);
		} else if (error.Contains ("response: 7")) {
			alertPurchaseSuccessful.SetActive (true);
			Debug.Log ("Forcing Success: Purchase Exists:\n" + error);
		} else {
			Debug.Log ("Purchase Fail Error:\n" + error);
			alertPurchaseFail.SetActive (true);
		}
	}

	#endregion

	#region Event Things

	void SetupListeners ()
	{
		// Listen to all events
		GoogleIABManager.billingSupportedEvent += HandleGoogleIABManager_billingSupportedEvent;

		GoogleIABManager.billingNotSupportedEvent += HandleGoogleIABManager_billingNotSupportedEvent;

		GoogleIABManager.queryInventorySucceededEvent += HandleGoogleIABManager_queryInventorySucceededEvent;

		GoogleIABManager.queryInventoryFailedEvent += HandleGoogleIABManager_queryInventoryFailedEvent;

		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += HandleGoogleIABManager_purchaseCompleteAwaitingVerificationEvent;

		GoogleIABManager.purchaseSucceededEvent += HandleGoogleIABManager_purchaseSucceededEvent;

		GoogleIABManager.purchaseFailedEvent += HandleGoogleIABManager_purchaseFailedEvent;
	}

	/// <summary>
	/// Called from OnDestroy so the static GoogleIABManager events stop referring to this instance
	/// once it is destroyed.
	/// </summary>
	void RemoveListeners ()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= HandleGoogleIABManager_billingSupportedEvent;

		GoogleIABManager.billingNotSupportedEvent -= HandleGoogleIABManager_billingNotSupportedEvent;

		GoogleIABManager.queryInventorySucceededEvent -= HandleGoogleIABManager_queryInventorySucceededEvent;

		GoogleIABManager.queryInventoryFailedEvent -= HandleGoogleIABManager_queryInventoryFailedEvent;

		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= HandleGoogleIABManager_purchaseCompleteAwaitingVerificationEvent;

		GoogleIABManager.purchaseSucceededEvent -= HandleGoogleIABManager_purchaseSucceededEvent;

		GoogleIABManager.purchaseFailedEvent -= HandleGoogleIABManager_purchaseFailedEvent;
	}

	#endregion

	#region Tasking

	/// <summary>
	/// Yields a frame after the menu opens; offline shows the cannot-purchase alert. If billing is
	/// not ready, it shows processing and re-initialises, and the purchase continues through the
	/// billing-supported and inventory handlers.
	/// </summary>
	private IEnumerator MakePurchaseCo (string productID)
	{
		workingPurchaseID = productID;
		yield return null;
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			alertCannotPurchase.SetActive (true);
			yield break;
		}
		if (!canMakeRequests) {
			alertProcessing.SetActive (true);
			yield return null;
			GoogleIAB.init (key);
			yield break;
		} else {
			alertProcessing.SetActive (true);
			yield return null;
			GoogleIAB.purchaseProduct (productID);
		}

	}

	/// <summary>
	/// Same checks as the purchase coroutine, but when billing is ready it queries inventory, and
	/// the inventory handler reports the result using isRestoringPurchase.
	/// </summary>
	private IEnumerator RestorePurchaseCo (string productID)
	{
		yield return null;
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			alertCannotPurchase.SetActive (true);
			yield break;
		}
		if (!canMakeRequests) {
			alertProcessing.SetActive (true);
			yield return null;
			GoogleIAB.init (key);
			yield break;
		} else {
			alertCheckingPurchase.SetActive (true);
			yield return null;
			GoogleIAB.queryInventory (IAPHandler.productIDS);
		}
	}

	#endregion

	#region Static Methods

	public static bool IsProductUnlocked (string productID)
	{
		// False until the list exists.
		if (unlockedProducts == null) {
			return false;
		}
		return unlockedProducts.Contains (productID);
	}

	public static string GetFormattedPrice (string productID)
	{
		if (priceByProductID != null && priceByProductID.ContainsKey (productID)) {
			return priceByProductID [productID];
		}
		// Null when no query has succeeded yet or the product was not in it.
		return null;
	}
	#endregion
}
