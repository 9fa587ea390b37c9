using UnityEngine;

/// <summary>
/// An on/off switch of the settings modals. A tap flips it (its button's onClick, on the same object, then reads isOn);
/// the modals set it to the current setting with Turn.
/// </summary>
public class ToggleButton : MonoBehaviour
{
    public GameObject m_onState;
    public GameObject m_offState;

    public bool isOn { get; private set; }

    public void Turn(bool on)
    {
        isOn = on;
        if (m_onState != null) m_onState.SetActive(on);
        if (m_offState != null) m_offState.SetActive(!on);
    }

    public void TurnOn()
    {
        Turn(true);
    }

    // Sent by the tap, before the button's onClick runs the modal's handler.
    void OnClick()
    {
        Turn(!isOn);
    }
}
