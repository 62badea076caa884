/*
 * Pairs a user string with a key string for a redemption request.
 */
namespace EltaVex.Backend.Rest.Redemption {
	public class RedeemRequest : BaseRequest {
		public string user;
		public string key;
	}
}
