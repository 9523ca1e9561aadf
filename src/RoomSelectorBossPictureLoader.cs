/*
 * Loads a PNG from StreamingAssets into an Image's sprite. Low devices use a separate folder.
 * Android reads through WWW in a coroutine, and other platforms read the file synchronously. Path,
 * texture and target image live in fields, so a new call before an Android load finishes redirects
 * that load.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public class RoomSelectorBossPictureLoader : MonoBehaviour {
	Texture2D textureTemp;
	string sTempPath;
	Image tempImag;

	public void LoadPicture ( string nameFile, Image image ) {
		tempImag = image;
		string __folder = "/roomSelectorMonsters/";
		float __scale = 0.9f;
		if(GameManager.Instance.isLowDevice) {
			__folder = "/roomSelectorMonstersLow/";
		}
		sTempPath = Application.streamingAssetsPath + __folder + nameFile + ".png";
		gameObject.transform.localScale = new Vector3( __scale, __scale, 1 );
		// Placeholder size; LoadImage and LoadImageIntoTexture resize it to the PNG's dimensions.
		textureTemp = new Texture2D (1024, 1024, TextureFormat.RGBA4444, false);
		if (Application.platform == RuntimePlatform.Android)
		{
			// On Android the StreamingAssets path is inside the package, so File APIs cannot read
			// it and WWW is used.
			StartCoroutine(LoadAndroidTexture( ));
		} else {
			byte[] bytes = File.ReadAllBytes( sTempPath );
			textureTemp.LoadImage(bytes);
			useCurrentBack();
		}
	}
	
	IEnumerator LoadAndroidTexture( ) {
		WWW www = new WWW(sTempPath);
		yield return www;
		www.LoadImageIntoTexture(textureTemp);
		www.Dispose();
		useCurrentBack();
	}
	
	void useCurrentBack() {
		// Covers the whole texture, with a centred pivot and 100 pixels per unit.
		tempImag.sprite = Sprite.Create(textureTemp, new Rect(0.0f, 0.0f, textureTemp.width, textureTemp.height), new Vector2(0.5f, 0.5f), 100);
	}
}
