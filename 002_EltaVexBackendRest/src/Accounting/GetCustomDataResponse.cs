/*
 * Returns custom data as a string-keyed dictionary whose values are untyped objects.
 */
using System.Collections.Generic;

namespace EltaVex.Backend.Rest.Accounting {
    public class GetCustomDataResponse : BaseResponse {
        public Dictionary<string, object> custom_data;
    }
}
