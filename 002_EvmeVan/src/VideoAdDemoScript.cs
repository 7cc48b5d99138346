using UnityEngine;

/// <summary>
/// Script that shows how to use the Video Ad Agent.
/// </summary>
public class VideoAdDemoScript : MonoBehaviour {

    private const string ACAPPID = "YOUR_APP_ID";
    private const string ACZONEID = "YOUR_ZONE_ID";
    private const string UNITYADSID = "YOUR_UNITY_ADS_ID";

    protected string m_msg = string.Empty;
	// Use this for initialization
	void Start () {
        // Start only creates the agent; Initialize runs later from the Init button.
        VideoAdAgent.createInstanceIfNeed();
    }
	
    void Init()
    {
        //Initialize the Video Ad Agent
        try {
            VideoAdAgent.Instance.Initialize("1.0");
        }
        catch (System.Exception ex) {
            // Exceptions from Initialize are caught here so they show in the label instead of
            // escaping from the OnGUI button handler.
            m_msg = "error Happens : " + ex.Message;
        }
        
    }

    void OnGUI() {
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
        // With the matching FlexibleSpace at the end, this centres the buttons vertically.
        GUILayout.FlexibleSpace();

        GUILayout.Label(m_msg);

        // Initialize Video Ad.
        if (GUILayout.Button("Init", GUILayout.Height(40))) {
            Init();
        }
        GUILayout.Space(5);
        // Display V4VC Video Zone 1.
        if (GUILayout.Button("Play V4VC Video Zone 1", GUILayout.Height(40))) {
            // A false return means no ad is shown, and the label says so. Otherwise the callback
            // later overwrites the message.
            if (VideoAdAgent.Instance.ShowVideoAds("TestZone1", onVideoAdsCallback) == false) {
                m_msg = "No Video Ads";
            }
        }

        GUILayout.Space(5);

        // Display V4VC Video Zone 2.
        if (GUILayout.Button("Play V4VC Video Zone 2", GUILayout.Height(40))) {
            if (VideoAdAgent.Instance.ShowVideoAds("TestZone2", onVideoAdsCallback) == false) {
                m_msg = "No Video Ads";
            }
        }

        GUILayout.Space(5);

        // Quit application.
        if (GUILayout.Button("Quit", GUILayout.Height(40))) {
            Application.Quit();
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }
    // Display result to UI.
    private void onVideoAdsCallback(bool success)
    {
        if (success)
        {
            m_msg = "Video SUCCESS!";
        }
        else
        {
            m_msg = "Video FAILED!";
        }
    }
}
