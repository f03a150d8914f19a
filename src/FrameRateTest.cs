/*
 * Lets frame pacing be switched at runtime. The OnGUI buttons only set targetFPS and vSyncCount,
 * and Update copies them into Application.targetFrameRate and QualitySettings.vSyncCount whenever
 * they differ from the live values, so each setting is written once per change rather than every
 * frame.
 */
using UnityEngine;

public class FrameRateTest : MonoBehaviour {

    /// <summary>
    /// The values match the integers QualitySettings.vSyncCount takes, so Update casts the enum
    /// straight across.
    /// </summary>
    public enum VSyncCount {
        DoNotSync = 0,
        EveryBlank = 1,
        EverySecondBlank = 2
    }

    public int targetFPS = 60;
    public VSyncCount vSyncCount = VSyncCount.EverySecondBlank;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        if(targetFPS != Application.targetFrameRate) {
            Application.targetFrameRate = targetFPS;
        }

        if((int)vSyncCount != QualitySettings.vSyncCount) {
            QualitySettings.vSyncCount = (int)vSyncCount;
        }
    }

    void OnGUI() {
        if(GUI.Button(new Rect(10, 100, 150, 20), "30 fps")) {
            targetFPS = 30;
        }
        if(GUI.Button(new Rect(10, 130, 150, 20), "60 fps")) {
            targetFPS = 60;
        }

        if(GUI.Button(new Rect(10, 160, 150, 20), "Do Not Syc")) {
            vSyncCount = VSyncCount.DoNotSync;
        }
        if(GUI.Button(new Rect(10, 190, 150, 20), "Every Blank")) {
            vSyncCount = VSyncCount.EveryBlank;
        }
        if(GUI.Button(new Rect(10, 220, 150, 20), "Every Second Blank")) {
            vSyncCount = VSyncCount.EverySecondBlank;
        }
    }
}
