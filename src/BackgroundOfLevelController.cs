/*
 * Loads a level background image from streaming assets and shows it as the object's sprite. When
 * the same background was loaded last, it reuses a texture kept on InitGame instead. Names ending
 * in _day use the day slot and all others the night slot, and each slot holds one name and one
 * texture. InitBack runs once per component; the sprite is set at once on other platforms and only
 * after a coroutine on Android.
 */
using System.IO;
using UnityEngine;
using System.Collections;

public class BackgroundOfLevelController : MonoBehaviour {

    bool inited;
    private string pathToPicBack;
    private float scaleT;
    private int widthT;
    private Texture2D textureTemp;

    public void InitBack() {
        if (inited) {
            return;
        }
        // Low devices load the half-width image at double scale, so both cases give the same
        // on-screen size: 512 × 3.44 equals 1024 × 1.72.
        if (GameManager.Instance.isLowDevice) {
            pathToPicBack = Application.streamingAssetsPath + "/backsLow/" + gameObject.name + ".png";
            scaleT = 3.44f;
            widthT = 512;
        } else {
            pathToPicBack = Application.streamingAssetsPath + "/backs/" + gameObject.name + ".png";
            scaleT = 1.72f;
            widthT = 1024;
        }
        Debug.Log("Back path: " + pathToPicBack);
        gameObject.transform.localScale = new Vector3(scaleT, scaleT, 1f);

        // This texture is created even when a cached one is reused, in which case it is destroyed
        // and replaced right away.
        textureTemp = new Texture2D(widthT, widthT, TextureFormat.RGBA4444, false);

        // The slot's name is written only after the load call, because that call compares it with
        // the previous name to decide whether to reuse the cached texture.
        if (gameObject.name.EndsWith("_day")) {
            InitializaBackDay();
            InitGame.Instance.loadedBackOfLevelDayName = gameObject.name;
        } else {
            InitializaBackNight();
            InitGame.Instance.loadedBackOfLevelName = gameObject.name;
        }

        inited = true;
    }

    private void InitializaBackNight() {
        if (InitGame.Instance.loadedBackOfLevelName != gameObject.name) {
            Debug.Log("need to load back night");
            // The new texture is stored before it is filled, so the slot holds the same object
            // that the load completes later.
            InitGame.Instance.loadedTextureBackOfLevel = textureTemp;
            // On Android, streaming assets sit inside the package and are read through WWW rather
            // than File, so the sprite is set only when the coroutine ends.
            if (Application.platform == RuntimePlatform.Android) {
                StartCoroutine(LoadAndroidTexture());
                return;
            } else {
                var fileData = File.ReadAllBytes(pathToPicBack);
                textureTemp.LoadImage(fileData);
                
            }
        } else {
            Destroy(textureTemp);
            textureTemp = InitGame.Instance.loadedTextureBackOfLevel;
        }
        useCurrentBack();
    }

    private void InitializaBackDay() {
        if (InitGame.Instance.loadedBackOfLevelDayName != gameObject.name) {
            Debug.Log("need to load back day");
            InitGame.Instance.loadedTextureBackOfLevelDay = textureTemp;
            if (Application.platform == RuntimePlatform.Android) {
                StartCoroutine(LoadAndroidTexture());
                return;
            } else {
                var fileData = File.ReadAllBytes(pathToPicBack);
                textureTemp.LoadImage(fileData);
            }
        } else {
            Destroy(textureTemp);
            textureTemp = InitGame.Instance.loadedTextureBackOfLevelDay;
        }
        useCurrentBack();
    }

    private IEnumerator LoadAndroidTexture() {
        WWW www = new WWW(pathToPicBack);
        yield return www;
        www.LoadImageIntoTexture(textureTemp);
        www.Dispose();
        useCurrentBack();
    }

    private void useCurrentBack() {
        GetComponent<SpriteRenderer>().sprite = Sprite.Create(textureTemp, new Rect(0, 0, textureTemp.width, textureTemp.height), new Vector2(0.5f, 0.5f));
    }
}
