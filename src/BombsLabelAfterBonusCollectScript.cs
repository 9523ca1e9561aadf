/*
 * A floating "+N" label that, once Init is called, rises and fades every 0.02 s and then destroys
 * its parent object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BombsLabelAfterBonusCollectScript : MonoBehaviour {

    public Text bombsText;
    private float speedOfRaising;

	void Start () {
        bombsText.enabled = false;
        speedOfRaising = Random.Range(0.15f, 0.33f);
	}

    public void Init(int pBombs)
    {
        bombsText.text = "+" + pBombs;
        bombsText.enabled = true;
        StartCoroutine(DownAlpha());
    }

    IEnumerator DownAlpha()
    {
        while (bombsText.color.a > 0)
        {
            Vector3 _pos = bombsText.rectTransform.localPosition;
            _pos.y += speedOfRaising;
            bombsText.rectTransform.localPosition = _pos;
            Color _col = bombsText.color;
            // From full opacity, 0.018 per step takes 56 steps, at least about 1.1 s, before the
            // loop ends.
            _col.a -= 0.018f;
            bombsText.color = _col;
            yield return new WaitForSeconds(0.02f);
        }
        Destroy(gameObject.transform.parent.gameObject);
    }

}
