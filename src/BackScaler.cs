/*
 * Shrinks the object to a hundredth of its size when backgrounds need scaling.
 */
using UnityEngine;

public class BackScaler : MonoBehaviour {
    void Start () {
        if (Utils.IsNeedToScaleBackgrounds()) {
            transform.localScale = new Vector3(0.01f, 0.01f, 1f);
        }
    }

}
