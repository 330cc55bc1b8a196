// Stand-in for the Android store's billing plugin, a Java class that the game reaches through
// AndroidJavaClass. There is no store here, so every purchase answers unpaid. Only a test's own
// call to AnswerPaidForTest makes it answer paid.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace AndroidStandIn {

	public static class BillingPlugin {
		public const string JavaName = "jp.billing.unity.BillingPlugin";
		static bool answerPaid;

		public static void AnswerPaidForTest(bool paid) { answerPaid = paid; }

		// Buys the SKU and answers the game object's method with the result as JSON.
		public static void purchase(string sku, string gameObjectName, string methodName) {
			Dictionary<string, object> result = new Dictionary<string, object> {
				{ "isSuccess", answerPaid }, { "SKU", sku }, { "orderId", "" }, { "signature", "" }, { "receipt", "" }, { "json_data", "" },
			};
			if (answerPaid) {
				string token = Guid.NewGuid().ToString("N");
				string orderId = "GPA." + token.Substring(0, 20);
				string json = JsonSerializer.Serialize(new Dictionary<string, object> {
					{ "orderId", orderId }, { "productId", sku }, { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
					{ "purchaseState", 0 }, { "purchaseToken", token },
				});
				result["orderId"] = orderId;
				result["receipt"] = token;
				result["json_data"] = json;
				result["signature"] = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
			}
			UnityPlayer.UnitySendMessage(gameObjectName, methodName, JsonSerializer.Serialize(result));
		}
	}
}
