/*
 * One instance per process: the uuid is made once as a new GUID and kept in PlayerPrefs across
 * restarts, while the server's user exists only in memory, so getUserId works only after
 * setByJson.
 */
using UnityEngine;

/// <summary>
/// この端末のユーザー。uuid は一度だけ作って PlayerPrefs に保存する。
/// </summary>
public class Me {

	public static readonly Me instance = new Me();

	TUser user;

	public string getUuId() {
		if (!PlayerPrefs.HasKey("uuid")) {
			PlayerPrefs.SetString("uuid", System.Guid.NewGuid().ToString());
		}
		return PlayerPrefs.GetString("uuid");
	}

	// サーバーが返したユーザーを保持する
	public void setByJson(TUser user_) {
		user = user_;
	}

	public string getUserId() {
		return user.user_id;
	}
}
