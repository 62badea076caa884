/*
 * Sends an auth token string with a dictionary of untyped custom values keyed by string.
 */
using System.Collections.Generic;

namespace EltaVex.Backend.Rest.Accounting {
    public class SetCustomDataRequest : BaseRequest {
        public string auth_token_string;
        public Dictionary<string, object> custom_data;
    }
}
