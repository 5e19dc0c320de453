// Stand-in for Firebase (Firebase, Firebase.Auth): nothing here signs a user in, so nobody is signed in.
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
        private static FirebaseAuth defaultInstance;

        static FirebaseAuth()
        {
            Engine.Resetting += () => defaultInstance = null;
        }

        public static FirebaseAuth DefaultInstance
        {
            get { return defaultInstance ?? (defaultInstance = new FirebaseAuth()); }
        }

        public event EventHandler StateChanged;

        public FirebaseUser CurrentUser { get { return null; } }
    }
}
