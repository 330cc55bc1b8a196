/// <summary>
/// Album uses price for the buy label and identity_product for the store purchase.
/// </summary>
public class TProduct {
    public string product_id;
    public string identity_product;
    public string price;
	public string entry_date;
	public string visible;
}
