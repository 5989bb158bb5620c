// MainTestScene (SceneMain.Show_Test): the SDK test scene, a button per MainTestScene handler. Each part adds its buttons in a
// method of its own: social, files, device and store below; ads in Scenes.Ads.cs.
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

static partial class Scenes
{
    static void TestScene(List<GameObject> roots)
    {
        UiRoot(roots, "Panel_Test", out var panel);
        var test = panel.AddComponent<MainTestScene>();
        TestSocialButtons(panel, test);
        TestFileAndDeviceButtons(panel, test);
        TestStoreButtons(panel, test);
        TestAdButtons(panel, test);
        PopupParent(panel.transform);
    }

    // Sign-in, achievements, leaderboard, invite and the social info panel.
    static void TestSocialButtons(GameObject panel, MainTestScene test)
    {
        // The incremental test achievements as the game services console lists them.
        GameServices.AchievementSteps["achievementtest_hide_step10000"] = 10000;
        GameServices.AchievementSteps["achievementtest_show_step10000"] = 10000;

        test.FbLoginButtonLabel = Ui.Button(panel.transform, "Btn_FacebookLogin", test, "OnFacebookLoginButtonClicked", "페북 로그인").transform.Find("Label").GetComponent<UILabel>();
        var google = Ui.Button(panel.transform, "Btn_GoogleLogin", test, "OnGoogleLoginButtonClicked", "구글 로그인");
        test.GoogleLoginButton = google.GetComponent<UIButton>();
        test.GoogleLoginButtonLabel = google.transform.Find("Label").GetComponent<UILabel>();
        var gameCenter = Ui.Button(panel.transform, "Btn_GameCenterLogin", test, "OnGameCenterLoginButtonClicked", "게임센터 로그인");
        test.GameCenterLoginButton = gameCenter.GetComponent<UIButton>();
        test.GameCenterLoginButtonLabel = gameCenter.transform.Find("Label").GetComponent<UILabel>();

        Ui.Button(panel.transform, "Btn_ShowAchievement", test, "OnShowAchievementButtonClicked", "업적 보기");
        test.AchievementInput = Ui.Add<UIInput>(panel.transform, "Input_Achievement");
        foreach (var (button, handler, label) in new[]
        {
            ("Btn_AchievementSet", "OnAchievementSetButtonClicked", "업적 설정"), ("Btn_AchievementComplete", "OnAchievementCompleteButtonClicked", "업적 완료"),
            ("Btn_AchievementAdd", "OnAchievementAddButtonClicked", "업적 추가"), ("Btn_AchievementUnlock", "OnAchievementUnlockButtonClicked", "업적 해제"),
            ("Btn_AchievementReveal", "OnAchievementRevealButtonClicked", "업적 공개"), ("Btn_ShowLeaderBoard", "OnShowLeaderBoardButtonClicked", "리더보드 보기"),
            ("Btn_TestLeaderBoardScore", "OnTestLeaderBoardScoreButtonClicked", "리더보드 점수"), ("Btn_FacebookInvite", "OnFacebookInviteButtonClicked", "페북 초대"),
            ("Btn_ShowFacebookInfo", "OnShowFacebookInfoButtonClicked", "페북 정보"), ("Btn_ShowGoogleInfo", "OnShowGoogleInfoButtonClicked", "구글 정보"),
            ("Btn_HideSocialInfo", "OnHideSocialInfoButtonClicked", "정보 닫기"),
        })
            Ui.Button(panel.transform, button, test, handler, label);

        var info = Ui.Add<SocialInfoPanel>(panel.transform, "SocialInfoPanel", false);
        info.IdLabel = Ui.Label(info, "Label_Id");
        info.NameLabel = Ui.Label(info, "Label_Name");
        info.ProfileTexture = Ui.Add<UITexture>(info, "Texture_Profile");
        test.SocialInfoPanel = info;
    }

    // Local files, other apps, sharing, notifications and the install referrer; back to the lobby.
    static void TestFileAndDeviceButtons(GameObject panel, MainTestScene test)
    {
        foreach (var (button, handler, label) in new[]
        {
            ("Btn_SaveLocal", "OnSaveLocalButtonClicked", "로컬 저장"), ("Btn_LoadLocal", "OnLoadLocalButtonClicked", "로컬 로드"),
            ("Btn_AppLaunch", "OnAppLaunchButtonClicked", "앱 실행"), ("Btn_CheckAppInstalled", "OnCheckAppInstalledButtonClicked", "앱 설치 확인"),
            ("Btn_Share", "OnShareButtonClicked", "공유"), ("Btn_RequestPushPermissions", "OnRequestPushPermissionsButtonClicked", "푸시 권한"),
            ("Btn_LocalNotification", "OnLocalNotificationButtonClicked", "로컬 푸시"), ("Btn_CancelRecentLocalNotification", "OnCancelRecentLocalNotificationButtonClicked", "최근 푸시 취소"),
            ("Btn_CancelAllLocalNotification", "OnCancelAllLocalNotificationButtonClicked", "푸시 전부 취소"), ("Btn_ShowInstallReferrer", "OnShowInstallReferrerString", "리퍼러"),
            ("Btn_LoadMainScene", "OnLoadMainSceneButtonClicked", "메인으로"),
        })
            Ui.Button(panel.transform, button, test, handler, label);
    }

    static void TestStoreButtons(GameObject panel, MainTestScene test)
    {
        foreach (var (button, handler, label) in new[]
        {
            ("Btn_ConsumablePurchase", "OnConsumablePurchaseButtonClicked", "소모품 구매"), ("Btn_NotConsumablePurchase", "OnNotConsumablePurchaseButtonClicked", "비소모품 구매"),
            ("Btn_CheckPurchase", "OnCheckPurchaseButtonClicked", "결제 체크"), ("Btn_PurchaseRestore", "OnPurchaseRestoreButtonClicked", "결제 복구"),
            ("Btn_PurchaseInit", "OnPurchaseInitButtonClicked", "결제 초기화"),
        })
            Ui.Button(panel.transform, button, test, handler, label);
    }
}
