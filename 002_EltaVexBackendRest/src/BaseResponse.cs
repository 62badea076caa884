/*
 * Root response class, and its error string is the one field every response type shares.
 */
namespace EltaVex.Backend.Rest {
	public class BaseResponse {
		public string error;
	}
}
