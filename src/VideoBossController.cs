/*
 * Plays a boss video chosen by the static currentBoss, then returns to the "_roomSelector" scene.
 * Awake builds the file name, wires OnReady to PlayVideo and OnEnd to StopVideo, and loads it. The
 * skip button, the Escape key and the clip's end all leave through StopVideo.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoBossController : MonoBehaviour {

    /// <summary>
    /// Static, so its value persists across scene loads; for example, 2 loads "boss_2.mp4".
    /// </summary>
    public static int currentBoss = 0;
    /// <summary>
    /// When true, StopVideo skips restarting the menu music.
    /// </summary>
    public static bool fromLevel = false;

    public Image frame;
    public Canvas canvas;

    public MediaPlayerCtrl movieObject;

    private bool escaping = false;

    private bool audioMuted = false;

    void Awake ()
    {
        GameManager gameManager = GameManager.Instance;
        canvas.worldCamera = Camera.main;

        movieObject.m_strFileName = "boss_" + VideoBossController.currentBoss + ".mp4";
        movieObject.OnReady = PlayVideo;
        movieObject.OnEnd = StopVideo;
        movieObject.Load (movieObject.m_strFileName);
    }

    void Start ()
    {
        
    }
    
    public void PlayVideo()
    {        
        movieObject.Play ();
        // GetInt returns 0 for a missing key, so unset settings count as off and the video is
        // muted.
        if (PlayerPrefs.GetInt ("SOUND_SETTING_KEY") != 1 && PlayerPrefs.GetInt ("MUSIC_SETTING_KEY") != 1) {
            movieObject.SetVolume (0); 
        }
    }

    public void StopVideoButtonPress() {
        InitGame.Instance.PlayUISound (UISoundType.ButtonClick);
        movieObject.Stop ();
        StopVideo ();

    }

    public void StopVideo()
    {
        // escaping keeps a second stop (the button, Escape or the clip's end) from starting the
        // scene load again.
        if (escaping) {
            return;
        }
        escaping = true;
        if(!fromLevel) {
            InitGame.Instance.PlayMenuMusicAfterPause (0.1f);
        }
        InitGame.Instance.FadeInFadeOutAndLoadScene ("_roomSelector");
    }

    void MuteAudioInVideo() {

        if (PlayerPrefs.GetInt ("SOUND_SETTING_KEY") != 1 && PlayerPrefs.GetInt ("MUSIC_SETTING_KEY") != 1) {
            (movieObject.gameObject.GetComponent<AudioSource>()).volume = 0;
            movieObject.SetVolume (0);
        }


    }

    // Update is called once per frame
    void Update () {

        // escaping, set by StopVideo, keeps repeated Escape presses from starting the scene load
        // again.
        if(Input.GetKeyDown(KeyCode.Escape) && !escaping) {
            InitGame.Instance.PlayUISound (UISoundType.ButtonClick);  
            StopVideo ();
        }

        // Retried each frame until the player object has an AudioSource; audioMuted is set even
        // when the settings leave sound on, so the check runs only once.
        if (!audioMuted && movieObject && movieObject.gameObject.GetComponent<AudioSource> () != null) {
            MuteAudioInVideo ();
            audioMuted = true;
        }
	}

}
