using I2.Loc;
using UnityEngine;

using BrataRen.MergeDragons.UI;

/// <summary>
/// Pause-style options dialog inside a level. It fades the music down on open and decides on close
/// whether to fade it back up.
/// </summary>
public class Component_NGUI_ModalLevelOptions : MonoBehaviour
{
	// =====================
	// === Inspector Data ==
	// =====================

	public Component_NGUI_UITransition m_uiTransitioner;

	public UISprite m_screenBackdrop;

	public UIButton m_buttonLoadHome;
	public UIButton m_buttonReset;

	public UISprite m_buttonLoadHome_arrowSprite;

	public UILabel m_buttonLoadHomeLabel;
	public UILabel m_buttonResetLabel;
	public UILabel m_labelBody;

	private bool m_suppressMusicFadeIn;



	// =================================
	// === Initialization & Shutdown ===
	// =================================
	
	void Start()
	{
		GuiManager.StretchBackdropSpriteAcrossScreen( m_screenBackdrop, Singleton<UIPanelManager>.Instance.ModalPanel.transform );

		// With no recent home recorded, the home button is disabled and greyed out.
		if ( Game.Instance.m_mostRecentHomeID == string.Empty )
		{
			m_buttonLoadHome.isEnabled = false;
			m_buttonLoadHome_arrowSprite.enabled = false;

			m_buttonLoadHomeLabel.color = Color.gray;
		}
	}


	public void SetResetButtonEnabled( bool isEnabled )
	{
		// This can only disable the button. Passing true leaves a disabled button as it is.
		if ( !isEnabled )
		{
			m_buttonReset.isEnabled = isEnabled;
			m_buttonResetLabel.color = Color.gray;
		}
	}


	public void Show()
	{
        // Fade down the background music.
        MusicManager.AudioPlayer.FadeToSoft( 1.0f );

		m_uiTransitioner.Show();

		// Score puzzle event areas hide the body text and the reset button.
		if ( Game.InAnEventArea_Type2_ScorePuzzle )
		{
			m_labelBody.alpha = 0;
			m_buttonReset.gameObject.SetActive( false );
		}
	}



	public void Hide()
	{
		// If this was a request from pressing the world button which will result
		// in a game mode switch, then the music is being faded to -96 dB. The fade in
		// will be handled by another mode.
		//
		// Otherwise, if this is just a close button press, we need to fade the music back up.
		if ( !m_suppressMusicFadeIn )
		{
			MusicManager.AudioPlayer.FadeIn( 1.0f, false );
		}

		m_uiTransitioner.Hide();
    }
	


	// ============================
	// === Event Receivers (NGUI) ==
	// ============================

	public void Event_WorldButtonPressed()
	{
		gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "106");
		
        BrataRen.MergeDragons.GGAnalyticsHelper.SendUIEvent("LevelOptions", "WorldButton");

        // Don't want to allow users to back to event, if just ended.
		if ( !Game.InAnEventArea_Type2_ScorePuzzle ) 
        { 
            // Records the current level on the Android back path.
            AndroidBackPathItem.AddLevel(Game.Instance.CurrentLevel.Data.LevelID);
        }
		
		Game.Instance.Request_LoadWorldMap();

		// Must be set before Hide so that Hide skips the fade-in during the mode switch.
		m_suppressMusicFadeIn = true;
		Hide();
	}

    public void Event_CampButtonPressed()
    {
        BrataRen.MergeDragons.GGAnalyticsHelper.SendUIEvent("LevelOptions", "CampButton");

        // Don't want to allow users to back to event, if just ended.
        if (!Game.InAnEventArea_Type2_ScorePuzzle)
        {
            AndroidBackPathItem.AddLevel(Game.Instance.CurrentLevel.Data.LevelID);
        }

        Game.Instance.Request_LoadHome(false);

        // Must be set before Hide for the same reason as the world button.
        m_suppressMusicFadeIn = true;
        Hide();
    }


	public void Event_ResetLevelButtonPressed()
	{
		gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "132");
        BrataRen.MergeDragons.GGAnalyticsHelper.SendUIEvent("LevelOptions", "ResetLevelButton");

        PopupManager.Show(
			ModalGeneric2ButtonDefinition.Presets.Simple2Button(
				ScriptLocalization.Script.Dialog_ResetLevel_Title,
				ScriptLocalization.Script.Dialog_ResetLevel_Body,
				ScriptLocalization.Script.Button_Reset,
				true,
				Event_ResetLevelConfirmed
			),
			PopupAdditionMode.STACK
		);
		
		// The confirmation is stacked and this dialog closes now. The flag is still false at this
		// point, so this Hide fades the music back in.
		Hide();
	}


	public void Event_ResetLevelConfirmed()
	{
		Game.Instance.CurrentLevel.SetState( LevelStateID.Resetting );

		// This only affects a Hide call made after this point.
		m_suppressMusicFadeIn = true;
	}


    public void Event_CloseBoxPressed()
    {
        BrataRen.MergeDragons.GGAnalyticsHelper.SendUIEvent("LevelOptions", "Close");
        Hide();
    }
}
