/*
 * Swaps the sprite on a SpriteRenderer or Image for one looked up by name and group in
 * AnimationsStorage. This happens once, in Awake, and is skipped on low devices. FixSprite and the
 * scene-wide helpers rebuild those names from sprites loaded from the atlasSD-0 to atlasSD-9
 * resources, or assign sprites from them by name. CheckAllSceneSprites logs renderers whose sprite
 * name contains "4096" or that have no sprite.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ReattachSpriteForObject : MonoBehaviour {
	public SpriteRenderer sr;
	public Image im;

	public string nameGroup;
	public string nameSprite;

	/// <summary>
	/// Lets Init run before Awake without repeating.
	/// </summary>
	bool inited;

	Sprite[] allSprites;

	void Awake () {
		if(!inited) {
			Init();
		}
	}

	public void Init() {
		inited = true;

		// Low devices keep whatever sprite is already assigned.
		if(!GameManager.Instance.isLowDevice) {
			if(sr != null) {
				sr.sprite = AnimationsStorage.FindInSprites( nameSprite, nameGroup );
				// When both sr and im are set, only sr gets the sprite.
				return;
			}
			
			if(im != null) {	
				im.sprite = AnimationsStorage.FindInSprites( nameSprite, nameGroup );
			}
		}
	}

	/// <summary>
	/// Returns the text before the first underscore, for example "room_door" gives "room". A name
	/// without '_' makes IndexOf return -1, and Substring throws.
	/// </summary>
	string GetNameGroupSprite( string n ) {
		int __indexUnderscore = n.IndexOf('_');
		
		return n.Substring(0, __indexUnderscore);
	}

	public void FixSprite() {
		allSprites = new Sprite[0];
		// Joins the sprites of every non-empty atlasSD-i resource, i from 0 to 9, in index order.
		for(int _i = 0; _i < 10; _i++) {
			Sprite[] __sprites = Resources.LoadAll<Sprite>("atlasSD-" + _i);
			if(__sprites != null && __sprites.Length > 0) {
				Sprite[] __tempJoin = new Sprite[allSprites.Length + __sprites.Length];
				allSprites.CopyTo( __tempJoin, 0 ); 
				__sprites.CopyTo( __tempJoin, allSprites.Length );
				allSprites = __tempJoin;
			}
		}

		// With no stored name, the name is read from the attached components. If both have a
		// sprite, the Image runs second and wins.
		if(nameSprite == null || nameSprite.Length == 0) {
			SpriteRenderer __sr = GetComponent<SpriteRenderer>();
			if(__sr && __sr.sprite) {
				nameSprite = __sr.sprite.name;
				sr = __sr;
			}
			Image __im = GetComponent<Image>();
			if(__im && __im.sprite) {
				nameSprite = __im.sprite.name;
				im = __im;
			}
			
			nameGroup = GetNameGroupSprite( nameSprite );
		} else {
			SpriteRenderer __sr = GetComponent<SpriteRenderer>();
			if(__sr) {
				// FindSprite returns null when no loaded sprite matches, which clears the sprite.
				__sr.sprite = FindSprite(nameSprite);
			}
			Image __im = GetComponent<Image>();
			if(__im) {
				__im.sprite = FindSprite(nameSprite);
			}
			
			nameGroup = GetNameGroupSprite( nameSprite );
		}
	}

	public void FixAllSceneSprites() {
		GameObject[] __go = SceneManager.GetActiveScene().GetRootGameObjects ();
		foreach (var go in __go)
		{
			// Without the includeInactive argument, components on inactive objects are not
			// returned.
			var __reattachersInChildren = go.GetComponentsInChildren<ReattachSpriteForObject>();
			foreach(ReattachSpriteForObject reattacher in __reattachersInChildren)
			{
				reattacher.FixSprite();
			}
		}
	}

	Sprite FindSprite( string name ) {	
		// Linear scan; on duplicate names, the earliest atlas wins.
		foreach(Sprite sprite in allSprites) {
			if(sprite.name == name) 
				return sprite;
		}
		return null;
	}

	public void CheckAllSceneSprites() {
		GameObject[] __go = SceneManager.GetActiveScene().GetRootGameObjects ();
		foreach (var go in __go)
		{
			var __transformsInChildren = go.GetComponentsInChildren<Transform>();
			foreach(Transform child in __transformsInChildren)
			{
				if(child.gameObject.GetComponent<SpriteRenderer>() && child.gameObject.GetComponent<SpriteRenderer>().sprite && child.gameObject.GetComponent<SpriteRenderer>().sprite.name.Contains("4096")) {
					Debug.Log( "some 4096 in: " + child.name);
				}
				if(child.gameObject.GetComponent<SpriteRenderer>() && !child.gameObject.GetComponent<SpriteRenderer>().sprite) {
					Debug.Log( "no sprite: " + child.name);
				}
			}
		}
	}
}
