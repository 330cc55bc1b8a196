/// <summary>
/// Pairs an array of TUser rows with an array of PaymentStatus entries.
/// </summary>
public class PaymentData {

	public TUser[] t_user;
	public PaymentStatus[] payment_status;
}
