// game_scene's prefabs: the maze block with its wall sprites, the bomb, the extra-time / extra-move / pause popups, and the daily
// quest and detective popups (opened from the lobby too).
using UnityEngine;

static partial class Prefabs
{
    // Prefabs/MazeBlock (tag Map): four wall bars, the hint arrow and the footprint.
    static void MazeBlock()
    {
        var root = Ui.Prefab("Prefabs/MazeBlock");
        root.tag = "Map";
        var b = root.AddComponent<MazeBlockBehavior>();
        b.top = Ui.Sprite(root.transform, "top", "wall");
        b.bottom = Ui.Sprite(root.transform, "bottom", "wall");
        b.left = Ui.Sprite(root.transform, "left", "wall");
        b.right = Ui.Sprite(root.transform, "right", "wall");
        b.hint = Ui.Add<UISprite>(root.transform, "hint", false);
        b.hint.spriteName = "hint";
        b.step = Ui.Add<UISprite>(root.transform, "step", false);
        b.step.spriteName = "step";
    }

    // GameManager.bomb: the blast on a block.
    static void Bomb()
    {
        var root = Ui.Prefab("Prefabs/Bomb");
        var b = root.AddComponent<Bomb>();
        b.sprite = root.AddComponent<UISprite>();
        b.sprite.spriteName = "bomb";
    }

    static void PopupExtraTime() { PopupExtra("Prefabs/PopupExtraTime", false, 20, "시간 추가", "시간이 다 되었습니다.\n20초를 더 받으시겠습니까?"); }
    static void PopupExtraMove() { PopupExtra("Prefabs/PopupExtraMove", true, 5, "이동 추가", "이동 횟수를 다 썼습니다.\n5번을 더 받으시겠습니까?"); }

    static void PopupExtra(string path, bool move, int amount, string title, string text)
    {
        var root = Ui.Prefab(path);
        var p = root.AddComponent<ScriptPopupExtra>();
        p.isMove = move;
        p.amount = amount;
        p.m_sprite_shadow = Ui.Shadow(root.transform).gameObject;
        var body = Ui.Sprite(root.transform, "Sprite_Body", "popup_frame");
        Ui.Label(body, "Label_Title", title);
        Ui.Label(body, "Label_Text", text);
        Ui.Button(body, "Btn_OK", p, "Accept", "받기");
        Ui.Button(body, "Btn_Cancel", p, "Decline", "포기");
        Ui.CloseTween(root, p, "Closed");
    }

    static void PopupPause()
    {
        var root = Ui.Prefab("Prefabs/PopupPause");
        var p = root.AddComponent<ScriptPopupPause>();
        p.m_sprite_shadow = Ui.Shadow(root.transform).gameObject;
        var body = Ui.Sprite(root.transform, "Sprite_Body", "popup_frame");
        Ui.Label(body, "Label_Title", "일시 정지");
        Ui.Button(body, "Btn_Resume", p, "Resume", "계속하기");
        Ui.CloseTween(root, p, "Closed");
    }

    // Prefabs/PopupDailyQuest (DailyQuestUI): EASY, then NORMAL/HARD/HELL each with its locked and unlocked faces.
    static void PopupDailyQuest()
    {
        var root = Ui.Prefab("Prefabs/PopupDailyQuest");
        var d = root.AddComponent<DailyQuestUI>();
        var close = root.AddComponent<PopupClose>();
        var shadow = Ui.Sprite(root.transform, "Sprite_Shadow", "shadow");
        d.closingTrigger = shadow.gameObject.AddComponent<UIEventTrigger>();
        EventDelegate.Add(d.closingTrigger.onClick, new EventDelegate(close, "Close"));
        var body = Ui.Sprite(root.transform, "Sprite_Body", "popup_frame");
        Ui.Label(body, "Label_Title", "일일 퀘스트");
        d.closingButton = Ui.Button(body, "Btn_Close", close, "Close").GetComponent<UIButton>();
        d.buttonGrid = new GameObject[4];
        string[] names = { "EASY", "NORMAL", "HARD", "HELL" };
        for (int i = 0; i < 4; i++)
        {
            var b = d.buttonGrid[i] = Ui.Button(body, "Btn_" + names[i], d, "OnQuestButtonClick");
            b.GetComponent<UIButton>().onClick[0].parameters[0].obj = b;
            var face = b.transform;
            if (i > 0)
            {
                Ui.Label(Ui.Go(b.GetComponent<UISprite>(), "Locked").transform, "Label", "LOCK");
                face = Ui.Go(b.GetComponent<UISprite>(), "Unlocked").transform;
            }
            Ui.Label(face, "Label");
            Ui.Label(Ui.Sprite(face, "star", "icon_star_01"), "text");
        }
    }

    // Prefabs/PopupCharacter (CharacterSelectUI): the 24 detectives, the selection mark, name and perk, Buy / Equip / joined.
    static void PopupCharacter()
    {
        var root = Ui.Prefab("Prefabs/PopupCharacter");
        var c = root.AddComponent<CharacterSelectUI>();
        var close = root.AddComponent<PopupClose>();
        Ui.Sprite(root.transform, "Sprite_Shadow", "shadow");
        var body = Ui.Sprite(root.transform, "Sprite_Body", "popup_frame");
        Ui.Label(body, "Label_Title", "탐정");
        Ui.Button(body, "Btn_Close", close, "Close");
        c.characterGrid = Ui.Go(body, "Grid");
        c.characterGrid.AddComponent<UIGrid>().maxPerLine = 6;
        for (int i = 0; i < 24; i++)
        {
            var b = Ui.Button(c.characterGrid.transform, "Character_" + i.ToString("D2"), c, "OnClick");
            b.GetComponent<UISprite>().spriteName = "cha_" + i.ToString("D2");
            b.GetComponent<UIButton>().onClick[0].parameters[0].obj = b;
        }
        c.onClickBG = Ui.Sprite(body, "Sprite_Selected", "select_bg").gameObject;
        c.lblName = Ui.Label(body, "Label_Name");
        c.lblExplanation = Ui.Label(body, "Label_Effect");
        c.btnBuy = Ui.Button(body, "Btn_Buy", c, "BuyCharacter", "");
        c.btnEquip = Ui.Button(body, "Btn_Equip", c, "EquipCharacter", "장착");
        c.btnJoining = Ui.Button(body, "Btn_Joining", null, null, "장착중");
        c.IOSObject = Ui.Button(body, "Btn_GameCenter", c, "LoginSocial", "Game Center");
    }
}

// The close button and shadow of the popups whose scripts close nothing themselves: the popup goes.
sealed class PopupClose : MonoBehaviour
{
    public void Close() { Destroy(gameObject); }
}
