using System.Collections;
using UnityEngine;

/// <summary>
/// The music track: started and stopped by levels and the world map, faded by popups and level events, switched off in the
/// settings (saved with SaveData_Settings). The music device is plain here: the manager keeps whether the track plays and
/// at what volume.
/// </summary>
public class MusicManager : Singleton<MusicManager>
{
    public const float k_softVolume = 0.3f;

    bool m_isMusicOn = true;
    bool m_trackPlaying;
    float m_volume = 1f;
    Coroutine m_fade;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    // The player of the track, whose volume the level and popups fade.
    public static MusicManager AudioPlayer
    {
        get { return Instance; }
    }

    public bool IsMusicOn
    {
        get { return m_isMusicOn; }
        set
        {
            m_isMusicOn = value;
            if (!value)
                StopTrack();
        }
    }

    public void MusicToggled(bool isOn)
    {
        IsMusicOn = isOn;
        if (isOn)
            StartTrack();
    }

    public void StartTrack()
    {
        StopFade();
        m_volume = 1f;
        m_trackPlaying = m_isMusicOn;
    }

    public void StopTrack()
    {
        StopFade();
        m_trackPlaying = false;
    }

    public void TryStartOrContinueTrack()
    {
        if (!m_trackPlaying)
            StartTrack();
        else if (m_fade == null && m_volume < 1f)
            FadeIn(1f, false);
    }

    public void FadeOut(float seconds, float toVolume, bool stopAtEnd = false)
    {
        Fade(seconds, toVolume, stopAtEnd);
    }

    public void FadeToSoft(float seconds)
    {
        Fade(seconds, k_softVolume, false);
    }

    public void FadeIn(float seconds, bool fromSilence)
    {
        if (!m_isMusicOn)
            return;
        if (fromSilence || !m_trackPlaying)
            m_volume = 0f;
        m_trackPlaying = true;
        Fade(seconds, 1f, false);
    }

    void Fade(float seconds, float toVolume, bool stopAtEnd)
    {
        StopFade();
        if (isActiveAndEnabled)
            m_fade = StartCoroutine(FadeRoutine(seconds, toVolume, stopAtEnd));
        else
            EndFade(toVolume, stopAtEnd);
    }

    IEnumerator FadeRoutine(float seconds, float toVolume, bool stopAtEnd)
    {
        float from = m_volume;
        for (float t = 0f; t < seconds; t += Time.unscaledDeltaTime)
        {
            m_volume = from + (toVolume - from) * (t / seconds);
            yield return null;
        }
        m_fade = null;
        EndFade(toVolume, stopAtEnd);
    }

    void EndFade(float toVolume, bool stopAtEnd)
    {
        m_volume = toVolume;
        if (stopAtEnd)
            m_trackPlaying = false;
    }

    void StopFade()
    {
        if (m_fade != null)
            StopCoroutine(m_fade);
        m_fade = null;
    }
}
