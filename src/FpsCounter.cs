/*
 * Counts frames in roughly one-second windows of level time and draws the last window's count as a
 * bold yellow label.
 */
using UnityEngine;

public class FpsCounter : MonoBehaviour
{
    private float timeA;
    private int fps;
    private int lastFPS;
    GUIStyle textStyle = new GUIStyle();

    void OnGUI()
    {
        GUI.Label(new Rect(305, 5, 5, 5), "" + lastFPS, textStyle);
    }

    void Awake()
    {
        timeA = Time.timeSinceLevelLoad;
        // set the text style
        textStyle.fontStyle = FontStyle.Bold;
        textStyle.normal.textColor = Color.yellow;
    }

    void Update()
    {
        if (Time.timeSinceLevelLoad - timeA <= 1)
        {
            fps++;
        }
        else
        {
            // The +1 adds this closing frame, which skipped the increment: 59 counted frames shows
            // 60.
            lastFPS = fps + 1;
            timeA = Time.timeSinceLevelLoad;
            fps = 0;
        }
    }
}
