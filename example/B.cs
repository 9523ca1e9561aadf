using UnityEngine;
using UnityEngine.UI;

/// <summary>Makes the objects of the start's scenes and prefabs: blank placeholder art, silent clips.</summary>
public static class B
{
    /// <summary>A scene object (or a prefab's part, when its parent is a prefab).</summary>
    public static GameObject Go(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A UI object with a RectTransform.</summary>
    public static GameObject Ui(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>An object outside any scene, for Instantiate; a UI one when ui is set.</summary>
    public static GameObject Prefab(string name, bool ui = false)
    {
        return ui ? EngineLoop.Prefab(name, typeof(RectTransform)) : EngineLoop.Prefab(name);
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        Text t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent, string sprite = null)
    {
        Image i = Ui(name, parent).AddComponent<Image>();
        i.sprite = Sprite(sprite ?? name);
        return i;
    }

    public static SpriteRenderer Renderer(string name, Transform parent, string sprite = null)
    {
        SpriteRenderer r = Go(name, parent).AddComponent<SpriteRenderer>();
        r.sprite = Sprite(sprite ?? name);
        return r;
    }

    /// <summary>A blank placeholder sprite.</summary>
    public static Sprite Sprite(string name)
    {
        Sprite s = UnityEngine.Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    /// <summary>A silent clip.</summary>
    public static AudioClip Clip(string name, float seconds = 1f) { return AudioClip.Create(name, seconds); }

    public static AudioSource Audio(GameObject go, string clip = null)
    {
        AudioSource a = go.AddComponent<AudioSource>();
        if (clip != null) a.clip = Clip(clip);
        return a;
    }

    /// <summary>A button object with its Button and Image, under a parent.</summary>
    public static GameObject Button(string name, Transform parent)
    {
        Image i = Image(name, parent);
        i.gameObject.AddComponent<Button>();
        return i.gameObject;
    }
}
