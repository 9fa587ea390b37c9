// Stand-in for NGUI's controls (UIWidgetContainer, UIButtonColor, UIButton, UIToggle, UIPopupList, UIProgressBar, UISlider, UIGrid): values are kept, a click runs the button's onClick list, a new popup-list value runs its onChange list, a grid places its children.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
    public enum State { Normal, Hover, Pressed, Disabled }

    // The button's tint for the state: nothing is drawn here.
    public void SetState(State state, bool immediate) { }
}

public class UIButton : UIButtonColor
{
    bool m_isEnabled = true;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    public string normalSprite { get; set; }

    public bool isEnabled
    {
        get { return m_isEnabled; }
        set { m_isEnabled = value; }
    }

    // Sent by a tap on the button's object.
    protected virtual void OnClick()
    {
        if (isEnabled && enabled) EventDelegate.Execute(onClick);
    }
}

public class UIToggle : UIWidgetContainer
{
    public bool value;

    public void Set(bool state) { value = state; }
}

public class UIPopupList : UIWidgetContainer
{
    // The list whose value is changing, while its change is handled.
    public static UIPopupList current;

    // What a view sets on the list: the handlers run when the chosen value changes.
    public List<EventDelegate> onChange = new List<EventDelegate>();

    string m_value;

    public string value
    {
        get { return m_value; }
        set
        {
            if (m_value == value) return;
            m_value = value;
            UIPopupList previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }
}

public class UIProgressBar : UIWidgetContainer
{
    float m_value = 1f;

    public float value { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }

    public void ForceUpdate() { }
}

public class UISlider : UIProgressBar
{
}

public class UIGrid : UIWidgetContainer
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    // Cells in a row before the next row starts; 0 puts every cell in one row.
    public int maxPerLine;

    void Start() { Reposition(); }

    // Places the active children in rows of cellWidth by cellHeight, in child order.
    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            int x = maxPerLine > 0 ? i % maxPerLine : i;
            int y = maxPerLine > 0 ? i / maxPerLine : 0;
            child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, child.localPosition.z);
            i++;
        }
    }
}
