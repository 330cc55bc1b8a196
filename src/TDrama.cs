/// <summary>
/// One drama; Album builds one list row for each of its situations.
/// </summary>
public class TDrama {
	public string drama_id;
	public string title;
	public string visible;
    public TSituation[] situations;
}
