// The prefabs the scenes and scripts load, built as the prefab files would be and registered under their Resources paths.
// Each part of the game adds its own prefabs in a file of its own (Prefabs.*.cs) and a line in Register.
using UnityEngine;

static partial class Prefabs
{
    public static void Register()
    {
        PopupOk();
        PopupEyeCatch();
        PopupLoading();
        PopupExit();
        PopupText();
        PopupPolicy();
        MazeBlock();
        Bomb();
        PopupExtraTime();
        PopupExtraMove();
        PopupPause();
        PopupDailyQuest();
        PopupCharacter();
        PopupTutorial();
        PopupLanguage();
        PopupFlag();
        PopupOption();
        PopupBannerBig();
        PopupAttendance();
        PopupFiveStar();
        PopupSocial();
        PopupLeaveAccount();
        IconOffline();
        ItemAtlas();
        PopupMailDetail();
        PopupMail();
        PopupInvenDetail();
        PopupInven();
        PopupCoupon();
        PopupRanking();
        PopupRankingDetail();
        PopupMultiRanking();
        PopupShopDetail();
        PopupShopLite();
        PopupShop();
        FlyItem();
        PopupGachaDetail();
        PopupGacha();
    }

    // PopupOk (STM.PopupOk / PopupYesNo): title, text, OK / cancel / close buttons; each button closes the popup first.
    static void PopupOk()
    {
        var root = Ui.Prefab("Prefabs/Ui_Popup/PopupOk");
        var p = root.AddComponent<ScriptPopupOk>();
        var shadow = Ui.Shadow(root.transform);
        shadow.gameObject.AddComponent<UIEventTrigger>();
        EventDelegate.Add(shadow.GetComponent<UIEventTrigger>().onClick, new EventDelegate(p, "Close"));
        var body = Ui.Sprite(root.transform, "Sprite_Body", "popup_frame");
        p.m_sprite_shadow = shadow.gameObject;
        p.m_titleLabel = Ui.Label(body, "Label_Title").gameObject;
        p.m_textLabel = Ui.Label(body, "Label_Text").gameObject;
        p.m_BtnOk = Ui.Button(body, "Btn_OK", p, "Close", "확인");
        p.m_BtnCancel = Ui.Button(body, "Btn_Cancel", p, "Close", "취소");
        p.m_BtnClose = Ui.Button(body, "Btn_Close", p, "Close");
        Ui.CloseTween(root, p, "Closed");
    }

    // PopupEyeCatch: the fade played between scenes (genesis animations 40001 out / 40002 in).
    static void PopupEyeCatch()
    {
        var root = Ui.Prefab("Prefabs/Ui_Popup/PopupEyeCatch");
        var e = root.AddComponent<ScriptPopupEyeCatch>();
        root.AddComponent<UIPlayTween>().trigger = AnimationOrTween.Trigger.Manual;
        e.m_frame_back = Ui.Sprite(root.transform, "Sprite_Back", "black").gameObject;
        e.m_sprite = Genesis(root.transform, "Ani_EyeCatch", Art.EyeCatch, false);
    }

    static void PopupLoading()
    {
        var root = Ui.Prefab("Prefabs/Ui_Popup/PopupLoading");
        Ui.Sprite(root.transform, "Sprite_Shadow", "shadow");
        Ui.Label(root.transform, "Label_Loading", "Loading...");
    }

    // PopupExit (STM.PopupExit): the exit question with the native ad view and the cross-promotion rows.
    static void PopupExit()
    {
        var root = Ui.Prefab("Prefabs/Ui_Popup/PopupExit");
        var p = root.AddComponent<ScriptPopupExit>();
        var shadow = Ui.Shadow(root.transform);
        shadow.gameObject.AddComponent<UIEventTrigger>();
        p.m_sprite_shadow = shadow.gameObject;
        p.m_frame = Ui.Sprite(root.transform, "Sprite_Frame", "popup_frame");
        p.m_frame.height = 900;
        p.m_titleLabel = Ui.Label(p.m_frame, "Label_Title").gameObject;
        p.m_textLabel = Ui.Label(p.m_frame, "Label_Text").gameObject;
        p.m_BtnOk = Ui.Button(p.m_frame, "Btn_OK", p, "Close", "확인");
        p.m_BtnCancel = Ui.Button(p.m_frame, "Btn_Cancel", p, "Close", "취소");
        p.m_BtnClose = Ui.Button(p.m_frame, "Btn_Close", p, "Close");
        EventDelegate.Add(shadow.GetComponent<UIEventTrigger>().onClick, new EventDelegate(p, "Close"));
        p.FbNativeAd = NativeAdCover(p.m_frame, "NativeAd");
        Rows(p, p.m_frame, "Panel_Items", out p.m_item_panel, out p.m_item_table, out p.m_item_rowObj);
        Rows(p, p.m_frame, "Panel_3Items", out p.m_3_item_panel, out p.m_3_item_table, out p.m_3_item_rowObj);
        p.m_3_item_scroll = Ui.Go(p.m_frame, "Scroll_3Items");
        var company = Ui.Button(p.m_frame, "Btn_Company", p, "Click_OUR_COMPANY", "회사 소개");
        company.GetComponent<UIButton>().onClick[0].parameters[0].obj = company;
        p.m_other_star = Genesis(company.transform, "Ani_Star", Art.EyeCatch, true).GetComponent<AF_SPRITE_ANI>();
        p.m_other_time = Ui.Label(company.transform, "Label_Time");
        Ui.CloseTween(root, p, "Closed");
    }

    // A scrolled table with one row template: a poster and a button calling Click_URL(row).
    static void Rows(ScriptPopupExit p, Component parent, string name, out GameObject panel, out GameObject table, out GameObject row)
    {
        panel = Ui.Go(parent, name);
        panel.AddComponent<UIPanel>();
        panel.AddComponent<UIScrollView>();
        table = Ui.Go(panel.transform, "Table");
        table.AddComponent<UITable>();
        row = Ui.Button(table.transform, "Item_0", p, "Click_URL");
        row.GetComponent<UIButton>().onClick[0].parameters[0].obj = row;
        row.AddComponent<UICenterOnChild>();
        Ui.Add<UITexture>(row.transform, "poster");
    }

    // PopupText (STM.PopupText): a title and a text input; OK hands the text to the caller.
    static void PopupText()
    {
        var root = Ui.Prefab("Prefabs/Ui_Popup/PopupText");
        var p = root.AddComponent<ScriptPopupText>();
        var shadow = Ui.Shadow(root.transform);
        p.m_sprite_shadow = shadow.gameObject;
        p.m_bodyFramel = Ui.Sprite(root.transform, "Sprite_Body", "popup_frame");
        p.m_titleLabel = Ui.Label(p.m_bodyFramel, "Label_Title").gameObject;
        var input = Ui.Add<UIInput>(p.m_bodyFramel, "Input_Text");
        p.m_textlabel = input.label = Ui.Label(input, "Label");
        p.m_textInput = input.gameObject;
        p.m_BtnOk = Ui.Button(p.m_bodyFramel, "Btn_OK", p, "Button_OK", "확인");
        Ui.Button(p.m_bodyFramel, "Btn_Close", p, "Close");
        Ui.CloseTween(root, p, "Closed");
    }

    // The terms popup of CiScene's and MainScene's m_PopupPolicy: two toggles, OK once both are on, links, close = refuse.
    static void PopupPolicy()
    {
        var root = Ui.Prefab("Prefabs/Ui_Popup/PopupPolicy");
        var p = root.AddComponent<ScriptPopupPolicy>();
        p.m_sprite_shadow = Ui.Shadow(root.transform).gameObject;
        var body = Ui.Sprite(root.transform, "Sprite_Body", "popup_frame");
        Ui.Label(body, "Label_Title", "이용약관 동의");
        p.m_toggle_apply1 = Toggle(body, "Toggle_Terms", "이용약관에 동의합니다");
        p.m_toggle_apply2 = Toggle(body, "Toggle_Privacy", "개인정보 취급방침에 동의합니다");
        Ui.Button(body, "Btn_Terms", p, "CALL_TERMS_OF_USE", "이용약관 보기");
        Ui.Button(body, "Btn_Privacy", p, "CALL_PRIVACY", "개인정보 취급방침 보기");
        p.m_buttonOk = Ui.Button(body, "Btn_OK", p, "Click_Apply", "동의");
        Ui.Button(body, "Btn_Close", p, "Close_Back");
        Ui.CloseTween(root, p, "Closed");
    }

    static GameObject Toggle(Component parent, string name, string text)
    {
        var t = Ui.Sprite(parent, name, "check_box");
        t.gameObject.AddComponent<BoxCollider>();
        var toggle = t.gameObject.AddComponent<UIToggle>();
        toggle.activeSprite = Ui.Sprite(t, "Sprite_Check", "check");
        Ui.Label(t, "Label", text);
        return t.gameObject;
    }

    // An AF_SPRITE_ANI object playing a genesis file.
    public static GameObject Genesis(Component parent, string name, string file, bool loop)
    {
        var go = Ui.Go(parent, name);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        var a = go.AddComponent<AF_SPRITE_ANI>();
        a.m_mesh_name = file;
        a.m_isLoop = loop;
        return go;
    }
}
