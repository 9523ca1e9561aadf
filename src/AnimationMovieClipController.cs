using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Plays frame animations from AnimationsStorage by placing, scaling, rotating and showing each
/// child sprite per frame. Each child's name must parse as a short and match a part's _name in the
/// data.
/// </summary>
public class AnimationMovieClipController : MonoBehaviour {
    public int spriteOrderForAnimation;

    FrameData[] animationFrameArray;
    ChildData[] animationChildDataArray;
    private bool inited;
    Dictionary<string, SequenceData> sequenceArray;

    Action actionToPlayAfterEnd;
    Action actionToPlayAfterFrame;
    Action actionToPlayAfterAnotherFrame;
    Action actionForEndCycle;

	public bool isPlaying { get; set; }

    int frameCounter;
    int animationLenght;
    int timesToPlay;
    int frameNumberAction;
    int frameNumberAnotherAction;
    bool isActionFrameExecuted;
    bool isAnotherActionFrameExecuted;
    bool animationIsInfinite;
    bool shouldBackToFirstFrame;
    bool useAlphaChanging = true;

    void Start() {
        Init();
    }

    /// <summary>
    /// Runs once unless force is true. pOrder applies only when no sorting order was set in the
    /// Inspector, because zero is treated as unset.
    /// </summary>
    public void Init(int pOrder = 0, bool force = false) {
        if (inited && !force) {
            return;
        }
        inited = true;
        if (spriteOrderForAnimation == 0) {
            spriteOrderForAnimation = pOrder;
        }

        // Must come before the sequence lookup below, since the clip is keyed by this transform's
        // name.
        AnimationsStorage.InitAnimations(transform.name);

        animationChildDataArray = new ChildData[transform.childCount];
        sequenceArray = AnimationsStorage.getMovieClips()[transform.name]._sequences;

        int i;
        Transform __item;
        SpriteRenderer renderer;
        ReattachSpriteForObject reattach;
        for (i = 0; i < transform.childCount; i++) {
            __item = transform.GetChild(i);
            reattach = __item.GetComponent<ReattachSpriteForObject>();
            reattach.Init();
            renderer = reattach.sr;
            // Every child needs a ReattachSpriteForObject with a sprite. Parts whose sprite name
            // ends in "_bloodPart" take the game's blood color, and others are white.
            animationChildDataArray[i] = new ChildData(

                Convert.ToInt16(__item.name),
                __item,
                renderer,
                renderer.sprite.name.EndsWith("_bloodPart") ? GameManager.Instance.bloodColor : Color.white

            );
        }
    }

    /// <summary>
    /// times counts full cycles and is ignored when __infinite is true. Frame callbacks fire once
    /// per play, as soon as the counter reaches their frame number.
    /// </summary>
    public void PlayAnimation(
        string pName,
        Action __actionAfter,
        bool __isNeedFirstFrameBack = false,
        bool __infinite = false,
        int times = 1,
        float delay = 0.03f,
        int startTrigger = 0,
        Action action = null,
        int __frameForSecondAction = 0,
        Action __secondActionFrame = null,
        Action pActionStartCycle = null)
    {

        timesToPlay = times;
        animationIsInfinite = __infinite;
        actionToPlayAfterEnd = __actionAfter;
        shouldBackToFirstFrame = __isNeedFirstFrameBack;

        frameNumberAction = startTrigger;
        actionToPlayAfterFrame = action;

        frameNumberAnotherAction = __frameForSecondAction;
        actionToPlayAfterAnotherFrame = __secondActionFrame;
        actionForEndCycle = pActionStartCycle;

        // The cycle callback also fires once before the first frame, so it runs at the start of
        // every cycle.
        if (actionForEndCycle != null) {
            actionForEndCycle();
        }

        isPlaying = true;
        isActionFrameExecuted = false;
        isAnotherActionFrameExecuted = false;

        frameCounter = 0;

        animationFrameArray = sequenceArray[pName]._frames;
        animationLenght = animationFrameArray.Length;

        // Delay 0 shows the first frame at once. A play still running is cancelled first, so only
        // one repeating invoke advances the frames.
        CancelInvoke("_PlayCurrentFrame");
        InvokeRepeating("_PlayCurrentFrame", 0, delay);
    }

    public void ChangeDelayBetweenFrames(float pNewDelay) {
        // Restarting at delay 0 shows the current frame immediately rather than after the new
        // delay. An animation that has ended or been stopped stays stopped.
        CancelInvoke("_PlayCurrentFrame");
        if (isPlaying) {
            InvokeRepeating("_PlayCurrentFrame", 0, pNewDelay);
        }
    }

    public void StopAnimation() {
        CancelInvoke("_PlayCurrentFrame");
        isPlaying = false;
        if (shouldBackToFirstFrame) {
            SetConcreteFrame("first", 0);
        }
    }

    void _PlayCurrentFrame() {
        // Frames are skipped while the object is inactive, but the invoke keeps running.
        if (!gameObject.activeSelf) {
            return;
        }
        SetCurrentFrame();
        // The counter advances after drawing, so it equals the number of frames already shown.
        // With startTrigger 3, the action runs once the third frame has been drawn.
        frameCounter++;

        if (!isActionFrameExecuted && actionToPlayAfterFrame != null
            && frameCounter >= frameNumberAction
        ) {
            isActionFrameExecuted = true;
            actionToPlayAfterFrame();
        }

        if (!isAnotherActionFrameExecuted && actionToPlayAfterAnotherFrame != null && frameCounter >= frameNumberAnotherAction) {
            isAnotherActionFrameExecuted = true;
            actionToPlayAfterAnotherFrame();
        }

        // The end comes after the frame actions, so an action on the last frame fires before the
        // play ends or the counter goes back to 0; the executed flags keep each to once a play.
        if (frameCounter >= animationLenght) {
            _EndPlayAnimation();
        }
    }

    void _EndPlayAnimation() {
        // With times 0 and finite play, the count goes to -1 and never equals 0, so the
        // animation loops.
        timesToPlay--;
        if (!animationIsInfinite && timesToPlay == 0) {
            CancelInvoke("_PlayCurrentFrame");
            isPlaying = false;
            // Cleared so a later loop cannot fire it again. The second frame action is not
            // cleared.
            actionToPlayAfterFrame = null;
            if (shouldBackToFirstFrame) {
                shouldBackToFirstFrame = false;
                SetConcreteFrame("first", 0);
            }

            if (actionToPlayAfterEnd != null) {
                actionToPlayAfterEnd();
            }
        } else {
            if (actionForEndCycle != null) {
                actionForEndCycle();
            }
            frameCounter = 0;
        }
    }

    /// <summary>
    /// Draws one frame without playing, and it also replaces the sequence used by later ticks.
    /// </summary>
    public void SetConcreteFrame(string __nameAnimation, int __frameNum = 0) {
        animationFrameArray = sequenceArray[__nameAnimation]._frames;
        frameCounter = __frameNum;
        SetCurrentFrame();
    }

    public int GetFrameCountOfAnimation(string __nameAnimation) {
        return sequenceArray[__nameAnimation]._frames.Length;
    }

    public void UseAlphaChangingInAnimation(bool pUseAlpha) {
        useAlphaChanging = pUseAlpha;
    }

    void SetCurrentFrame() {

        // Children absent from this frame stay hidden, since every renderer is disabled first.
        PartData[] listOfData = animationFrameArray[frameCounter]._parts;
        int i;
        ChildData __item;
        Transform __targetTransform;
        int m;
        PartData tempData;

        for (i = 0; i < animationChildDataArray.Length; i++) {
            __item = animationChildDataArray[i];
            __targetTransform = __item.transform;

            __item.spriteRenderer.enabled = false;

            for (m = 0; m < listOfData.Length; m++) {
                tempData = listOfData[m];
                if (tempData._name == __item.name) {
                    // Parts flagged _s keep their previous transform and only get order and
                    // visibility.
                    if (!tempData._s) {
                        __targetTransform.localPosition = new Vector2(tempData._x, tempData._y);
                        __targetTransform.localScale = new Vector2(tempData._scaleX, tempData._scaleY);
                        // The stored rotation is negated, so it runs clockwise against Unity's
                        // counter-clockwise Z.
                        __targetTransform.localEulerAngles = new Vector3(0, 0, -tempData._rotation);

                        if (useAlphaChanging) {
                            __item.partColor.a = tempData._alpha;
                            __item.spriteRenderer.color = __item.partColor;
                        }
                    }
                    // Part order comes from the part's position in the frame data, so earlier
                    // parts draw underneath.
                    __item.spriteRenderer.sortingOrder = tempData._order + spriteOrderForAnimation;
                    __item.spriteRenderer.enabled = true;

                    break;
                }
            }

        }

    }



}

/// <summary>
/// One child's state in one frame. _s marks a part stored only by name, with no transform.
/// </summary>
public class PartData {
    public short _name;
    public float _x;
    public float _y;
    public float _scaleX;
    public float _scaleY;
    public short _rotation;
    public float _alpha;
    public bool _s;
    public short _order;

}

public class FrameData {
    public PartData[] _parts;
}

public class SequenceData {
    public FrameData[] _frames;
}

public class MovieClipData {
    public Dictionary<string, SequenceData> _sequences;
}
