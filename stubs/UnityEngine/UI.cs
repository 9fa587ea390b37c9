// Stand-in for the Unity engine: UnityEngine.UI and UnityEngine.EventSystems. Nothing is drawn; a Button's onClick is raised by whoever clicks it (the host).
using System;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }
	public class BaseEventData { }
	public class PointerEventData : BaseEventData { }
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
	public class Selectable : EventSystems.UIBehaviour { }
	public class Graphic : EventSystems.UIBehaviour { }
	public class MaskableGraphic : Graphic { }

	public class Button : Selectable, EventSystems.IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
		// the host's tap is the event system's click on the button
		public void OnPointerClick(EventSystems.PointerEventData eventData) { if (isActiveAndEnabled) m_OnClick.Invoke(); }
	}
	public class Text : MaskableGraphic { [SerializeField] string m_Text = ""; public string text { get => m_Text; set => m_Text = value; } }
	public class Image : MaskableGraphic { [SerializeField] Sprite m_Sprite; public Sprite sprite { get => m_Sprite; set => m_Sprite = value; } }
	public class InputField : Selectable { [SerializeField] string m_Text = ""; public string text { get => m_Text; set => m_Text = value ?? ""; } }
	public class CanvasScaler : EventSystems.UIBehaviour { public Vector2 referenceResolution { get; set; } = new Vector2(800, 600); }
	public class ContentSizeFitter : EventSystems.UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }
		public FitMode verticalFit { get; set; }
	}
}
