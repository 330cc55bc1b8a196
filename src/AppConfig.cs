/*
 * Holds app-wide settings as static members: a debug flag that can change at runtime, and constant
 * addresses for the web API, the socket server and asset downloads. Each endpoint is a full
 * literal string, so changing the host or API version means editing every one of them.
 */
using UnityEngine;

public class AppConfig : MonoBehaviour {
    public static bool isDebug = true;
    // =============================================================================
    // Connect
    // =============================================================================
    private const string DOMAIN           = "voice.drama-host.example";
    public const string SV_URL            = "https://voice.drama-host.example/";
    private const string API_VERSION      = "1.0";
    /// <summary>
    /// The query asks for Engine.IO protocol 4 and opens a websocket transport directly.
    /// </summary>
    public const string NODEJS_SERVER     = "wss://voice.drama-host.example:8124/socket.io/?EIO=4&transport=websocket";
    /// <summary>
    /// The per-table PHP endpoints below all start with this prefix.
    /// </summary>
    public const string API_URL          = "https://voice.drama-host.example/api/1.0/";
    public const string API_USER          = "https://voice.drama-host.example/api/1.0/t_user.php";
    public const string API_DRAMA         = "https://voice.drama-host.example/api/1.0/t_drama.php";
    public const string API_STORY         = "https://voice.drama-host.example/api/1.0/t_story.php";
    public const string API_PRODUCT       = "https://voice.drama-host.example/api/1.0/t_product.php";
    public const string API_PAYMENT       = "https://voice.drama-host.example/api/1.0/t_payment.php";
    public const string API_BANNER       = "https://voice.drama-host.example/api/1.0/t_banner.php";
    /// <summary>
    /// Base folders for image and voice files; both end in a slash.
    /// </summary>
    public const string API_RES_THUM_URL = "https://voice.drama-host.example/assets/img/";
    public const string API_RES_ASSETE_URL = "https://voice.drama-host.example/assets/voice/";

	public const string AndroidSenerId = "";
}
