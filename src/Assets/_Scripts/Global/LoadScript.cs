using System;
using System.Collections.Generic;

/// <summary>
/// The numbered load steps' progress: each step reports how far it got (0..1),
/// and the loader's progress bar shows the share of all steps done.
/// </summary>
public static class LoadScript
{
    private static Dictionary<LoadScriptID, float> s_progress = new Dictionary<LoadScriptID, float>();
    private static readonly int s_stepCount = Enum.GetValues(typeof(LoadScriptID)).Length;

    public static void IncLoadProgress(LoadScriptID step, float progress)
    {
        s_progress[step] = Math.Max(0f, Math.Min(1f, progress));

        float total = 0f;
        foreach (float p in s_progress.Values)
        {
            total += p;
        }

        if (GameLoader.Instance != null)
        {
            GameLoader.Instance.SetLoadProgressTo(total / s_stepCount);
        }
    }

    public static void CleanUpAfterLoad()
    {
        s_progress.Clear();
    }
}
