using System.Collections;
using UnityEngine;

/// <summary>
/// Custom extensions for the LeanTween class.
/// </summary>
public static class LeanTweenExtensions
{
    public static IEnumerator Wait(this LTDescr tween)
    {
        bool isComplete = false;
        // The flag is set by the tween's completion callback, and WaitUntil checks it once per
        // frame.
        tween.setOnComplete(() => isComplete = true);
        yield return new WaitUntil(() => isComplete);
    }
}
