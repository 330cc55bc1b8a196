/// <summary>
/// User row that TUserAPI parses; the first row goes to Me.setByJson.
/// </summary>
public class TUser {

	public string user_id;
	public string uuid;
	public string device_token;
	public string device_name;
	public string passwd;
	public string entry_date;
	public string last_access;
	public string is_push;

}
