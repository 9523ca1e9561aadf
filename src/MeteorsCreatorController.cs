/*
 * Spawns meteors on a timer. Each meteor gets a small or big prefab with even odds, a slightly
 * changed scale, one of four speed and frame-delay pairs, and a random start x between the two top
 * points. It then falls to posBottomY along a slant set by degree, while canCreate pauses
 * spawning.
 */
using UnityEngine;

/// <summary>
/// Pairs a meteor's animation frame delay with its flying speed.
/// </summary>
public struct MeteoritTypes{
	public float framesDelay;
	public float speed;

	public MeteoritTypes(float pFramesDelay, float pSpeed)
	{
		framesDelay = pFramesDelay;
		speed = pSpeed;
	}
}

public class MeteorsCreatorController : MonoBehaviour {
    public static MeteorsCreatorController Instance;
    public float frequencyMin = 2;
    public float frequencyMax = 4;
    public float degree = 45;
    public bool canCreate = true;

	public Transform posTopLeft;
	public Transform posTopRight;
	public Transform posBottomY;

	public GameObject smallMeteorPrefab;
	public GameObject bigMeteorPrefab;

    public AudioSource meteoritControllerAS;

	MeteoritTypes[] _meteoritTypes = new MeteoritTypes[]{new MeteoritTypes(0.049f,7), new MeteoritTypes(0.039f,5),new MeteoritTypes(0.035f,6),new MeteoritTypes(0.032f,5.5f)};

    void Start()
    {
        // Set in Start, so Instance is null before any creator has started.
        Instance = this;

        // Low memory (512 MB or less) or a low device slows spawning: the defaults of 2 and 4
        // become 4.4 and 8.8.
        if (SystemInfo.systemMemorySize <= 512 || GameManager.Instance.isLowDevice)
        {
	        frequencyMin *= 2.2f;
	        frequencyMax *= 2.2f;
        }

        // The first meteor comes after frequencyMin seconds and then one every frequencyMax
        // seconds; the interval is not random.
        InvokeRepeating("_CreateMeteorit", frequencyMin, frequencyMax);
        meteoritControllerAS.Play();

        NotificationCenter.getI.addCallback("PAUSE_DECOR_SOUND_NOTIFY", PauseSounds);
    }

    void PauseSounds(object sender)
    {
        if (meteoritControllerAS)
        {
            meteoritControllerAS.Pause();
        }
    }

    void _CreateMeteorit()
    {
        if (!canCreate)
        {
            return;
        }

        GameObject __oneMeteorit;

        if (Random.Range(0f,1f) > 0.5f)
        {
            __oneMeteorit = Instantiate(smallMeteorPrefab);
        }
        else
        {
            __oneMeteorit = Instantiate(bigMeteorPrefab);
        }


        MeteorController __meteorController = __oneMeteorit.GetComponent<MeteorController>();

        Vector3 __randomScale = __oneMeteorit.transform.localScale;
        // The same delta on all three axes keeps the proportions; for example, a scale of 0.05
        // ends between 0.047 and 0.053.
        float   __randomScaleDelta = Random.Range(-0.003f,0.003f);
        
        __randomScale.x += __randomScaleDelta;
        __randomScale.y += __randomScaleDelta;
        __randomScale.z += __randomScaleDelta;
        
        __oneMeteorit.transform.localScale = __randomScale;

        MeteoritTypes __randomMeteoritType = _meteoritTypes[Random.Range(0,_meteoritTypes.Length)];

        float __startX = Random.Range(posTopLeft.position.x, posTopRight.position.x);
        // Meteors move left as they fall when the tangent is positive.
        float __endX =  __startX - (posTopLeft.position.y - posBottomY.position.y) * Mathf.Tan(degree * Mathf.Deg2Rad) ;

        __meteorController.InitMeteorit(__randomMeteoritType.speed, __randomMeteoritType.framesDelay ,new Vector3(__startX, posTopLeft.position.y, 0), new Vector3(__endX,posBottomY.position.y, 0));
    }
    /// <summary>
    /// Unregisters the callback added in Start.
    /// </summary>
    void OnDestroy()
    {
        NotificationCenter.getI.removeCallback("PAUSE_DECOR_SOUND_NOTIFY", PauseSounds);
    }
}
