using UnityEngine;

public class ChildData
{
	public short name;
	public Transform transform;
	public SpriteRenderer spriteRenderer;
	public Color partColor;

	public ChildData(short pName, Transform pTransform, SpriteRenderer pSpriteRenderer, Color pPartColor)
	{
		name = pName;
		transform = pTransform;
		spriteRenderer = pSpriteRenderer;
		partColor = pPartColor;
	}
}
