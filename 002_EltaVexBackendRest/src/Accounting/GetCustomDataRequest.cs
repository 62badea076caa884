/*
 * Sends an auth token string plus a list of the custom data keys requested.
 */
using System.Collections.Generic;

namespace EltaVex.Backend.Rest.Accounting {
    public class GetCustomDataRequest : BaseRequest {
        public string auth_token_string;
        public List<string> keys;
    }
}
