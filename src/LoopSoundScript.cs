/*
 * Plays and stops a looping AudioSource on request, and stops it automatically when
 * LEVEL_COMPLETED_NOTIFY is posted; OnDestroy removes that callback.
 */
using UnityEngine;

public class LoopSoundScript : MonoBehaviour 
{
	public AudioSource audioSourceLoop;
	
	void Start()
	{
		Debug.Log(gameObject.name);
		NotificationCenter.getI.addCallback("LEVEL_COMPLETED_NOTIFY", StopByNotify);
	}
	
	public void StartLoop()
	{
		// With a missing source or clip, the call does nothing.
		if(!audioSourceLoop || !audioSourceLoop.clip) return;
		
		audioSourceLoop.Play();
	}
	
	public void StopLoop()
	{
		if(!audioSourceLoop || !audioSourceLoop.clip) return;
		
		audioSourceLoop.Stop();
	}
	
	void StopByNotify(object sender)
	{
		StopLoop();
	}
	
	void OnDestroy()
	{
		NotificationCenter.getI.removeCallback("LEVEL_COMPLETED_NOTIFY", StopByNotify);
	}
}
