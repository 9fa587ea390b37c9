using UnityEngine;

/// <summary>
/// The HUD's optional buttons (ad, discovery, …) share a row of spots: the buttons that want to show are shown, placed in
/// the spots in order; the others are hidden.
/// </summary>
public class HUDButtonSpotManager : Singleton<HUDButtonSpotManager>
{
    public GameObject[] m_buttons = new GameObject[0];
    public Transform[] m_spots = new Transform[0];

    public void UpdateButtonVisibility()
    {
        int spot = 0;
        foreach (GameObject button in m_buttons)
        {
            if (button == null)
                continue;

            bool show = WantsToShow(button);
            button.SetActive(show);
            if (show && spot < m_spots.Length && m_spots[spot] != null)
            {
                button.transform.position = m_spots[spot].position;
                spot++;
            }
        }
    }

    public void HideAll()
    {
        foreach (GameObject button in m_buttons)
        {
            if (button != null)
                button.SetActive(false);
        }
    }

    // A button that says whether it wants to show is asked; any other keeps showing as it is.
    private static bool WantsToShow(GameObject button)
    {
        HUD_Button_Ad ad = button.GetComponent<HUD_Button_Ad>();
        if (ad != null)
            return ad.WantsToShow;

        HUD_Button_Discovery discovery = button.GetComponent<HUD_Button_Discovery>();
        if (discovery != null)
            return discovery.WantsToShow();

        if (button.GetComponent<Component_NGUI_DailyPassHudButton>() != null)
            return DailyPass.Instance != null;

        return button.activeSelf;
    }
}
