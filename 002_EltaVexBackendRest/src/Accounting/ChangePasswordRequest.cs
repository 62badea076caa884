/*
 * Pairs a plain email with a new password hash, unlike the login request's hashed email.
 */
namespace EltaVex.Backend.Rest.Accounting {
    public class ChangePasswordRequest : BaseRequest {
        public string email;
        public string new_password_hash;
    }
}
