// Stand-in for NGUI's panels, scroll views and the other plain NGUI components (UIPanel, UIScrollView, UIDragScrollView, UICenterOnChild, UIInput, UIAnchor, UIAtlas, UIRoot, UICamera, UIButtonScale): state is kept; nothing is drawn or scrolled.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    public Vector2 clipOffset { get; set; }
}

public class UIScrollView : MonoBehaviour
{
    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    public void ResetPosition()
    {
        if (panel != null) panel.clipOffset = Vector2.zero;
    }

    public void SetDragAmount(float x, float y, bool updateScrollbars) { }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UICenterOnChild : MonoBehaviour
{
    public void CenterOn(Transform target) { }
}

public class UIInput : MonoBehaviour
{
    string m_value = "";
    string m_defaultText = "";

    public UILabel label;
    public int characterLimit;
    // Called when the value changes.
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public string value
    {
        get { return m_value; }
        set
        {
            string old = m_value;
            m_value = value ?? "";
            if (characterLimit > 0 && m_value.Length > characterLimit) m_value = m_value.Substring(0, characterLimit);
            UpdateLabel();
            if (m_value != old) EventDelegate.Execute(onChange);
        }
    }

    // Shown while the value is empty.
    public string defaultText
    {
        get { return m_defaultText; }
        set { m_defaultText = value; UpdateLabel(); }
    }

    public void UpdateLabel()
    {
        if (label != null) label.text = string.IsNullOrEmpty(m_value) ? m_defaultText : m_value;
    }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Camera uiCamera;
    public GameObject container;
    public Side side = Side.Center;
}

public class UIAtlas : MonoBehaviour
{
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

public class UICamera : MonoBehaviour
{
    // The object under the pointer: none, since nothing is drawn.
    public static GameObject hoveredObject;
    // The camera of the first UICamera in the scene, else the main camera.
    public static Camera mainCamera
    {
        get
        {
            UICamera ui = Object.FindObjectOfType<UICamera>();
            Camera cam = ui != null ? ui.GetComponent<Camera>() : null;
            return cam != null ? cam : Camera.main;
        }
    }
}

public class UIButtonScale : MonoBehaviour
{
    public Transform tweenTarget;
}
