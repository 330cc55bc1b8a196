/*
 * Sends form posts to the user endpoint and reports success through a bool callback. Most public
 * methods are thin wrappers that fill one or two of twelve positional strings and leave the rest
 * empty. UserUpdateProgress posts only the non-empty ones, parses a TUser array and loads the
 * first row into Me. BuyTicket and ChangeCharaId build their own forms and go through
 * RequestProgress, which handles the reply the same way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;


namespace Api {
	public class TUserAPI : MonoBehaviour {

		/**
		 * コールバック
		 */
		public delegate void CallBackUserUpdate (bool isSuccess);
		/// <summary>
		/// Both post the uuid alone, so registering and fetching make the same request.
		/// </summary>
		public void UserRegist (string uuid,  CallBackUserUpdate callback) {
			UserUpdate(uuid, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,  string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, callback);
		}
		public void UserGet (string uuid,  CallBackUserUpdate callback) {
			UserUpdate(uuid, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,  string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, callback);
		}
		/**
		 * 引き継ぎUserUpdate
		 */
		public void UserTakeOver(string uuid,  string userId, string passWord, string takeover, CallBackUserUpdate callback){

			// Setting takeover changes how the reply is judged in UserUpdateProgress.
			UserUpdate(uuid,  userId, string.Empty, string.Empty, string.Empty , string.Empty, passWord, takeover, string.Empty, string.Empty, string.Empty, string.Empty, callback);	
		}
		/**
		 * パスワードUserUpdate
		 */
		public void UserUpdatePasswd(string uuid,  string userId, string passWord, CallBackUserUpdate callback){

			UserUpdate(uuid,  userId, string.Empty, string.Empty, string.Empty , string.Empty, passWord, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, callback);	
		}

		/**
		 * 名前UserUpdate
		 */
		public void UserUpdateName(string uuid,  string userId, string lastName, string firstName, CallBackUserUpdate callback){

			UserUpdate(uuid,  userId, string.Empty, string.Empty, lastName , firstName, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, callback);	
		}

		/**
		 * 名前UserUpdate
		 */
		public void UserUpdateName(string lastName, string firstName, CallBackUserUpdate callback){

			// Overloads from here take the uuid and user id from Me, so Me must already have been
			// filled by an earlier update.
			Me me = Me.instance;

			UserUpdate(me.getUuId(),  me.getUserId(), string.Empty, string.Empty, lastName , firstName, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, callback);	
		}

		/**
		 * BirthDayUserUpdate
		 */
		public void UserUpdateBirthDay(string birthM, string birthD, CallBackUserUpdate callback){

			Me me = Me.instance;

			UserUpdate(me.getUuId(),  me.getUserId(), string.Empty, string.Empty, string.Empty , string.Empty, string.Empty, string.Empty, birthM, birthD, string.Empty, string.Empty, callback);	
		}

		/**
		 * ColorUserUpdate
		 */
		public void UserUpdateColor(string color ,CallBackUserUpdate callback){

			Me me = Me.instance;

			UserUpdate(me.getUuId(),  me.getUserId(), string.Empty, string.Empty, string.Empty , string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, color, string.Empty, callback);	
		}

		/**
		 * FoodUserUpdate
		 */
		public void UserUpdateFood(string food , CallBackUserUpdate callback){

			Me me = Me.instance;

			UserUpdate(me.getUuId(),  me.getUserId(), string.Empty, string.Empty, string.Empty , string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, food, callback);	
		}

		public void UserUpdate (string uuid,  string userId, string deviceToken , string isPush , CallBackUserUpdate callback)  {
			UserUpdate(uuid,  userId, deviceToken, isPush, string.Empty, string.Empty,  string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, callback);
		}
		/// <summary>
		/// Positional order: uuid, userId, deviceToken, isPush, lastName, firstName, passWord,
		/// takeover, birthM, birthD, color, food, with an empty string meaning not set.
		/// </summary>
		public void UserUpdate (string uuid,  string userId, string deviceToken , string isPush, string lastName, string firstName, string passWord, string takeover, string birthM, string birthD , string color, string food , CallBackUserUpdate callback)  {
			StartCoroutine( UserUpdateProgress (uuid , userId , deviceToken, isPush , lastName,  firstName,  passWord, takeover , birthM, birthD , color , food, callback) );
		}
		/// <summary>
		/// Asks the Android PackageManager through JNI for this app's PackageInfo with the
		/// GET_ACTIVITIES flag; the Java calls require an Android player.
		/// </summary>
		private AndroidJavaObject GetPackageInfo() {
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
			AndroidJavaObject pm = context.Call<AndroidJavaObject>("getPackageManager");
			return pm.Call<AndroidJavaObject>("getPackageInfo", context.Call<string>("getPackageName"), pm.GetStatic<int>("GET_ACTIVITIES"));
		}
		private IEnumerator UserUpdateProgress (string uuid,  string userId, string deviceToken , string isPush , string lastName, string firstName, string passWord, string takeover, string birthM, string birthD , string color, string food, CallBackUserUpdate callback) {

			Debug.Log("UserUpdateProgress 00");

			WWWForm form = new WWWForm ();
			form.AddField("device_token", deviceToken);
			// Empty values are left out, so a wrapper posts only what it fills; is_ios is always
			// sent as 0.
			if (uuid != string.Empty) form.AddField("uuid", uuid);
			if (userId != string.Empty) form.AddField ("user_id", userId);
			if (deviceToken != string.Empty) form.AddField ("device_token", deviceToken);
			if (isPush != string.Empty) form.AddField ("is_push", isPush);
			if (lastName != string.Empty)form.AddField("last_name", lastName);
			if (firstName != string.Empty)form.AddField("first_name", firstName);
			if (passWord != string.Empty)form.AddField("passwd", passWord);
			if (takeover != string.Empty)form.AddField("takeover", takeover);
			if (birthM != string.Empty)form.AddField("birth_m", birthM);
			if (birthD != string.Empty)form.AddField("birth_d", birthD);
			if (color != string.Empty)form.AddField("color", color);
			if (food != string.Empty)form.AddField("food", food);
			form.AddField("is_ios", 0);

			Debug.Log("UserUpdateProgress 01");
			WWW www = new WWW ("https://app-server.example/api/1.0/t_user.php", form);
			Debug.Log("UserUpdateProgress 02");
			yield return www;
			if (www.error == null) {
				Debug.Log("UserUpdateProgress 03");
				Debug.Log (www.url);
				Debug.Log (www.text);
				Debug.Log (www.error);
				TUser[] tUser = JsonMapper.ToObject<TUser[]>(www.text);
				// With takeover set, success means the server returned at least one user, and Me
				// is left unchanged. Otherwise the first row is loaded into Me before success is
				// reported.
				if (takeover != string.Empty ) {
					if (tUser.Length > 0) {
						callback.Invoke(true);
					}
					else {
						callback.Invoke (false);
					}
				} else {
					Me.instance.setByJson (tUser [0]);
					callback.Invoke (true);
				}
			} else {
				print ("RequestProductsProgress: " + www.ToString () + " URL: "+ www.url);
				callback.Invoke (false);
			}
		}

		/**
		* チケットを購入する
		 */
		public void  BuyTicket (string getTicket, string consumeCoin, CallBackUserUpdate callback) {

			// Posts the ticket count to gain and the coins to spend for the current uuid; the
			// reply refreshes Me.
			Me me = Me.instance;

			WWWForm form = new WWWForm();
			form.AddField ("uuid", me.getUuId ());
			form.AddField ("get_ticket", getTicket);
			form.AddField ("consume_coin", consumeCoin);

			StartCoroutine( RequestProgress (form, callback) );  //プログレスを起動
		}
		/// <summary>
		/// Posts a new chara_id for the current uuid; on success Me holds the server's returned
		/// user.
		/// </summary>
		public void ChangeCharaId (string charaId, CallBackUserUpdate callback) {

			Me me = Me.instance;

			WWWForm form = new WWWForm();
			form.AddField ("uuid", me.getUuId());
			form.AddField ("chara_id", charaId);
			StartCoroutine( RequestProgress (form, callback) );  //プログレスを起動
		}
		/// <summary>
		/// Success loads the first returned user into Me, while a network error reports false and
		/// leaves Me unchanged.
		/// </summary>
		private IEnumerator RequestProgress (WWWForm form, CallBackUserUpdate callback) {

			WWW www = new WWW("https://app-server.example/api/1.0/t_user.php", form);
			yield return www;
			if(www.error == null) {
				Debug.Log(www.text);
				TUser[] tUser = JsonMapper.ToObject<TUser[]>(www.text);
				Me.instance.setByJson(tUser[0]);
				callback.Invoke(true);
			} else {
				print ("RequestProductsProgress: " + www.ToString() + " URL: "+ www.url);
				callback.Invoke(false);
			}
		}
	}
}
