/*
 * Carries only a user string, with no token or key alongside it.
 */
namespace EltaVex.Backend.Rest.User {
	public class CheckUserRequest : BaseRequest {
		public string user;
	}
}
