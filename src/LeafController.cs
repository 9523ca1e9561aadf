/*
 * Cross-fades two leaf sprites, each taken from the first child of its leaf object. The good
 * sprite starts transparent. Once FADE_MESSAGE_NOTIFY is posted, a per-frame coroutine eases the
 * bad sprite's alpha toward 0 and the good sprite's toward 1.
 */
using UnityEngine;

using System.Collections;

public class LeafController : MonoBehaviour
{
    public GameObject badLeaf;
    public GameObject goodLeaf;
    public float fadeSpeed = 1.5f;

    SpriteRenderer _badLeafSR;
    SpriteRenderer _goodLeafSR;

    void Start()
    {
        _badLeafSR = badLeaf.transform.GetChild(0).GetComponent<SpriteRenderer>();
        _goodLeafSR = goodLeaf.transform.GetChild(0).GetComponent<SpriteRenderer>();

        Color _colorGood = _goodLeafSR.color;
        _colorGood.a = 0;
        _goodLeafSR.color = _colorGood;

        // Adds up to 1.5 to the speed, so separate leaves fade at different rates.
        fadeSpeed += Random.Range(0f, 1.5f);
        
        NotificationCenter.getI.addCallback("FADE_MESSAGE_NOTIFY", _Fade);

    }

    void _Fade(object sender)
    {
        StartCoroutine(_FadeProcess());
    }

    IEnumerator _FadeProcess()
    {
        while (true)
        {
            Color _colorBad = _badLeafSR.color;
            Color _colorGood = _goodLeafSR.color;

            // Each frame moves an alpha a fraction of its remaining distance, so it nears 0 or 1
            // without reaching it.
            _colorBad.a = Mathf.Lerp(_colorBad.a, 0f, Time.deltaTime * fadeSpeed);
            _colorGood.a = Mathf.Lerp(_colorGood.a, 1f, Time.deltaTime * fadeSpeed);

            _badLeafSR.color = _colorBad;
            _goodLeafSR.color = _colorGood;

            yield return new WaitForEndOfFrame();
        }
    }

    void OnDestroy()
    {
        NotificationCenter.getI.removeCallback("FADE_MESSAGE_NOTIFY", _Fade);
    }
}
