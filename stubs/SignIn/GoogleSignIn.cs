// Stand-in for the Google Sign-In plug-in (namespace Google): signs in as the account the host or a test set.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Google
{
    public class GoogleSignIn
    {
        /// <summary>
        /// The account on the device that sign-in answers with (set by the host or a test).
        /// Null: the user has not chosen one, so SignIn() never finishes. Cleared on Engine.Resetting.
        /// </summary>
        public static GoogleSignInUser StandInAccount;

        public static GoogleSignInConfiguration Configuration { get; set; }

        private static GoogleSignIn defaultInstance;

        public static GoogleSignIn DefaultInstance
        {
            get { return defaultInstance ?? (defaultInstance = new GoogleSignIn()); }
        }

        static GoogleSignIn()
        {
            Engine.Resetting += () =>
            {
                StandInAccount = null;
                Configuration = null;
                defaultInstance = null;
            };
        }

        /// <summary>
        /// An already finished task holding the stand-in account, or with none set a task that never finishes.
        /// As with the real plug-in, a ContinueWith continuation runs on the task scheduler (the thread pool),
        /// not inside this call.
        /// </summary>
        public Task<GoogleSignInUser> SignIn()
        {
            if (StandInAccount == null)
            {
                Debug.Log("GoogleSignIn: waiting for the user to choose an account (none set)");
                return new TaskCompletionSource<GoogleSignInUser>().Task;
            }
            Debug.Log("GoogleSignIn: signed in as " + StandInAccount.Email);
            return Task.FromResult(StandInAccount);
        }

        public void SignOut()
        {
            Debug.Log("GoogleSignIn: signed out");
        }

        /// <summary>The error a failed sign-in carries. The stand-in never fails; the game's error branch names it.</summary>
        public class SignInException : Exception
        {
            public GoogleSignInStatusCode Status { get; }

            public SignInException(GoogleSignInStatusCode status, string message) : base(message)
            {
                Status = status;
            }
        }
    }

    public enum GoogleSignInStatusCode { Error }

    public class GoogleSignInConfiguration
    {
        public string WebClientId;
        public bool RequestIdToken;
        public bool RequestEmail;
        public bool UseGameSignIn;
    }

    public class GoogleSignInUser
    {
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public string IdToken { get; set; }
    }
}
