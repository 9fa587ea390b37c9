/*
 * Drives a countdown meter from m_secondsLeft and m_duration. Each frame it shows the remaining
 * time and the fill fraction until the value drops below zero. It then latches into an expired
 * state once, either destroying the object or switching to the expired header, text and skull
 * sprite. This component only reads m_secondsLeft and never decrements it.
 */
using UnityEngine;

public class ProgressMeter_TimeDown : MonoBehaviour
{
    /// <summary>
    /// Set to ShowExpired here, so expiry shows the expired layout unless this is changed to
    /// Destroy.
    /// </summary>
    private TimeDownEndStateID m_endState = TimeDownEndStateID.ShowExpired;
    public GameObject m_sprite_clock;
    public GameObject m_sprite_skull;

    public UILabel m_label_header;
    public UILabel m_label_timer;

    public UISlider m_meter;
    private bool m_expired = false;

    public float m_duration;
    public float m_secondsLeft;


    void Update()
    {
        if (m_expired)
            return;

        // Only a strictly negative value expires; at exactly 0 the label is blanked and the meter
        // reads 0, but Update keeps running.
        if (m_secondsLeft < 0)
        {
            m_expired = true;
            m_meter.value = 0;

            if (m_endState == TimeDownEndStateID.Destroy)
                Destroy(gameObject);
            else
                SetExpiredState();
        }
        else
        {
            m_label_timer.text = (m_secondsLeft > 0) ? Timer.GetDisplayString(m_secondsLeft) : string.Empty;
            m_meter.value = ProgressValue(m_secondsLeft, m_duration);
        }
    }


    /// <summary>
    /// The fill fraction is remaining over total: 30 left of 120 gives 0.25. A zero duration
    /// returns a full meter instead of dividing by zero.
    /// </summary>
    private static float ProgressValue(float secondsLeft, float duration)
    {
        return (duration != 0) ? (secondsLeft / duration) : 1f;
    }
    void SetExpiredState()
    {
        m_label_header.text = I2.Loc.ScriptLocalization.Script.Expired;
        m_label_timer.text = I2.Loc.ScriptLocalization.Script.ContentsPerished;
        m_sprite_clock.SetActive(false);
        m_sprite_skull.SetActive(true);
        
    }

}
