/*
 * Registers three in-app products with the Android billing manager and records ownership in the
 * PlayerPrefs flags NB, P1 and P2. init() adds the products and listeners, then loads the store.
 * Once billing setup succeeds, product details are requested, and when they arrive the inventory
 * is checked and isInited becomes true. A successful purchase sets the same flags directly, so a
 * flag is written either when the item is bought or when an owned item is found at startup. Every
 * member is static, so this state is shared by all callers.
 */
using UnityEngine;

public class PaymentManager : MonoBehaviour {

	private static bool _isInited = false;
	
	public const string NOBANNERS 	= "indiosvsvikingos.nobanners";
	public const string PACK1  		= "indiosvsvikingos.pack1";
	public const string PACK2  		= "indiosvsvikingos.pack2";
	
	
	
	//--------------------------------------
	// Android Key Setting 
	//--------------------------------------
	public const string base64EncodedPublicKey = "YOUR_BASE64_ENCODED_PUBLIC_KEY";
	
	public static void init() {
		
		
		AndroidInAppPurchaseManager.instance.addProduct(NOBANNERS);
		AndroidInAppPurchaseManager.instance.addProduct(PACK1);
		AndroidInAppPurchaseManager.instance.addProduct(PACK2);
		
		// These listeners are attached before loadStore, so the purchase and consume results
		// already have handlers when the store is loaded.
		AndroidInAppPurchaseManager.instance.addEventListener ("on_product_purchased", OnProductPurchased);
		AndroidInAppPurchaseManager.instance.addEventListener ("on_product_consumed", OnProductConsumed);
		
		
		// The setup result from loadStore arrives through this event, which is why it is
		// registered before the store is loaded.
		AndroidInAppPurchaseManager.instance.addEventListener ("on_billing_setup_finished", OnBillingConnected);
		
		AndroidInAppPurchaseManager.instance.loadStore(PaymentManager.base64EncodedPublicKey);
	}
	
	public static void purchase(string SKU) {
		AndroidInAppPurchaseManager.instance.purchase (SKU);
	}
	
	public static void consume(string SKU) {
		AndroidInAppPurchaseManager.instance.consume (SKU);
	}

	
	
	//--------------------------------------
	//  GET / SET
	//--------------------------------------
	
	
	
	public static bool isInited {
		get {
			return _isInited;
		}
	}

	
	//--------------------------------------
	//  PRIVATE METHODS
	//--------------------------------------
	
	private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) {
		// Each known SKU sets its flag to 1 and saves at once, so the flag persists even if the
		// app closes right after buying. An unknown SKU writes nothing.
		string productName = string.Empty;
		if(purchase.SKU == NOBANNERS) {
			PlayerPrefs.SetInt("NB",1);
			PlayerPrefs.Save();
			productName = "-Eliminación de anuncios en el juego-";
		} else if (purchase.SKU == PACK1){
			PlayerPrefs.SetInt ("P1",1);
			PlayerPrefs.Save();
			productName = "-Pack de personajes 1-";
		}
		else if (purchase.SKU == PACK2){
			PlayerPrefs.SetInt ("P2",1);
			PlayerPrefs.Save();
			productName = "-Pack de personajes 2-";
		}
	}
	
	private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase) {
	}
	
	
	//--------------------------------------
	// THIRD PARY EVENTS HANDELERS
	//--------------------------------------
	
	private static void OnProductPurchased(CEvent e) {
		BillingResult result = e.data as BillingResult;
		
		// A failed purchase writes no flag.
		if(result.isSuccess) {
			OnProcessingPurchasedProduct(result.purchase);

		} else {
		}
	}
	
	
	private static void OnProductConsumed(CEvent e) {
		
		BillingResult result = e.data as BillingResult;
		
		if(result.isSuccess) {
			OnProcessingConsumeProduct(result.purchase);
			
		} 
	}
	
	
	private static void OnBillingConnected(CEvent e) {
		
		BillingResult result = e.data as BillingResult;
		// The handler removes itself first, so the setup result is handled only once. Product
		// details are requested only after a successful connection.
		AndroidInAppPurchaseManager.instance.removeEventListener ("on_billing_setup_finished", OnBillingConnected);
		
		if(result.isSuccess) {
			
			AndroidInAppPurchaseManager.instance.retrieveProducDetails();
			AndroidInAppPurchaseManager.instance.addEventListener ("on_retrieve_produc_finished", OnRetriveProductsFinised);
			
		} 
		
		
	}
	
	
	private static void OnRetriveProductsFinised(CEvent e) {
		BillingResult result = e.data as BillingResult;
		// This handler also removes itself, so the inventory is synced once per init().
		AndroidInAppPurchaseManager.instance.removeEventListener ("on_retrieve_produc_finished", OnRetriveProductsFinised);
		
		if(result.isSuccess) {
			// isInited becomes true only here, after both setup and product retrieval have
			// succeeded. A failure at either step leaves it false.
			_isInited = true;
			// Flags are only set to 1 here, never cleared, so an item missing from the inventory
			// keeps any flag already stored.
			if(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(NOBANNERS)){
				PlayerPrefs.SetInt ("NB",1);
				PlayerPrefs.Save();
			}
			if(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(PACK1)){
				PlayerPrefs.SetInt ("P1",1);
				PlayerPrefs.Save();
			}
			if(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(PACK2)){
				PlayerPrefs.SetInt ("P2",1);
				PlayerPrefs.Save();
			}
		} 
	}	
}
