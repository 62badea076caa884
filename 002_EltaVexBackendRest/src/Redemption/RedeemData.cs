/*
 * Holds one boolean, unlocked, which a redeem response returns in its goods field.
 */
namespace EltaVex.Backend.Rest.Redemption {
	public class RedeemData {
		public bool unlocked;
	}
}
