using System;
using Facebook.Unity;
using UnityEngine;

namespace Bravavia
{
    /// <summary>
    /// Signs in to Facebook; FacebookLoggedIn follows a login that gave an access token.
    /// </summary>
    public class FacebookManager : MonoBehaviour
    {
        public event EventHandler FacebookLoggedIn;
        public event EventHandler FacebookLoginCancelled;

        public void CallFBLogin()
        {
            FB.LogInWithReadPermissions(new[] { "public_profile", "email" }, OnLogin);
        }

        private void OnLogin(ILoginResult result)
        {
            if (FB.IsLoggedIn)
            {
                if (FacebookLoggedIn != null) FacebookLoggedIn(this, EventArgs.Empty);
            }
            else if (FacebookLoginCancelled != null)
            {
                FacebookLoginCancelled(this, EventArgs.Empty);
            }
        }
    }
}
