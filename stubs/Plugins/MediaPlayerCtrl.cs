// Stand-in for MediaPlayerCtrl, the video player plug-in's MonoBehaviour: nothing is decoded or shown. OnReady
// is raised at the first Update after Load; OnEnd once two simulated seconds have passed after Play.
using System;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    private const float ClipSeconds = 2f;

    public string m_strFileName;
    public Action OnReady;
    public Action OnEnd;

    private bool loading, playing;
    private float played;

    public void Load(string fileName)
    {
        m_strFileName = fileName;
        loading = true;
        playing = false;
    }

    public void Play()
    {
        playing = true;
        played = 0f;
    }

    public void Stop() { playing = false; }

    public void SetVolume(float volume) { } // nothing is heard

    private void Update()
    {
        if (loading)
        {
            loading = false;
            OnReady?.Invoke();
        }
        if (!playing) return;
        played += Time.unscaledDeltaTime;
        if (played < ClipSeconds) return;
        playing = false;
        OnEnd?.Invoke();
    }
}
