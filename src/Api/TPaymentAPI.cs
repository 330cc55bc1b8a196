/*
 * Sends a completed purchase to the payment endpoint and hands back the server's payment status.
 * Arguments equal to an empty string are left out of the form. The request is polled each frame
 * for up to TIME_OUT_SEC seconds, and a timeout reports failure once. On success the first user
 * record updates Me.instance before the callback gets the first status entry.
 */
using System.Collections;
using UnityEngine;
using LitJson;

namespace Api{
	public class TPaymentAPI: MonoBehaviour {

		public delegate void CallBackSendPayment(bool isSuccess,PaymentStatus paymentStatus);
		public const float TIME_OUT_SEC = 10.0f;


		public void SendPayment(string productId,string productIdentity,string orderId,string signature,string receipt,string json_data,CallBackSendPayment callback){
			StartCoroutine(SendPaymentProgress(productId,productIdentity,orderId,signature,receipt,json_data,false,callback));
		}


		private IEnumerator SendPaymentProgress(string productId,string productIdentity,string orderId,string signature,string receipt,string json_data,bool is_restore,CallBackSendPayment callback){
			WWWForm form = new WWWForm();
			form.AddField("product_id",productId);
			form.AddField("uuid",Me.instance.getUuId());
			if(productIdentity!=string.Empty)form.AddField("product_identity",productIdentity);
			if(orderId!=string.Empty)form.AddField("order_id",orderId);
			if(signature!=string.Empty)form.AddField("signature",signature);
			if(receipt!=string.Empty)form.AddField("receipt",receipt);
			if(json_data!=string.Empty)form.AddField("json_data",json_data);

			string url = "https://app.example/api/1.0/t_payment.php";
			WWW www = new WWW(url,form);
			bool isTimeOut=false;
			float requestTime=Time.time;
			// Time.time follows the time scale, so the timeout clock only advances while game time
			// runs.
			while(!www.isDone){
				if(Time.time-requestTime<TIME_OUT_SEC){
					yield return null;
				}else{
					isTimeOut=true;
					callback.Invoke(false,null);
					break;
				}
			}
			// Even after a timeout this waits for the request to finish, and isTimeOut then stops
			// a second callback.
			yield return www;
			if(!isTimeOut){
				if (www.error == null) {
					Debug.Log ("購入処理反映:"+ www.text);

					// Indexing [0] below throws on an empty t_user or payment_status, and then no
					// callback is made.
					PaymentData paymentData=JsonMapper.ToObject<PaymentData>(www.text);
					Debug.Log("paymentData.t_user[0].user_id:"+paymentData.t_user[0].user_id);
					Debug.Log("paymentData.payment_status[0].propaty_code:"+paymentData.payment_status[0].propaty_code);
					Me.instance.setByJson(paymentData.t_user[0]);

					callback.Invoke(true,paymentData.payment_status[0]);
				} else {
					Debug.LogError ("RequestProductsProgress: "+www.ToString() + " URL: " + www.url);
					callback.Invoke(false,null);
				}
			}

			yield break;
		}

	}
}
