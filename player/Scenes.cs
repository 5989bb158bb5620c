// The scenes, built as their scene files would be: objects named and tagged as the scripts look them up, their components
// and inspector fields, and buttons wired to the handlers the scene calls. Each part of the game adds its scenes in a file of
// its own (Scenes.*.cs) and a case in Build.
using System;
using System.Collections.Generic;
using UnityEngine;

static partial class Scenes
{
    public static void Build(string name)
    {
        var roots = new List<GameObject>();
        switch (name)
        {
            case "CiScene": CiScene(roots); break;
            case "MainScene": MainScene(roots); break;
            case "game_scene": GameScene(roots); break;
            case "MainTestScene": TestScene(roots); break;
            case "FirstTimeLoading": FirstTimeLoadingScene(roots); break;
            default: Console.Out.WriteLine("scene " + name + " is not built by the host"); break;
        }
        foreach (var root in roots) root.SetActive(true);
    }

    // The NGUI root every scene has: a panel, its camera, and the scene's panel under it.
    static GameObject UiRoot(List<GameObject> roots, string panel, out GameObject scenePanel)
    {
        var root = Ui.Root("UI Root");
        roots.Add(root);
        root.AddComponent<UIPanel>();
        var camera = Ui.Go(root.transform, "Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<UICamera>();
        scenePanel = Ui.Go(camera.transform, panel);
        scenePanel.AddComponent<UIPanel>();
        return root;
    }

    static GameObject PopupParent(Component parent)
    {
        var go = Ui.Go(parent, "PopupParent");
        go.tag = "PopupParent";
        go.AddComponent<UIPanel>().depth = 10;
        return go;
    }

    static void CiScene(List<GameObject> roots)
    {
        UiRoot(roots, "Panel_Ci", out var panel);
        var ci = panel.AddComponent<SceneCi>();
        ci.m_ani_ci = Prefabs.Genesis(panel.transform, "Ani_Logo", Art.Logo, false).GetComponent<AF_SPRITE_ANI>();
        ci.m_VerText = Ui.Label(panel.transform, "Label_Ver");
        ci.m_PopupParent = PopupParent(panel.transform);
        ci.m_PopupPolicy = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupPolicy");
    }

    static void MainScene(List<GameObject> roots)
    {
        UiRoot(roots, "Panel_Main", out var panel);
        var main = panel.AddComponent<SceneMain>();
        var gem = Ui.Label(panel.transform, "Label_Gem");
        gem.gameObject.AddComponent<StarCountLabel>().starLabel = gem;
        main.m_Gem = gem.gameObject;
        main.m_MoneyPanel = Ui.Go(panel.transform, "Panel_Money");
        main.m_top_message = Ui.Sprite(panel.transform, "Sprite_TopMessage", "top_message").gameObject;
        var move = main.m_top_message.AddComponent<TweenPosition>();
        move.from = new Vector3(0, 760, 0); move.to = new Vector3(0, 560, 0); move.duration = 0.5f;
        move.style = UITweener.Style.PingPong; move.enabled = false;
        main.m_top_message.transform.localPosition = move.from;
        Ui.Label(main.m_top_message.transform, "Label");
        main.m_flag = Ui.Add<GUITexture>(panel.transform, "Texture_Flag");
        main.m_PopupPolicy = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupPolicy");
        main.m_PopupOption = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupOption");
        main.m_PopupBigBanner = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupBannerBig");
        main.m_PopupAttendance = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupAttendance");
        main.m_PopupLeaveAccount = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupLeaveAccount");
        main.m_PopupMail = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupMail");
        main.m_PopupInven = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupInven");
        main.m_PopupCoupon = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupCoupon");
        main.m_PopupRanking = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupRanking");
        main.m_PopupShop = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupShopLite");
        main.m_PopupGacha = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupGacha");
        foreach (var (button, handler, label) in new[]
        {
            ("Btn_Play", "Show_Tutorial", "PLAY"), ("Btn_Daily", "Show_Daily", "일일 퀘스트"), ("Btn_Character", "Show_Character", "탐정"),
            ("Btn_Mail", "Show_Mail", "우편함"), ("Btn_Inven", "Show_Inven", "가방"), ("Btn_Coupon", "Show_Coupon", "쿠폰"),
            ("Btn_Shop", "Show_Shop", "상점"), ("Btn_Option", "Show_Option", "옵션"), ("Btn_Message", "Show_Message", "공유"),
            ("Btn_Gacha", "Show_Gacha", "무료 선물"), ("Btn_Ranking", "Show_Ranking", "랭킹"), ("Btn_Achievement", "Show_Achievement", "업적"),
            ("Btn_LeaveAccount", "Show_LeaveAccount", "계정 탈퇴"), ("Btn_SandMail", "Show_SandMail", "신고및 건의"),
            ("Btn_Media", "Click_Media", "미디어"), ("Btn_Test", "Show_Test", "TEST"), ("Btn_Back", "Show_Back", "뒤로"),
        })
            Ui.Button(panel.transform, button, main, handler, label);
        foreach (var button in new[] { "Btn_Ranking", "Btn_Shop", "Btn_Mail", "Btn_Inven", "Btn_Coupon", "Btn_Gacha" })
            panel.transform.Find(button).gameObject.AddComponent<ScriptOfflineGuard>().m_Icon = Resources.Load<GameObject>("Prefabs/Ui_Main/Icon_Offline");
        var daily = Ui.Sprite(panel.transform.Find("Btn_Daily"), "Sprite_New", "icon_new").gameObject.AddComponent<DailyNew>();
        daily.label = Ui.Label(daily, "Label", "NEW");
        var pvp = LobbyWidgets(panel);
        pvp.m_PopupParent = PopupParent(panel.transform);
        Ui.Go(panel.transform, "panel_팝업영역").AddComponent<UIPanel>().depth = 20;
    }

    // The first-time loading scene: loads the saved data, then game_scene.
    static void FirstTimeLoadingScene(List<GameObject> roots)
    {
        UiRoot(roots, "Panel_Loading", out var panel);
        panel.AddComponent<FirstTimeLoading>();
        Ui.Label(panel.transform, "Label_Loading", "Loading...");
    }
}

// Resource paths of the placeholder genesis animations.
static class Art
{
    public const string Logo = "ci/ci";
    public const string EyeCatch = "eyecatch/eyecatch";
}
