/// <summary>
/// One situation; Album treats product_id "0" as free and is_purchased "1" as bought, both compared
/// as strings.
/// </summary>
public class TSituation {

    public string situation_id;
    public string drama_id;
    public string title;
    public string title_text;
    public string mini_description;
    public string description;
    public string is_charge_item;
    public string product_id;
    public string with_story;
    public string visible;
    public string is_purchased;
    public TProductVoice[] voices;

}
