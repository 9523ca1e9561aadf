using UnityEngine;

[System.Serializable]
public class UIAudioClip
{
	public UISoundType name;
	public AudioClip audioClip;
}
