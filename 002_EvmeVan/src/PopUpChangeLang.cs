/*
 * Language picker pop-up. readyThePop stores the current language as both current and chosen and
 * highlights its button; language buttons move the choice and the highlight. Confirming with no
 * change just closes. Otherwise a screen mask fades in, and a coroutine then switches language,
 * strings and fonts, resets boosts and unloads unused assets. Last it fades the mask out,
 * terminates all pops and returns to the splash scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PopUpChangeLang : PopUpBase {

	LocalizationSystem.Languages chosenLang;
	LocalizationSystem.Languages currentLang;

	//---------- public variables ----------//
	//********** public variables **********//
	public Transform m_highlightObj;
	public TextMesh m_titleText;
	public SpriteButtonWithText m_applyButton;
	public SpriteButtonWithText m_cancelButton;
	public List<SpriteButtonLanguage> m_langButtons;



	//---------- functions ----------//
	//********** pop base **********//
	public override void readyThePop() {
		
		base.readyThePop();
		
		chosenLang = currentLang = LocalizationSystem.getCurrentLanguage();
		
		m_applyButton.setTextStr(StringTable.getString(262).ToUpper());
		m_cancelButton.setTextStr(StringTable.getString(263).ToUpper());

		// FindIndex gives -1 when no button matches the language, and the indexer on the next line
		// then throws.
		int _id = m_langButtons.FindIndex(ni => ni.m_correspondingId == chosenLang);
		// The highlight sits on the button, one unit lower in z.
		m_highlightObj.localPosition = m_langButtons[_id].m_transform.localPosition - Vector3.forward;
		
		m_titleText.text = StringTable.getString(StringTableKey.CHANGE_LANG);
	}
	//********** end **********//
	
	
	//********** button events **********//
	private void onClickedLanguageButton(SpriteButtonLanguage _button) {
		chosenLang = _button.m_correspondingId;
		m_highlightObj.localPosition = _button.m_transform.localPosition - Vector3.forward;
	}
	
	public void onChangeLangConfirm() {
		// Nothing changed, so the pop closes normally without a reload.
		if(currentLang == chosenLang) {
			closeThePop();
			return;
		}
		
		MonoSingleton<PopUpManager>.Instance.startMaskFadeInScreen(onMaskInDone, 0.2f, 0.5f, StringTable.getString(89).ToUpper());
	}
	
	private void onMaskInDone() {
		StartCoroutine(ChangingLanguage());
	}

	IEnumerator ChangingLanguage()
	{
		// switch language 
		LocalizationSystem.switchLanguage(chosenLang);
		StringTable.switchLang();
		FontSystem.getInstance().invokeFontChange();
		
		// reload all boosts 
		BoostSystem.Instance.reset();
		FastPacePowerUps.reset();
		
		System.GC.Collect();
		
		// Unload Assets
		AsyncOperation op = Resources.UnloadUnusedAssets();
		// Polls every 0.3 s until the unload finishes.
		while(!op.isDone)
		{
			yield return new WaitForSeconds(0.3f);
		}

		MonoSingleton<PopUpManager>.Instance.startMaskFadeOutScreen(0.3f);
		MonoSingleton<PopUpManager>.Instance.terminateAllPop();
		
		GameSystem.changeScene(GlobalDefination.Scene.SPLASH_SCREEN, 0.6f, 0.6f);
	}

	public void onChangeLangCancel() {
		closeThePop();
	}
	//********** end **********//
}
