using System.Collections;
using BrataRen.MergeDragons;
using I2.Loc;
using UnityEngine;

namespace BrataRen.MergeDragons.UI
{
	public class HUD_EventButton : MonoBehaviour
	{
		public GameObject Button;
        public UILabel Label;
        public GameObject Rays;
        public UISprite TimerBackground;
		public UITexture EventIcon;

		private bool m_shown;

		private void Awake()
		{
            Button.SetActive(false);
        }

        private void OnEnable()
		{
            StartCoroutine(UpdateStateCoroutine());
		}

        private IEnumerator UpdateStateCoroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);

                // the level's win screen hid it (InLevel_UIEventHandler.HideNonLevelWinUI): leave it hidden
                if (m_shown && !Button.activeSelf)
                    yield break;

                UpdateState();
            }
        }

        private void UpdateState()
        {
            var currEvent = GGEventManager.GetCurrentEvent();

            // We don't want to render event button if the event definition is not available in server(when data staging is enabled) or
            // If the event teaser is showing in the Home only.
            var shouldShow = GGEventManager.IsEventLoaded() &&
                             (currEvent != null) &&
                             !(
                                 (currEvent.GetEventTeaserTexture() == null &&
                                  !string.IsNullOrEmpty(currEvent.GetEventTeaserPath()) &&
                                  currEvent.GetEventState() == GGEventDefinition.EventState.Countdown)
                             );

            // Do not show while the event is still pending.
            shouldShow = shouldShow && (currEvent.GetEventState() != GGEventDefinition.EventState.Pending);

            //do not show if event state is displayed - and player has completed event
            shouldShow = shouldShow && (currEvent.GetEventState() != GGEventDefinition.EventState.Finished);

            //do not show if reached cap of offer displays
            shouldShow = shouldShow && GGEventManager.CanSeeEventPopup();

            //event button should disapear when the player is on the event board
            shouldShow = shouldShow && !GGEventManager.IsPlayerInEventLevelAndEventIsPlayable(Game.Instance.CurrentLevel?.ID);

            if (shouldShow && !Button.activeSelf)
            {
                GGAnalyticsHelper.SendEventFunnelEvent(GGEventManager.GetCurrentEvent().GetEventName(), "visible");
            }


            Button.SetActive(shouldShow);
            m_shown = shouldShow;

            if (!shouldShow)
            {
                return;
            }

            if (!LorraVex.GetTimerService().isDirty)
            {
                EventIcon.mainTexture = currEvent.GetEventButtonIconTexture();

                switch (currEvent.GetEventState())
                {
                    case GGEventDefinition.EventState.Countdown:
                        SetEventActiveEffect(false);
                        Label.text = string.Format(ScriptLocalization.Script.Event_Camp_Side_Button_Before,
                            GGEventDefinition.FormatTimeSpan(currEvent.GetTimeUntilEventStarts()));
						break;
					case GGEventDefinition.EventState.Live:
                        SetEventActiveEffect(true);
						Label.text = string.Format(ScriptLocalization.Script.Event_Camp_Side_Button_During,
	                        GGEventDefinition.FormatTimeSpan(currEvent.GetTimeUntilEventEnds()));
						break;
					case GGEventDefinition.EventState.Finished:
                        SetEventActiveEffect(false);
                        Label.text = string.Empty;
						break;
				}
			}
			else
			{
				Label.text = ScriptLocalization.Script.Event_Camp_Side_Button_Offline;

			    EventIcon.mainTexture = currEvent.GetEventButtonIconTexture();
                SetEventActiveEffect(false);
            }
		}

        private void SetEventActiveEffect(bool value)
        {
            Rays.SetActive(value);
            TimerBackground.spriteName = value ? "timer_BG_green" : "LiveEventToolTip";
        }

        private IEnumerator OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                yield return null;

                UpdateState();
            }
        }

        private void OnDisable()
		{
            StopAllCoroutines();
		}
	}
}
