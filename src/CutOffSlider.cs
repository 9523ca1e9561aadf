/*
 * Forwards this object's Scrollbar value to the assigned SoftMaskScript's CutOff on every change,
 * so dragging the bar moves the mask cutoff live.
 */
using RandomchaosLtd.SAUIM;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[AddComponentMenu("Scripts/SoftAlphaUIMask/UI/Demo/CutOffSlider")]
public class CutOffSlider : MonoBehaviour {
	[Tooltip("The SoftMaskScript that you want to alter the CutOff value for")]
	public SoftMaskScript SoftMask;
	private Scrollbar sb;


	// Use this for initialization
	void Start() {
		sb = this.GetComponent<Scrollbar>();
		sb.onValueChanged.AddListener((float a) => {
			SoftMask.CutOff = sb.value;
		});
	}
}
