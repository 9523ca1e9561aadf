/*
 * At Awake, swaps the renderer's sprite for one that Utils.GetSpriteFromPng builds from a name and
 * size, then scales the object uniformly in x and y.
 */
using UnityEngine;

public class SpriteToSpriteRendererPngLoader : MonoBehaviour
{
	public string nameObject;
	public SpriteRenderer spriteRendered;
	public float scale = 1.65f;
	public int width = 1024;
	public int height = 1024;
	// Use this for initialization
	void Awake ()
	{
		if(spriteRendered==null)
			spriteRendered = GetComponent<SpriteRenderer>();
		// An empty name falls back to the current sprite's name, so a sprite must already be
		// assigned.
		if(nameObject.Length==0)
		{
			nameObject = spriteRendered.sprite.name;
		}
		spriteRendered.sprite = Utils.GetSpriteFromPng(nameObject,width,height);
		transform.localScale = new Vector3(scale,scale,1);
	}
}
