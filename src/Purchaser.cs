/*
 * Wraps Unity IAP for a single non-consumable product. Init starts the store setup once, and the
 * static controller and extension fields keep the result for every instance. OnInitialized stores
 * them and pushes the localized price to GameController. BuyNonConsumable and RestorePurchases
 * check the network and initialization state before handing off to the store, whose callbacks
 * ProcessPurchase and OnPurchaseFailed report back. purchaseType records which flow is running, so
 * popups and PurchaseCancel happen only while it is not none.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener {

	/// <summary>
	/// Values for purchaseType, which is passed on to GameController.PurchaseFinish and
	/// PurchaseCancel.
	/// </summary>
	public const int PurchaseTypeNone = 0;
	public const int PurchaseTypeBuy = 1;
	public const int PurchaseTypeSelfRestore = 2;

	private static string kProductIDNonConsumable = "nonconsumable";
	private static string kProductNameAppleNonConsumable = "jp.co.zaltalix.kittytap.starbooster";
	//定数で宣言するとエラーが発生する場合はstaticで定義
	private static string kProductNameGooglePlayNonConsumable = "jp.co.zaltalix.kittytap.starbooster";

	/// <summary>
	/// Static, so these are shared by every Purchaser instance. IsInitialized requires both to be
	/// set.
	/// </summary>
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;

	private GameController gameController;
	private int purchaseType;

	public void Init(GameController controller){
		gameController = controller;
		purchaseType = PurchaseTypeNone;
		// Avoids calling UnityPurchasing.Initialize again once the callbacks have delivered a
		// controller.
		if (!IsInitialized ()) {
			InitializePurchasing ();
		}
	}

	public void InitializePurchasing() 
	{
		if (IsInitialized()) 
		{
			return;
		}

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
		// One product under one internal ID, mapped to its store-specific ID for Apple and for
		// Google Play.
		builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable, new IDs
			{
				{ kProductNameAppleNonConsumable, AppleAppStore.Name },
				{ kProductNameGooglePlayNonConsumable, GooglePlay.Name }
			});
		// Asynchronous. The result arrives in OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);

	}

	private bool IsInitialized()
	{
		//ストアコントローラーと拡張プロバイダーが利用可能かどうか確認する
		Log ("m_StoreController : " + m_StoreController + " m_StoreExtensionProvider : " + m_StoreExtensionProvider);
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public void BuyNonConsumable()
	{
		// Set before BuyProductID, so the failure paths inside it show popups and call Cancel.
		purchaseType = PurchaseTypeBuy;
		BuyProductID(kProductIDNonConsumable);
	}

	public void BuyProductID(string productId)
	{
		if (!hasNetworkConnection()) {
			PopupMessage ("purchaseFailed", gameController.GetLocalizeText ("networkError"));
			Log ("Network Error.");
			Cancel ();
			return;
		}

		try
		{
			if (IsInitialized()) 
			{
				Product product = m_StoreController.products.WithID(productId);
				if (product != null && product.availableToPurchase) 
				{
					Log (string.Format("Purchasing product asychronously: '{0}' - '{1}'", product.definition.id, product.definition.storeSpecificId));
					m_StoreController.InitiatePurchase(product);
				}
				else 
				{
					PopupMessage("purchaseFailed", gameController.GetLocalizeText("notPurchasingProduct"));
					Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
					Cancel();
				}
			}
			else 
			{
				PopupMessage("purchaseFailed", gameController.GetLocalizeText("tryAgain"));
				Log("BuyProductID FAIL. Not initialized.");
				// Setup is retried in the background, and the player must tap again after it
				// completes.
				InitializePurchasing();
				Cancel();
			}
		}
		catch (Exception e) 
		{
			// The exception text is appended to the localized reason shown in the popup.
			PopupMessage("purchaseFailed", gameController.GetLocalizeText ("failureReason") + e);
			Log("BuyProductID: FAIL. Exception during purchase. " + e);
			Cancel();
		}
	}

	public void RestorePurchases()
	{
		// purchaseType is not set yet at this point, so PopupMessage only shows here if another
		// flow left it non-none.
		if (!hasNetworkConnection()) {
			PopupMessage ("restoreFailed", gameController.GetLocalizeText ("networkError"));
			Log ("Network Error.");
			return;
		}
		if (!IsInitialized()) 
		{
			PopupMessage("restoreFailed", gameController.GetLocalizeText("tryAgain"));
			Log("RestorePurchases FAIL. Not initialized.");
			InitializePurchasing();
			return;
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			Log("RestorePurchases started ...");
			// Restored products come back through ProcessPurchase, which passes this type to
			// PurchaseFinish.
			purchaseType = PurchaseTypeSelfRestore;
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((result) => {
				Log("RestorePurchases continuing: " + result +
					". If no further messages, no purchases available to restore.");
			});
		} 
		else 
		{
			Log ("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	private static bool hasNetworkConnection()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	//商品金額文字列設定
	private void SetPriceText(){
		if(IsInitialized()){
			Product product = m_StoreController.products.WithID(kProductIDNonConsumable);
			// If the product is missing, the price label is left unchanged.
			if (product != null) {
				gameController.SetPriceText(product.metadata.localizedPriceString);
			}
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Log("OnInitialized: PASS");
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;

		SetPriceText ();
	}


	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Log("OnInitializeFailed InitializationFailureReason:" + error);
	}
		
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		Log (" currency code : " + args.purchasedProduct.metadata.isoCurrencyCode);

		// The product ID is compared ordinally. Any other ID is reported and cancelled.
		if (string.Equals (args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal)) {
			PlayerData data = gameController.GetPlayerData ();
			// Only the first delivery saves and notifies GameController. Later deliveries for a
			// player who has already purchased just log.
			if (!data.purchased) {
				data.purchased = true;
				gameController.SavePlayerData ();
				gameController.PurchaseFinish (purchaseType);
				purchaseType = PurchaseTypeNone;
			}
			Log (string.Format ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
		} else {
			PopupMessage ("purchaseFailed", gameController.GetLocalizeText ("notPurchasingProduct"));
			Log (string.Format ("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
			Cancel ();
		}
		// 購入合意を返して購入プロセスを終了し、
		// コンフリクトを回避するために最終的に購入を行います(Unity問題319493)
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// 購入失敗原因はデバッグらに記録すること
		if (failureReason != PurchaseFailureReason.UserCancelled) {
			PopupMessage ("purchaseFailed", gameController.GetLocalizeText ("failureReason") + failureReason.ToString ());
		}
		Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		Cancel ();
	}

	private void PopupMessage(string key, string message){
		// Popups are suppressed when no user-started flow is active, for example for purchases
		// delivered at startup.
		if(purchaseType != PurchaseTypeNone){
			MNPopup mNPopup = new MNPopup(gameController.GetLocalizeText(key), message);
			mNPopup.AddAction("OK", () => {
				
			});
			mNPopup.Show();
		}
	}

	private void Cancel(){
		if(purchaseType != PurchaseTypeNone){
			gameController.PurchaseCancel (purchaseType);
			// Reset to none, so a failure is reported to GameController only once.
			purchaseType = PurchaseTypeNone;
		}
	}

	private void Log(string str){
	}
}
