/*
 * Raises the kolya object and later lowers it, and acts on whatever its trigger touches. A button
 * message starts Rising, which climbs in steps of 0.3, snaps to maxY and schedules
 * _DownAfterPause. After delayBeforeDown seconds, that method starts Downing, which sinks in steps
 * of 0.022 back to minY. Kill receives colliders from a trigger and handles each one by its tag.
 * The sprite starts hidden and is shown after a monster kill.
 */
using System.Collections;

using UnityEngine;


public class KolyaController : MonoBehaviour
{
    public GameObject kolya;
    public SpriteRenderer srKolya;
    public AudioSource audioSourceKolyaUp;
    public AudioSource audioSourceKolyaDown;
    public float minY = -0.5f;
    public float maxY = 0.35f;
    public bool ignoreMonsterDeadDelay = true;
    public float delayBeforeDown = 3f;

    /// <summary>
    /// Starts the object lowered at minY and hides the sprite, already tinted with the game's blood
    /// color.
    /// </summary>
    void Awake()
    {
        Vector3 _pos = kolya.transform.localPosition;
        _pos.y = minY;
        kolya.transform.localPosition = _pos;

        srKolya.color = GameManager.Instance.bloodColor;
        srKolya.enabled = false;
    }

    /// <summary>
    /// Dispatches on the collider's tag, and a collider with any other tag is ignored.
    /// </summary>
    public void Kill(Collider2D __collider)
    {
        if (__collider.tag == "Monster")
        {
            MonstrController r_monst = __collider.GetComponent<MonstrController>();
            // With the flag set, the monster's delayBeforeSharpKill is zeroed before KillWithSharp
            // is called.
            if (ignoreMonsterDeadDelay)
            {
                r_monst.delayBeforeSharpKill = 0;
            }
            r_monst.KillWithSharp();
            srKolya.enabled = true;
        }
        else if (__collider.tag == "MonstersBox")
        {
            __collider.GetComponent<MonsterBoxController>().KillWithSharp();
        }
        else if (__collider.tag == "CannonBall")
        {
            __collider.GetComponent<CannonBallController>().Explode(this.gameObject);   
        }
        else if (__collider.tag == "Glass")
        {
            __collider.GetComponent<DestroyingDynamicObjectController>().InstantBreaking(this.gameObject);
        }
    }

    void ButtonPressedMessage()
    {
        // Returns when no level controller exists, so there is no rise and no sound.
        if (!LevelController.levelController)
        {
            return;
        }

        // Stops a running Downing or Rising, and a descent already scheduled, so a repeat press
        // restarts the rise from the current height.
        StopAllCoroutines();
        CancelInvoke("_DownAfterPause");
        StartCoroutine(Rising());

        if (Utils.IsArrayContainsGameObject(this.gameObject, LevelController.levelController.actionObjectCPTrue))
        {
            LevelController.levelController.propertyCP = true;
        }
        // This check runs after the true list, so an object in both lists leaves propertyCP false.
        if (Utils.IsArrayContainsGameObject(this.gameObject, LevelController.levelController.actionObjectCPFalse))
        {
            LevelController.levelController.propertyCP = false;
        }

        GameManager.Instance.PlaySound(audioSourceKolyaUp);
    }

    IEnumerator Rising()
    {
        // Example with the defaults: from -0.5 the loop runs while y < 0.05, giving -0.2 and then
        // 0.1; 0.1 ends the loop and y snaps to 0.35.
        while (kolya.transform.localPosition.y < maxY - 0.3f)
        {
            Vector3 _pos = kolya.transform.localPosition;
            _pos.y += 0.3f;
            kolya.transform.localPosition = _pos;
            yield return new WaitForSeconds(0.01f);
        }

        Vector3 _pos2 = kolya.transform.localPosition;
        _pos2.y = maxY;
        kolya.transform.localPosition = _pos2;

        // Invoke is separate from coroutines, so a new press cancels this descent on its own.
        Invoke("_DownAfterPause", delayBeforeDown);
    }

    IEnumerator Downing()
    {
        // Each step waits at least 0.01 s. Going from 0.35 to -0.5 takes 39 steps of 0.022, and
        // the last step ends near -0.508, hence the snap below.
        while (kolya.transform.localPosition.y > minY)
        {
            Vector3 _pos = kolya.transform.localPosition;
            _pos.y -= 0.022f;
            kolya.transform.localPosition = _pos;
            yield return new WaitForSeconds(0.01f);
        }

        Vector3 _pos2 = kolya.transform.localPosition;
        _pos2.y = minY;
        kolya.transform.localPosition = _pos2;
    }

    void _DownAfterPause()
    {
        StopAllCoroutines();
        StartCoroutine(Downing());
        GameManager.Instance.PlaySound(audioSourceKolyaDown);
    }
}
