/*
 * Wraps the Facebook Unity SDK behind the platform and auth interfaces. Its callback-based calls
 * become coroutines that poll, once per frame, a flag the callback sets. Init starts the SDK.
 * ProcessAuth waits for init to succeed or fail, then tries to refresh an existing login's token
 * and falls back to a full read-permission login. IsAuth and GetId depend on the token that
 * ProcessAuth stores in _accessToken, so they report nothing until it has run. Graph queries and
 * invites use the same wait-then-return pattern.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using LitJson;
using UnityEngine;
using ILoginResult = Facebook.Unity.ILoginResult;

public class FacebookService : IPlatformService, IAuthBase {
	/// <summary>
	/// Set only by ProcessAuth; while null, IsAuth is false and GetId returns an empty string.
	/// </summary>
	private AccessToken _accessToken;
	/// <summary>
	/// Set by InitCallback when the SDK fails to initialize, so ProcessAuth can stop waiting for an
	/// init that will not come.
	/// </summary>
	private bool _isInitFailed;

	/// <summary>
	/// Pending login callbacks. Only the first entry starts an SDK login, and AuthCallback invokes
	/// and clears them all.
	/// </summary>
	private List<Action<ILoginResult>> _fbLoginCallbackList = new List<Action<ILoginResult>>();

	public class InviteResult {
		/// <summary>
		/// Defaults to an empty array, so callers can read it even when the request returns no
		/// recipients.
		/// </summary>
		public string[] Ids = new string[] { };
	}

	public FacebookService() {
	}

	public void Init() {
		if (!FB.IsInitialized) {
			FB.Init(this.InitCallback, OnHideUnity);
		} else {
			FB.ActivateApp();
		}
	}

	public bool IsAvailable() {
		return FB.IsInitialized;
	}

	/// <summary> 앱의 일시 정지 상태가 변경될 때 호출됩니다. `pauseStatus`가 `true`이면 앱이 일시 정지되는 것이며 `false`이면 방금 종료된 상태입니다. </summary>
	public void OnApplicationPause(bool pauseStatus) {
	}
	
	public ServiceType GetServiceType() {
		return ServiceType.Facebook;
	}

#region AUTH

	private void InitCallback () {
		if (FB.IsInitialized) {
			FB.ActivateApp();
		} else {
			_isInitFailed = true;
			Debug.LogError("Failed to Initialize the Facebook SDK");
		}
	}
	
	public bool IsAuth() {
		return FB.IsLoggedIn && _accessToken != null;
	}

	public string GetId() {
		if (_accessToken == null) {
			return string.Empty;
		}

		return _accessToken.UserId;
	}
	
	public IEnumerator ProcessGetSocialInfo(SocialInfo info) {
		if (info == null) {
			info = new SocialInfo();
		}

		// Runs the /me query on the platform's coroutine runner and fills info only when the call
		// was neither cancelled nor failed; the picture URL is read from the nested
		// picture.data.url JSON path.
		yield return G.Platform.StartCoroutine(ProcessCallFacebookApi(GetMyInformationQuery(), result => {
			if (result.Cancelled) {
				Debug.LogWarning("CallFacebookAPI Cancelled");
				return;
			}
			if (!string.IsNullOrEmpty(result.Error)) {
				Debug.LogError("CallFacebookAPI Error : " + result.Error);
				return;
			}

			var resultData = JsonMapper.ToObject(result.RawResult);
			if (resultData != null) {
				info.Id = resultData["id"].ToString();
				info.Name = resultData["name"].ToString();
				info.ProfileUrl = resultData["picture"]["data"]["url"].ToString();
			}
		}));
	}

	private void OnHideUnity(bool isGameShown) {
		if (!isGameShown) {
			// Freezes game time while the SDK hides the game and restores normal speed when the
			// game is shown again.
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}

	public IEnumerator ProcessAuth(AuthResult authResult) {
		Debug.Log("Facebook Login Process Entered");

		// Defaults to failure so every early exit below, including a failed SDK init, reports
		// IsSuccess false.
		authResult.IsSuccess = false;
		var loginResult = false;

		// Waits frame by frame until InitCallback has run, whether it succeeded or failed.
		while (!FB.IsInitialized && !_isInitFailed) {
			yield return null;
		}
		if (!FB.IsInitialized) {
			yield break;
		}

		Debug.Log("Facebook init ok");

		if (FB.IsLoggedIn) {
			Debug.Log("Facebook is already logined. get token...");

			var callbackCalled = false;
			Debug.Log("Facebook RefreshToken called");

			// Prefers the token in the refresh result, then the SDK's current token. An error, a
			// cancel or a missing token leaves loginResult false and falls through to a full
			// login.
			FB.Mobile.RefreshCurrentAccessToken(result => {
				Debug.Log("Facebook RefreshToken CallbackFunc called");
				if (string.IsNullOrEmpty(result.Error) && !result.Cancelled) {
					if (result.AccessToken != null) {
						this._accessToken = result.AccessToken;
						loginResult = true;
					} else if (AccessToken.CurrentAccessToken != null) {
						this._accessToken = AccessToken.CurrentAccessToken;
						loginResult = true;
					} else {
						loginResult = false;
					}
				}
				callbackCalled = true;
			});
			// callbackCalled is set on every path of the callback, so this wait ends whatever the
			// refresh outcome.
			while (!callbackCalled) {
				yield return null;
			}

			if (loginResult) {
				Debug.Log("Facebook Login Success.");
				authResult.IsSuccess = true;
				yield break;
			}
			Debug.Log("Facebook Login Refresh Failed. Goto Re-Login...");
		}

		Debug.Log("Start Facebook Login Process");
		var loginWait = false;
		FbLogin(result => {
			if (result.Cancelled || !string.IsNullOrEmpty(result.Error)) {
				Debug.Log("Facebook Login Fail.");
				if (result.Cancelled) {
					Debug.LogWarning("Facebook Login is Cancelled.");
				} else {
					Debug.LogError("Facebook Login ERROR : " + result.Error);
				}
			} else {
				// A result with no error and no cancel still counts as failure unless the SDK
				// reports a logged-in user.
				if (!FB.IsLoggedIn) {
					Debug.LogError("Facebook Login is Success but No Logined. Something is wrong...");
				} else {
					this._accessToken = result.AccessToken;
					Debug.Log("Facebook Login Success!!");
					authResult.IsSuccess = true;
				}
			}
			loginWait = true;
		});
		while (!loginWait) {
			yield return null;
		}
	}

	public void LogoutAuth() {
		FB.LogOut();
	}

	private void FbLogin(Action<ILoginResult> callback) {
		if (FB.IsLoggedIn) {
			Debug.LogError("FB :: Already Login!");
		}

		_fbLoginCallbackList.Add(callback);
		// A second caller arriving while a login is in flight waits for the same AuthCallback
		// instead of opening another login dialog.
		if (_fbLoginCallbackList.Count > 1) {
			return;
		}
		
		var perms = new List<string>() { "public_profile", "email" };
		FB.LogInWithReadPermissions(perms, AuthCallback);
	}

	private void AuthCallback(ILoginResult result) {
		if (FB.IsLoggedIn) {

		} else {
			if (result.Cancelled) {
				Debug.Log("Cancelled Login");
			} else {
				Debug.Log(result.RawResult);
				Debug.Log("Login Failed");
			}
		}
		
		// Every queued caller gets the same result; the list is cleared afterwards so the next
		// FbLogin starts a new login.
		foreach (var c in _fbLoginCallbackList) {
			c.Invoke(result);
		}
		_fbLoginCallbackList.Clear();
	}

#endregion
	
#region INVTE
	
	public IEnumerator ProcessInvite(InviteResult inviteResult, string message, string title, IEnumerable<string> excludeIds = null) {
		if (inviteResult == null) {
			inviteResult = new InviteResult();
		}

		var isLoaded = false;
		// Invites only people who do not use the app yet, skipping excludeIds. isLoaded is set in
		// the callback whatever the outcome, and recipients are copied into inviteResult.Ids only
		// when the result lists any.
		FB.AppRequest(
			message,
			null,
			new List<object> { "app_non_users" },
			excludeIds,
			null,
			null,
			title,
			delegate (IAppRequestResult result) {
				Debug.Log("RequestId: " + result.RequestID);
				Debug.Log("Invite Raw Result: " + result.RawResult);
				if (result.To != null) {
					inviteResult.Ids = result.To.ToArray();
				}
				isLoaded = true;
			}
		);
		while (!isLoaded) {
			yield return null;
		}
	}

#endregion

	public static string GetMyInformationQuery() {
		return "/me?fields=id,name,picture";
	}

	public IEnumerator ProcessCallFacebookApi(string uri, Action<IGraphResult> callback) {
		var isEnd = false;
		IGraphResult resultData = null;
		// The result is held until the polling loop sees isEnd, so callback runs inside this
		// coroutine rather than inside the SDK's callback.
		FB.API(uri, HttpMethod.GET, result => {
			resultData = result;
			isEnd = true;
		});
		while (!isEnd) {
			yield return null;
		}
		callback.Invoke(resultData);
	}
}
