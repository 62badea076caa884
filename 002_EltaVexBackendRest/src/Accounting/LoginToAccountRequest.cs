/*
 * Carries a hashed email and a hashed password, the same fields as the deletion request.
 */
namespace EltaVex.Backend.Rest.Accounting {
    public class LoginToAccountRequest : BaseRequest {
        public string email_hash;
        public string password_hash;
    }
}
