/*
 * Offers free gold through social links and a rewarded video. Each social button is a one-time
 * offer: clicking sets its given flag, disables the button and opens the page, and readyThePop
 * disables every button whose flag is already set. A successful video adds a random amount of
 * gold, saves it and shows a small reward pop. Every completed offer calls the optional callback,
 * which is reset whenever the pop-up is readied.
 */
using System;
using UnityEngine;

public class PopUpFreeGold : PopUpBase
{
	public SpriteButtonWithText m_FacebookButton;

	public SpriteButtonWithText m_TwitterButton;

	public SpriteButtonWithText m_YoutubeButton;

	public SpriteButtonWithText m_WatchVideoButton;

	public SpriteButtonWithText m_doneButton;

	protected GlobalDefination.onVoidFunction m_callback;

	public override void readyThePop()
	{
		base.readyThePop();
		m_FacebookButton.setTextStr(StringTable.getString(290).ToUpper());
		m_TwitterButton.setTextStr(StringTable.getString(291).ToUpper());
		m_YoutubeButton.setTextStr(StringTable.getString(292).ToUpper());
		m_WatchVideoButton.setTextStr(StringTable.getString(293).ToUpper());
		if (PlayerSystem.getInstance().getSetting().isFacebookGoldGive())
		{
			m_FacebookButton.setButtonDisabled();
		}
		if (PlayerSystem.getInstance().getSetting().isTwitterGoldGive())
		{
			m_TwitterButton.setButtonDisabled();
		}
		if (PlayerSystem.getInstance().getSetting().isYoutubeGoldGive())
		{
			m_YoutubeButton.setButtonDisabled();
		}
		m_doneButton.setTextStr(StringTable.getString(258));
		// The callback is reset on every readying, so setTheCallback must follow readyThePop.
		m_callback = null;
	}

	public void setTheCallback(GlobalDefination.onVoidFunction _callback)
	{
		m_callback = _callback;
	}

	protected void onFreeGoldFacebookClick()
	{
		if (!m_isAnimating)
		{
			GAAgent.Instance.sendEvent("Extra", "FreeGold", "Facebook", 1L);
			// Setting the flag here keeps this button disabled on every later readyThePop.
			PlayerSystem.getInstance().getSetting().setFacebookGoldGive();
			m_FacebookButton.setButtonDisabled();
			Application.OpenURL("https://www.facebook.com/evmevan");
			callTheCallback();
		}
	}

	protected void onFreeGoldTwitterClick()
	{
		if (!m_isAnimating)
		{
			LogUtil.Log("onFreeGoldTwitterClick");
			GAAgent.Instance.sendEvent("Extra", "FreeGold", "Twitter", 1L);
			PlayerSystem.getInstance().getSetting().setTwitterGoldGive();
			m_TwitterButton.setButtonDisabled();
			Application.OpenURL("https://twitter.com/evmevan");
			callTheCallback();
		}
	}

	protected void onFreeGoldYoutubeClick()
	{
		if (!m_isAnimating)
		{
			LogUtil.Log("onFreeGoldYoutubeClick");
			GAAgent.Instance.sendEvent("Extra", "FreeGold", "Youtube", 1L);
			PlayerSystem.getInstance().getSetting().setYoutubeGoldGive();
			m_YoutubeButton.setButtonDisabled();
			Application.OpenURL("http://www.youtube.com/user/Evmevan");
			callTheCallback();
		}
	}

	protected void onFreeGoldTapjoyClick()
	{
		if (!m_isAnimating)
		{
			// Audio is paused and the watching flag set only when the ad starts; otherwise a
			// dialog is shown and nothing is paused.
			if (GoogleAdsAgent.Instance.showVideoAds(OnVideoPlayed))
			{
				AudioListener.pause = true;
				GameSystem.m_isWatchingVideo = true;
			}
			else
			{
				PluginAgent.Instance.callDialogBox(string.Empty, StringTable.getString(244), StringTable.getString(StringTableKey.OK), null, true);
			}
		}
	}

	private void OnVideoPlayed(bool _success)
	{
		// Audio and the watching flag are restored on both outcomes, but gold and the callback
		// come only on success.
		AudioListener.pause = false;
		GameSystem.m_isWatchingVideo = false;
		if (_success)
		{
			// The int overload of Random.Range excludes the upper bound, so the gold is 100 to 500
			// inclusive.
			int goldAmount = UnityEngine.Random.Range(100, 501);
			LogUtil.Log("On Video Finished: " + goldAmount);
			PlayerSystem.getInstance().getInventory().addItemAmount(ItemID.GOLD, goldAmount);
			PlayerSystem.getInstance().getInventory().Save();
			PlayerSaveSystem.getInstance().Save();
			// Shows the granted amount in the shared reward pop owned by GameSystem.
			GameSystem.getInstance().m_popInPop.setTheContents(ItemID.GOLD, goldAmount);
			GameSystem.getInstance().m_popInPop.startAnimate();
			onVideoDone();
		}
	}

	private void onVideoDone()
	{
		GameSystem.m_isWatchingVideo = false;
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ITEMS_PURCHASED);
		callTheCallback();
	}

	protected void callTheCallback()
	{
		if (m_callback != null)
		{
			m_callback();
		}
	}
}
