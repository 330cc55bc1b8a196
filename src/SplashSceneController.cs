/*
 * Startup scene. Without network it shows the error dialog and stops; otherwise it plays the top
 * BGM and sends a user update by uuid. On success it loads store products, logs analytics events
 * and loads the Top scene after one second. A failed request shows the network error dialog and
 * the scene stays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Api;
using Fabric.Answers;

public class SplashSceneController : MonoBehaviour {

	TUserAPI tUserAPI;
	// Use this for initialization
	private void Awake()
	{
	}
	void Start () {

		if (!AppUtil.InternetReachability())
		{		
			PopupManager.instance.ShowNetWorkErrDialog();
			return;
		}

		BgmPlayer.instance.SetBGM ("Top");

		tUserAPI = gameObject.AddComponent<TUserAPI> ();
		tUserAPI.UserUpdate (Me.instance.getUuId(), string.Empty, string.Empty, string.Empty, (bool isSuccess) => {
			if (isSuccess) {
				// AndroidProduct情報をセットする
				FindObjectOfType<NativeReciver>().GetProduct();
				RegistNotification();
				// The key is set before the second check, so the first run logs both sign-up and
				// login, and later runs log only login.
				if (!PlayerPrefs.HasKey("fab")) {
					PlayerPrefs.SetInt("fab" , 1);					
					Debug.Log("初回サインアップ");
					Answers.LogSignUp("初回サインアップ", true);
				}
				if (PlayerPrefs.HasKey("fab")) {
					Debug.Log("ログイン");
					Answers.LogLogin("ログイン", true);
				}

				CompAppStartUp();
			
			} else {				
				PopupManager.instance.ShowNetWorkErrDialog();
			}
		});
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void CompAppStartUp()
	{
		StartCoroutine("LoadAsyncScene");
	}


	private IEnumerator LoadAsyncScene()
	{	
		yield return new WaitForSeconds(1);
		
		AppUtil.LoadLevel ("Top");
	}

	private void RegistNotification()
	{
		
	}

}
