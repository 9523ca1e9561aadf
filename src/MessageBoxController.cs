/*
 * Shows a text message panel. Closing it, by button or by the back action, runs the optional
 * actionByClose callback, plays a click and, unless destroyBoxWhenClose is false, destroys the
 * box.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageBoxController : PanelBase
{
    public Text messageText;
    public bool destroyBoxWhenClose = true;

    public Action actionByClose;

    void Start()
    {
        InitPanel();
    }

    public void SetText(string __text)
    {
        messageText.text = __text;
    }

    public void CloseMessageBox()
    {
        if (actionByClose != null)
        {
            // The callback runs before destruction, while the box still exists.
            actionByClose();
        }

        InitGame.Instance.PlayUISound(UISoundType.ButtonClick);

        if (destroyBoxWhenClose)
        {
            Destroy(gameObject);
        }
    }

    public override void BackPuttonPressed()
    {
        CloseMessageBox();
    }
}
