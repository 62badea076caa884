/*
 * Returns a single exists flag in addition to the inherited error string.
 */
namespace EltaVex.Backend.Rest.User {
	public class CheckUserResponse : BaseResponse {
		public bool exists;
	}
}
