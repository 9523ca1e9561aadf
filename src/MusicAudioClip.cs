using UnityEngine;

[System.Serializable]
public class MusicAudioClip
{
	public MusicType name;
	public AudioClip audioClip;
}
