/*
 * Connects the game to the native game services plugin for sign-in, profile info, achievements and
 * leaderboards: Game Center on iPhone, Google elsewhere. Cleared achievement keys are cached in
 * memory and persisted as one comma-separated text value. The cache is loaded in Init and merged
 * from the service after each successful sign-in, so achievements already cleared are not reported
 * again. Achievement and leaderboard calls first ask G.Platform.CheckSubmit; when that fails, the
 * values go to the base class's save methods instead of the service. On iPhone, the outcome of the
 * first completed authentication is reused by later ProcessAuth calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class GameService : GameSupportBase, IPlatformService, IAuthBase {
	/// <summary>
	/// Seconds passed to the banner ad's Hide when an achievement becomes cleared.
	/// </summary>
	private const float BannerAdHideTime = 10f;

	/// <summary>
	/// Null until an authentication attempt finishes, then holds its outcome; only the iPhone path
	/// of ProcessAuth reads it.
	/// </summary>
	private bool? _lastAuthResult;

	private const string ClearedAchievementsKey = "ClearedAchievements";
	/// <summary>
	/// Keys of achievements known to be completed. Contains checks on this list stop repeat reports
	/// and repeat banner hides.
	/// </summary>
	private readonly List<string> _clearedAchievements = new List<string>();

	public GameService() {
	}
	
	public void Init() {
		LoadClearedAchievements();
	}

	public bool IsAvailable() {
		return NPBinding.GameServices.IsAvailable();
	}

	/// <summary> 앱의 일시 정지 상태가 변경될 때 호출됩니다. `pauseStatus`가 `true`이면 앱이 일시 정지되는 것이며 `false`이면 방금 종료된 상태입니다. </summary>
	public void OnApplicationPause(bool pauseStatus) {
	}

	private void LoadClearedAchievements() {
		// Reads the saved text and splits it on commas; for example "a,b" yields the entries a and
		// b.
		var savedData = Net_ST.I.LOADTEXT(ClearedAchievementsKey, string.Empty);
		var achievements = savedData.Split(',');
		foreach (var achievement in achievements) {
			_clearedAchievements.Add(achievement);
		}
	}
	
	private void AddClearedAchievement(string key) {
		// Appends the key, then rewrites the whole saved value from the list; with entries a and b
		// it saves "a,b".
		_clearedAchievements.Add(key);
		var builder = new System.Text.StringBuilder();
		foreach (var achievement in _clearedAchievements) {
			if (builder.Length > 0) {
				builder.Append(',');
			}
			builder.Append(achievement);
		}
		Net_ST.I.SAVETEXT(ClearedAchievementsKey, builder.ToString());
	}

	public ServiceType GetServiceType() {
		return Application.platform == RuntimePlatform.IPhonePlayer ? ServiceType.GameCenter : ServiceType.Google;
	}

	public bool IsAuth() {
		return NPBinding.GameServices.LocalUser.IsAuthenticated;
	}

	public string GetId() {
		return NPBinding.GameServices.LocalUser.Identifier;
	}

	/// <summary>
	/// Id and name are filled at once, but the profile image arrives later. This coroutine returns
	/// without waiting for it, so ProfileRequest.IsLoaded is the signal that the callback has run.
	/// IsLoaded is set even when an error is reported.
	/// </summary>
	public IEnumerator ProcessGetSocialInfo(SocialInfo info) {
		if (info == null) {
			yield break;
		}

		info.Id = NPBinding.GameServices.LocalUser.Identifier;
		info.Name = NPBinding.GameServices.LocalUser.Name;
		info.ProfileRequest = new ProfileTextureRequest();
		NPBinding.GameServices.LocalUser.GetImageAsync((texture, error) => {
			info.ProfileRequest.Texture2D = texture;
			info.ProfileRequest.IsLoaded = true;
		});
	}

	public IEnumerator ProcessAuth(AuthResult authResult) {
		if (authResult == null) {
			authResult = new AuthResult();
		}

		// In the editor, authentication is not attempted and always reports failure.
		if (Application.isEditor) {
			authResult.IsSuccess = false;
			yield break;
		}

		// On iPhone a previous outcome short-circuits the call. After one Game Center failure,
		// later calls fail at once with IsGameCenterFail set, without prompting again.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			if (_lastAuthResult == true) {
				authResult.IsSuccess = true;
				yield break;
			} if (_lastAuthResult == false) {
				authResult.IsSuccess = false;
				authResult.IsGameCenterFail = true;
				yield break;
			}
		}

		var isComplete = false;
		var resultSuccess = false;
		NPBinding.GameServices.LocalUser.Authenticate((success, error) => {
			resultSuccess = success;
			if (!success) {
				Debug.Log("Skeleton: Authenticate Error: " + error);
			}

			isComplete = true;
		});

		while (!isComplete) {
			yield return null;
		}

		// Stored for the iPhone short-circuit above.
		_lastAuthResult = resultSuccess;

		if (resultSuccess) {
			// The cleared-achievement cache is merged from the service before success is reported;
			// the base class's FlushSavedValuesMap runs only after that.
			yield return G.Platform.StartCoroutine(ProcessLoadAchivements());

			authResult.IsSuccess = true;

			FlushSavedValuesMap();
		}
	}

	private IEnumerator ProcessLoadAchivements() {
		var isComplete = false;
		NPBinding.GameServices.LoadAchievements((achievements, loadError) => {
			// Set before the null check so the wait below ends even when loading fails.
			isComplete = true;
			if (achievements == null) {
				Debug.Log("Skeleton: Couldn't load achievement list with error = " + loadError);
				return;
			}
			foreach (var t in achievements) {
				if (!t.Completed) {
					continue;
				}
				// Only completed achievements that are not cached yet are added, and each one
				// triggers a save of the whole list.
				if (!_clearedAchievements.Contains(t.Identifier)) {
					AddClearedAchievement(t.Identifier);
				}
			}
		});
		while (!isComplete) {
			yield return null;
		}
	}

	public void LogoutAuth() {
		NPBinding.GameServices.LocalUser.SignOut((isSuccess, error) => {
			if (!isSuccess) {
				Debug.Log("Skeleton: SignOut Error: " + error);
			} else {
				Debug.Log("Skeleton: SignOut Success");
			}
		});
	}

#region Achievements

	public override void SetAchievementValue(string key, int value) {
		// When CheckSubmit fails, the value is saved through the base class instead of being
		// reported to the service.
		G.Platform.CheckSubmit(G.Platform.GameType, isSuccess => {
			if (isSuccess) {
				// Keys already in the cache are ignored, so no progress is sent for them.
				if (_clearedAchievements.Contains(key)) {
					return;
				}

				if (BuildSettings.Build == BuildType.Test) {
					Debug.Log("Skeleton: " + string.Format("key: {0}", key));
				}
				if (BuildSettings.Build == BuildType.Test) {
					Debug.Log("Skeleton: " + string.Format("value: {0}", value));
				}

				var achievement = NPBinding.GameServices.CreateAchievementWithGlobalID(key);
				if (achievement != null) {
					var noOfStepsRequiredToUnlock = NPBinding.GameServices.GetNoOfStepsForCompletingAchievement(key);
					// Progress is sent as a percentage of the steps needed. The double cast keeps
					// the fraction, so 3 of 10 steps gives 30.0 rather than an integer 0.
					var percentageCompleted = (double)value / noOfStepsRequiredToUnlock * 100d;
					NPBinding.GameServices.ReportProgressWithGlobalID(key, percentageCompleted,
						(success, error) => {
							if (!success) {
								Debug.Log("Skeleton: ReportProgressWithGlobalID Error: " + error);
							} else {
								Debug.Log("Skeleton: ReportProgressWithGlobalID Success");
							}

							// Re-reads the achievement after the report so Completed reflects the
							// new progress. The banner is hidden only the first time the key
							// enters the cache.
							achievement = NPBinding.GameServices.CreateAchievementWithGlobalID(key);
							if (achievement != null && achievement.Completed) {
								if (!_clearedAchievements.Contains(key)) {
									AddClearedAchievement(key);
									G.Ads.BannerAd.Hide(BannerAdHideTime);
								}
							}
						});
				}
			} else {
				SaveAchievementValue(AchievementValue.Make(key, AchievementChangeType.Set, value));
			}
		});
	}

	public override void SetAchievementComplete(string key) {
		G.Platform.CheckSubmit(G.Platform.GameType, isSuccess => {
			if (isSuccess) {
				if (_clearedAchievements.Contains(key)) {
					return;
				}

				if (BuildSettings.Build == BuildType.Test) {
					Debug.Log("Skeleton: " + string.Format("key: {0}", key));
				}

				var achievement = NPBinding.GameServices.CreateAchievementWithGlobalID(key);
				if (achievement != null) {
					var noOfStepsRequiredToUnlock = NPBinding.GameServices.GetNoOfStepsForCompletingAchievement(key);

					if (BuildSettings.Build == BuildType.Test) {
						Debug.Log("Skeleton: " + string.Format("noOfStepsRequiredToUnlock: {0}", noOfStepsRequiredToUnlock));
					}
					if (BuildSettings.Build == BuildType.Test) {
						Debug.Log("Skeleton: " + string.Format("before achievement.Completed: {0}", achievement.Completed));
					}
					if (BuildSettings.Build == BuildType.Test) {
						Debug.Log("Skeleton: " + string.Format("before achievement.PercentageCompleted: {0}", achievement.PercentageCompleted));
					}

					// Completion is reported as full progress regardless of the step count.
					const double percentageCompleted = 100d;
					NPBinding.GameServices.ReportProgressWithGlobalID(key, percentageCompleted,
						(success, error) => {
							if (!success) {
								Debug.Log("Skeleton: ReportProgressWithGlobalID Error: " + error);
							} else {
								Debug.Log("Skeleton: ReportProgressWithGlobalID Success");
								// The key is cached only when the report succeeds, so after a
								// failed report a later call still reaches the service.
								if (!_clearedAchievements.Contains(key)) {
									AddClearedAchievement(key);
								}
							}

							// Runs after both a successful and a failed report.
							G.Ads.BannerAd.Hide(BannerAdHideTime);

							noOfStepsRequiredToUnlock = NPBinding.GameServices.GetNoOfStepsForCompletingAchievement(key);
							if (BuildSettings.Build == BuildType.Test) {
								Debug.Log("Skeleton: " + string.Format("after noOfStepsRequiredToUnlock: {0}", noOfStepsRequiredToUnlock));
							}
							if (BuildSettings.Build == BuildType.Test) {
								Debug.Log("Skeleton: " + string.Format("after achievement.Completed: {0}", achievement.Completed));
							}
							if (BuildSettings.Build == BuildType.Test) {
								Debug.Log("Skeleton: " + string.Format("after achievement.PercentageCompleted: {0}", achievement.PercentageCompleted));
							}
						});
				}

			} else {
				SaveAchievementValue(AchievementValue.Make(key, AchievementChangeType.Complete));
			}
		});
	}

	public override void ShowAchievementsUi(Action<bool> resultAction = null) {
		G.Platform.CheckLogin(G.Platform.GameType, isSuccess => {
			if (isSuccess) {
				// The UI opens only after a successful login check, and its error callback does
				// nothing.
				NPBinding.GameServices.ShowAchievementsUI(error => {
				});
			}
			// resultAction receives the login check's outcome, not whether the UI actually opened.
			if (resultAction != null) {
				resultAction(isSuccess);
			}
		});
	}

#endregion

#region Leaderboards

	public override void ReportLeaderboardScore(string key, long score) {
		G.Platform.CheckSubmit(G.Platform.GameType, isSuccess => {
			if (isSuccess) {
				// Unlike achievements, scores are sent with no cache check. When CheckSubmit
				// fails, they are kept through SaveLeaderboardValue instead.
				NPBinding.GameServices.ReportScoreWithGlobalID(key, score, (success, error) => {
					if (!success) {
						Debug.Log("Skeleton: ReportScoreWithGlobalID Error: " + error);
					} else {
						Debug.Log("Skeleton: ReportScoreWithGlobalID Success");
					}
				});
			} else {
				SaveLeaderboardValue(key, score);
			}
		});
	}

	public override void ShowLeaderboardUi(string key, Action<bool> resultAction = null) {
		G.Platform.CheckLogin(G.Platform.GameType, isSuccess => {
			if (isSuccess) {
				// Opens the given leaderboard in its all-time scope.
				NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(key, eLeaderboardTimeScope.ALL_TIME, error => {
				});
			}
			if (resultAction != null) {
				resultAction(isSuccess);
			}
		});
	}

#endregion
}
