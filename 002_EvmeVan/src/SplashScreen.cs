/*
 * Plays the splash sequence: it shifts this object by the camera's vertical offset, stops the
 * music and fades in from black, then after half a second a coroutine connects the save system,
 * waits out login and any cloud data query, and loads the main menu.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour {

	// Use this for initialization
	void Start () {
        gameObject.transform.position += new Vector3(0, GameSystem.CameraYMovement, 0);
        MonoSingleton<AudioManager>.Instance.StopBGM(true, 0.6f);
        MonoSingleton<PopUpManager>.Instance.setMaskBlackIn();
        MonoSingleton<PopUpManager>.Instance.startMaskFadeOutScreen(0.5f);

        // The 0.5 second delay equals the fade duration just started.
        Invoke("onSplashStay", 0.5f);
	}

    void onSplashStay()
    {
        StartCoroutine(waitGPlayLogined());
    }

    IEnumerator waitGPlayLogined()
    {
        yield return new WaitForSeconds(0.3f);

        PlayerSaveSystem.getInstance().setConnect();

        yield return new WaitForSeconds(0.5f);
        while (GameAgent.Instance.isLoggingIn())
        {
            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForEndOfFrame();

        // Without cloud save, data loads from local prefs at once; otherwise the loop below polls
        // every half second, with no time limit, until m_dataQuery is set.
        if (!PlayerSaveSystem.getInstance().m_isCloudSaveOn)
        {
            PlayerSystem.getInstance().loadDataFromPrefs();
            yield return new WaitForSeconds(1.0f);
            onSplashDone();
        }
        else
        {
            while (!PlayerSaveSystem.getInstance().m_dataQuery)
            {
                yield return new WaitForSeconds(0.5f);
            }
            yield return new WaitForSeconds(1.0f);
            onSplashDone();
        }

    }

    void onSplashDone()
    {
        GameSystem.changeScene(GlobalDefination.Scene.MAIN_MENU, 0.5f, 0.5f);
    }
}
