/*
 * Every 15 seconds, the first time 12 seconds after Start, a coin flip may spin the saw to 2360
 * degrees over 5.7 seconds with an elastic ease and play its sound. Nothing happens while a menu
 * panel is open.
 */
using UnityEngine;

public class MainMenuSawMovieClip : MonoBehaviour
{
    public AudioSource sawAS;

    public AudioClip saw1;

    float _timeOfRotating;
	
	void Start ()
    {
        Invoke("_StartCycleSaw", 2f);
	}

    void _StartCycleSaw()
    {
        InvokeRepeating("_CycleRotateSaw", 10, 15);
    }

    void _StartRotateSaw()
    {
        if (MainMenuController.uiOverManuPresent)
        {
            return;
        }
        
        _timeOfRotating = 5.7f;

        iTween.RotateTo(gameObject, iTween.Hash("name", "rotateSawTween", "rotation", new Vector3(0, 0, 2360), "islocal", true, "time", _timeOfRotating, "easetype", iTween.EaseType.easeInOutElastic));
        GameManager.Instance.PlaySound(sawAS);
    }

    void _CycleRotateSaw()
    {
        // Random.Range(0, 2) yields 0 or 1, so about half the cycles rotate.
        if (Random.Range(0, 2) == 1)
        {
            _StartRotateSaw();
        }
    }
}
