/*
 * Handles Google Play Games sign-in and sign-out through Unity's Social API, and tracks Firebase
 * authentication state. Start checks Firebase dependencies asynchronously and only logs an error
 * if they are unavailable. The two SignIn overloads both authenticate the local user. On success,
 * one hands off to authController.PrepareToLogin and the other passes the Play Games e-mail to the
 * caller's delegate. InitializeFirebase subscribes AuthStateChanged, and OnDestroy unsubscribes
 * it.
 */
using Firebase;
using Firebase.Auth;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
public delegate void SignDelegate(string emailOfUser);
public class UserSystemAccountManager 
    : MonoBehaviour
{
    public AuthorizationController authController;

    FirebaseAuth auth;
    FirebaseUser user;

    private void Start() {
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            var dependencyStatus = task.Result;
            if (dependencyStatus != DependencyStatus.Available)
            {
                UnityEngine.Debug.LogError(string.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            }
        });
    }

	public bool IsAndroid() {
		return Application.platform == RuntimePlatform.Android;
	}

	public bool IsUserAuthenticated(){
		return Social.localUser.authenticated;
	}

	public void SignIn() {
		UnityEngine.Debug.Log ("GP.SignIn");
		Social.localUser.Authenticate((bool success) =>
		{
			if (success) {
				// Social.localUser is cast to PlayGamesLocalUser to read the e-mail, so Play Games
				// must be the active social platform or the cast throws.
				UnityEngine.Debug.Log("User e-mail: "+((PlayGamesLocalUser)Social.localUser).Email);
                authController.PrepareToLogin();
			}
			else
				UnityEngine.Debug.Log("GP.SignIn user state: " + Social.localUser.state);
		});
	}

    public void SignIn(SignDelegate callbackFunction) {
        UnityEngine.Debug.Log("GP.SignIn");
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                // The delegate runs only on success; a failure just logs the user state.
                callbackFunction(((PlayGamesLocalUser)Social.localUser).Email);
            }
            else
                UnityEngine.Debug.Log("GP.SignIn user state: " + Social.localUser.state);
        });
    }

    public void SignOut() {
		UnityEngine.Debug.Log ("GP.SignOut");
		PlayGamesPlatform.Instance.SignOut();
	}

    private void InitializeFirebase()
    {
        auth = FirebaseAuth.DefaultInstance;
        auth.StateChanged += AuthStateChanged;
        // Calling the handler once by hand picks up a user who is already signed in before any
        // state change fires.
        AuthStateChanged(this, null);
    }

    public void SignInViaGoogle() {
        
    }

    void AuthStateChanged(object sender, System.EventArgs eventArgs)
    {
        // Reference comparison means only a change of user is processed. For example, going from
        // user A to null gives signedIn false and logs A's sign-out.
        if (auth.CurrentUser != user)
        {
            bool signedIn = user != auth.CurrentUser && auth.CurrentUser != null;
            if (!signedIn && user != null)
            {
                UnityEngine.Debug.Log("Signed out " + user.UserId);
            }
            // The stored user is updated before the signed-in branch, so the next event compares
            // against this user.
            user = auth.CurrentUser;
            if (signedIn && user != null)
            {
                string name = user.DisplayName ?? "";
                string email = user.Email ?? "";
                System.Uri photo_url = user.PhotoUrl;
                // The user's Id, unique to the Firebase project.
                string uid = user.UserId;
                UnityEngine.Debug.Log("Signed in! User ID: " + user.UserId + ".  User name: "+ name + ". User E-mail: "+ email);
            }
        }
    }

    void OnDestroy()
    {
        if (auth != null)
        {
            auth.StateChanged -= AuthStateChanged;
        }
        auth = null;
    }

}
