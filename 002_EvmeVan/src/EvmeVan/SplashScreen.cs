/*
 * Plays the splash sequence and then waits for loading before opening the main menu. Start lays
 * out the scene, stops the music, fades out the black mask and tweens the logo in. When the logo's
 * scale tween completes, it calls onSplashStay, which starts a coroutine that waits for login and
 * then for player data. Once both are done, onSplashDone requests achievements and changes to the
 * main menu scene.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections;

namespace EvmeVan
{
	public class SplashScreen : MonoBehaviour
	{	
		public SpriteRenderer m_logoSprite;	
		public TextMesh m_versionText;
		
        void Start()
        {
            // Repositioning according to y-axis movement
            gameObject.transform.position += new Vector3(0f, GameSystem.CameraYMovement, 0f);            

            m_versionText.text = string.Format(StringTable.getString(127), GameSystem.getInstance().m_versionName);            
            // Places the version text 5 units in from the right edge and 5 units above the bottom
            // edge of the view, with the bottom shifted by CameraYMovement; e.g. with aspect 1.5
            // and orthographicSize 320, x = 480 - 5 = 475.
            m_versionText.transform.position = new Vector3(Camera.main.aspect * Camera.main.orthographicSize - 5f, 
                                                        -Camera.main.orthographicSize + GameSystem.CameraYMovement + 5f, 
                                                        -(90f + 0.01f)); 
            
            // Stop BGM
            MonoSingleton<AudioManager>.Instance.StopBGM(true, 0.6f);

            // Reset all popups and setup black foreground
            MonoSingleton<PopUpManager>.Instance.setMaskBlackIn();
            MonoSingleton<PopUpManager>.Instance.startMaskFadeOutScreen(0.5f);

            // Show logo
            HOTween.From(m_logoSprite.material, 0.9f, new TweenParms().Prop("color", new Color(0f, 0f, 0f, 0f)));
            // From tweens run from the given value to the current one, so the logo grows from half
            // scale after a 0.4 s delay; onSplashStay fires only once it lands.
            HOTween.From(m_logoSprite.transform, 0.5f, new TweenParms().Prop("localScale", Vector3.one * 0.5f).OnComplete(onSplashStay).Delay(0.4f).Ease(EaseType.EaseOutElastic));
        }

        void onSplashStay()
        {
            StartCoroutine(waitLoadingDone());
        }

        IEnumerator waitLoadingDone()
        {
            Handheld.StartActivityIndicator();
            
            int _waitingCount = 0;
            // At most 30 checks 0.5 s apart, so login gets about 15 s before loading continues
            // anyway.
            while (GameAgent.Instance.isLoggingIn() && _waitingCount < 30)
            {
                _waitingCount ++;
                yield return new WaitForSeconds(0.5f);
            }
            
            PlayerSaveSystem.getInstance().getPlayerData();
            // This loop has no cap and waits until m_dataQuery turns true.
            while (!PlayerSaveSystem.getInstance().m_dataQuery)
                yield return new WaitForSeconds(0.5f);

            Handheld.StopActivityIndicator();
            yield return new WaitForSeconds(0.8f);
            
            onSplashDone();
        }

        void onSplashDone()
        {
            GameAgent.Instance.getAchievements();
            GameSystem.changeScene(GlobalDefination.Scene.MAIN_MENU, 0.6f, 0.6f);
        }
    }
}
