/*
 * Wraps the backend's JSON-over-HTTP endpoints for account creation, login, code redemption,
 * per-user custom data, user lookup and account deletion. Each Try method validates its inputs
 * locally, POSTs a serialized request object with HttpWebRequest, reads the body as a string and
 * maps the server's error text to a small result enum. Login and account creation store the
 * returned token in the shared static AuthToken, which the custom-data calls then send, so those
 * calls depend on a successful login or sign-up first. Passwords, and on login the email too,
 * travel as SHA-256 hex digests produced by GetHash.
 */
using EltaVex.Backend.Rest.Accounting;
using EltaVex.Backend.Rest.Redemption;
using EltaVex.Backend.Rest.User;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TeltaNex.Helpers
{
    public static class AWSRest
    {
        /// <summary>
        /// Read once at type initialization, so a change to the environment later is not seen. The
        /// endpoint properties append paths with no leading slash, so an override needs a trailing
        /// slash too: a base of host/v1 would give host/v1api/redemption.
        /// </summary>
        public static readonly string BaseURL = Environment.GetEnvironmentVariable("TELTANEX_BACKEND_URL") ?? "https://backend-api.example/";
        /// <summary>
        /// Shared session token, written only after a TryCreateAccount or TryLogin response without
        /// an error, and read by TrySetCustomData and TryGetCustomData. Until then it is null, and
        /// those requests go out with a null token.
        /// </summary>
        public static string AuthToken;

        /// <summary>
        /// The endpoint URLs are rebuilt from BaseURL on every read.
        /// </summary>
        public static string RedeemCodeAPIURL
        {
            get
            {
                return BaseURL + "api/redemption";
            }
        }

        public static string CheckUserAPIURL
        {
            get
            {
                return BaseURL + "api/checkuser";
            }
        }

        /// <summary>
        /// Account creation, login, custom-data reads and writes, and account deletion all post to
        /// this one URL, and only the request object in the body differs.
        /// </summary>
        public static string AccountAPIURL
        {
            get
            {
                return BaseURL + "api/accounting";
            }
        }

        public static string ChangePasswordAPIURL
        {
            get
            {
                return BaseURL + "api/change-password";
            }
        }

        public enum CreateAccountResponses
        {
            InvalidEmail,
            InvalidPasswords,
            PasswordsDoNotMatch,
            AccountAlreadyExists,
            Success,
            BadGateway,
            UnknownError
        }
        /// <summary>
        /// Whitespace is trimmed before validation, so "  " counts as empty, and a null argument
        /// throws at Trim before any check. The checks run in order: email, then either password
        /// empty, then mismatch. An empty email with mismatched passwords therefore reports
        /// InvalidEmail. The email is sent as typed, while only password1 is hashed.
        /// </summary>
        public static async Task<CreateAccountResponses> TryCreateAccount(string email, string password1, string password2)
        {
            email = email.Trim();
            password1 = password1.Trim();
            password2 = password2.Trim();

            #region Validate
            if (string.IsNullOrEmpty(email))
            {
                return CreateAccountResponses.InvalidEmail;
            }
            if (string.IsNullOrEmpty(password1) || string.IsNullOrEmpty(password2))
            {
                return CreateAccountResponses.InvalidPasswords;
            }
            if (password1 != password2)
            {
                return CreateAccountResponses.PasswordsDoNotMatch;
            }
            #endregion

            #region PostRequest
            // password_hash is the hex SHA-256 of the trimmed password, so spaces the user typed
            // before or after it do not change the digest.
            CreateAccountRequest requestData = new CreateAccountRequest()
            {
                email = email,
                password_hash = GetHash(password1)
            };
            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(AccountAPIURL);
            wr.Method = "POST";
            JsonSerializerSettings settings = new JsonSerializerSettings();
            // TypeNameHandling.All makes Json.NET write a $type property with each object's .NET
            // type name into the body. The create, login, custom-data and deletion calls use it,
            // while the redemption and user-check calls do not.
            settings.TypeNameHandling = TypeNameHandling.All;
            // Formatting.Indented only adds whitespace to the body.
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(requestData, Formatting.Indented, settings));
            wr.ContentType = "application/json";
            wr.Accept = "application/json";
            // ContentLength is the UTF-8 byte count, not the character count, and must equal what
            // is written to the stream: an email containing é adds two bytes for that one
            // character.
            wr.ContentLength = data.Length;
            // Disposing the request stream finishes the body before the response is requested.
            using (var postStream = wr.GetRequestStream())
                await postStream.WriteAsync(data, 0, data.Length);
            #endregion
            #region Get Response
            // The helper also returns the response to an HTTP error status, so an error body is
            // still parsed below. Null here means that no response arrived.
            var webResponse = GetResponse(wr);
            if (webResponse == null)
            {
                return CreateAccountResponses.UnknownError;
            }
            string strResponse;
            using (StreamReader sr = new StreamReader(webResponse.GetResponseStream()))
                strResponse = await sr.ReadToEndAsync();
            #endregion

            #region Interpret Response
            // An empty body deserializes to null and is reported as BadGateway. A body that is not
            // JSON makes Json.NET throw to the caller.
            CreateAccountResponse cre = JsonConvert.DeserializeObject<CreateAccountResponse>(strResponse);
            if (cre == null)
            {
                return CreateAccountResponses.BadGateway;
            }
            // The server's error text is searched for the full type names of the shared exception
            // classes, in this order, and the first name found wins. Text naming none of them
            // yields UnknownError.
            if (!string.IsNullOrEmpty(cre.error))
            {
                if (cre.error.Contains(typeof(InvalidEmailException).FullName))
                {
                    return CreateAccountResponses.InvalidEmail;
                }
                else if (cre.error.Contains(typeof(InvalidPasswordException).FullName))
                {
                    return CreateAccountResponses.InvalidPasswords;
                }
                else if (cre.error.Contains(typeof(AccountAlreadyExistsException).FullName))
                {
                    return CreateAccountResponses.AccountAlreadyExists;
                }
                else
                {
                    return CreateAccountResponses.UnknownError;
                }
            }
            else
            {
                // Only a response without an error sets AuthToken. An error leaves any earlier
                // token in place.
                AuthToken = cre.auth_token_string;
                return CreateAccountResponses.Success;
            }
            #endregion
        }

        public enum LoginResponses
        {
            InvalidEmail,
            InvalidPassword,
            WrongEmailOrPassword,
            Success,
            UnknownError
        }
        /// <summary>
        /// With isHashed true, the two strings are sent unchanged as digests. Otherwise both are
        /// hashed here. Trimming applies in both cases, and a null argument throws at Trim.
        /// </summary>
        public static async Task<LoginResponses> TryLogin(string email, string password, bool isHashed = false)
        {
            email = email.Trim();
            password = password.Trim();
            #region Validate
            if (string.IsNullOrEmpty(email))
            {
                return LoginResponses.InvalidEmail;
            }
            if (string.IsNullOrEmpty(password))
            {
                return LoginResponses.InvalidPassword;
            }
            #endregion

            #region PostRequest
            // Unlike account creation, the email is hashed as well, so each field carries 64 hex
            // characters.
            LoginToAccountRequest requestData = new LoginToAccountRequest()
            {
                email_hash = isHashed ? email : GetHash(email),
                password_hash = isHashed ? password : GetHash(password)
            };
            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(AccountAPIURL);
            wr.Method = "POST";
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.TypeNameHandling = TypeNameHandling.All;
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(requestData, settings));
            wr.ContentType = "application/json";
            wr.Accept = "application/json";
            wr.ContentLength = data.Length;
            using (var postStream = wr.GetRequestStream())
                await postStream.WriteAsync(data, 0, data.Length);
            #endregion
            #region Get Response
            var webResponse = GetResponse(wr);
            if (webResponse == null)
            {
                return LoginResponses.UnknownError;
            }
            string strResponse;
            using (StreamReader sr = new StreamReader(webResponse.GetResponseStream()))
                strResponse = await sr.ReadToEndAsync();
            #endregion

            #region Interpret Response
            // Here a null parse result maps to UnknownError, where TryCreateAccount reports
            // BadGateway for the same case.
            LoginToAccountResponse lr = JsonConvert.DeserializeObject<LoginToAccountResponse>(strResponse);
            if (lr == null)
            {
                return LoginResponses.UnknownError;
            }
            // InvalidCredentialsException stands for an email and password pair that does not
            // match.
            if (!string.IsNullOrEmpty(lr.error))
            {
                if (lr.error.Contains(typeof(InvalidEmailException).FullName))
                {
                    return LoginResponses.InvalidEmail;
                }
                else if (lr.error.Contains(typeof(InvalidPasswordException).FullName))
                {
                    return LoginResponses.InvalidPassword;
                }
                else if (lr.error.Contains(typeof(InvalidCredentialsException).FullName))
                {
                    return LoginResponses.WrongEmailOrPassword;
                }
                else
                {
                    return LoginResponses.UnknownError;
                }
            }
            else
            {
                AuthToken = lr.auth_token_string;
                return LoginResponses.Success;
            }
            #endregion
        }

        public enum RedeemResponses
        {
            Success,
            InvalidKey,
            InvalidUser,
            KeyAlreadyRedeemed,
            UnknownError
        }
        /// <summary>
        /// Neither argument is trimmed, so a key made of spaces is sent as it is. On success the
        /// method also stores redeemed_code = true through TrySetCustomData, which relies on
        /// AuthToken from an earlier login. That call's result is awaited but not checked, so
        /// Success is returned even if storing the flag fails.
        /// </summary>
        public static async Task<RedeemResponses> TryActivateReedemCode(string user, string key)
        {
            if (string.IsNullOrEmpty(user))
            {
                return RedeemResponses.InvalidUser;
            }
            if (string.IsNullOrEmpty(key))
            {
                return RedeemResponses.InvalidKey;
            }

            #region PostRequest
            RedeemRequest requestData = new RedeemRequest()
            {
                user = user,
                key = key,
            };
            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(RedeemCodeAPIURL);
            wr.Method = "POST";
            // Serialized without type-name settings, so the body carries only the user and key
            // fields.
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(requestData));
            wr.ContentType = "application/json";
            wr.Accept = "application/json";
            wr.ContentLength = data.Length;
            var postStream = wr.GetRequestStream();
            await postStream.WriteAsync(data, 0, data.Length);
            postStream.Close();
            #endregion
            #region Get Response
            // This calls wr.GetResponse directly rather than the GetResponse helper. An HTTP error
            // status therefore raises a WebException to the caller instead of reaching the error
            // mapping below.
            var webResponse = (HttpWebResponse)wr.GetResponse();
            if (webResponse == null)
            {
                return RedeemResponses.UnknownError;
            }
            string strResponse;
            using (StreamReader sr = new StreamReader(webResponse.GetResponseStream()))
                strResponse = await sr.ReadToEndAsync();
            #endregion

            #region Interpret Response
            RedeemResponse lr = JsonConvert.DeserializeObject<RedeemResponse>(strResponse);
            if (!string.IsNullOrEmpty(lr.error))
            {
                // Here the type names are matched with OrdinalIgnoreCase. The other methods use
                // the case-sensitive Contains.
                if (lr.error.Contains(typeof(InvalidUserException).FullName, StringComparison.OrdinalIgnoreCase))
                {
                    return RedeemResponses.InvalidUser;
                }
                else if (lr.error.Contains(typeof(InvalidKeyException).FullName, StringComparison.OrdinalIgnoreCase))
                {
                    return RedeemResponses.InvalidKey;
                }
                else if (lr.error.Contains(typeof(KeyAlreadyRedeemedException).FullName, StringComparison.OrdinalIgnoreCase))
                {
                    return RedeemResponses.KeyAlreadyRedeemed;
                }
                else
                {
                    return RedeemResponses.UnknownError;
                }
            }
            else
            {
                await TrySetCustomData("redeemed_code", true);
                return RedeemResponses.Success;
            }
            #endregion
        }

        public enum SetDataResponses
        {
            InvalidKey,
            InvalidObject,
            InvalidAuthToken,
            Success,
            UnknownError
        }
        /// <summary>
        /// Sends a one-entry dictionary {key: val} together with the current AuthToken. Because of
        /// TypeNameHandling.All, the value's .NET type name travels with it. An empty key or a null
        /// value is rejected before any request is made. For example, TryActivateReedemCode sends
        /// the single boolean entry redeemed_code.
        /// </summary>
        public static async Task<SetDataResponses> TrySetCustomData(string key, object val)
        {
            if (string.IsNullOrEmpty(key))
            {
                return SetDataResponses.InvalidKey;
            }
            if (val == null)
            {
                return SetDataResponses.InvalidObject;
            }
            SetCustomDataRequest scd = new SetCustomDataRequest() { auth_token_string = AuthToken, custom_data = new Dictionary<string, object>() { { key, val } } };

            #region PostRequest
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.TypeNameHandling = TypeNameHandling.All;
            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(AccountAPIURL);
            wr.Method = "POST";
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(scd, settings));
            wr.ContentType = "application/json";
            wr.Accept = "application/json";
            wr.ContentLength = data.Length;
            var postStream = wr.GetRequestStream();
            await postStream.WriteAsync(data, 0, data.Length);
            postStream.Close();
            #endregion
            #region Get Response
            // As in TryActivateReedemCode, an HTTP error status surfaces here as a WebException.
            var webResponse = (HttpWebResponse)wr.GetResponse();
            if (webResponse == null)
            {
                return SetDataResponses.UnknownError;
            }
            string strResponse;
            using (StreamReader sr = new StreamReader(webResponse.GetResponseStream()))
                strResponse = await sr.ReadToEndAsync();
            #endregion

            #region Interpret Response
            // The body is parsed as RedeemResponse and only its error field is read. A token error
            // maps to InvalidAuthToken, and any other error maps to UnknownError.
            RedeemResponse cre = JsonConvert.DeserializeObject<RedeemResponse>(strResponse);
            if (!string.IsNullOrEmpty(cre.error))
            {
                if (cre.error.Contains(typeof(InvalidAuthTokenStringException).FullName))
                {
                    return SetDataResponses.InvalidAuthToken;
                }
                else
                {
                    return SetDataResponses.UnknownError;
                }
            }
            else
            {
                return SetDataResponses.Success;
            }
            #endregion
        }

        public enum GetDataResponses
        {
            InvalidKeys,
            InvalidAuthToken,
            Success,
            UnknownError
        }
        /// <summary>
        /// A default instance has status InvalidKeys, the enum's first member, and values is set
        /// only on the Success path.
        /// </summary>
        public struct GetDataResponseData
        {
            public GetDataResponses status;
            public Dictionary<string, object> values;
        }
        /// <summary>
        /// All listed keys are requested in one call with the current AuthToken. A null or empty
        /// list returns InvalidKeys without contacting the server.
        /// </summary>
        public static async Task<GetDataResponseData> TryGetCustomData(List<string> keys)
        {
            GetDataResponseData localResponseData = new GetDataResponseData();
            if (keys == null || keys.Count == 0)
            {
                localResponseData.status = GetDataResponses.InvalidKeys;
                return localResponseData;
            }
            GetCustomDataRequest scd = new GetCustomDataRequest() { auth_token_string = AuthToken, keys = keys };
            #region PostRequest
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.TypeNameHandling = TypeNameHandling.All;
            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(AccountAPIURL);
            wr.Method = "POST";
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(scd, settings));
            wr.ContentType = "application/json";
            wr.Accept = "application/json";
            wr.ContentLength = data.Length;
            var postStream = wr.GetRequestStream();
            await postStream.WriteAsync(data, 0, data.Length);
            postStream.Close();
            #endregion
            #region Get Response
            var webResponse = (HttpWebResponse)wr.GetResponse();
            if (webResponse == null)
            {
                localResponseData.status = GetDataResponses.UnknownError;
                return localResponseData;
            }
            string strResponse;
            using (StreamReader sr = new StreamReader(webResponse.GetResponseStream()))
                strResponse = await sr.ReadToEndAsync();
            #endregion

            #region Interpret Response
            GetCustomDataResponse cre = JsonConvert.DeserializeObject<GetCustomDataResponse>(strResponse);
            if (!string.IsNullOrEmpty(cre.error))
            {
                if (cre.error.Contains(typeof(InvalidAuthTokenStringException).FullName))
                {
                    localResponseData.status = GetDataResponses.InvalidAuthToken;
                    return localResponseData;
                }
                else
                {
                    localResponseData.status = GetDataResponses.UnknownError;
                    return localResponseData;
                }
            }
            else
            {
                localResponseData.status = GetDataResponses.Success;
                localResponseData.values = cre.custom_data;
                return localResponseData;
            }
            #endregion
        }
        /// <summary>
        /// Returns true only when the server answered without an error and reported exists. An
        /// empty user, no response, an empty body or any error text all yield false, so false does
        /// not tell an unknown user apart from a failed call.
        /// </summary>
        public static async Task<bool> CheckIfUserExists(string user)
        {
            if (string.IsNullOrEmpty(user))
            {
                return false;
            }

            #region PostRequest
            CheckUserRequest requestData = new CheckUserRequest()
            {
                user = user,
            };
            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(CheckUserAPIURL);
            wr.Method = "POST";
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(requestData));
            wr.ContentType = "application/json";
            wr.Accept = "application/json";
            wr.ContentLength = data.Length;
            using (var postStream = wr.GetRequestStream())
                await postStream.WriteAsync(data, 0, data.Length);
            #endregion
            #region Get Response
            var webResponse = GetResponse(wr);
            if (webResponse == null)
            {
                return false;
            }
            string strResponse;
            using (StreamReader sr = new StreamReader(webResponse.GetResponseStream()))
                strResponse = await sr.ReadToEndAsync();
            #endregion

            #region Interpret Response
            CheckUserResponse lr = JsonConvert.DeserializeObject<CheckUserResponse>(strResponse);
            if (lr == null)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(lr.error))
            {
                return false;
            }
            else
            {
                return lr.exists;
            }
            #endregion
        }

        public enum DeleteAccountResponses
        {
            InvalidEmail,
            InvalidPassword,
            InvalidCredentials,
            Success,
            UnknownError
        }
        /// <summary>
        /// The credentials come from the saved settings SignedUsername and SignedPassword rather
        /// than from parameters. They are sent unchanged as email_hash and password_hash. A missing
        /// setting returns InvalidEmail or InvalidPassword before any request is made. On Success,
        /// AuthToken and the saved settings are left as they were.
        /// </summary>
        public static async Task<DeleteAccountResponses> TryDeleteAccount()
        {
            var settingsService = DependencyService.Get<Interfaces.IUserSettings>();
            AccountDeletionRequest requestData = new AccountDeletionRequest()
            {
                email_hash = settingsService.LoadSetting("SignedUsername"),
                password_hash = settingsService.LoadSetting("SignedPassword"),
            };

            #region Validate
            if (string.IsNullOrEmpty(requestData.email_hash))
            {
                return DeleteAccountResponses.InvalidEmail;
            }
            if (string.IsNullOrEmpty(requestData.password_hash))
            {
                return DeleteAccountResponses.InvalidPassword;
            }
            #endregion

            #region PostRequest
            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(AccountAPIURL);
            wr.Method = "POST";
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.TypeNameHandling = TypeNameHandling.All;
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(requestData, settings));
            wr.ContentType = "application/json";
            wr.Accept = "application/json";
            wr.ContentLength = data.Length;
            using (var postStream = wr.GetRequestStream())
                await postStream.WriteAsync(data, 0, data.Length);
            #endregion
            #region Get Response
            var webResponse = GetResponse(wr);
            if (webResponse == null)
            {
                return DeleteAccountResponses.UnknownError;
            }
            string strResponse;
            using (StreamReader sr = new StreamReader(webResponse.GetResponseStream()))
                strResponse = await sr.ReadToEndAsync();
            #endregion

            #region Interpret Response
            AccountDeletionResponse lr = JsonConvert.DeserializeObject<AccountDeletionResponse>(strResponse);
            if (lr == null)
            {
                return DeleteAccountResponses.UnknownError;
            }
            if (!string.IsNullOrEmpty(lr.error))
            {
                if (lr.error.Contains(typeof(InvalidEmailException).FullName))
                {
                    return DeleteAccountResponses.InvalidEmail;
                }
                else if (lr.error.Contains(typeof(InvalidPasswordException).FullName))
                {
                    return DeleteAccountResponses.InvalidPassword;
                }
                else if (lr.error.Contains(typeof(InvalidCredentialsException).FullName))
                {
                    return DeleteAccountResponses.InvalidCredentials;
                }
                else
                {
                    return DeleteAccountResponses.UnknownError;
                }
            }
            else
            {
                return DeleteAccountResponses.Success;
            }
            #endregion
        }

        /// <summary>
        /// The server's response, also when it answers with an HTTP error status; null when there
        /// is none.
        /// </summary>
        static HttpWebResponse GetResponse(HttpWebRequest wr)
        {
            try
            {
                return (HttpWebResponse)wr.GetResponse();
            }
            catch (WebException e)
            {
                // Only WebException is caught. For a connection failure its Response is null, and
                // any other exception type propagates to the Try method's caller.
                return (HttpWebResponse)e.Response;
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of value with SHA-256 and writes each of the 32 bytes as two
        /// lowercase hex digits, giving 64 characters. For example, byte 0x0A becomes "0a" and 0xFF
        /// becomes "ff". The same input always gives the same digest.
        /// </summary>
        internal static string GetHash(string value)
        {
            // Create a new Stringbuilder to collect the bytes  
            // and create a string. 
            StringBuilder sBuilder = new StringBuilder();

            // Convert the string into an array of bytes.  
            using (SHA256 mySHA256 = SHA256.Create())
            {
                foreach (byte b in mySHA256.ComputeHash(Encoding.UTF8.GetBytes(value)))
                    sBuilder.Append(b.ToString("x2"));
            }
            // Return the hexadecimal string.  
            return sBuilder.ToString();
        }
    }
}
