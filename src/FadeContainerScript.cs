/*
 * Fades the renderers of all direct children together when notifyMessage is posted. Start sets the
 * starting alpha (1 for disappear, 0 for appear) on the first child's SpriteRenderer of each
 * direct child, and collects those renderers. _Fade turns the children on and starts a coroutine.
 * The coroutine moves the first renderer's alpha toward the target and copies that value to all
 * the renderers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class FadeContainerScript : MonoBehaviour
{
    public FadeType fadeType;
    public float fadeSpeed = 1.8f;
    public string notifyMessage = "FADE_MESSAGE_NOTIFY";

    ArrayList _childsSRArray = new ArrayList();
    // Use this for initialization
    void Start ()
    {
        int _childCount = transform.childCount;
        for (int i = 0; i < _childCount; i++)
        {
            Transform _child = transform.GetChild(i);
            // Each direct child needs a first child with a SpriteRenderer, otherwise this line
            // throws.
            SpriteRenderer _sr = _child.GetChild(0).GetComponent<SpriteRenderer>();
            Color __col = _sr.color;
            
            //disappear
            if (fadeType == FadeType.DISAPPEAR)
            {
                __col.a = 1f;
            }
            else // appear
            {
                __col.a = 0;
            }
            _sr.color = __col;
            _childsSRArray.Add(_sr);            
        }
        NotificationCenter.getI.addCallback(notifyMessage, _Fade);
    }

    void _Fade(object sender)
    {
        foreach (SpriteRenderer _sr in _childsSRArray)
        {
            // Activates the direct child that holds the renderer.
            _sr.transform.parent.gameObject.SetActive(true);
        }
        // With no children, no fade starts, which also keeps _FadeProcess from reading an empty
        // list.
        if (_childsSRArray.Count > 0)
            StartCoroutine(_FadeProcess());
    }



    IEnumerator _FadeProcess()
    {        
        while (true)
        {
            SpriteRenderer __srFirstChild = _childsSRArray[0] as SpriteRenderer;
            Color __col = __srFirstChild.color;
            
            bool __contidion = false;
            // The stop test uses the alpha before this frame's step, and the loop ends at 0.01 or
            // 0.99, so the final alpha never reaches exactly 0 or 1. At 60 frames a second with
            // fadeSpeed 1.8, alpha 1 becomes 0.97 after the first frame.
            if (fadeType == FadeType.DISAPPEAR)
            {
                __contidion = (__col.a > 0.01f);
                __col.a = Mathf.Lerp(__col.a, 0, Time.deltaTime * fadeSpeed);
            }
            else // appear
            {
                __contidion = (__col.a < 0.99f);
                __col.a = Mathf.Lerp(__col.a, 1, Time.deltaTime * fadeSpeed);
            }
            if (!__contidion)
                break;
            foreach(SpriteRenderer __sr in _childsSRArray)
            {
                __sr.color = __col;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Turns each direct child on or off, against its current state.
    /// </summary>
    public void SwitchChilds()
    {
        int _childCount = transform.childCount;
        for (int i = 0; i < _childCount; i++)
        {
            Transform _child = transform.GetChild(i);
            _child.gameObject.SetActive(!_child.gameObject.activeSelf);
        }
    }


    void OnDestroy()
    {
        NotificationCenter.getI.removeCallback(notifyMessage, _Fade);
    }
}
