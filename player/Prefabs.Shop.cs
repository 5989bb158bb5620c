// The shop and gacha popups, built as their prefab files would be: the lobby's shop (ShopLite), the full shop, the package
// detail, the flying item icon, the gacha popup and its box.
using UnityEngine;

static partial class Prefabs
{
    // SceneMain.m_PopupShop (also loaded as Prefabs/PopupShopLite): gems, star packs, item and package rows, store buttons.
    static void PopupShopLite()
    {
        var p = Popup<ScriptPopupShopLite>("Prefabs/Ui_Popup/PopupShopLite", out var shadow);
        Resources.Register("Prefabs/PopupShopLite", p.gameObject);
        p.m_sprite_shadow = shadow.gameObject;
        var body = Ui.Sprite(p, "Sprite_Body", "popup_frame");
        Ui.Label(body, "Label_Title", "상점");
        p.m_Label_Gem = Ui.Label(Ui.Sprite(body, "Sprite_Gem", "item_gem"), "Label_Gem");
        Tab(body, "Tab 1", "아이템", p, true);
        Tab(body, "Tab 2", "패키지", p, false);
        var grid = Ui.Go(body, "Grid_Stars");
        grid.AddComponent<UIGrid>();
        p.grid = p.itemListParent = grid.transform;
        p.starCount = new UILabel[4];
        p.prices = new UILabel[4];
        int i = 0;
        foreach (var (stars, price) in new[] { ("1200", "₩11,000"), ("2600", "₩22,000"), ("550", "₩5,500"), ("100", "₩1,100") })
        {
            var pack = Ui.Button(grid.transform, "Item_" + i, p, "OnItemClick");
            pack.GetComponent<UIButton>().onClick[0].parameters[0].obj = pack;
            p.starCount[i] = Ui.Label(pack.transform, "Label_Star", "★" + stars);
            p.prices[i++] = Ui.Label(pack.transform, "Label_Price", price);
        }
        p.m_shop_0_item_panel = List(body, out p.m_shop_0_item_table);
        p.m_RowBase_item = ItemRow(p.m_shop_0_item_table, "Row_Item", p, "ShopDetail", false);
        p.m_RowBase_event = PackageRow(p.m_shop_0_item_table, "Row_Event", p);
        Ui.Button(body, "Btn_Video", p, "Show_VideoAd", "무료 별 ★15");
        Ui.Button(body, "Btn_Tapjoy", p, "Show_Tapjoy", "무료 충전소");
        Ui.Button(body, "Btn_MolPin", p, "Shop_Mol_PinPay", "MOLPay 충전");
        Ui.Button(body, "Btn_RemoveAd", p, "ShopDetail_Cash_Remove_AD", "광고 제거");
        Ui.Button(body, "Btn_BuyGem0", p, "ShopDetail_Cash_Buy_Gem_0", "별 구매");
        p.m_Restore_button = Ui.Button(body, "Btn_Restore", p, "Show_Restore", "구매 복원");
        Ui.Button(body, "Btn_Close", p, "Close");
        p.m_ShopDetail_Pakage = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupShopDetail");
    }

    // The full shop (no opener: `open Prefabs/Ui_Popup/PopupShop`): normal items, other items, packages; bought items fly to the bag.
    static void PopupShop()
    {
        var p = Popup<ScriptPopupShop>("Prefabs/Ui_Popup/PopupShop", out var shadow);
        p.m_sprite_shadow = shadow.gameObject;
        var body = Ui.Sprite(p, "Sprite_Body", "popup_frame");
        Ui.Label(body, "Label_Title", "상점");
        p.m_Target_gameobject = Ui.Sprite(body, "Sprite_Bag", "bag").gameObject;
        Tab(body, "Tab 0", "아이템", p, true);
        Tab(body, "Tab 1", "이벤트", p, false);
        Tab(body, "Tab 2", "패키지", p, false);
        p.m_shop_0_item_panel = List(body, "Panel_Items0", out p.m_shop_0_item_table);
        p.m_shop_0_row_item = ItemRow(p.m_shop_0_item_table, "Row_Item", p, "ShopDetail", true);
        p.m_shop_1_item_panel = List(body, "Panel_Items1", out p.m_shop_1_item_table);
        p.m_shop_1_row_item = ItemRow(p.m_shop_1_item_table, "Row_Item", p, "ShopDetail", true);
        p.m_shop_2_item_panel = List(body, "Panel_Items2", out p.m_shop_2_item_table);
        p.m_shop_2_row_item = PackageRow(p.m_shop_2_item_table, "Row_Event", p);
        Ui.Button(body, "Btn_Close", p, "Close");
        p.m_ShopDetail_Pakage = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupShopDetail");
    }

    // ScriptPopupShop(Lite).m_ShopDetail_Pakage: a package's name, text, discount, prices and contents; buy, link.
    static void PopupShopDetail()
    {
        var p = Popup<ScriptPopupShopDetail>("Prefabs/Ui_Popup/PopupShopDetail", out var shadow);
        p.m_sprite_shadow = shadow.gameObject;
        var body = Ui.Sprite(p, "Sprite_Body", "popup_frame");
        p.m_label_name = Ui.Label(body, "Label_Name");
        p.m_label_desc = Ui.Label(body, "Label_Desc");
        p.m_label_per = Ui.Label(body, "Label_Per");
        p.m_label_price_del = Ui.Label(body, "Label_PriceDel");
        p.m_label_price = Ui.Label(body, "Label_Price");
        p.m_item_panel = List(body, out p.m_item_table);
        p.m_row_item = ItemRow(p.m_item_table, "Row_Item", null, null, false);
        Ui.Button(p.m_row_item.transform, "Button_낱개구입", null, null, "낱개 구입");
        Ui.Button(body, "Btn_Link", p, "Click_Link", "자세히");
        Ui.Button(body, "Btn_Buy", p, "Click_Buy", "구매");
        Ui.Button(body, "Btn_Close", p, "Close");
    }

    // STM.FlyItem: the item icon flying to the target.
    static void FlyItem()
    {
        var root = Ui.Prefab("Prefabs/Ui_Popup/FlyItem");
        root.AddComponent<ScriptFlyItem>().m_sprite_icon = Ui.Sprite(root.transform, "Sprite_아이콘", "");
    }

    // SceneMain.m_PopupGacha (no opener: `open Prefabs/Ui_Popup/PopupGacha`): the chances table and the draw button.
    static void PopupGacha()
    {
        var p = Popup<ScriptPopupGacha>("Prefabs/Ui_Popup/PopupGacha", out var shadow);
        p.gameObject.AddComponent<GachaOpen>();
        p.m_sprite_shadow = shadow.gameObject;
        var body = Ui.Sprite(p, "Sprite_Body", "popup_frame");
        p.m_gacha_name = Ui.Label(body, "Label_Title");
        p.m_percent_button = Ui.Button(body, "Btn_Percent", p, "ShowTable", "확률표 보기");
        p.m_percent_panel = Ui.Sprite(body, "Sprite_Percent", "frame").gameObject;
        p.m_item_panel = List(p.m_percent_panel.transform, out p.m_item_table);
        var row = Ui.Sprite(p.m_item_table.transform, "Row_Item", "item_row");
        Ui.Label(row, "Label_순번");
        Ui.Label(row, "Label_아이템");
        Ui.Label(row, "Label_확률");
        p.m_row_item = row.gameObject;
        Ui.Button(body, "Btn_Open", p, "OpenGacha", "상자 열기 (100 포인트)");
        Ui.Button(body, "Btn_Close", p, "Close");
        p.m_GachaDetail = Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupGachaDetail");
    }

    // ScriptPopupGacha.m_GachaDetail: the box (tap to open it once its loop plays), then the result.
    static void PopupGachaDetail()
    {
        var d = Popup<ScriptPopupGachaDetail>("Prefabs/Ui_Popup/PopupGachaDetail", out var shadow);
        d.m_sprite_shadow = shadow.gameObject;
        var box = Genesis(d, "Ani_Box", "gacha/gacha", true);
        box.AddComponent<BoxCollider>();
        EventDelegate.Add(box.AddComponent<UIButton>().onClick, new EventDelegate(d, "Button_Open"));
        d.m_sprite = box.GetComponent<AF_SPRITE_ANI>();
        d.m_resultPopup = Ui.Sprite(d, "Sprite_Result", "popup_frame").gameObject;
        d.m_titleLabel = Ui.Label(d.m_resultPopup.transform, "Label_Title").gameObject;
        d.m_textLabel = Ui.Label(d.m_resultPopup.transform, "Label_Text").gameObject;
        Ui.Button(d.m_resultPopup.transform, "Btn_OK", d, "Close", "확인");
    }

    // A tab: a toggle of group 9 whose change calls target.ToggleChange(tab).
    static void Tab(Component parent, string name, string text, MonoBehaviour target, bool on)
    {
        var t = Ui.Sprite(parent, name, "tab");
        t.gameObject.AddComponent<BoxCollider>();
        var toggle = t.gameObject.AddComponent<UIToggle>();
        toggle.group = 9;
        toggle.startsActive = on;
        Ui.Label(t, "Label", text);
        var change = new EventDelegate(target, "ToggleChange");
        change.parameters[0].obj = t.gameObject;
        EventDelegate.Add(toggle.onChange, change);
    }

    static GameObject List(Component parent, string name, out GameObject table)
    {
        var panel = List(parent, out table);
        panel.name = name;
        return panel;
    }

    // An item row as the shops fill it: icon, name, price (icon and amount); its button calls target.method(row).
    static GameObject ItemRow(GameObject table, string name, MonoBehaviour target, string method, bool count)
    {
        var row = Ui.Sprite(table.transform, name, "item_row");
        if (count) Ui.Label(Ui.Sprite(row, "Sprite_보유백판", "count_back"), "Label_개수");
        Ui.Sprite(row, "Sprite_아이콘", "");
        Ui.Label(Ui.Sprite(row, "Sprite_정보백판", "info_back"), "Label_아이템이름");
        var cost = Ui.Sprite(row, "Sprite_금액백판", "price_back");
        Ui.Sprite(cost, "Sprite_아이콘", "");
        Ui.Label(cost, "Label_금액");
        if (target != null) RowButton(row, "Button_구입", target, method, row.gameObject, "구입");
        return row.gameObject;
    }

    // A package row: its image, name, sale end, discount and price; its button opens the detail.
    static GameObject PackageRow(GameObject table, string name, MonoBehaviour target)
    {
        var row = Ui.Add<UITexture>(table.transform, name);
        var info = Ui.Sprite(row, "Sprite_정보백판", "info_back");
        Ui.Label(info, "Label_상품이름");
        Ui.Label(info, "Label_마감날짜");
        Ui.Label(Ui.Sprite(row, "Sprite_할인률", "sale_back"), "Label_퍼센트");
        var cost = Ui.Sprite(row, "Sprite_금액백판", "price_back");
        Ui.Sprite(cost, "Sprite_아이콘", "");
        Ui.Label(cost, "Label_금액");
        RowButton(row, "Button_상세", target, "ShopDetail_Pakage", row.gameObject, "보기");
        return row.gameObject;
    }
}

// What the button opening the gacha popup does besides (ScriptPopupGacha.Init): the free box, drawn from the "normal" table.
class GachaOpen : MonoBehaviour
{
    void Start()
    {
        GetComponent<ScriptPopupGacha>().Init("무료 상자", "normal");
    }
}
