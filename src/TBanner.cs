/// <summary>
/// One banner: id, image URL, a link per platform and a visible flag.
/// </summary>
public class TBanner {
	public string banner_id;
	public string image_url;
	public string url_android;
	public string url_ios;
	public string visible;

}
