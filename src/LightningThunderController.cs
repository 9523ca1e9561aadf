/*
 * Schedules random lightning. Start collects a LightningController from each child, then after a
 * random delay one child flashes, a random thunder clip plays, and the next flash is scheduled.
 * Scheduling stops for good once no level controller exists or the level is passed.
 */
using UnityEngine;
using System.Collections;

public class LightningThunderController : MonoBehaviour
{
	public AudioSource lightningAS;
	public AudioClip[] audioClips;
	
	public int frequencyMin = 5;
	public int frequencyMax = 14;
	
	private ArrayList _lightningsArray = new ArrayList();

	void Start()
	{
		int count = transform.childCount;
		
		for(int i = 0; i < count; i++)
		{
			_lightningsArray.Add(transform.GetChild(i).GetComponent<LightningController>());
		}
		
		// The integer Random.Range excludes its maximum, so the default delay is 5 to 13 seconds.
		Invoke("_ShowLightning",Random.Range(frequencyMin, frequencyMax));
	}

	void _ShowLightning()
	{
		if(!LevelController.levelController) return;

		if(LevelController.levelController.IsLevelPassed()) return;

		// Every child needs a LightningController; a child without one yields null here.
		LightningController lc = _lightningsArray[Random.Range(0, _lightningsArray.Count)] as LightningController;
		
        lc.StartLightning();
		
		lightningAS.clip = audioClips[Random.Range(0,audioClips.Length)];
		
		GameManager.Instance.PlaySound(lightningAS);
		
		Invoke("_ShowLightning",Random.Range(frequencyMin, frequencyMax));
	}
}
