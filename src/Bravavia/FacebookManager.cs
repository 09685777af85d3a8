/*
 * Runs the Facebook SDK login in two flows, one asking read permissions and one asking publish
 * permissions. Each outcome is reported through an event, so callers subscribe before calling
 * CallFBLogin or CallFBLoginForShare. The SDK then answers through OnLogin or OnLoginForShare.
 */
using System;
using Facebook.Unity;
using UnityEngine;

namespace Bravavia
{
    /// <summary>
    /// Signs in to Facebook; FacebookLoggedIn follows a login that gave an access token, and
    /// FacebookShareLoggedIn one that gave the permission to post (for sharing a battle's end).
    /// </summary>
    public class FacebookManager : MonoBehaviour
    {
        public event EventHandler FacebookLoggedIn;
        public event EventHandler FacebookLoginCancelled;
        public event EventHandler FacebookShareLoggedIn;
        public event EventHandler FacebookShareLoginCancelled;

        public void CallFBLogin()
        {
            FB.LogInWithReadPermissions(new[] { "public_profile", "email" }, OnLogin);
        }

        public void CallFBLoginForShare()
        {
            FB.LogInWithPublishPermissions(new[] { "publish_actions" }, OnLoginForShare);
        }

        private void OnLoginForShare(ILoginResult result)
        {
            // The share flow counts a cancelled prompt as failure even when a session already
            // exists.
            if (FB.IsLoggedIn && !result.Cancelled)
            {
                // An event is raised only when it has subscribers; with none, the result is
                // dropped.
                if (FacebookShareLoggedIn != null) FacebookShareLoggedIn(this, EventArgs.Empty);
            }
            else if (FacebookShareLoginCancelled != null)
            {
                FacebookShareLoginCancelled(this, EventArgs.Empty);
            }
        }

        private void OnLogin(ILoginResult result)
        {
            // Only FB.IsLoggedIn decides here, so a cancelled prompt with an earlier session still
            // raises FacebookLoggedIn.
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
