using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The little show when the player's first dragon arrives: shown for its length, then hidden, then the caller goes on
/// (to naming the dragon).
/// </summary>
public class Component_FirstDragonAnimation : MonoBehaviour
{
    public float m_durationSeconds = 3f;

    public void Show(Action onFinished)
    {
        gameObject.SetActive(true);
        StartCoroutine(Play(onFinished));
    }

    IEnumerator Play(Action onFinished)
    {
        yield return new WaitForSeconds(m_durationSeconds);
        gameObject.SetActive(false);
        if (onFinished != null)
            onFinished();
    }
}
