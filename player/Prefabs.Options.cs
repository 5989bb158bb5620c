// The lobby's options, tutorial, language, flag, big banner, attendance, five-star and social popups, built as their prefab
// files would be, and the flag atlas.
using UnityEngine;

static partial class Prefabs
{
    // A popup root with its script, the open/close shadow, a body frame and the close tween.
    static T OptionsPopup<T>(string path, out GameObject shadow, out UISprite body) where T : MonoBehaviour
    {
        var root = Ui.Prefab(path);
        var p = root.AddComponent<T>();
        shadow = Ui.Shadow(root.transform).gameObject;
        body = Ui.Sprite(root.transform, "Sprite_Body", "popup_frame");
        Ui.CloseTween(root, p, "Closed");
        return p;
    }

    // A scrolled list (panel with UIScrollView, UITable) and its row template: a button calling target.method(row).
    static GameObject RowList(Component parent, string name, MonoBehaviour target, string method, out GameObject table, out GameObject row)
    {
        var panel = Ui.Go(parent, name);
        panel.AddComponent<UIPanel>();
        panel.AddComponent<UIScrollView>();
        table = Ui.Go(panel.transform, "Table");
        table.AddComponent<UITable>();
        row = Ui.Button(table.transform, "Row", target, method, "");
        row.GetComponent<UIButton>().onClick[0].parameters[0].obj = row;
        return panel;
    }

    // ScriptPopupOption: version, BGM / FX / notification switches (children On and Off), language, support, tutorial,
    // Facebook link, achievements, leaderboard; m_PopupFlag is wired but no button opens it.
    static void PopupOption()
    {
        var p = OptionsPopup<ScriptPopupOption>("Prefabs/Ui_Popup/PopupOption", out var shadow, out var body);
        p.m_sprite_shadow = shadow;
        p.m_Label_title = Ui.Label(body, "Label_Title", "옵션");
        p.versionNo = Ui.Label(body, "Label_Version");
        p.m_Flag = Ui.Sprite(body, "Sprite_Flag", "none");
        p.m_group_BGM = OnOff(body, "Btn_BGM", p, "Button_BGM", "배경음", "bgm");
        p.m_group_SFX = OnOff(body, "Btn_FX", p, "Button_FX", "효과음", "fx");
        p.m_group_NOTI = OnOff(body, "Btn_NOTI", p, "Button_NOTI", "알림", "noti");
        Ui.Button(body, "Btn_Language", p, "Button_Language", "Language");
        Ui.Button(body, "Btn_Support", p, "Button_Support", "고객 지원");
        Ui.Button(body, "Btn_Tutorial", p, "Button_Tutorial", "튜토리얼");
        Ui.Button(body, "Btn_Facebook", p, "Button_Social", "페이스북 연결");
        Ui.Button(body, "Btn_ShowAchievement", p, "ShowAchievement", "업적");
        Ui.Button(body, "Btn_ShowLeaderboard", p, "ShowLeaderboard", "리더보드");
        Ui.Button(body, "Btn_Close", p, "Close");
        p.m_PopupTutorial = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupTutorial");
        p.m_PopupLanguage = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupLanguage");
        p.m_PopupFlag = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupFlag");
    }

    static GameObject OnOff(Component parent, string name, MonoBehaviour target, string method, string label, string sprite)
    {
        var b = Ui.Button(parent, name, target, method, label);
        Ui.Sprite(b.transform, "On", sprite + "_on");
        Ui.Sprite(b.transform, "Off", sprite + "_off");
        return b;
    }

    // ScriptPopupTutorial: one page per animation of m_info_ani (placeholder art: the eyecatch's two), OK / next / back.
    static void PopupTutorial()
    {
        var p = OptionsPopup<ScriptPopupTutorial>("Prefabs/Ui_Popup/PopupTutorial", out var shadow, out var body);
        p.m_sprite_shadow = shadow;
        p.m_info_ani = Genesis(body, "Ani_Info", Art.EyeCatch, true).GetComponent<AF_SPRITE_ANI>();
        p.m_page_info = Ui.Label(body, "Label_Page");
        p.m_buttonL = Ui.Button(body, "Btn_Prev", p, "Button_BACK", "BACK");
        p.m_buttonR = Ui.Button(body, "Btn_Next", p, "Button_OK", "NEXT");
        p.m_buttonOk = Ui.Button(body, "Btn_TutorialOK", p, "Button_OK", "OK");
    }

    // ScriptPopupLanguage: a row per TABLE_LANG_X (child 0 is its label) calling ClickLang(row).
    static void PopupLanguage()
    {
        var p = OptionsPopup<ScriptPopupLanguage>("Prefabs/Ui_Popup/PopupLanguage", out var shadow, out var body);
        p.m_sprite_shadow = shadow;
        Ui.Label(body, "Label_Title", "Language");
        p.m_lang_item_panel = RowList(body, "Panel_Langs", p, "ClickLang", out p.m_lang_item_table, out p.m_RowBase_item);
        Ui.Button(body, "Btn_Close", p, "Close");
    }

    // ScriptPopupFlag: a row per flag sprite of the row's atlas calling ClickFlag(row).
    static void PopupFlag()
    {
        var p = OptionsPopup<ScriptPopupFlag>("Prefabs/Ui_Popup/PopupFlag", out var shadow, out var body);
        p.m_sprite_shadow = shadow;
        p.m_lang_item_panel = RowList(body, "Panel_Flags", p, "ClickFlag", out p.m_lang_item_table, out p.m_RowBase_item);
        p.m_RowBase_item.GetComponent<UISprite>().atlas = FlagAtlas();
        Ui.Button(body, "Btn_Close", p, "Close");
    }

    // The flags' atlas: blank sprites named by country code.
    static UIAtlas FlagAtlas()
    {
        var atlas = Ui.Prefab("NguiAtlas/Flag", "Flag").AddComponent<UIAtlas>();
        foreach (var s in new[] { "none", "us", "in", "gb", "de", "fr", "kr", "br", "jp", "ca", "tw", "ru", "cn", "es", "it", "mx", "au", "th", "vn" })
            atlas.spriteList.Add(new UISpriteData { name = s });
        return atlas;
    }

    // ScriptPopupBannerBig (SceneMain.m_PopupBigBanner): title, poster (a click opens the link), "don't show today", close.
    static void PopupBannerBig()
    {
        var p = OptionsPopup<ScriptPopupBannerBig>("Prefabs/Ui_Popup/PopupBannerBig", out var shadow, out var body);
        p.m_sprite_shadow = shadow;
        p.m_label_title = Ui.Label(body, "Label_Title");
        var poster = Ui.Add<UITexture>(body, "Texture_Poster");
        poster.gameObject.AddComponent<BoxCollider>();
        poster.gameObject.AddComponent<UIButton>();
        Ui.OnClick(poster.gameObject, p, "Click_URL");
        p.m_texture_poster = poster.gameObject;
        var off = Ui.Button(body, "Btn_OffView", p, "Click_OffView", "오늘 하루 보지 않기");
        p.m_toggle = off.AddComponent<UIToggle>();
        p.m_toggle.activeSprite = Ui.Sprite(off.transform, "Sprite_Check", "check");
        Ui.Button(body, "Btn_Close", p, "Close");
    }

    // ScriptPopupAttendance (SceneMain.m_PopupAttendance): day cells Day1..Day7 (Day0 names the row) with item, count and
    // check, and the animated check for today's day.
    static void PopupAttendance()
    {
        var p = OptionsPopup<ScriptPopupAttendance>("Prefabs/Ui_Popup/PopupAttendance", out var shadow, out var body);
        p.m_sprite_shadow = shadow;
        Ui.Label(body, "Label_Title", "출석 보상");
        p.m_panel = Ui.Go(body, "Panel_Days");
        for (int d = 0; d <= 7; d++)
        {
            var cell = Ui.Sprite(p.m_panel.transform, "Day" + d, "day_cell");
            Ui.Label(cell, "Label_Day", "DAY " + d);
            Ui.Sprite(cell, "Sprite item", "");
            Ui.Label(cell, "Label count");
            Ui.Sprite(cell, "Sprite check", "check").gameObject.SetActive(false);
            if (d == 0) { p.m_day_zero_name = cell.gameObject; cell.gameObject.SetActive(false); }
        }
        p.m_check = Genesis(p.m_panel.transform, "Ani_Check", Art.EyeCatch, false);
        Ui.Button(body, "Btn_Close", p, "Close");
    }

    // ScriptPopupFiveStar: rate (opens the store), never, later.
    static void PopupFiveStar()
    {
        var p = OptionsPopup<ScriptPopupFiveStar>("Prefabs/Ui_Popup/PopupFiveStar", out var shadow, out var body);
        p.m_sprite_shadow = shadow;
        Ui.Label(body, "Label_Title", "별점 주기");
        Ui.Label(body, "Label_Text", "게임이 재미있으셨나요? 별 다섯 개로 응원해 주세요!");
        Ui.Button(body, "Btn_Rating", p, "Button_RATING", "RATING");
        Ui.Button(body, "Btn_Never", p, "Button_NEVER", "NEVER");
        Ui.Button(body, "Btn_After", p, "Button_AFTER", "AFTER");
    }

    // ScriptPopupSocial: achievements, leaderboard, close.
    static void PopupSocial()
    {
        var p = OptionsPopup<ScriptPopupSocial>("Prefabs/Ui_Popup/PopupSocial", out var shadow, out var body);
        p.m_sprite_shadow = shadow;
        Ui.Label(body, "Label_Title", "소셜");
        Ui.Button(body, "Btn_SocialAchievement", p, "Show_Achievement", "업적");
        Ui.Button(body, "Btn_SocialLeaderboard", p, "Show_Leaderboard", "리더보드");
        Ui.Button(body, "Btn_Close", p, "Close");
    }
}
