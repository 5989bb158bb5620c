// The lobby's mail, inventory, coupon and ranking popups, built as their prefab files would be, and the item icon atlas.
using UnityEngine;

static partial class Prefabs
{
    // A popup root with its script, the shadow (a tap on it closes) and the close tween.
    static T Popup<T>(string path, out UISprite shadow) where T : MonoBehaviour
    {
        var root = Ui.Prefab(path);
        var p = root.AddComponent<T>();
        shadow = Ui.Shadow(root.transform);
        EventDelegate.Add(shadow.gameObject.AddComponent<UIEventTrigger>().onClick, new EventDelegate(p, "Close"));
        Ui.CloseTween(root, p, "Closed");
        return p;
    }

    // A scrolled list: a panel with UIScrollView and its UITable.
    static GameObject List(Component parent, out GameObject table)
    {
        var panel = Ui.Go(parent, "Panel_Items");
        panel.AddComponent<UIPanel>();
        panel.AddComponent<UIScrollView>();
        table = Ui.Go(panel.transform, "Table");
        table.AddComponent<UITable>();
        return panel;
    }

    // A button calling target.method(row), as the rows' buttons do.
    static GameObject RowButton(Component parent, string name, MonoBehaviour target, string method, GameObject row, string label = null)
    {
        var b = Ui.Button(parent, name, target, method, label);
        b.GetComponent<UIButton>().onClick[0].parameters[0].obj = row;
        return b;
    }

    // The item icons' atlas (NguiAtlas/<item col2>): blank sprites named as the item table's col3.
    static void ItemAtlas()
    {
        var go = Ui.Prefab("NguiAtlas/Item", "Item");
        var atlas = go.AddComponent<UIAtlas>();
        foreach (var s in new[] { "item_gold", "item_gem", "item_heart", "item_hint", "item_bomb", "item_trace", "item_clock" })
            atlas.spriteList.Add(new UISpriteData { name = s });
        Resources.Register("NguiAtlas/Item", atlas);
    }

    // SceneMain.m_PopupMail: the mail list with item / message / visit rows, receive all, delete read.
    static void PopupMail()
    {
        var p = Popup<ScriptPopupMail>("Prefabs/Ui_Popup/PopupMail", out var shadow);
        p.m_sprite_shadow = shadow.gameObject;
        var body = Ui.Sprite(p, "Sprite_Body", "popup_frame");
        Ui.Label(body, "Label_Title", "우편함");
        p.m_item_panel = List(body, out p.m_item_table);
        p.m_row_item = MailRow(p, "Row_Item", true, false);
        p.m_row_msg = MailRow(p, "Row_Msg", true, true);
        p.m_row_visit = MailRow(p, "Row_Visit", false, true);
        Ui.Button(body, "Btn_ReceiveAll", p, "Click_Mail_ReceiveAll", "모두 받기");
        Ui.Button(body, "Btn_RemoveRead", p, "Click_ReadMail_Remove", "읽은 메일 삭제");
        Ui.Button(body, "Btn_Close", p, "Close");
        p.m_MailDetail = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupMailDetail");
    }

    static GameObject MailRow(ScriptPopupMail p, string name, bool title, bool sender)
    {
        var row = Ui.Sprite(p.m_item_table.transform, name, "mail_row").gameObject;
        Ui.Label(row.transform, "Label_수신일자");
        Ui.Sprite(row.transform, "Sprite_새메일", "new");
        if (title) Ui.Label(row.transform, "Label_타이틀");
        if (sender) Ui.Label(row.transform, "Label_발송자");
        RowButton(row.transform, "Button_확인", p, "Click_ViewDetail", row, "보기");
        return row;
    }

    // ScriptPopupMail.m_MailDetail: one mail with its text, link / image and attachment rows.
    static void PopupMailDetail()
    {
        var p = Popup<ScriptPopupMailDetail>("Prefabs/Ui_Popup/PopupMailDetail", out var shadow);
        p.m_sprite_shadow = shadow.gameObject;
        var body = Ui.Sprite(p, "Sprite_Body", "popup_frame");
        p.m_label_title = Ui.Label(body, "Label_Title");
        p.m_label_sender = Ui.Label(body, "Label_Sender");
        p.m_label_date = Ui.Label(body, "Label_Date");
        p.m_group_text = Ui.Sprite(body, "Sprite_GroupText", "frame").gameObject;
        p.m_label_text = Ui.Label(p.m_group_text.transform, "Label_Text");
        p.m_group_link = Ui.Sprite(body, "Sprite_GroupLink", "frame").gameObject;
        p.m_banner = Ui.Button(p.m_group_link.transform, "Sprite_Banner", p, "Click_Link");
        p.m_banner_img = Ui.Add<UITexture>(p.m_banner.transform, "Texture_Banner");
        Ui.Button(p.m_group_link.transform, "Btn_Link", p, "Click_Link", "바로 가기");
        p.m_group_item = Ui.Sprite(body, "Sprite_GroupItem", "frame").gameObject;
        p.m_item_panel = List(p.m_group_item.transform, out p.m_item_table);
        p.m_row_item = Ui.Sprite(p.m_item_table.transform, "Row_Item", "item_row").gameObject;
        Ui.Label(p.m_row_item.transform, "Label_아이템명");
        Ui.Label(p.m_row_item.transform, "Label_갯수");
        Ui.Sprite(p.m_row_item.transform, "Sprite_아이콘", "");
        Ui.Button(p.m_group_item.transform, "Btn_Receive", p, "Click_Receive", "받기");
        Ui.Button(body, "Btn_Delete", p, "Click_Delete", "삭제");
        Ui.Button(body, "Btn_Close", p, "Close");
    }

    // SceneMain.m_PopupInven: the space gauge and one row per inventory entry; a row opens the detail.
    static void PopupInven()
    {
        var p = Popup<ScriptPopupInven>("Prefabs/Ui_Popup/PopupInven", out var shadow);
        p.m_sprite_shadow = shadow.gameObject;
        var body = Ui.Sprite(p, "Sprite_Body", "popup_frame");
        Ui.Label(body, "Label_Title", "가방");
        var tab = Ui.Sprite(body, "Tab_Item", "tab");
        p.m_initTab = tab.gameObject.AddComponent<UIToggle>();
        Ui.Label(tab, "Label", "아이템");
        var gage = Ui.Sprite(body, "Sprite_공간", "gage_back");
        gage.width = 400;
        Ui.Sprite(gage, "sprite_공간_게이지", "gage");
        Ui.Label(gage, "label_공간_수치");
        p.m_gage_space = gage.gameObject;
        p.m_item_panel = List(body, out p.m_item_table);
        var row = Ui.Button(p.m_item_table.transform, "Row_Item", p, "ItemDetail");
        row.GetComponent<UIButton>().onClick[0].parameters[0].obj = row;
        Ui.Label(row.transform, "Label_갯수");
        Ui.Sprite(row.transform, "Sprite_아이콘", "");
        p.m_row_item = row;
        Ui.Button(body, "Btn_Close", p, "Close");
        p.m_ItemDetail = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupInvenDetail");
    }

    // ScriptPopupInven.m_ItemDetail: name, text, count, icon; use, and sell with the count slider.
    static void PopupInvenDetail()
    {
        var p = Popup<ScriptPopupInvenDetail>("Prefabs/Ui_Popup/PopupInvenDetail", out var shadow);
        p.m_sprite_shadow = shadow.gameObject;
        var body = Ui.Sprite(p, "Sprite_Body", "popup_frame");
        p.m_group_base = body.gameObject;
        body.height = 600;
        p.m_label_name = Ui.Label(body, "Label_Name");
        p.m_label_desc = Ui.Label(body, "Label_Desc");
        p.m_label_count = Ui.Label(body, "Label_Count");
        p.m_sprite_icon = Ui.Sprite(body, "Sprite_Icon", "");
        var control = Ui.Sprite(body, "Sprite_GroupSell", "frame");
        control.height = 200;
        p.m_group_control = control.gameObject;
        p.m_control_slider = Ui.Add<UISlider>(control, "Slider_Count");
        EventDelegate.Add(p.m_control_slider.onChange, new EventDelegate(p, "Change_SellCount"));
        Ui.Button(control, "Btn_Left", p, "Click_Left", "<");
        Ui.Button(control, "Btn_Right", p, "Click_Right", ">");
        p.m_label_sell_count = Ui.Label(control, "Label_SellCount");
        p.m_sell_gem = SellPrice(control, "Sprite_SellGem", "item_gem");
        p.m_sell_gold = SellPrice(control, "Sprite_SellGold", "item_gold");
        p.m_sell_heart = SellPrice(control, "Sprite_SellHeart", "item_heart");
        p.m_button_use = Ui.Button(body, "Btn_Use", p, "Click_Use", "사용");
        p.m_button_sell = Ui.Button(body, "Btn_Sell", p, "Click_Sell", "판매");
        Ui.Button(body, "Btn_Close", p, "Close");
    }

    static GameObject SellPrice(Component parent, string name, string icon)
    {
        var s = Ui.Sprite(parent, name, icon);
        Ui.Label(s, "Label_금액");
        return s.gameObject;
    }

    // SceneMain.m_PopupCoupon: the code input and the use button.
    static void PopupCoupon()
    {
        var p = Popup<ScriptPopupCoupon>("Prefabs/Ui_Popup/PopupCoupon", out var shadow);
        p.m_sprite_shadow = shadow.gameObject;
        var body = Ui.Sprite(p, "Sprite_Body", "popup_frame");
        Ui.Label(body, "Label_Title", "쿠폰");
        var input = Ui.Add<UIInput>(body, "Input_Coupon");
        input.label = Ui.Label(input, "Label");
        p.m_textbox_coupon_id = input.gameObject;
        Ui.Button(body, "Btn_Use", p, "Click_UseCoupon", "쿠폰 사용");
        Ui.Button(body, "Btn_Close", p, "Close");
    }

    // SceneMain.m_PopupRanking: the weekly ranking with my rank, the rows with their reward icons, and the reward rules.
    static void PopupRanking()
    {
        var p = Popup<ScriptPopupRanking>("Prefabs/Ui_Popup/PopupRanking", out var shadow);
        p.m_sprite_shadow = shadow.gameObject;
        var body = Ui.Sprite(p, "Sprite_Body", "popup_frame");
        p.m_titleLabel = Ui.Label(body, "Label_Title");
        p.m_finishDayLabel = Ui.Label(body, "Label_FinishDay");
        p.m_info_full_user = Ui.Label(body, "Label_FullUser");
        var my = Ui.Sprite(body, "Sprite_MyBox", "my_box");
        p.m_my_rank = Ui.Label(my, "Label_순위");
        p.m_my_nick = Ui.Label(my, "Label_닉네임");
        p.m_my_point = Ui.Label(my, "Label_점수");
        p.m_my_reward = RewardBox(my, true).gameObject;
        p.m_item_panel = List(body, out p.m_item_table);
        var row = Ui.Sprite(p.m_item_table.transform, "Row_Rank", "rank_row");
        Ui.Label(row, "Label_순위");
        Ui.Label(row, "Label_닉네임");
        Ui.Label(row, "Label_점수");
        RewardBox(row, true);
        p.m_row_rank = row.gameObject;
        Ui.Button(body, "Btn_RewardList", p, "Show_RewardList", "보상 안내");
        Ui.Button(body, "Btn_Close", p, "Close");
    }

    static UISprite RewardBox(Component parent, bool icon)
    {
        var box = Ui.Sprite(parent, "Sprite_보상박스", "reward_box");
        Ui.Label(box, "Label_갯수");
        if (icon) Ui.Sprite(box, "Sprite_아이콘", "");
        return box;
    }

    // Prefabs/Ui_Popup/PopupRanking_Detail: the reward rules, one row a rule.
    static void PopupRankingDetail()
    {
        var p = Popup<ScriptPopupRanking_Detail>("Prefabs/Ui_Popup/PopupRanking_Detail", out var shadow);
        p.m_sprite_shadow = shadow.gameObject;
        var body = Ui.Sprite(p, "Sprite_Body", "popup_frame");
        p.m_titleLabel = Ui.Label(body, "Label_Title");
        p.m_info_panel = List(body, out p.m_info_table);
        var row = Ui.Sprite(p.m_info_table.transform, "Row_Info", "info_row");
        Ui.Label(row, "Label_순위");
        Ui.Label(row, "Label_아이템명");
        Ui.Label(row, "Label_갯수");
        Ui.Sprite(row, "Sprite_아이콘", "");
        p.m_row_info = row.gameObject;
        Ui.Button(body, "Btn_Close", p, "Close");
    }

    // ScriptPopupMultiRanking (no code opens it: `open Prefabs/Ui_Popup/PopupMultiRanking`): weekly / best tabs, online
    // and offline views; the row template is the table's first child.
    static void PopupMultiRanking()
    {
        var p = Popup<ScriptPopupMultiRanking>("Prefabs/Ui_Popup/PopupMultiRanking", out var shadow);
        p.m_sprite_shadow = shadow.gameObject;
        var body = Ui.Sprite(p, "Sprite_Body", "popup_frame");
        p.m_finishDayLabel = Ui.Label(body, "Label_FinishDay");
        p.m_info_full_user = Ui.Label(body, "Label_FullUser");
        p.m_tab_table = Ui.Add<UITable>(body, "Table_Tabs");
        p.m_weekly_tab = LobbyTab(p.m_tab_table, "Tab_Weekly", "주간", p, "OnWeeklyTabClicked");
        p.m_best_tab = LobbyTab(p.m_tab_table, "Tab_Best", "최고", p, "OnBestTabClicked");
        p.m_my_box = Ui.Sprite(body, "Sprite_MyBox", "my_box").gameObject;
        p.m_my_rank = Ui.Label(p.m_my_box.transform, "Label_순위");
        p.m_my_body = Ui.Sprite(p.m_my_box.transform, "Sprite_본문박스", "body").gameObject;
        p.m_my_nick = Ui.Label(p.m_my_body.transform, "Label_닉네임");
        p.m_my_point = Ui.Label(p.m_my_body.transform, "Label_점수");
        p.m_my_reward = RewardBox(p.m_my_box.transform, false).gameObject;
        p.OnlineRoot = Ui.Go(body, "OnlineRoot");
        p.m_item_panel = List(p.OnlineRoot.transform, out p.m_item_table);
        var row = Ui.Sprite(p.m_item_table.transform, "Row_Rank", "rank_row");
        Ui.Label(row, "Label_순위");
        var rowBody = Ui.Sprite(row, "Sprite_본문박스", "body");
        Ui.Label(rowBody, "Label_닉네임");
        Ui.Label(rowBody, "Label_점수");
        RewardBox(row, false);
        p.m_row_rank = row.gameObject;
        p.ListLine3 = Ui.Sprite(p.OnlineRoot.transform, "Sprite_ListLine3", "line").gameObject;
        p.OfflineRoot = Ui.Go(body, "OfflineRoot");
        Ui.Label(p.OfflineRoot.transform, "Label_Offline", "OFFLINE");
        Ui.Button(body, "Btn_RewardList", p, "Show_RewardList", "보상 안내");
        Ui.Button(body, "Btn_Close", p, "Close");
    }

    // A tab: its label carries the button; the sprite under it is the tab's face.
    static UILabel LobbyTab(Component parent, string name, string text, MonoBehaviour target, string method)
    {
        var l = Ui.Label(parent, name, text);
        l.gameObject.AddComponent<BoxCollider>();
        EventDelegate.Add(l.gameObject.AddComponent<UIButton>().onClick, new EventDelegate(target, method));
        Ui.Sprite(l, "Sprite_Tab", "tab");
        return l;
    }
}
