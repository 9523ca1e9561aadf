using UnityEngine;
using UnityEngine.UI;

/// <summary>Panel prefabs opened from more than one scene: the shop and the message boxes.</summary>
public static class Panels
{
    /// <summary>A panel prefab: a Canvas root with its controller; a sliding one gets the part that moves, holding its buttons.</summary>
    public static T Panel<T>(string name, bool slides = false) where T : PanelBase
    {
        GameObject p = B.Prefab(name, true);
        p.AddComponent<Canvas>();
        T c = p.AddComponent<T>();
        c.parentsWithButtns = new GameObject[0];
        if (slides)
        {
            c.parentForMove = c.backPanel = (RectTransform)B.Ui("back", p.transform).transform;
            c.parentsWithButtns = new[] { c.parentForMove.gameObject };
            c.shouldDropDown = true;
        }
        return c;
    }

    /// <summary>A text that UITextLocalizator turns from its key into the language's text.</summary>
    public static Text Loc(string name, Transform parent, string key)
    {
        Text t = B.Text(name, parent, key);
        t.gameObject.AddComponent<UITextLocalizator>();
        return t;
    }

    /// <summary>A message box with its text and the close handler (press &lt;name&gt;(Clone) CloseMessageBox).</summary>
    public static GameObject MessageBox(string name, string key)
    {
        MessageBoxController m = Panel<MessageBoxController>(name);
        m.messageText = Loc("message", m.transform, key);
        return m.gameObject;
    }

    /// <summary>The box that tells how many free bombs were added (its text is set by the code).</summary>
    public static GameObject FreeBombsBox() { return MessageBox("FreeBombsBox", ""); }

    /// <summary>The shop: a button, price and sold label and loading indicator per product, the rewarded video, the bomb counter.</summary>
    public static GameObject Shop()
    {
        ShopPanelController s = Panel<ShopPanelController>("ShopPanel", true);
        s.panelWithButtons = (RectTransform)B.Ui("buttons", s.parentForMove).transform;
        s.parentsWithButtns = new[] { s.panelWithButtons.gameObject };
        Transform t = s.panelWithButtons;
        s.messageBoxPrefab = s.messageBoxSmallPrefab = MessageBox("ShopMessage", "_loc_shopMessage");
        s.messageBox2Prefab = s.messageBox2SmallPrefab = MessageBox("ShopMessage2", "_loc_shopMessage2");
        s.soldLabels = new RectTransform[0];
        s.languagesForSmallMessage = new string[0];
        s.smallPackButton = Product("smallPackButton", t, out s.smallPackButtonImage, out s.smallPackPriceText, out s.smallPackSoldText, out s.smallPackIndicator);
        s.bigPackButton = Product("bigPackButton", t, out s.bigPackButtonImage, out s.bigPackPriceText, out s.bigPackSoldText, out s.bigPackIndicator);
        s.unlimitedBombsButton = Product("unlimitedBombsButton", t, out s.unlimitedBombsButtonImage, out s.unlimitedBombsPriceText, out s.unlimitedBombsSoldText, out s.unlimitedBombsIndicator);
        s.adsRemovingButton = Product("adsRemovingButton", t, out s.adsRemoveButtonImage, out _, out s.adsRemovingSoldText, out s.adsRemovingIndicator);
        s.adsRemovingPriceText = s.adsRemovingButton.transform.Find("price").GetComponent<Text>();
        s.rewardedVideoButton = Product("rewardedVideoButton", t, out _, out s.timerForRewardedVideo, out s.rewardedVideoSoldText, out s.rewardedVideoIndicator);
        s.timerForRewardedVideo.name = "timer";
        s.tvForRewardedVideo = B.Image("tv", s.rewardedVideoButton.transform);
        s.addBombsSmallPack = B.Text("addBombs", s.smallPackButton.transform);
        s.addBombsBigPack = B.Text("addBombs", s.bigPackButton.transform);
        s.addBombsRewardedVideo = B.Text("addBombs", s.rewardedVideoButton.transform);
        s.restorePurchasesButton = B.Button("restorePurchasesButton", t).GetComponent<Button>();
        s.bombCountImage = B.Image("bombCount", s.parentForMove);
        s.bombCountLabel = B.Text("bombCountLabel", s.bombCountImage.transform);
        return s.gameObject;
    }

    private static Button Product(string name, Transform parent, out Image image, out Text price, out Text sold, out GameObject indicator)
    {
        GameObject b = B.Button(name, parent);
        image = b.GetComponent<Image>();
        price = B.Text("price", b.transform);
        sold = Loc("sold", b.transform, "_loc_sold");
        indicator = B.Image("indicator", b.transform).gameObject;
        return b.GetComponent<Button>();
    }

    /// <summary>A settings button: its Image, with an "off" child that shows when the setting is off.</summary>
    public static Image Switch(string name, Transform parent)
    {
        GameObject b = B.Button(name, parent);
        B.Image("off", b.transform);
        return b.GetComponent<Image>();
    }
}
