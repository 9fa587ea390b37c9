/*
 * Fills and shows a modal that reports progress on the daily gem pass. Show first writes the body
 * and gem labels from DailyPass.Instance, then plays the show transition and spawns a gem burst of
 * particles in front of a chosen widget. The okay handler sends a UI analytics event and hides the
 * window. Start draws the large gem icon once, if none is drawn yet.
 */
using UnityEngine;
using BrataRen.MergeDragons;

public class Component_NGUI_ModalCollectDailyGems : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares it. It keeps the Label_PlusGems text, with its {0}
    /// placeholder, as read before the first replacement, so later calls can fill in the number
    /// again.
    /// </summary>
    private static string s_cachedPlusGemsText = string.Empty;

    public UILabel BodyText;
    public UILabel Label_PlusGems;
    public GameObject Label_ComeBackTomorrow;
    public GameObject Label_CollectionComplete;
    public Component_NGUI_UITransition m_transitioner;
    public Component_NGUI_DrawnObjectIcon m_giantGemIcon;
    public UIWidget m_burstParticlesInFrontOfThis;

    void Start()
    {
        if (!m_giantGemIcon.HasDrawnObject)
        {
            DrawnObject.CreateIcon_ForNGUI("Premium_1_Root", m_giantGemIcon);
        }
    }

    public void Event_OkayClicked()
    {
        GGAnalyticsHelper.SendUIEvent("CollectDaily", "Okay");
        m_transitioner.Hide();
    }

    public void Show()
    {
        SetInfo();
        m_transitioner.Show();

        Globals.CreateParticlesOverUI("ParticleRoot_GemPurchase", m_burstParticlesInFrontOfThis, m_burstParticlesInFrontOfThis.gameObject);
    }

    void SetInfo()
    {
        DailyPass instance = DailyPass.Instance;

        // Returning here leaves the labels as they were, but Show still plays the transition and
        // the particles.
        if (instance == null)
        {
            GuiManager.ErrorMessage("Trying to set info for a Daily Dragon Gems collect window, but DailyPass.Instance is null.");
            return;
        }

        string bodyTextString = I2.Loc.ScriptLocalization.Script.Dialog_CollectDailyGems_Body;
        // Without this cache a second SetInfo would read the already filled label, which no longer
        // holds {0}, and the gem count would stop updating.
        if (s_cachedPlusGemsText == string.Empty)
        {
            s_cachedPlusGemsText = Label_PlusGems.text;
        }

        string newBodyText = bodyTextString;
        // The placeholders are {0} days collected, {1} days missed and {2} days left. For example,
        // 3 collected, 1 missed and 26 left put 3, 1 and 26 into those slots.
        newBodyText = newBodyText.Replace("{0}", instance.DaysCollected.ToString());
        newBodyText = newBodyText.Replace("{1}", instance.DaysMissed.ToString());
        newBodyText = newBodyText.Replace("{2}", instance.DaysLeftToCollect.ToString());
        BodyText.text = newBodyText;

        newBodyText = s_cachedPlusGemsText;
        newBodyText = newBodyText.Replace("{0}", instance.GemsPerDay.ToString());
        Label_PlusGems.text = newBodyText;

        // Exactly one of the two labels is active. Zero or fewer days left shows the completion
        // label; otherwise the come-back-tomorrow label shows.
        Label_CollectionComplete.SetActive(instance.DaysLeftToCollect <= 0);
        Label_ComeBackTomorrow.SetActive(instance.DaysLeftToCollect > 0);
    }
}
