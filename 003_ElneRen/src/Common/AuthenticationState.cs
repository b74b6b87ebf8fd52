using Xamarin.Auth;

namespace ElneRen.Common
{
    /// <summary>
    /// The Google sign-in in progress, kept so the platform can hand the redirect back to it.
    /// </summary>
    public class AuthenticationState
    {
        public static OAuth2Authenticator Authenticator;
    }
}
