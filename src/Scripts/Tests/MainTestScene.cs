/*
 * Drives a manual test screen whose public handlers are wired to UI buttons, each exercising one
 * service reached through the G facade: social login, file save and load, achievements and
 * leaderboards, Tapjoy, in-app purchases, local notifications, ads, Facebook native ads and
 * invites, and the Android install referrer. Most handlers log their name and either call the
 * service directly or start a coroutine that yields on a service coroutine filling a result
 * object, then report the outcome with G.ShowNativeDialog or a toast. OnEnable initializes G and
 * subscribes to ad and Tapjoy events, and OnDisable removes those subscriptions.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;

public class MainTestScene : MonoBehaviour
{
    /// <summary>
    /// Collects the value returned by each scheduled local notification; entries are only ever
    /// appended.
    /// </summary>
    private List<string> _localNotifications = new List<string>();

    /// <summary>
    /// Inspector references to the two Facebook native-ad views that the show handlers attach and
    /// the hide handler deactivates.
    /// </summary>
    public FbNativeAdBannerNgui FbNativeAdBanner;

    public FbNativeAdCoverNgui FbNativeAdCover;

    /// <summary>
    /// Panel that ProcessGetSocialInfo fills and then shows.
    /// </summary>
    public SocialInfoPanel SocialInfoPanel;

    public UILabel FbLoginButtonLabel;

    public UILabel GoogleLoginButtonLabel;

    public UILabel GameCenterLoginButtonLabel;

    public UIButton GoogleLoginButton;

    public UIButton GameCenterLoginButton;

    /// <summary>
    /// Text field read by CheckAchivementInput; only the integers 0 to 3 map to an achievement key.
    /// </summary>
    public UIInput AchievementInput;

    private void OnEnable()
    {
        // The banner view state is set to false before G.Init and back to true in OnDisable, which
        // scopes that setting to the time this scene is enabled.
        G.Ads.BannerAd.SetViewStateRef(false);
        G.Init();

        // Both listeners are added on every enable and paired with UnregisterListenerAll(this) in
        // OnDisable.
        G.EventSystem.RegisterListener<OnSpendTapjoyCurrency>(OnSpendTapjoyCurrency);
        G.EventSystem.RegisterListener<OnClickAd>(OnClickAd);
    }

    private void OnDisable()
    {
        G.EventSystem.UnregisterListenerAll(this);
        G.Ads.BannerAd.SetViewStateRef(true);
    }

    private void Awake()
    {
        // The Game Center button starts disabled, and nothing in this class enables it again.
        GameCenterLoginButton.state = UIButtonColor.State.Disabled;
    }

    private void OnSpendTapjoyCurrency(OnSpendTapjoyCurrency e)
    {
        // Shows the balance carried by the event in the log and in a native dialog.
        string title = "탭조이 차감";
        string message = string.Format("{0}Jewel", e.Balance);
        Debug.Log(title + " :: " + message);
        G.ShowNativeDialog(title, message);
    }

    private void OnClickAd(OnClickAd e)
    {
        string title = "광고 클릭됨";
        // Type and Place come from the event and are formatted into the dialog text.
        string message = string.Format("Type: {0}, Place: {1}", e.Type, e.Place);
        Debug.Log(title + " :: " + message);
        G.ShowNativeDialog(title, message);
    }

    public void OnFacebookLoginButtonClicked()
    {
        Debug.Log("OnFacebookLoginButtonClicked");
        // Works as a toggle: a signed-in session is logged out at once and the label reset,
        // otherwise auth runs asynchronously and the label changes only on success, so a failure
        // leaves it as it was.
        if (G.Platform.IsAuth(ServiceType.Facebook))
        {
            G.Platform.LogoutAuth(ServiceType.Facebook);
            FbLoginButtonLabel.text = "페북 로그인";
        }
        else
        {
            StartCoroutine(ProcessStartAuth(ServiceType.Facebook, (result) =>
            {
                if (result.IsSuccess)
                {
                    FbLoginButtonLabel.text = "페북 로그아웃";
                }
            }));
        }
    }

    public void OnGoogleLoginButtonClicked()
    {
        Debug.Log("OnGoogleLoginButtonClicked");
        // Same toggle as the Facebook handler, applied to Google.
        if (G.Platform.IsAuth(ServiceType.Google))
        {
            G.Platform.LogoutAuth(ServiceType.Google);
            GoogleLoginButtonLabel.text = "구글 로그인";
        }
        else
        {
            StartCoroutine(ProcessStartAuth(ServiceType.Google, (result) =>
            {
                if (result.IsSuccess)
                {
                    GoogleLoginButtonLabel.text = "구글 로그아웃";
                }
            }));
        }
    }

    public void OnGameCenterLoginButtonClicked()
    {
        // Unlike the Facebook and Google handlers this is one-way: it signs in when no session
        // exists and otherwise only shows an informational dialog.
        Debug.Log("OnGameCenterLoginButtonClicked");
        //iOS은 로그아웃 없음
        if (!G.Platform.IsAuth(ServiceType.GameCenter))
        {
            StartCoroutine(ProcessStartAuth(ServiceType.GameCenter, (result) =>
            {
                if (result.IsSuccess)
                {
                    GameCenterLoginButtonLabel.text = "게임센터 로그인 완료";
                }
            }));
        }
        else
        {
            G.ShowNativeDialog("게임센터", "게임센터는 로그아웃이 없습니다.");
        }
    }

    private IEnumerator ProcessStartAuth(ServiceType serviceType, Action<AuthResult> completeAction = null)
    {
        // The result object is handed in and filled by G.Platform.ProcessAuth; yielding on the
        // nested coroutine waits until it finishes.
        AuthResult authResult = new AuthResult();
        yield return StartCoroutine(G.Platform.ProcessAuth(serviceType, authResult));

        // The caller's callback runs before the summary dialog, so the label update happens first.
        if (completeAction != null)
        {
            completeAction(authResult);
        }

        string serviceTypeName = string.Empty;
        // Maps the service to a display name for the dialog title; a type not listed leaves the
        // name empty.
        switch (serviceType)
        {
            case ServiceType.Facebook:
                serviceTypeName = "페이스북";
                break;
            case ServiceType.Google:
                serviceTypeName = "구글";
                break;
            case ServiceType.GameCenter:
                serviceTypeName = "게임센터";
                break;
        }
        G.ShowNativeDialog(string.Format("{0} 로그인", serviceTypeName), authResult.IsSuccess ? "성공" : "실패");
    }

    public void OnSaveLocalButtonClicked()
    {
        Debug.Log("OnSaveLocalButtonClicked");
        // Builds the remote URL from the build's download link, and the local path
        // Data/VersionTable.csv, which SaveTextInFile stores under ResourceManager.RootPath.
        string downloadUrl = G.BuildSettings.LinkUrl_DOWNLOAD;
        string downloadBasePath = "Data/";
        string downloadFileName = "VersionTable.csv";
        StartCoroutine(ProcessSaveLocal(Path.Combine(downloadUrl, downloadFileName), Path.Combine(downloadBasePath, downloadFileName)));
    }

    private IEnumerator ProcessSaveLocal(string url, string path)
    {
        DownloadRequest downloadRequest = new DownloadRequest(url);
        yield return StartCoroutine(G.ResourceManager.ProcessDownloadFile(downloadRequest));

        // Empty Text marks failure, since ProcessDownloadFile leaves it empty on error, on timeout
        // and on an empty URL.
        if (string.IsNullOrEmpty(downloadRequest.Text))
        {
            G.ShowNativeDialog("저장", "다운로드 실패");
            yield break;
        }

        // Saved with the default encrypt flag true, which matches the default decrypt flag used by
        // OnLoadLocalButtonClicked.
        bool saveSuccess = G.ResourceManager.SaveTextInFile(path, downloadRequest.Text);
        if (saveSuccess)
        {
            G.ShowNativeDialog("저장", "성공");
        }
        else
        {
            G.ShowNativeDialog("저장", "파일로 저장 실패");
        }
    }

    public void OnLoadLocalButtonClicked()
    {
        Debug.Log("OnLoadLocalButtonClicked");
        string loadBasePath = "Data/";
        string loadFileName = "VersionTable.csv";
        // LoadTextInFile returns null on any failure, and the empty check below catches that.
        string text = G.ResourceManager.LoadTextInFile(Path.Combine(loadBasePath, loadFileName));
        if (string.IsNullOrEmpty(text))
        {
            G.ShowNativeDialog("로드", "파일 로드 실패");
            return;
        }

        // Shows the text up to the first newline plus the total length; for "a,b\nc" that is "a,b"
        // and length 5.
        G.ShowNativeDialog("로드", "FirstLine: " + text.Split('\n')[0].TrimEnd('\n') + "\nLength: " + text.Length);
    }

    public void OnShowAchievementButtonClicked()
    {
        Debug.Log("OnShowAchievementButtonClicked");
        G.Platform.Game.ShowAchievementsUi();
    }

    public void OnShowLeaderBoardButtonClicked()
    {
        Debug.Log("OnShowLeaderBoardButtonClicked");
        G.Platform.Game.ShowLeaderboardUi("LeaderboardId");
    }

    private string GetAchievementKey(int index)
    {
        // Maps an index to an achievement id; any index other than 0 to 3 gives an empty string,
        // which CheckAchivementInput treats as invalid.
        switch (index)
        {
            case 0:
                return "achievementtest_hide_step10000";
            case 1:
                return "achievementtest_show_step10000";
            case 2:
                return "achievementtest_hide";
            case 3:
                return "achievementtest_show";
        }
        return string.Empty;
    }

    /// <summary>
    /// Validates AchievementInput in two steps and calls action exactly once: with (false, empty)
    /// after an error dialog for text that is not an integer, such as "x", or for an integer with
    /// no key, such as "7"; with (true, key) otherwise, so "1" yields
    /// achievementtest_show_step10000.
    /// </summary>
    private void CheckAchivementInput(Action<bool, string> action)
    {
        int achievementInput;
        if (!int.TryParse(AchievementInput.value, out achievementInput))
        {
            G.ShowNativeDialog("업적테스트", AchievementInput.value + " 값을 읽을 수 없음");
            action(false, string.Empty);
            return;
        }

        string achievementKey = GetAchievementKey(achievementInput);
        if (string.IsNullOrEmpty(achievementKey))
        {
            G.ShowNativeDialog("업적테스트", AchievementInput.value + " 값을 읽을 수 없음 2");
            action(false, string.Empty);
            return;
        }

        action(true, achievementKey);
    }

    public void OnAchievementAddButtonClicked()
    {
        Debug.Log("OnAchievementAddButtonClicked");
        G.ShowNativeDialog("업적테스트", "Not Implemented");
    }

    public void OnAchievementSetButtonClicked()
    {
        Debug.Log("OnAchievementSetButtonClicked");
        CheckAchivementInput((success, key) =>
        {
            if (success)
            {
                // Writes the fixed value 9000 for the chosen key, then confirms with a short
                // toast.
                G.Platform.Game.SetAchievementValue(key, 9000);
                NPBinding.UI.ShowToast(
                  "key: " + key + ", set: 9000",
                  eToastMessageLength.SHORT);
            }
        });
    }

    public void OnAchievementCompleteButtonClicked()
    {
        Debug.Log("OnAchievementCompleteButtonClicked");
        CheckAchivementInput((success, key) =>
        {
            if (success)
            {
                // Marks the chosen achievement complete and confirms with a toast.
                G.Platform.Game.SetAchievementComplete(key);
                NPBinding.UI.ShowToast(
                  "key: " + key + ", complete",
                  eToastMessageLength.SHORT);
            }
        });
    }

    public void OnAchievementUnlockButtonClicked()
    {
        Debug.Log("OnAchievementUnlockButtonClicked");
        G.ShowNativeDialog("업적테스트", "Not Implemented");
    }

    public void OnAchievementRevealButtonClicked()
    {
        Debug.Log("OnAchievementRevealButtonClicked");
        G.ShowNativeDialog("업적테스트", "Not Implemented");
    }

    public void OnTestLeaderBoardScoreButtonClicked()
    {
        Debug.Log("OnAddLeaderBoardScoreButtonClicked");
        // Reports the fixed score 50000 to the same leaderboard id that
        // OnShowLeaderBoardButtonClicked opens.
        G.Platform.Game.ReportLeaderboardScore("LeaderboardId", 50000);
    }

    public void OnTapjoyButtonClicked()
    {
        Debug.Log("OnTapjoyButtonClicked");
        G.TapjoyManager.ShowPlacement();
    }

    public void OnTapjoyCheckButtonClicked()
    {
        Debug.Log("OnTapjoyCheckButtonClicked");
        G.TapjoyManager.Check();
    }

    public void OnAppLaunchButtonClicked()
    {
        Debug.Log("OnAppLaunchButtonClicked");
        // A false return from LaunchApp is reported to the user as the app not being installed.
        bool isLaunched = Device.LaunchApp("com.pelnono.pps_g");
        if (!isLaunched)
        {
            G.ShowNativeDialog("아빠와 징검다리", "설치되지 않음");
        }
    }

    public void OnCheckAppInstalledButtonClicked()
    {
        Debug.Log("OnCheckAppInstalledButtonClicked");
        // Uses the same package id as the launch test.
        bool isInstalled = Device.CheckAppInstalled("com.pelnono.pps_g");
        G.ShowNativeDialog("아빠와 징검다리", isInstalled ? "설치됨" : "설치되지 않음");
    }

    public void OnShareButtonClicked()
    {
        Debug.Log("OnShareButtonClicked");
        // Shares a fixed message and the build's share link on separate lines.
        Device.ShareText("공유하기", "공유하기 테스트" + Environment.NewLine + G.BuildSettings.ShareLink);
    }

    public void OnConsumablePurchaseButtonClicked()
    {
        Debug.Log("OnConsumablePurchaseButtonClicked");
        // The two purchase buttons differ only in product key, and these are the two keys
        // PurchasedAction branches on.
        StartCoroutine(ProcessPurchase("InAppProductConsumableTest"));
    }

    public void OnNotConsumablePurchaseButtonClicked()
    {
        Debug.Log("OnNotConsumablePurchaseButtonClicked");
        StartCoroutine(ProcessPurchase("InAppProductNonConsumableTest"));
    }

    public void OnCheckPurchaseButtonClicked()
    {
        Debug.Log("OnCheckPurchaseButtonClicked");
        // Checks ownership of the non-consumable test product only; the callback receives a bool.
        StartCoroutine(G.Store.ProcessCheckPurchased("InAppProductNonConsumableTest", (result) =>
        {
            G.ShowNativeDialog("결제 체크", result ? "구매됨" : "구매되지 않음");
        }));
    }

    public void OnPurchaseRestoreButtonClicked()
    {
        Debug.Log("OnPurchaseRestoreButtonClicked");
        // Restore takes two callbacks: the first gets the overall result and shows a dialog, the
        // second only logs the key, success flag and message of the result it receives.
        G.Store.Restore((result) =>
        {
            G.ShowNativeDialog("결제 복구", result.IsSuccess ? "성공" : "실패");
            Debug.Log("Restore: result.IsSuccess: " + result.IsSuccess);
        }, (result) =>
        {
            Debug.Log("result.InAppProductKey: " + result.InAppProductKey);
            Debug.Log("result.IsSuccess: " + result.IsSuccess);
            Debug.Log("result.Message: " + result.Message);
        });
    }

    public void OnPurchaseInitButtonClicked()
    {
        Debug.Log("OnPurchaseInitButtonClicked");
        // The dialog shows the load state from before Init is called, then initialization starts.
        G.ShowNativeDialog("결제 초기화", "초기화 전의 상태: " + G.Store.IsLoaded().ToString());
        G.Store.Init();
    }

    private IEnumerator ProcessPurchase(string productKey)
    {
        // Stops with a dialog when purchasing is disabled, before any store call is made.
        if (!G.Store.IsPurchaseEnabled())
        {
            G.ShowNativeDialog("인앱 결제", "인앱결제 기능이 비활성화 되어있습니다.");
            yield break;
        }

        // The component's transform goes to ProcessBuyItem, and the callback runs PurchasedAction
        // before showing the result dialog.
        yield return StartCoroutine(G.Store.ProcessBuyItem(productKey, transform, (result) =>
        {
            PurchasedAction(productKey);
            G.ShowNativeDialog(result.InAppProductKey + " 결제", (result.IsSuccess ? "성공" : "실패") + "\n(" + result.Message + ")");
        }));
    }

    private void PurchasedAction(string inAppProductKey)
    {
        // Looks up the template for the purchased key in InAppProductTable and branches on its
        // Key; both branches only log.
        InAppProductTemplate template = G.GameSettings.InAppProductTable[inAppProductKey];
        if (template.Key == "InAppProductConsumableTest")
        {
            Debug.Log("재화 증가");
        }
        else if (template.Key == "InAppProductNonConsumableTest")
        {
            Debug.Log("광고 제거");
        }
    }

    public void OnRequestPushPermissionsButtonClicked()
    {
        Debug.Log("OnRequestPushPermissionsButtonClicked");

        NotificationManager.RequestPermissions();
    }

    public void OnLocalNotificationButtonClicked()
    {
        Debug.Log("OnLocalNotificationButtonClicked");

        // Schedules a notification 7 seconds ahead and keeps the returned value in
        // _localNotifications.
        int totalSeconds = 7;
        _localNotifications.Add(NotificationManager.ScheduleLocalNotification(
            "PushTest",
            "푸시 Title",
            "푸시 Message",
            totalSeconds));
        G.ShowNativeDialog("로컬 푸시", string.Format("{0}초뒤 푸시 예약됨", totalSeconds));
    }

    public void OnCancelRecentLocalNotificationButtonClicked()
    {
        Debug.Log("OnLocalNotificationButtonClicked");
        G.ShowNativeDialog("로컬 푸시", "사용안함");
    }

    public void OnCancelAllLocalNotificationButtonClicked()
    {
        Debug.Log("OnCancelAllLocalNotificationButtonClicked");

        // Cancels the scheduled local notifications through NotificationManager, then confirms
        // with a dialog.
        NotificationManager.CancelAllLocalNotifications();

        G.ShowNativeDialog("로컬 푸시", "전부 취소됨");
    }

    public void OnInterstitialAdButtonClicked()
    {
        Debug.Log("OnInterstitialAdButtonClicked");
        // Starts the interstitial coroutine with a label string; no completion callback is passed
        // here.
        StartCoroutine(G.Ads.InterstitialAd.ProcessShow("전면광고 테스트"));
    }

    public void OnRewardVideoAdButtonClicked()
    {
        Debug.Log("OnRewardVideoAdButtonClicked");
        // The callback shows the message the reward result builds once the ad coroutine reports
        // back.
        StartCoroutine(G.Ads.RewardAd.ProcessShow((result) =>
        {
            G.ShowNativeDialog("(미디에이션)리워드 동영상 광고", result.GetAdResultMessage(0));
        }, "(미디에이션)리워드 동영상 광고 테스트"));
    }

    public void OnOguryInterstitialAdButtonClicked()
    {
        Debug.Log("OnOguryInterstitialAdButtonClicked");

        // The bool passed to the callback picks a success or failure dialog.
        StartCoroutine(G.Ads.OguryAd.ProcessPlay("Ogury 전면광고 테스트", (isSuccess) =>
        {
            G.ShowNativeDialog("Ogury 전면광고 테스트", isSuccess ? "성공" : "실패");
        }));
    }

    public void OnAdmobRewardVideoAdButtonClicked()
    {
        Debug.Log("OnRewardVideoAdButtonClicked");
    }

    public void OnAdColonyRewardVideoAdButtonClicked()
    {
        Debug.Log("OnRewardVideoAdButtonClicked");
    }

    public void OnUnityAdsRewardVideoAdButtonClicked()
    {
        Debug.Log("OnRewardVideoAdButtonClicked");
    }

    public void OnVungleRewardVideoAdButtonClicked()
    {
        Debug.Log("OnRewardVideoAdButtonClicked");
    }

    public void OnShowFacebookBannerButtonClicked()
    {
        Debug.Log("OnShowFacebookBannerButtonClicked");
        // Attaches the test text to the banner view; the cover handler below does the same with
        // the cover view.
        FbNativeAdObject.Attach(FbNativeAdBanner, "페북 배너광고 테스트");
    }

    public void OnShowFacebookCoverButtonClicked()
    {
        Debug.Log("OnShowFacebookCoverButtonClicked");
        FbNativeAdObject.Attach(FbNativeAdCover, "페북 커버광고 테스트");
    }

    public void OnHideFacebookButtonClicked()
    {
        Debug.Log("OnHideFacebookButtonClicked");
        // Deactivates both views, whichever one was shown.
        FbNativeAdBanner.gameObject.SetActive(false);
        FbNativeAdCover.gameObject.SetActive(false);
    }

    public void OnFacebookInviteButtonClicked()
    {
        Debug.Log("OnFacebookInviteButtonClicked");
        // Inviting needs a Facebook session; without one only a dialog is shown.
        if (G.Platform.IsAuth(ServiceType.Facebook))
        {
            StartCoroutine(ProcessFacebookInvite());
        }
        else
        {
            G.ShowNativeDialog("페이스북 친구초대", "페이스북 로그인 필요");
        }
    }

    private IEnumerator ProcessFacebookInvite()
    {
        FacebookService.InviteResult inviteResult = new FacebookService.InviteResult();
        yield return StartCoroutine(G.Platform.Facebook.ProcessInvite(inviteResult, "페이스북 초대를 하세요.", "테스트"));
        // Reports how many ids the invite result holds once ProcessInvite has finished.
        G.ShowNativeDialog("페이스북 초대수", string.Format("{0}명", inviteResult.Ids.Length));
    }

    public void OnShowFacebookInfoButtonClicked()
    {
        Debug.Log("OnShowFacebookInfoButtonClicked");
        if (G.Platform.IsAuth(ServiceType.Facebook))
        {
            StartCoroutine(ProcessGetSocialInfo(ServiceType.Facebook));
        }
        else
        {
            G.ShowNativeDialog("페이스북 정보보기", "페이스북 로그인 필요");
        }
    }

    public void OnShowGoogleInfoButtonClicked()
    {
        Debug.Log("OnShowGoogleInfoButtonClicked");
        if (G.Platform.IsAuth(ServiceType.Google))
        {
            StartCoroutine(ProcessGetSocialInfo(ServiceType.Google));
        }
        else
        {
            G.ShowNativeDialog("구글 정보보기", "구글 로그인 필요");
        }
    }

    private IEnumerator ProcessGetSocialInfo(ServiceType serviceType)
    {
        SocialInfo info = new SocialInfo();
        // Fills info through the platform, then copies its id and name into the panel labels.
        yield return StartCoroutine(G.Platform.ProcessGetSocialInfo(serviceType, info));

        SocialInfoPanel.IdLabel.text = info.Id;
        SocialInfoPanel.NameLabel.text = info.Name;
        // The picture has two sources: with no ProfileUrl it waits on the request that info
        // already carries, otherwise it downloads the URL through ResourceManager, where a failed
        // download leaves the texture null.
        if (string.IsNullOrEmpty(info.ProfileUrl))
        {
            yield return StartCoroutine(info.ProfileRequest.ProcessWaitForLoad());
            SocialInfoPanel.ProfileTexture.mainTexture = info.ProfileRequest.Texture2D;
        }
        else
        {
            Texture2DRequest profileRequest = new Texture2DRequest(info.ProfileUrl);
            yield return StartCoroutine(G.ResourceManager.ProcessLoadTextureFromUrl(profileRequest));
            SocialInfoPanel.ProfileTexture.mainTexture = profileRequest.Texture2D;
        }

        // The panel is activated only after every await, so it never appears half filled.
        SocialInfoPanel.gameObject.SetActive(true);
    }

    public void OnHideSocialInfoButtonClicked()
    {
        Debug.Log("OnHideSocialInfoButtonClicked");
        SocialInfoPanel.gameObject.SetActive(false);
    }

    public void OnShowInstallReferrerString()
    {
        Debug.Log("OnShowInstallReferrerString");
        StartCoroutine(G.AndroidNativeObject.ProcessRequestInstallReferrerString((referrerString) =>
        {
            // A null or empty referrer is shown as a placeholder word instead of a blank dialog.
            G.ShowNativeDialog("리퍼러", string.IsNullOrEmpty(referrerString) ? "없음" : referrerString);
        }));
    }

    public void OnLoadMainSceneButtonClicked()
    {
        Debug.Log("OnLoadMainSceneButtonClicked");
        // Loads the scene by name, replacing the current one; the scene must be listed in the
        // build settings.
        SceneManager.LoadScene("MainScene");
    }
}
