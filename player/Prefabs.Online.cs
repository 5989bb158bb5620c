// The lobby's server-side prefabs: the leave-account popup and the offline icon of the server buttons (ScriptOfflineGuard).
using UnityEngine;

static partial class Prefabs
{
    // SceneMain.m_PopupLeaveAccount: the reason to type, leave = KILL_ME, close.
    static void PopupLeaveAccount()
    {
        var root = Ui.Prefab("Prefabs/Ui_Popup/PopupLeaveAccount");
        var p = root.AddComponent<ScriptPopupLeaveAccount>();
        p.m_sprite_shadow = Ui.Shadow(root.transform).gameObject;
        var body = Ui.Sprite(root.transform, "Sprite_Body", "popup_frame");
        Ui.Label(body, "Label_Title", "계정 탈퇴");
        p.m_textbox_testament = Ui.Add<UIInput>(body, "Input_Reason");
        p.m_textbox_testament.label = Ui.Label(p.m_textbox_testament, "Label");
        Ui.Button(body, "Btn_Leave", p, "Click_LeaveAccount", "탈퇴");
        Ui.Button(body, "Btn_Close", p, "Close");
        Ui.CloseTween(root, p, "Closed");
    }

    // ScriptOfflineGuard.m_Icon: shown over a server button while offline.
    static void IconOffline()
    {
        var root = new GameObject("Icon_Offline");
        Resources.Register("Prefabs/Ui_Main/Icon_Offline", root);
        root.AddComponent<UISprite>().spriteName = "icon_offline";
    }
}
