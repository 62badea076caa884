/*
 * Pairs a plain email with a password hash for creating an account.
 */
namespace EltaVex.Backend.Rest.Accounting {
    public class CreateAccountRequest : BaseRequest {
        public string email;
        public string password_hash;
    }
}
