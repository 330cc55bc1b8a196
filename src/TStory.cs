/// <summary>
/// One story line of a situation, as TStoryAPI parses it.
/// </summary>
public class TStory {

	public string story_id;
	public string situation_id;
	public string name;
	public string words;
	public string priority;
	public string visible;
}
