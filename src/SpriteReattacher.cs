/*
 * Rebinds sprites on the prefabs under Resources/dirWithPrefabs by matching sprite names to object
 * names. ReattachSprites gathers up to ten numbered sprite sheets into allSprites, then sends
 * every transform of each prefab to ProcessGameObject. ProcessGameObject gives each matched
 * renderer its sprite and records the sprite's name, renderer and group on a
 * ReattachSpriteForObject component. allSprites is filled only by ReattachSprites, so that method
 * must run before any matching.
 */
using UnityEngine;

public class SpriteReattacher : MonoBehaviour
{
    public string spritesTexture;

	public static SpriteReattacher Instance = null;
	 
	Sprite[] allSprites;
	public string dirWithPrefabs = "gameObjects";
	 void Awake()
	 {
			Instance = this;
	 }
	public void ReattachSprites()
	{
		allSprites = new Sprite[]{};
		// Sheets are loaded as spritesTexture plus "-0" through "-9", so "hero" loads "hero-0" to
		// "hero-9"; a sheet that yields no sprites is skipped, which allows gaps in the numbering.
		for(int i = 0;i <10;i ++)
		{
			Sprite[] s = Resources.LoadAll<Sprite>(spritesTexture + "-" + i);
			if(s!=null && s.Length>0)
			{
				// The array grows by copying, so sprites keep their load order, and the searches
				// that stop at the first match prefer earlier sheets.
				Sprite[] copy = new Sprite[allSprites.Length + s.Length];
				allSprites.CopyTo(copy,0);
				s.CopyTo(copy,allSprites.Length);
				allSprites = copy;
			}
		}

		GameObject[] allPrefabs = Resources.LoadAll<GameObject>(dirWithPrefabs);
		
		foreach (GameObject item in allPrefabs)
		{
			// The true argument includes inactive children, and the result also holds the prefab
			// root itself.
			Transform[] children = item.GetComponentsInChildren<Transform>(true);
			foreach (Transform c in children)
			{
				ProcessGameObject(c.gameObject,item);
			}
		}
	}
	/**
	 * Получает название группы для спрайта по имени спрайта
	 */
	string GetNameGroupSprite(string n)
	{
		// The group is the text before the first underscore, so "enemy_staticMovieClip" gives
		// "enemy"; every name matched in this class contains an underscore.
		int ind = n.IndexOf('_');
		return n.Substring(0,ind);
	}
	void ProcessGameObject(GameObject pGameObject,GameObject mainPrefab)
	{
		SpriteRenderer sr = pGameObject.GetComponent<SpriteRenderer>();
		if(sr)
		{
			foreach (Sprite s in allSprites)
			{
				// The first sprite named after the object plus "_staticMovieClip", with or without
				// "_bloodPart", is taken, and the search stops there.
				if(s.name == pGameObject.name + "_staticMovieClip" ||
					s.name == pGameObject.name + "_staticMovieClip_bloodPart")
				{
					sr.sprite = s;

					ReattachSpriteForObject re = pGameObject.GetComponent<ReattachSpriteForObject>();
					if(re==null)
					{
						re = pGameObject.gameObject.AddComponent<ReattachSpriteForObject>();
					}
					// The existing component is reused if present, so running this again updates
					// it rather than adding a second one.
					re.nameSprite = s.name;
					re.sr = sr;
					re.nameGroup = GetNameGroupSprite(s.name);
					break;
				}
			}
		}
		if(pGameObject.GetComponent<AnimationMovieClipController>() != null)
		{
			int nc = pGameObject.transform.childCount;
			for(int i = 0;i <nc;i ++)
			{
				Transform t = pGameObject.transform.GetChild(i);
				SpriteRenderer srenderer = t.GetComponent<SpriteRenderer>();
				// A child without a SpriteRenderer is no sprite part and is skipped.
				if(!srenderer) continue;
				// Animation parts are matched as parent_child, so child "leg" under "wolf" takes
				// "wolf_leg" or "wolf_leg_bloodPart"; with no break, the last match in allSprites
				// wins.
				string nameSprite = pGameObject.name +"_" +t.name;
				foreach (Sprite s in allSprites)
				{
					if(s.name == nameSprite ||
						s.name == nameSprite + "_bloodPart")
					{
						srenderer.sprite = s;
						
						ReattachSpriteForObject re = t.GetComponent<ReattachSpriteForObject>();
						if(re==null)
						{
							re = t.gameObject.AddComponent<ReattachSpriteForObject>();
						}
						re.nameSprite = s.name;
						re.sr = srenderer;
						re.nameGroup = GetNameGroupSprite(s.name);
					}
				}
				// This checks the renderer's current sprite, so a part that already had a sprite
				// is not logged even when no match was found.
				if(srenderer.sprite==null)
				{
					Debug.Log("Not filled sprite for animation: " + pGameObject.name + " part: " + nameSprite);
				}
			}
		}
		else if(pGameObject.GetComponent<StaticMovieClip>() != null)
		{
			int nc = pGameObject.transform.childCount;
			for(int i = 0;i <nc;i ++)
			{
				Transform t = pGameObject.transform.GetChild(i);
				// Only children whose name appears within the parent's name are handled, such as
				// "door" under "door_big", and each is matched to child name plus
				// "_staticMovieClip".
				if(pGameObject.name.Contains(t.name))
				{
					SpriteRenderer srenderer = t.GetComponent<SpriteRenderer>();
					if(srenderer)
					{
						foreach (Sprite s in allSprites)
						{
							if(s.name == t.name + "_staticMovieClip")
							{
								srenderer.sprite = s;
								
								ReattachSpriteForObject re = t.GetComponent<ReattachSpriteForObject>();
								if(re==null)
								{
									re = t.gameObject.AddComponent<ReattachSpriteForObject>();
								}
								re.nameSprite = s.name;
								re.sr = srenderer;
								re.nameGroup = GetNameGroupSprite(s.name);
								break;
							}
						}
						if(srenderer.sprite==null)
						{
							Debug.Log("Not filled sprite for static: " + pGameObject.name);
						}
					}
				}
			}
		}
	}
}
