/*
 * A collectible bomb bonus that loops an idle animation and, if disappearing is set, starts fading
 * after a delay and then vanishes with an effect. A collider tagged Monster entering its trigger
 * collects it instead: bombs are added to the level, the fade is cancelled, a collect animation
 * plays and a "+N" label appears. isExposed is shared by both paths, so whichever comes first wins
 * and the other does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BonusController : MovieClipBase {

    public int bombsToAdd = 1;

    public bool disappearing;
    public float triggerRadius;
    public float delayBeforeStartDisappearing;
    public float speedOfDisappearing;
    private CircleCollider2D bonusTrigger;
    public string loopAnimationName = "loop";
    public string getAnimationName = "get";
    private SpriteRenderer _firstAnimationChild;
    private bool isExposed;
    public CollectedBombDisappearingEffect bombDisappearingEffect;
    public BombsLabelAfterBonusCollectScript bombsCanvas;

    public AudioSource bonusAS;
    public AudioClip disappearClip;

    void Start () {
        InitExplosionsPoints();
        InitMovieClipBase();

        bonusTrigger = GetComponent<CircleCollider2D>();
        bonusTrigger.radius = triggerRadius;

        _animation.PlayAnimation(loopAnimationName,null,false,true, delay: delayBetweenFrames);

        if (disappearing)
            Invoke("StartDisappearing", delayBeforeStartDisappearing);
    }

    void StartDisappearing()
    {
        // Alpha handling in the animation is switched off before the manual fade, and switched
        // back on in BonusGettingAnimation.
        _animation.UseAlphaChangingInAnimation(false);
        _firstAnimationChild = GetMainChild().GetChild(0).GetComponent<SpriteRenderer>();
        StartCoroutine(_DownAlpha());
    }

    IEnumerator _DownAlpha()
    {
        // Every child fades, but only the first child's alpha ends the loop; with
        // speedOfDisappearing 0.05 that is 20 steps of 0.05 s, about one second.
        while (_firstAnimationChild.color.a > 0)
        {
            int _childCount = GetMainChild().childCount;
            for (int _i = 0; _i < _childCount; _i++)
            {
                SpriteRenderer _renderer = GetMainChild().GetChild(_i).GetComponent<SpriteRenderer>();
                Color _color = _renderer.color;
                _color.a -= speedOfDisappearing;
                _renderer.color = _color;
            }
            yield return new WaitForSeconds(0.05f);
        }
        ExposeBonus();
    }

    private void ExposeBonus()
    {
        if (isExposed)
            return;
        isExposed = true;
        bonusAS.clip = disappearClip;
        bonusAS.Play();
        bombDisappearingEffect.Effect(DestroyBonus);
    }

    private void DestroyBonus()
    {
        Destroy(gameObject);
    }

    private void FullDestroyBonus()
    {
        Destroy(gameObject);
    }

    void OnTriggerEnter2D(Collider2D pCollider)
    {
        if(pCollider.tag == "Monster")
            GetBonus();
    }

    public void GetBonus()
    {
        if (isExposed || !LevelController.levelController)
            return;
        Debug.Log("got bonus!");
        Destroy(bonusTrigger);
        isExposed = true;
        LevelController.levelController.CollectEliminatorBomb(bombsToAdd);
        CancelInvoke("StartDisappearing");
        StopAllCoroutines();
        // bonusAS still has its original clip here, because ExposeBonus, which swaps in
        // disappearClip, sets isExposed and so cannot have run before this point.
        bonusAS.Play();
        BonusGettingAnimation();
    }

    private void BonusGettingAnimation()
    {
        _animation.UseAlphaChangingInAnimation(true);
        // Colors are reset to white so a bonus collected mid-fade shows fully again.
        for (int i = GetMainChild().childCount, j = 0; j < i; j++)
        {
            SpriteRenderer _renderer = GetMainChild().GetChild(j).GetComponent<SpriteRenderer>();
            _renderer.color = Color.white;
        }
        _animation.PlayAnimation(getAnimationName, null,false, false, delay: delayBetweenFrames, action: ShowBombLabel, startTrigger : 24);
    }

    private void ShowBombLabel()
    {
        bombsCanvas.Init(bombsToAdd);
        Invoke("FullDestroyBonus", 12f);
    }
}
