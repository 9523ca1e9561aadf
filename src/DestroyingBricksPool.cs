/*
 * Groups the bricks under this object so they play idle animations together and all break when any
 * one is touched.
 */
using UnityEngine;
using System.Collections;

public class DestroyingBricksPool : MonoBehaviour {
	ArrayList _bricksPool = new ArrayList();


	public AudioSource brickAS;
	// Use this for initialization
	void Start () {
		int totalChildren = transform.childCount;

		// Every child must have a DestroyingBrickController. Children without brickForPool are
		// still listed, so they idle and break with the group, but their own touches break only
		// themselves.
		for (int iter = 0; iter < totalChildren; iter++)
			{
			DestroyingBrickController _script = transform.GetChild(iter).GetComponent<DestroyingBrickController>();

			_script.SetBrickAsPartOfPool(this);

			_bricksPool.Add(_script);
			}


		InvokeRepeating("_PlayIdle", Random.Range (3f, 5f), Random.Range (2f, 4f));
	}


	public void BrickTouched() 
		{
		// Stops the shared idle timer, plays one pool sound, then breaks each brick. Each brick's
		// own Break also plays its own sound when one is set.
		CancelInvoke("_PlayIdle");

		brickAS.Play ();

		foreach (DestroyingBrickController brick in _bricksPool)
			{
			brick.Break();
			}
		
		}

	void _PlayIdle() 
		{
		foreach (DestroyingBrickController brick in _bricksPool)
			{
			brick.IdleAnimation();
			}
		}
}
