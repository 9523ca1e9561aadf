/*
 * Shows tutorial hands one at a time. Start hides every hand and shows the first one. Each hand
 * reports back through one of the two public actions, which move the index on and schedule the
 * next hand after delayBetweenHands seconds. Once the index passes the last hand, nothing more is
 * shown.
 */
using UnityEngine;

public class HandsTutorialController : MonoBehaviour
{
    public TutorialHandController[] _hands;
    private int _currentHand = 0;

    public float delayBetweenHands = 3.0f;


    void Start()
    {
        for (int i = 0; i < _hands.Length; i++)
        {
            _hands[i].gameObject.SetActive(false);
        }

        _ShowCurrentHand();
    }

    void _ShowCurrentHand()
    {
        // Start assumes the array holds at least one hand.
        TutorialHandController h = _hands[_currentHand];
        h.gameObject.SetActive(true);
        h.InitHand(this);
    }

    //---------------------------------------------------------------
    //--- Actions
    //---------------------------------------------------------------
    public void EliminatorHandExposed()
    {
        _currentHand++;
        if (_currentHand >= _hands.Length)
            return;

        Invoke("_ShowCurrentHand", delayBetweenHands);
    }

    public void CurrentHandExposed(Vector3 __pos, Vector3 __posVisual)
    {
        // Without a level controller, the tap neither shoots nor advances the tutorial.
        if (!LevelController.levelController)
            return;

        LevelController.levelController.ShootFromHandTap(__pos, __posVisual);
        _currentHand++;
        if (_currentHand >= _hands.Length)
            return;

        Invoke("_ShowCurrentHand", delayBetweenHands);
    }
}
