/*
 * Shows wear by stepping DamagingObject's animation frames. Through Killing, it sharp-kills
 * monsters and monster boxes and breaks glass, choosing the action by the collider's tag.
 */
using UnityEngine;

public class DamagingAndKillingObject : DamagingObject {

	public bool isNotDamaging;

	public bool canBreakGlass = true;



	// Use this for initialization
	void Start () {
		// Animation setup always runs; isNotDamaging skips only the damage-frame setup.
		InitMovieClipBase(0);

		if (!isNotDamaging)
			{
			InitDamagingObject();
			}
	}



	/// <summary>
	/// Tags are checked in order and the first match acts; any other tag is ignored. Glass breaks
	/// only when canBreakGlass is set, with this object passed as the breaker.
	/// </summary>
	public void Killing(Collider2D __collider)
	{
	if(__collider.tag == "Monster")
		{
		__collider.GetComponent<MonstrController>().KillWithSharp();
		return ;
		}

	if(__collider.tag == "MonstersBox")
		{
		__collider.GetComponent<MonsterBoxController>().KillWithSharp();
		return ;
		}

	if(__collider.tag == "Glass")
		{
			if (canBreakGlass) {
				__collider.GetComponent<DestroyingDynamicObjectController> ().InstantBreaking(gameObject);
			}
		return ;
		}	
	}
}
