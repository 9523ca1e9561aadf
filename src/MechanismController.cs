/*
 * When a monster enters, plays the kill animation and, 0.05 seconds later, spawns a bulk effect at
 * the bulkPoint child with a random bulk sound plus the saw and bones sounds. It may also set the
 * level's propertyCP, and it then tells the monster.
 */
using UnityEngine;

public class MechanismController : MovieClipBase {
	public GameObject bulkPrefab;

    public AudioSource bulkAS;
    public AudioSource sawAS;
    public AudioSource exitBonesAS;

    public AudioClip[] bulkAudioClips;
	
	int _needPlayTimes;
	Vector3 _bulkPosition;
    bool _killAnimationIsPlaying;

	void Start () {
        InitMovieClipBase(0, false);
		// Cached once, so moving bulkPoint later does not change where bulks spawn.
		_bulkPosition = transform.Find("bulkPoint").position;
	}

	public void MonstrInMeahcnism(MonstrController __monstr)
    {
        if (!LevelController.levelController)
		{
			return;
		}

        _killAnimationIsPlaying = true;
        _KillAnimation();
		Invoke("_Bulk",0.05f);
		
        if (Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.actionObjectCPTrue))
		{
            LevelController.levelController.propertyCP = true;
		}

        // Checked after the true case, so an object listed in both arrays leaves propertyCP false.
        if (Utils.IsArrayContainsGameObject(gameObject, LevelController.levelController.actionObjectCPFalse))
		{
            LevelController.levelController.propertyCP = false;
		}

		__monstr.MonstrInMechanism();
	}

	void _Bulk()
	{
		GameObject __bulk = Instantiate(bulkPrefab);
		__bulk.transform.position = _bulkPosition;
        __bulk.GetComponent<MechanismBulkController>().Init();

        // Any clip index can be picked; the array needs at least one clip.
        bulkAS.clip = bulkAudioClips[Random.Range(0, bulkAudioClips.Length)];
        bulkAS.Play();
        sawAS.Play();
        exitBonesAS.Play();
	}

	void _KillAnimation()
    {
        _animation.StopAnimation();
        _animation.PlayAnimation("onlyOneAnimation", _StopKilling, true, false, 1, delayBetweenFrames);
    }

    void _StopKilling()
    {
        _killAnimationIsPlaying = false;
    }
}
