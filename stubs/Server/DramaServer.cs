// Stand-in for the drama server: the API that the game posts to, and its image and voice files.
// State is kept in memory; the data comes from data.json. Every value is a string.
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public class DramaServer {
	readonly string folder;
	readonly JsonObject data;
	readonly List<JsonObject> users = new List<JsonObject>();
	readonly HashSet<string> payments = new HashSet<string>();
	HttpListener listener;

	public DramaServer(string folder) {
		this.folder = folder;
		data = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "data.json"))).AsObject();
	}

	public void Start(int port) {
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(() => {
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				} catch (HttpListenerException) {
					return;
				}
				Handle(context);
			}
		}) { IsBackground = true }.Start();
	}

	void Handle(HttpListenerContext context) {
		string path = context.Request.Url.AbsolutePath;
		byte[] body;
		string type = "application/json; charset=utf-8";
		if (path.StartsWith("/assets/")) {
			string file = Path.Combine(folder, Uri.UnescapeDataString(path.Substring(1)));
			body = File.Exists(file) ? File.ReadAllBytes(file) : null;
			type = "application/octet-stream";
		} else {
			Dictionary<string, string> form = ReadForm(context.Request);
			JsonNode reply = Reply(path, form);
			body = reply == null ? null : Encoding.UTF8.GetBytes(reply.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
		}
		context.Response.StatusCode = body == null ? 404 : 200;
		body = body ?? Encoding.UTF8.GetBytes("Not Found");
		context.Response.ContentType = type;
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}

	static Dictionary<string, string> ReadForm(HttpListenerRequest request) {
		Dictionary<string, string> form = new Dictionary<string, string>();
		string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
		foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
			string[] kv = pair.Split('=', 2);
			form[Decode(kv[0])] = kv.Length > 1 ? Decode(kv[1]) : string.Empty;
		}
		return form;
	}

	static string Decode(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

	JsonNode Reply(string path, Dictionary<string, string> form) {
		string uuid = form.GetValueOrDefault("uuid", string.Empty);
		switch (path) {
		case "/api/1.0/t_user.php":
			if (form.ContainsKey("takeover")) {
				return new JsonArray(users.Where(u => Field(u, "user_id") == form.GetValueOrDefault("user_id") && Field(u, "passwd") == form.GetValueOrDefault("passwd")).Select(u => u.DeepClone()).ToArray());
			}
			JsonObject user = User(uuid);
			foreach (KeyValuePair<string, string> field in form) user[field.Key] = field.Value;
			return new JsonArray(user.DeepClone());
		case "/api/1.0/t_drama.php":
			JsonNode dramas = data["dramas"].DeepClone();
			foreach (JsonNode drama in dramas.AsArray()) {
				foreach (JsonNode situation in drama["situations"].AsArray()) {
					situation["is_purchased"] = payments.Contains(uuid + "/" + situation["product_id"]) ? "1" : "0";
				}
			}
			return dramas;
		case "/api/1.0/t_story.php":
			return new JsonArray(data["stories"].AsArray().Where(s => Field(s, "situation_id") == form.GetValueOrDefault("situation_id"))
				.OrderBy(s => int.Parse(Field(s, "priority"))).Select(s => s.DeepClone()).ToArray());
		case "/api/1.0/t_product.php":
			return data["products"].DeepClone();
		case "/api/1.0/t_banner.php":
			return data["banners"].DeepClone();
		case "/api/1.0/t_payment.php":
			payments.Add(uuid + "/" + form.GetValueOrDefault("product_id"));
			JsonObject status = new JsonObject { ["propaty_code"] = "1", ["product_identity"] = form.GetValueOrDefault("product_identity", string.Empty) };
			return new JsonObject { ["t_user"] = new JsonArray(User(uuid).DeepClone()), ["payment_status"] = new JsonArray(status) };
		}
		return null;
	}

	static string Field(JsonNode node, string name) { return (string)node[name]; }

	// The user of this uuid, made on first sight with the next user_id.
	JsonObject User(string uuid) {
		JsonObject user = users.FirstOrDefault(u => Field(u, "uuid") == uuid);
		if (user == null) {
			string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			user = new JsonObject {
				["user_id"] = (users.Count + 1).ToString(), ["uuid"] = uuid, ["device_token"] = "", ["device_name"] = "",
				["passwd"] = "", ["entry_date"] = now, ["last_access"] = now, ["is_push"] = "0",
			};
			users.Add(user);
		}
		return user;
	}
}
