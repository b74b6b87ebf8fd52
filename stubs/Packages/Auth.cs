// Stands in for Xamarin.Auth (+ Xamarin.Auth.Presenters), used for Google sign-in. A plain stand-in: the login
// presenter completes the sign-in with a new account (a fresh bearer token); AccountStore keeps accounts in the
// settings folder; OAuth2Request makes a real HTTP request carrying the account's token.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Plugin.Settings;
using Xamarin.Forms;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account(string username, IDictionary<string, string> properties)
        {
            Username = username ?? "";
            Properties = new Dictionary<string, string>(properties ?? new Dictionary<string, string>());
        }

        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account) { Account = account; }
        public Account Account { get; }
        public bool IsAuthenticated => Account != null;
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message) { Message = message; }
        public string Message { get; }
    }

    public class OAuth2Authenticator
    {
        /// <summary>
        /// Only the scope and the username callback are kept. The client id, the secret, the three
        /// addresses and isUsingNativeUI are ignored, whereas Xamarin.Auth builds its authorize and
        /// token requests from them.
        /// </summary>
        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl,
            Uri accessTokenUrl, Func<IDictionary<string, string>, Task<string>> getUsernameAsync = null, bool isUsingNativeUI = false)
        {
            Scope = scope;
            GetUsernameAsync = getUsernameAsync;
        }

        public string Scope { get; }
        Func<IDictionary<string, string>, Task<string>> GetUsernameAsync { get; }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;
        public event EventHandler<AuthenticatorErrorEventArgs> Error;
        public event EventHandler BrowsingCompleted;

        // The sign-in service's part: it grants a token for the asked scope.
        internal async Task SignInAsync()
        {
            // The access token is a fresh random Guid, and no authorize or token endpoint is
            // contacted.
            var properties = new Dictionary<string, string>
            {
                ["access_token"] = Guid.NewGuid().ToString("N"),
                ["token_type"] = "Bearer",
                ["scope"] = Scope ?? "",
            };
            string username = GetUsernameAsync != null ? await GetUsernameAsync(properties) : "";
            BrowsingCompleted?.Invoke(this, EventArgs.Empty);
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(new Account(username, properties)));
        }

        internal void OnError(Exception e) => Error?.Invoke(this, new AuthenticatorErrorEventArgs(e.Message));
    }

    public class AccountStore
    {
        const string StoreFile = "accounts";

        public static AccountStore Create() => new AccountStore();

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            // Accounts sit as plain text in the settings' "accounts" file, keyed by the service
            // id, not in the platform's secure store that Xamarin.Auth uses.
            string text = CrossSettings.Current.GetValueOrDefault(serviceId, "", StoreFile);
            return text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(Parse).ToList();
        }

        public Task SaveAsync(Account account, string serviceId)
        {
            var others = FindAccountsForService(serviceId).Where(a => a.Username != account.Username);
            Write(serviceId, others.Concat(new[] { account }));
            return Task.CompletedTask;
        }

        public void Delete(Account account, string serviceId)
        {
            Write(serviceId, FindAccountsForService(serviceId).Where(a => a.Username != account.Username));
        }

        static void Write(string serviceId, IEnumerable<Account> accounts)
        {
            CrossSettings.Current.AddOrUpdateValue(serviceId, string.Join("\n", accounts.Select(Format)), StoreFile);
        }

        // One account per line: username&key=value&...
        static string Format(Account a) =>
            string.Join("&", new[] { Uri.EscapeDataString(a.Username) }
                .Concat(a.Properties.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? ""))));

        static Account Parse(string line)
        {
            var parts = line.Split('&');
            var properties = parts.Skip(1).Select(p => p.Split('='))
                .ToDictionary(kv => Uri.UnescapeDataString(kv[0]), kv => Uri.UnescapeDataString(kv.Length > 1 ? kv[1] : ""));
            return new Account(Uri.UnescapeDataString(parts[0]), properties);
        }
    }

    public class OAuth2Request
    {
        static readonly HttpClient client = new HttpClient();
        readonly string method;
        readonly Uri url;
        readonly IDictionary<string, string> parameters;
        readonly Account account;

        public OAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account)
        {
            this.method = method;
            this.url = url;
            this.parameters = parameters;
            this.account = account;
        }

        public async Task<Response> GetResponseAsync()
        {
            var address = url;
            if (parameters != null && parameters.Count > 0)
                address = new UriBuilder(url) { Query = string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value))) }.Uri;
            var request = new HttpRequestMessage(new HttpMethod(method), address);
            if (account != null && account.Properties.TryGetValue("access_token", out string token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return new Response(await client.SendAsync(request));
        }
    }

    public class Response
    {
        readonly HttpResponseMessage message;

        public Response(HttpResponseMessage message) { this.message = message; }

        public Task<string> GetResponseTextAsync() => message.Content.ReadAsStringAsync();
    }
}

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        // The login UI would come back later on the main thread; the plain stand-in signs in at once.
        public void Login(OAuth2Authenticator authenticator)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try { await authenticator.SignInAsync(); }
                catch (Exception e) { authenticator.OnError(e); }
            });
        }
    }
}
