// Stand-in for Firebase (Firebase, Firebase.Auth): the signed-in user is the one the host or a test set.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available }

    public class FirebaseApp
    {
        /// <summary>An already finished task: nothing is missing here. ContinueWith continuations run on the thread pool.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Auth
{
    public class FirebaseUser
    {
        public string UserId { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public Uri PhotoUrl { get; set; }
    }

    public class FirebaseAuth
    {
        private static FirebaseUser standInUser;
        private static FirebaseAuth defaultInstance;

        static FirebaseAuth()
        {
            Engine.Resetting += () =>
            {
                standInUser = null;
                defaultInstance = null;
            };
        }

        /// <summary>
        /// The user signed in (set by the host or a test); null: nobody is. Setting it raises StateChanged,
        /// as a sign-in or sign-out does. Cleared on Engine.Resetting.
        /// </summary>
        public static FirebaseUser StandInUser
        {
            get { return standInUser; }
            set
            {
                if (standInUser == value) return;
                standInUser = value;
                Debug.Log("FirebaseAuth: " + (value == null ? "signed out" : "signed in as " + value.UserId));
                if (defaultInstance != null && defaultInstance.StateChanged != null)
                    defaultInstance.StateChanged(defaultInstance, EventArgs.Empty);
            }
        }

        public static FirebaseAuth DefaultInstance
        {
            get { return defaultInstance ?? (defaultInstance = new FirebaseAuth()); }
        }

        public event EventHandler StateChanged;

        public FirebaseUser CurrentUser { get { return standInUser; } }
    }
}
