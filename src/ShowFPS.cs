/*
 * Draws the frame rate as a GUI label and sets the target frame rate to 60. Update counts frames;
 * once more than f_UpdateInterval real seconds have passed, it divides the count by the elapsed
 * time, so 30 frames over 0.5 s gives 60.00, then restarts the count.
 */
using UnityEngine;

public class ShowFPS : MonoBehaviour
{
    float f_LastInterval;		//最近刷新时间
    int i_Frames;			//帧数
    float f_Fps;			//帧率
 
    public float f_UpdateInterval = 0.5f;	//默认为0.5s刷新1次
 
    void Start()
    {
        Application.targetFrameRate = 60;
        f_LastInterval = Time.realtimeSinceStartup;
        i_Frames = 0;
    }
    void OnGUI()
    {
        GUIStyle style = new GUIStyle();
        style.fontSize = 30;
        style.normal.textColor = Color.black;
        GUI.Label(new Rect(100, 100, 1000, 1000), "FPS:" + f_Fps.ToString("f2"), style);
    }
    void Update()
    {
        ++i_Frames;
        if (Time.realtimeSinceStartup > f_LastInterval + f_UpdateInterval)
        {
            f_Fps = i_Frames / (Time.realtimeSinceStartup - f_LastInterval);
            i_Frames = 0;
            f_LastInterval = Time.realtimeSinceStartup;
        }
    }
}
