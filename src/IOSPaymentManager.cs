/*
 * Wraps IOSInAppPurchaseManager in static calls for three products. init registers the product ids
 * and event handlers, and calls loadStore on every call. buyItem and restorePurchases pass
 * requests to the store. When a purchase arrives, onProductBought records it as a saved
 * PlayerPrefs flag keyed by the product id. Failed transactions show a native popup. Its text
 * depends on whether the store kit initialized event has arrived yet.
 */
using UnityEngine;

public class IOSPaymentManager {

	/// <summary>
	/// Stops repeated init calls from adding duplicate listeners and product ids, while each call
	/// still reloads the store.
	/// </summary>
	private static bool IsInited = false;
	public const string NOBANNERS = "indiosvsvikingos.nobanners";
	public const string PACK1 = "indiosvsvikingos.pack1";
	public const string PACK2 = "indiosvsvikingos.pack2";
	/// <summary>
	/// Set in OnStoreKitInited. Until then, a failed transaction shows a generic retry message
	/// instead of the response's error.
	/// </summary>
	static bool AlreadyConnected;

	//Call at start
	public static void init() {
		if(!IsInited) {
			IOSInAppPurchaseManager.instance.addProductId( NOBANNERS );
			IOSInAppPurchaseManager.instance.addProductId( PACK1 );
			IOSInAppPurchaseManager.instance.addProductId( PACK2 );
			IOSInAppPurchaseManager.instance.addEventListener("product_bought", onProductBought);
			IOSInAppPurchaseManager.instance.addEventListener("transaction_failed", onTransactionFailed);
			IOSInAppPurchaseManager.instance.addEventListener("restore_transaction_failed", onRestoreTransactionFailed);
			IOSInAppPurchaseManager.instance.addEventListener("verification_response", onVerificationResponce);
			IOSInAppPurchaseManager.instance.addEventListener("store_kit_initialized", OnStoreKitInited);
			IsInited = true;
		}
		IOSInAppPurchaseManager.instance.loadStore();
	}
	
	public static void buyItem( string productId ) {
		IOSInAppPurchaseManager.instance.buyProduct( productId);
	}
	
	public static void restorePurchases() {
		IOSInAppPurchaseManager.instance.restorePurchases();
	}
	
	/// <summary>
	/// Stores 1 under NB, P1 or P2 and saves at once, so ownership is kept across app restarts. An
	/// identifier that matches none of the three constants stores nothing.
	/// </summary>
	static void onProductBought(CEvent e) {	
		IOSStoreKitResponse response = e.data as IOSStoreKitResponse;
		
		Debug.Log("STORE KIT GOT BUY: " + response.productIdentifier );
		string desc = string.Empty;
		if (response.productIdentifier == NOBANNERS) {
			PlayerPrefs.SetInt("NB",1);
			PlayerPrefs.Save();
			desc = "-Eliminación de anuncios en el juego-";
		} else if (response.productIdentifier == PACK1) {
			PlayerPrefs.SetInt("P1",1);
			PlayerPrefs.Save();
			desc = "-Pack de personajes 1-";
		} else if (response.productIdentifier == PACK2) {
			PlayerPrefs.SetInt("P2",1);
			PlayerPrefs.Save();
			desc = "-Pack de personajes 2-";
		}
	}
	
	static void onRestoreTransactionFailed() {
	}
	
	static void onTransactionFailed(CEvent e) {	
		if (!AlreadyConnected) {
			IOSNativePopUpManager.showMessage( "Error",  "Conexión con el AppStore en curso, inténtelo de nuevo");
		}else {
			IOSStoreKitResponse response = e.data as IOSStoreKitResponse;
			IOSNativePopUpManager.showMessage( "Error",  response.error);
		}
	}
	
	static void onVerificationResponce(CEvent e) {	
		IOSStoreKitVerificationResponse response = e.data as IOSStoreKitVerificationResponse;
		IOSNativePopUpManager.showMessage("Verificación",  "Estado de la verificación de la transacción: " + response.status.ToString() );
	}
	
	
	/// <summary>
	/// Removes its own listener, so only the first initialized event is handled.
	/// </summary>
	static void OnStoreKitInited() {
		AlreadyConnected = true;
		IOSInAppPurchaseManager.instance.removeEventListener("store_kit_initialized", OnStoreKitInited);
	}
}
