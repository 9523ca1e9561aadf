/*
 * Inspector-set sprites for a room's opened, closed and completed looks.
 */
using UnityEngine;

public class RoomPictureHolder : MonoBehaviour {
	public Sprite openedSprite;
	public Sprite closedSprite;
	public Sprite completedSprite;
}
