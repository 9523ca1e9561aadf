using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageLoadFromPng : MonoBehaviour
{
    public string nameObject;
    public Image spriteRendered;

    public float scale = 1.65f;

    public int width = 1024;
    public int height = 1024;

    void Awake()
    {
        if (spriteRendered == null)                             // если не указали - сами попробуем взять
            spriteRendered = GetComponent<Image>();

        // An empty name falls back to the current sprite's name, so the Image must then already
        // have a sprite.
        if (nameObject.Length == 0)
            nameObject = spriteRendered.sprite.name;            // если название спрайта не указали - сделаем его из названия спрайта в компоненте

        spriteRendered.sprite = Utils.GetSpriteFromPng(nameObject, width, height);        // грузим спрайт

        // Applied after loading, with the default 1.65 in x and y.
        GetComponent<RectTransform>().localScale = new Vector3(scale, scale, 1.0f);
    }
}
