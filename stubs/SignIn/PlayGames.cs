// Stand-in for Google Play Games (GooglePlayGames) and Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms):
// authenticates as the account the host or a test set.
using System;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>The Play Games account the stand-in authenticates as.</summary>
    public class PlayGamesStandInAccount
    {
        public string Id;
        public string Email;
    }

    public class PlayGamesPlatform
    {
        /// <summary>
        /// The account authentication answers with (set by the host or a test).
        /// Null: the user has not chosen one, so Authenticate never calls back. Cleared on Engine.Resetting.
        /// </summary>
        public static PlayGamesStandInAccount StandInAccount;

        private static PlayGamesPlatform instance;

        static PlayGamesPlatform()
        {
            UnityEngine.Engine.Resetting += () =>
            {
                StandInAccount = null;
                instance = null;
            };
        }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        internal readonly PlayGamesLocalUser localUser = new PlayGamesLocalUser();

        public void SignOut()
        {
            localUser.SignOut();
            UnityEngine.Debug.Log("PlayGames: signed out");
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        private PlayGamesStandInAccount account;

        public string id { get { return account != null ? account.Id : ""; } }
        public string Email { get { return account != null ? account.Email : ""; } }
        public bool authenticated { get { return account != null; } }
        public UserState state { get { return account != null ? UserState.Online : UserState.Offline; } }

        public void Authenticate(Action<bool> callback)
        {
            if (PlayGamesPlatform.StandInAccount == null)
            {
                UnityEngine.Debug.Log("PlayGames: waiting for the user to choose an account (none set)");
                return;
            }
            account = PlayGamesPlatform.StandInAccount;
            UnityEngine.Debug.Log("PlayGames: authenticated as " + account.Id);
            callback(true);
        }

        internal void SignOut() { account = null; }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, Offline }

    public interface ILocalUser
    {
        string id { get; }
        bool authenticated { get; }
        UserState state { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    /// <summary>The active social platform is Play Games.</summary>
    public static class Social
    {
        public static ILocalUser localUser { get { return PlayGamesPlatform.Instance.localUser; } }
    }
}
