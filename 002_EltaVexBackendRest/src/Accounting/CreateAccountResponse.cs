/*
 * Adds an auth token string next to the inherited error field.
 */
namespace EltaVex.Backend.Rest.Accounting {
    public class CreateAccountResponse : BaseResponse {
        public string auth_token_string;
    }
}
