// game_scene's prefabs: the maze block with its wall sprites, the bomb, and the extra-time / extra-move / pause popups.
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
}
