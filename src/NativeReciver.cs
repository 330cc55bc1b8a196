/*
 * Adds a TProductAPI component to itself in Awake and caches the product list that GetProduct
 * receives. A purchase stores its callback and asks the Android plugin class to buy, naming this
 * object and OnPurchased as where the reply goes; OnPurchased parses the reply's JSON and passes
 * its six fields to that stored callback. Only one purchase callback is held, so a second purchase
 * before the reply replaces the first.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// ストアの商品情報と、Android の課金プラグインとのやりとり。
/// プラグインは UnitySendMessage でこのオブジェクト (NativeReciver) に結果を返す。
/// </summary>
public class NativeReciver : MonoBehaviour {

	const string BILLING_PLUGIN = "jp.billing.unity.BillingPlugin";

	public delegate void CallBackPurchase(bool isSuccess, string SKU, string orderId, string signature, string receipt, string json_data);

	Api.TProductAPI tProductAPI;
	TProduct[] products;
	CallBackPurchase purchaseCallback;

	void Awake() {
		DontDestroyOnLoad(gameObject);
		tProductAPI = gameObject.AddComponent<Api.TProductAPI>();
	}

	// 商品情報を取得して保持する
	public void GetProduct() {
		tProductAPI.RequestAll((bool isSuccess, TProduct[] products_) => {
			if (isSuccess) {
				products = products_;
			}
		});
	}

	public TProduct GetProductById(string product_id) {
		// Gives null until a successful GetProduct reply has arrived, and also when no id matches.
		if (products == null) {
			return null;
		}
		foreach (TProduct product in products) {
			if (product.product_id.Equals(product_id)) {
				return product;
			}
		}
		return null;
	}

	public void PurchaseByProductId(string identity_product, CallBackPurchase callback) {
		purchaseCallback = callback;
		AndroidJavaClass plugin = new AndroidJavaClass(BILLING_PLUGIN);
		plugin.CallStatic("purchase", identity_product, gameObject.name, "OnPurchased");
	}

	// 課金プラグインからの結果
	public void OnPurchased(string message) {
		Debug.Log("OnPurchased :: " + message);
		JsonData json = JsonMapper.ToObject(message);
		// Every key must be present with the matching JSON type, since LitJson's explicit casts
		// throw otherwise and the stored callback is then never called.
		purchaseCallback((bool)json["isSuccess"], (string)json["SKU"], (string)json["orderId"], (string)json["signature"], (string)json["receipt"], (string)json["json_data"]);
	}
}
