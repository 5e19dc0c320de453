/*
 * Runs the start-up sign-in flow: it picks a route, opens or reuses a SmartFox connection, logs in
 * to the game zone, checks the server version and loads the profile before handing over to the
 * main menu. Start picks the route: a debug account, auto-login from saved Google credentials, or
 * interactive Google sign-in, whose success saves the credentials first. Every route ends in
 * PrepareToLogin, which registers the event handlers. The server then drives the rest through
 * OnConnection, OnLogin, OnLoginError and OnExtensionResponse. Update pumps the connection's
 * queued events each frame, so none of these handlers run until sfs is assigned.
 */
using Facebook.Unity;
using Google;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using System;
using SO;
using static Constants;
using System.Threading.Tasks;

public class AuthorizationController : MonoBehaviour
{

#pragma warning disable 0649
	public ServerSettings ServerSettings;

	public GameObject LoginPanel;
	public GameObject LoadingPanel;
	public GameObject UpdateRequiredPanel;

	[SerializeField]
	private GameObject bannedMessagePanel;

	public InputField Username;
	public InputField Password;

	/// <summary>
	/// ZoneSignUp only takes anonymous logins on the debug path, where the manual login panel
	/// opens. Real logins go to ZoneGame, and OnLogin ignores logins to any other zone.
	/// </summary>
	public string ZoneSignUp = "Signup";
	public string ZoneGame = "MainGameZone";

	string CMD_Signup = "$SignUp.Submit";

	bool loginWithoutSocialMedia = true;
	string socialMediaId = "";

	private SmartFox sfs;

	/// <summary>
	/// OnLoginError passes the server's error code to this callback. Login installs the caller's
	/// handler, and LoginThroughSocialMedia replaces it with one that wipes saved credentials, so
	/// whichever of them ran last decides how a refused login is handled.
	/// </summary>
	public Action<int> LoginErrorCallback;
	public Action<string> SignupErrorCallback;
	//Параметры:
	//socialMedia - номер соц сети (1-фейсбук, 2-можно получить существующий аккаунт по гугл почте; если не было подан соц сети, вход обычный)
	//socialMediaId - идентификатор в соц сети (для Facebook)
	//email - почта (для Google)
	//token - токен (для Google)

	int socialMediaUsed = 0;

	[SerializeField]
#pragma warning restore 0649
	private string webClientId = "<your client id here>";

	// Use this for initialization
	void Start()
	{
		// With code 201 formatted as just its first parameter, the login-error message is the raw
		// value the server sent. OnLoginError parses that value as the unban time.
		SFSErrorCodes.SetErrorMessage(201, "{0}");

		Debug.Log("Started on device GUID: " + SystemInfo.deviceUniqueIdentifier);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		if (DebugSettings.Asset.UseDebuggingAccount)
		{
			PrepareToLogin();
		}
		else
		{
			initGooglePlayConfig();

			// Both the e-mail and the token must already be saved. If either is empty, the player
			// goes through interactive sign-in, which stores both before calling PrepareToLogin.
			if (!PlayerPrefs.GetString("Account_Email", "").Equals("") && !PlayerPrefs.GetString("Account_SocialMediaToken", "").Equals(""))
			{
				//auto login
				PrepareToLogin();
			}
			else
			{
				//log in
				signInToGooglePlay();
			}
		}
	}

	#region Google+ Login

	void initGooglePlayConfig()
	{
		GlobalGoogleConfig.Configuration = new GoogleSignInConfiguration
		{
			WebClientId = webClientId,
			RequestIdToken = true,
			RequestEmail = true
		};
		GoogleSignIn.Configuration = GlobalGoogleConfig.Configuration;
		GoogleSignIn.Configuration.UseGameSignIn = false;
		GoogleSignIn.Configuration.RequestIdToken = true;
	}

	void signInToGooglePlay()
	{
		// Without a scheduler the continuation would run on the thread pool; it calls PlayerPrefs and SmartFox, so it runs on the main thread.
		GoogleSignIn.DefaultInstance.SignIn().ContinueWith(OnAuthenticationFinished, TaskScheduler.FromCurrentSynchronizationContext());
	}

	#endregion

	#region Network Request

	void signInToGameCenter()
	{
		// PrepareToLogin runs whether or not authentication succeeded; only a success stores the
		// Game Center id.
		Social.localUser.Authenticate((bool success) =>
		{
			if (success)
			{
				PlayerPrefs.SetString("Account_GameCenterId", Social.localUser.id);
				PlayerPrefs.Save();
			}
			PrepareToLogin();
		});
	}

	#endregion

	internal void OnAuthenticationFinished(Task<GoogleSignInUser> task)
	{
		// Failed and cancelled sign-ins both start a new sign-in at once, so the flow repeats
		// until Google returns a user.
		if (task.IsFaulted)
		{
			using (IEnumerator<System.Exception> enumerator = task.Exception.InnerExceptions.GetEnumerator())
			{
				if (enumerator.MoveNext())
				{
					GoogleSignIn.SignInException error = (GoogleSignIn.SignInException)enumerator.Current;
					Debug.LogWarning("Got Error: " + error.Status + " " + error.Message);
				}
				else
				{
					Debug.LogWarning("Got Unexpected Exception?!?" + task.Exception);
				}
			}
			signInToGooglePlay();
		}
		else if (task.IsCanceled)
		{
			Debug.Log("Sign in cancelled");
			signInToGooglePlay();
		}
		else
		{
			Debug.Log("Welcome: " + task.Result.DisplayName + "! Your e-mail is: " + task.Result.Email + ".");
			// The ID token is passed on so it can be saved and sent to the server as the Google
			// login proof.
			OnUserWasLoginViaGooglePlay(task.Result.Email, task.Result.IdToken);
		}
	}

#region SocialMediaLogin

	public void OnUserWasLoginViaGooglePlay(string userEmail, string token)
	{
		Debug.Log("User's e-mail: " + userEmail);
		Debug.Log("User's token received");

		// Start checks these keys for auto-login, LoginThroughSocialMedia sends them to the
		// server, and a refused social login deletes them.
		PlayerPrefs.SetString("Account_Email", userEmail);
		PlayerPrefs.SetString("Account_SocialMediaToken", token);
		PlayerPrefs.Save();

		PrepareToLogin();
	}
#endregion

	public void PrepareToLogin()
	{
		// An existing connection that is still connected logs in at once. Otherwise a connect is
		// started, and the login is sent from OnConnection once the CONNECTION event arrives.
		if (SmartFoxConnection.IsInitialized)
		{
			sfs = SmartFoxConnection.Connection;
			// In case we are coming back from a disconnection
			if (!sfs.IsConnected)
			{
				sfs.Connect(ServerSettings.ActiveServer.IP, ServerSettings.ActiveServer.Port);
			}

			// Disconnection happened, proceed to login
			else if (DebugSettings.Asset.UseDebuggingAccount)
			{
				sfs.Send(new LoginRequest("", "", ZoneSignUp));
				LoginPanel.SetActive(true);
			}
			else
			{
				LoginThroughSocialMedia();
			}
		}
		// First connect
		else
		{
			sfs = new SmartFox();
			sfs.Connect(ServerSettings.ActiveServer.IP, ServerSettings.ActiveServer.Port);
		}

		SFSErrorCodes.SetErrorMessage(200, "В данный аккаунт был произведен вход с другого устройства! Вход в запись " +
			"невозможен, пароль для нее был сброшен.");

		// Configuring the keys to catch the server's callbacks, to be activated accordingly
		// (all removed first: a refused login brings the sign-in back here on the same connection,
		// and a failed reconnect hands on a connection that still carries the earlier scene's listeners)

		sfs.RemoveAllEventListeners();
		// Handlers are attached after Connect is called. Events are only dispatched by
		// ProcessEvents in Update, so they are still registered before the connection result is
		// handled.
		sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
		sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
		sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
		sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);


		//initialize Facebook module

		FB.Init(() =>
		{
			Debug.Log("Initialized");
		});
	}

	private void RequestNewAccount()
	{
		sfs.Send(new LoginRequest("", "", ZoneGame));
	}

	public void Login(string username, string password, Action<int> callbackOnError)
	{
		LoginErrorCallback = callbackOnError;
		SmartFoxConnection.LoggedInUser.Username = username;
		SmartFoxConnection.LoggedInUser.PasswordHash = password;
		// In a zone, the session is first logged out. OnLogoutAttemptLogin then sends the login
		// with the credentials stored just above, once LOGOUT arrives.
		if (sfs.CurrentZone != null)
		{
			sfs.AddEventListener(SFSEvent.LOGOUT, OnLogoutAttemptLogin);
			sfs.Send(new LogoutRequest());
		}
		else
		{
			ISFSObject gameData = new SFSObject();
			gameData.PutUtfString("testDeviceGuid", SystemInfo.deviceUniqueIdentifier);

			// The device identifier goes to the server only when test user accounts are enabled.
			if (DebugSettings.Asset.UseTestUserAccounts)
			{
				sfs.Send(new LoginRequest(SmartFoxConnection.LoggedInUser.Username,
							   SmartFoxConnection.LoggedInUser.PasswordHash, ZoneGame, gameData));
			}
			else
			{
				sfs.Send(new LoginRequest(SmartFoxConnection.LoggedInUser.Username,
							   SmartFoxConnection.LoggedInUser.PasswordHash, ZoneGame));
			}
		}
	}

	public void SignUp(string username, string password, Action<string> callbackOnError)
	{
		SignupErrorCallback = callbackOnError;

		ISFSObject _data = new SFSObject();
		_data.PutUtfString("username", username);
		_data.PutUtfString("password", password);
		// The reply comes back through OnExtensionResponse under the same command name.
		sfs.Send(new ExtensionRequest(CMD_Signup, _data));
	}

	public void SignUpFacebook()
	{
		FB.ActivateApp();
		FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email" }, (ILoginResult result) => {
			Debug.Log("Login attempt done");
			if (FB.IsLoggedIn)
			{
				FB.API("/me", HttpMethod.GET, (IGraphResult graphResult) =>
				{
					string id = graphResult.ResultDictionary["id"] as string;

					Debug.Log("Id is: " + id);

					socialMediaUsed = SOCIAL_MEDIA_FACEBOOK;
					socialMediaId = id;

					// The variable is declared before the real lambda is assigned so that lambda
					// can capture it and unsubscribe itself. It therefore handles only the first
					// LOGOUT before logging in with the Facebook id.
					EventListenerDelegate OnLogoutLoginFacebook = (evt) => { };
					OnLogoutLoginFacebook = (evt) =>
					{
						sfs.RemoveEventListener(SFSEvent.LOGOUT, OnLogoutLoginFacebook);

						loginWithoutSocialMedia = false;

						ISFSObject parameters = new SFSObject();
						parameters.PutInt("socialMedia", SOCIAL_MEDIA_FACEBOOK);
						parameters.PutUtfString("socialMediaId", id);
						sfs.Send(new LoginRequest("", "", ZoneGame, parameters));
					};
					sfs.AddEventListener(SFSEvent.LOGOUT, OnLogoutLoginFacebook);
					sfs.Send(new LogoutRequest());

				});
			}

		});
	}

	private void OnConnection(BaseEvent evt)
	{
		if ((bool)evt.Params["success"])
		{
			Debug.Log("Connection established successfully");
			Debug.Log("SFS2X API version: " + sfs.Version);
			Debug.Log("Connection mode is: " + sfs.ConnectionMode);

			// The key is set the first time a connection succeeds, so the launch event is reported
			// only once per install, unless PlayerPrefs are cleared.
			if (!PlayerPrefs.HasKey("FirstTimeLaunch"))
			{
				PlayerPrefs.SetInt("FirstTimeLaunch", 1);
				PlayerPrefs.Save();
				AppMetrica.Instance.ReportEvent("FirstTimeLaunch");
			}

			// Storing local reference to the SFS instance
			SmartFoxConnection.Connection = sfs;

			if (DebugSettings.Asset.UseDebuggingAccount)
			{
				// A DeviceGuid saved by an earlier OnLogin lets the debug account log straight
				// back in to the game zone. Without one, it uses the signup zone and shows the
				// login panel.
				if (PlayerPrefs.HasKey("DeviceGuid"))
				{
					ISFSObject gameData = new SFSObject();
					gameData.PutUtfString("deviceGuid", PlayerPrefs.GetString("DeviceGuid"));

					sfs.Send(new LoginRequest("", "", ZoneGame, gameData));
				}
				else
				{
					sfs.Send(new LoginRequest("", "", ZoneSignUp));
					LoginPanel.SetActive(true);
				}
			}
			else
			{
				LoginThroughSocialMedia();
			}
		}
		else
		{
			Debug.Log("Connection failed; is the server running at all?");
			// Any connection failure goes to the form's unable-to-connect display; no retry is
			// started here.
			AuthorizationFormController.Instance.DisplayUnableConnect();
		}
	}

	void LoginThroughSocialMedia()
	{
		// If the server refuses the saved Google credentials, all stored identity keys are wiped
		// and interactive sign-in starts again.
		LoginErrorCallback = (errorId) =>
		{
			PlayerPrefs.DeleteKey("Account_Email");
			PlayerPrefs.DeleteKey("Account_SocialMediaToken");
			PlayerPrefs.DeleteKey("Account_GameCenterId");
			PlayerPrefs.DeleteKey("DeviceGuid");
			PlayerPrefs.Save();

			signInToGooglePlay();
		};

		ISFSObject parameters = new SFSObject();
		parameters.PutInt("socialMedia", SOCIAL_MEDIA_GOOGLE_PLAY);
		parameters.PutUtfString("email", PlayerPrefs.GetString("Account_Email"));
		parameters.PutUtfString("token", PlayerPrefs.GetString("Account_SocialMediaToken"));

		sfs.Send(new LoginRequest("", "", ZoneGame, parameters));
	}

	private void OnLogin(BaseEvent evt)
	{
		if (sfs.CurrentZone == ZoneGame)
		{
			ISFSObject data = (ISFSObject)evt.Params["data"];
			ISFSObject serverData = data.GetSFSObject("serverData");

			// The server's deviceGuid is saved when present and deleted otherwise, so a later
			// debug-path connect only reuses the one from the latest login.
			if (data.ContainsKey("deviceGuid"))
			{
				PlayerPrefs.SetString("DeviceGuid", data.GetUtfString("deviceGuid"));
				Debug.Log("Generated GUID: " + data.GetUtfString("deviceGuid"));
			}
			else
			{
				PlayerPrefs.DeleteKey("DeviceGuid");
			}

			if (data.ContainsKey("unreadSquadChatMessages"))
			{
				SmartFoxConnection.LoggedInUser.UnreadSquadChatMessages = data.GetInt("unreadSquadChatMessages");
			}

			// ServerData has to be initialized before the version fields below are read.
			SmartFoxConnection.ServerData.Initialize(serverData);

			Debug.LogWarning("Server version: " + SmartFoxConnection.ServerData.VersionMajor + "." + SmartFoxConnection.ServerData.VersionMinor);
			// The client must update when the server's major version is higher, or the majors
			// match and its minor is higher. Against client 1.4, server 1.5 or 2.0 shows the panel
			// and logs out; server 1.3 continues.
			if (SmartFoxConnection.ServerData.VersionMajor > VERSION_MAJOR ||
				(SmartFoxConnection.ServerData.VersionMajor == VERSION_MAJOR && SmartFoxConnection.ServerData.VersionMinor > VERSION_MINOR))
			{
				UpdateRequiredPanel.SetActive(true);
				sfs.Send(new LogoutRequest());
				return;
			}

			// The getProfileInfo reply is handled in OnExtensionResponse and is what moves the
			// player to the main menu.
			sfs.Send(new ExtensionRequest("startSession", new SFSObject()));
			sfs.Send(new ExtensionRequest("getProfileInfo", new SFSObject()));
		}
	}

	void OnLoginError(BaseEvent evt)
	{
		// For a ban, say the unban time is 5,400,000 ms after now. The difference divided by 1000,
		// 60 and 60 gives 1.5 hours, which Mathf.Ceil rounds up to 2, so the message shows 2.
		int errorId = (short)evt.Params["errorCode"];

		if (errorId == 201)
		{
			double unbanDate = long.Parse((string)evt.Params["errorMessage"]);
			double nowDate = System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalMilliseconds;
			float banDurationHours = (float)((unbanDate - nowDate) / 1000 / 60 / 60);
			banDurationHours = Mathf.Ceil(banDurationHours);

			bannedMessagePanel.SetActive(true);
			bannedMessagePanel.GetComponentInChildren<Text>().text = I2.Loc.LocalizationManager.GetTranslation("Authorization/account_banned") + banDurationHours;
			return;
		}

		// Non-ban errors go to whichever callback was installed last. The debug path then also
		// retries anonymously in the signup zone.
		if (LoginErrorCallback != null)
		{
			Debug.Log(evt.Params["errorCode"]);
			LoginErrorCallback((short)evt.Params["errorCode"]);

		}
		if (DebugSettings.Asset.UseDebuggingAccount)
		{
			sfs.Send(new LoginRequest("", "", ZoneSignUp));
			LoginPanel.SetActive(true);
		}
	}

	void OnLogoutAttemptLogin(BaseEvent evt)
	{
		// The handler removes itself first, so a later unrelated logout does not trigger another
		// login.
		sfs.RemoveEventListener(SFSEvent.LOGOUT, OnLogoutAttemptLogin);

		ISFSObject parameters = new SFSObject();
		parameters.PutUtfString("testDeviceGuid", SystemInfo.deviceUniqueIdentifier);

		if (DebugSettings.Asset.UseTestUserAccounts)
		{
			sfs.Send(new LoginRequest(SmartFoxConnection.LoggedInUser.Username, SmartFoxConnection.LoggedInUser.PasswordHash, ZoneGame, parameters));
		}
		else
		{
			sfs.Send(new LoginRequest(SmartFoxConnection.LoggedInUser.Username, SmartFoxConnection.LoggedInUser.PasswordHash, ZoneGame));
		}
	}

	void OnExtensionResponse(BaseEvent evt) // Обработчик полученного extension-сообщения
	{
		string userCommand = (string)evt.Params["cmd"];
		ISFSObject receivedData = (SFSObject)evt.Params["params"];


		// Processing messages from the server based on their command names

		if (userCommand == CMD_Signup)
		{
			if (receivedData.ContainsKey("errorMessage"))
			{
				if (SignupErrorCallback != null)
				{
					SignupErrorCallback(receivedData.GetUtfString("errorMessage"));
				}
			}
			else if (receivedData.ContainsKey("success"))
			{
				// The credentials come from the form fields, with the password hashed.
				// OnLogoutAttemptLogin uses them for the login that follows this logout.
				SmartFoxConnection.LoggedInUser.Username = Username.text;
				SmartFoxConnection.LoggedInUser.PasswordHash = Utils.Sha256(Password.text);

				Debug.Log("Signup successful");
				sfs.AddEventListener(SFSEvent.LOGOUT, OnLogoutAttemptLogin);
				sfs.Send(new LogoutRequest());
			}
		}

		if (userCommand == "getProfileInfo")
		{
			if (receivedData.GetBool("success"))
			{
				SmartFoxConnection.LoggedInUser.InitProfileInfo(receivedData);
				SmartFoxConnection.LoggedInUser.JustEnteredGame = true;
				// The player is counted as just entered only after the profile loads successfully;
				// a failed reply leaves the player on this screen.
				MoveToMainMenu();
			}
		}
	}

	void MoveToMainMenu()
	{
		// Making sure there aren't listeners of the class that could conflict
		sfs.RemoveAllEventListeners();

		// Starting to load the new scene
		LoginPanel.SetActive(false);
		this.LoadingPanel.SetActive(true);
	}

	public void LoadMainMenu()
	{
		SceneManager.LoadSceneAsync("MainMenu");
	}

	private void Update()
	{
		if (sfs != null)
		{
			sfs.ProcessEvents();
		}
	}
}
