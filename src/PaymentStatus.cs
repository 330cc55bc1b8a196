/// <summary>
/// Object that SendPayment hands back alongside its sent flag; both fields are strings.
/// </summary>
public class PaymentStatus {

	public string propaty_code;
	public string product_identity;

}
