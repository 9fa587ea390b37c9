using System.Collections;
using UnityEngine;

/// <summary>
/// Shows and hides a piece of UI (a popup, a menu, a headline) over a few frames: it grows in from a smaller scale when shown,
/// shrinks away when hidden, and its object is deactivated once hidden (which is when popups run their closed callbacks).
/// IsShowing holds from Show until Hide: a hiding popup no longer takes taps, and PopupManager moves on to the next.
/// </summary>
public class Component_NGUI_UITransition : MonoBehaviour
{
    public float m_duration = 0.25f;
    public float m_hiddenScale = 0.8f;

    public bool IsShowing { get; private set; }

    Vector3 m_shownScale = Vector3.one;
    Coroutine m_running;

    void Awake()
    {
        m_shownScale = transform.localScale;
    }

    public void Show()
    {
        Show(false);
    }

    public void Show(bool playSound)
    {
        gameObject.SetActive(true);
        IsShowing = true;
        Run(Scale(m_hiddenScale, 1f, false));

        if (playSound)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random);
        }
    }

    public void Hide()
    {
        HideWithParams(false);
    }

    // fireHiddenEventToo: the dialog-closed sound is played as the UI goes away.
    public void HideWithParams(bool fireHiddenEventToo)
    {
        if (!IsShowing && m_running != null)
        {
            return; // a hide already under way goes on
        }
        IsShowing = false;
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
            return;
        }

        if (fireHiddenEventToo)
        {
            AudioManager.PlayDialogClosedSound();
        }
        Run(Scale(1f, m_hiddenScale, true));
    }

    void OnDisable()
    {
        IsShowing = false;
        m_running = null;
        transform.localScale = m_shownScale;
    }

    void Run(IEnumerator routine)
    {
        if (m_running != null)
        {
            StopCoroutine(m_running);
        }
        m_running = gameObject.activeInHierarchy ? StartCoroutine(routine) : null;
    }

    IEnumerator Scale(float from, float to, bool deactivateAtEnd)
    {
        for (float t = 0f; t < m_duration; t += Time.unscaledDeltaTime)
        {
            transform.localScale = m_shownScale * (from + (to - from) * (t / m_duration));
            yield return null;
        }
        transform.localScale = m_shownScale * to;
        m_running = null;

        if (deactivateAtEnd)
        {
            transform.localScale = m_shownScale;
            gameObject.SetActive(false);
        }
    }
}
