// MainScene's lobby widgets, built as the scene file holds them: the small banners, the more-games icons and the PVP button.
using UnityEngine;

static partial class Scenes
{
    // Returns the PVP button, whose m_PopupParent is the scene's popup parent.
    static ScriptPVPbutton LobbyWidgets(GameObject panel)
    {
        var banner = Ui.Add<WidgetBanner>(panel.transform, "Widget_Banner");
        banner.m_item_panel = WidgetList(banner, "Panel_Banner", "Click_URL", out banner.m_item_table, out banner.m_item_rowObj);

        var more = Ui.Add<WidgetMoreGameAd>(panel.transform, "Widget_MoreGame");
        more.m_frame = Ui.Sprite(more, "Sprite_Frame", "moregame_frame");
        more.m_item_panel = WidgetList(more, "Panel_MoreGame", "Click_URL", out more.m_item_table, out more.m_item_rowObj);

        var pvpButton = Ui.Button(panel.transform, "Btn_PVP", null, null, "PVP");
        var pvp = pvpButton.AddComponent<ScriptPVPbutton>();
        Ui.OnClick(pvpButton, pvp, "Sample_PVP_TOGGLE");
        pvpButton.AddComponent<ScriptOfflineGuard>().m_Icon = Resources.Load<GameObject>("Prefabs/Ui_Main/Icon_Offline");
        var pvpPanel = Ui.Go(panel.transform, "Panel_PVP");
        pvp.m_Ani_pvp = Prefabs.Genesis(pvpPanel.transform, "Ani_PvpWait", Art.EyeCatch, true);
        pvp.m_Text_Elo_me = Ui.Label(pvpPanel.transform, "Label_Elo_Me").gameObject;
        pvp.m_Text_Elo_enemy = Ui.Label(pvpPanel.transform, "Label_Elo_Enemy").gameObject;
        pvp.m_Text_Nick_enemy = Ui.Label(pvpPanel.transform, "Label_Nick_Enemy").gameObject;
        pvp.m_Text_MoreInfo_enemy = Ui.Label(pvpPanel.transform, "Label_MoreInfo_Enemy").gameObject;
        pvp.m_Ani_Emotion = Prefabs.Genesis(pvpPanel.transform, "Ani_Emotion", Art.EyeCatch, false);
        pvp.m_Ani_Emotion.SetActive(false);
        pvp.m_Panel_Battle = Ui.Go(pvpPanel.transform, "Panel_Battle", false);
        foreach (var (button, handler, label) in new[]
        {
            ("Btn_PvpMessage", "Sample_SEND_MESSAGE", "메세지"), ("Btn_PvpData", "Sample_SEND_DATA", "데이터"),
            ("Btn_PvpWin", "Sample_PVP_WIN", "승리"), ("Btn_PvpLost", "Sample_PVP_LOST", "패배"),
            ("Btn_PvpDraw", "Sample_PVP_DRAW", "무승부"), ("Btn_PvpCancel", "Sample_PVP_CANCEL", "취소"),
        })
            Ui.Button(pvp.m_Panel_Battle.transform, button, pvp, handler, label);
        for (int n = 0; n < 3; n++)
        {
            var emotion = Ui.Button(pvp.m_Panel_Battle.transform, "x," + n, pvp, "Sample_PVP_EMOTION");
            emotion.GetComponent<UIButton>().onClick[0].parameters[0].obj = emotion;
        }
        return pvp;
    }

    // A widget's scrolled table (UITable + UICenterOnChild) and its row template Item_0: a poster and a click calling method(row).
    static GameObject WidgetList(Component widget, string name, string method, out GameObject table, out GameObject row)
    {
        var panel = Ui.Go(widget, name);
        panel.AddComponent<UIPanel>();
        panel.AddComponent<UIScrollView>();
        table = Ui.Go(panel.transform, "Table");
        table.AddComponent<UITable>();
        table.AddComponent<UICenterOnChild>();
        row = Ui.Button(table.transform, "Item_0", (MonoBehaviour)widget, method);
        row.GetComponent<UIButton>().onClick[0].parameters[0].obj = row;
        Ui.Add<UITexture>(row.transform, "poster");
        return panel;
    }
}
