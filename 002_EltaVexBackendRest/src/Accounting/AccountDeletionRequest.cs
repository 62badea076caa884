/*
 * Holds the hashed email and hashed password for an account deletion request.
 */
namespace EltaVex.Backend.Rest.Accounting {
    public class AccountDeletionRequest : BaseRequest {
        public string email_hash;
        public string password_hash;
    }
}
