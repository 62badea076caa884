/*
 * Adds a RedeemData goods object alongside the inherited error string.
 */
namespace EltaVex.Backend.Rest.Redemption {
	public class RedeemResponse : BaseResponse {
		public RedeemData goods;
	}
}
