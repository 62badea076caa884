// Stand-in for the app's backend (accounts, user check, redemption) and the directions web service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using EltaVex.Backend.Rest;
using EltaVex.Backend.Rest.Accounting;
using EltaVex.Backend.Rest.Redemption;
using EltaVex.Backend.Rest.User;
using Newtonsoft.Json;

namespace TeltaNex.Backend
{
    public sealed class BackendServer : IDisposable
    {
        class Account
        {
            public string PasswordHash;
            public string AuthToken;
            public Dictionary<string, object> CustomData = new Dictionary<string, object>();
        }

        static readonly JsonSerializerSettings typed = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();

        public BackendServer(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(Listen);
        }

        public string BaseUrl { get; }

        public void Dispose()
        {
            listener.Close();
        }

        async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            object response;
            int status = 200;
            lock (accounts)
            {
                switch (context.Request.Url.AbsolutePath.TrimEnd('/'))
                {
                    case "/api/accounting":
                        response = Accounting(JsonConvert.DeserializeObject<BaseRequest>(body, typed));
                        break;
                    case "/api/checkuser":
                        var check = JsonConvert.DeserializeObject<CheckUserRequest>(body);
                        response = new CheckUserResponse { exists = check.user != null && (accounts.ContainsKey(check.user) || accounts.ContainsKey(Hash(check.user))) };
                        break;
                    case "/api/redemption":
                        response = Redeem(JsonConvert.DeserializeObject<RedeemRequest>(body));
                        break;
                    case "/maps/api/directions/json":
                        response = DirectionsService.Directions(context.Request.QueryString["origin"], context.Request.QueryString["destination"]);
                        break;
                    default:
                        status = 404;
                        response = new BaseResponse { error = "Not found" };
                        break;
                }
            }

            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        #region Accounting

        BaseResponse Accounting(BaseRequest request)
        {
            try
            {
                switch (request)
                {
                    case CreateAccountRequest create:
                        return CreateAccount(create);
                    case LoginToAccountRequest login:
                        var account = Authenticate(login.email_hash, login.password_hash);
                        account.AuthToken = Guid.NewGuid().ToString("N");
                        return new LoginToAccountResponse { auth_token_string = account.AuthToken, custom_data = account.CustomData };
                    case GetCustomDataRequest get:
                        var data = ByToken(get.auth_token_string).CustomData;
                        return new GetCustomDataResponse { custom_data = data.Where(d => get.keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value) };
                    case SetCustomDataRequest set:
                        var owner = ByToken(set.auth_token_string);
                        foreach (var entry in set.custom_data)
                            owner.CustomData[entry.Key] = entry.Value;
                        return new SetCustomDataResponse();
                    case AccountDeletionRequest delete:
                        Authenticate(delete.email_hash, delete.password_hash);
                        accounts.Remove(delete.email_hash);
                        return new AccountDeletionResponse();
                    default:
                        throw new InvalidOperationException("Unknown request");
                }
            }
            catch (InvalidOperationException e)
            {
                return new BaseResponse { error = e.GetType().FullName + ": " + e.Message };
            }
        }

        CreateAccountResponse CreateAccount(CreateAccountRequest request)
        {
            if (string.IsNullOrEmpty(request.email) || !request.email.Contains("@"))
                throw new InvalidEmailException();
            if (string.IsNullOrEmpty(request.password_hash))
                throw new InvalidPasswordException();
            string key = Hash(request.email);
            if (accounts.ContainsKey(key))
                throw new AccountAlreadyExistsException();
            var account = new Account { PasswordHash = request.password_hash, AuthToken = Guid.NewGuid().ToString("N") };
            accounts[key] = account;
            return new CreateAccountResponse { auth_token_string = account.AuthToken };
        }

        Account Authenticate(string emailHash, string passwordHash)
        {
            if (emailHash == null || !accounts.TryGetValue(emailHash, out var account) || account.PasswordHash != passwordHash)
                throw new InvalidCredentialsException();
            return account;
        }

        Account ByToken(string token)
        {
            var account = accounts.Values.FirstOrDefault(a => token != null && a.AuthToken == token);
            if (account == null)
                throw new InvalidAuthTokenStringException();
            return account;
        }

        /// <summary>SHA-256 of the text as lower-case hex, as the app hashes emails and passwords.</summary>
        static string Hash(string value)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(value)).Select(b => b.ToString("x2")));
        }

        #endregion

        /// <summary>A licence server stand-in: it accepts no key.</summary>
        static RedeemResponse Redeem(RedeemRequest request)
        {
            InvalidOperationException refusal = string.IsNullOrEmpty(request.user) ? (InvalidOperationException)new InvalidUserException() : new InvalidKeyException();
            return new RedeemResponse { error = refusal.GetType().FullName + ": " + refusal.Message };
        }
    }
}
