/*
 * Returns an auth token string together with a string-keyed custom data dictionary of objects.
 */
using System.Collections.Generic;

namespace EltaVex.Backend.Rest.Accounting {
    public class LoginToAccountResponse : BaseResponse {
        public string auth_token_string;
        public Dictionary<string, object> custom_data;
    }
}
