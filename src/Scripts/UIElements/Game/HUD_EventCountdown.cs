using System.Collections;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class HUD_EventCountdown : MonoBehaviour
{
    public UILabel Label;

    public UITexture Texture;
    private Texture _initialTexture;

    private void Awake()
    {
        _initialTexture = Texture.mainTexture;
    }

    private void OnEnable()
	{
        StartCoroutine(Refresh());
	}

    private IEnumerator Refresh()
	{
        while (true)
        {
            var currEvent = GGEventManager.GetCurrentEvent();

            if (currEvent != null)
            {
                Label.text = string.Format(ScriptLocalization.Script.Event_Camp_Side_Button_During, GGEventDefinition.FormatTimeSpan(currEvent.GetTimeUntilEventEnds()));

                var texture = currEvent.GetEventCountdownIconTexture() ?? _initialTexture;

                if (Texture.mainTexture != texture)
                {
                    Texture.mainTexture = texture;
                }
            }
            else
            {
                Label.text = string.Empty;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    public void OnClick()
    {
        //if we are within the event game play scene - we should not show entry panel of the event.
        //only the offer panel.
        if (GGEventManager.GetCurrentEvent()?.GetLevelId() == "Level_Home")
        {
            PopupManager.Show(ModalDialogDefinition.Create("ModalEventEntry").SetExternalTapClose(false));
        }
    }

    private void OnDisable()
	{
        StopAllCoroutines();
	}
}
