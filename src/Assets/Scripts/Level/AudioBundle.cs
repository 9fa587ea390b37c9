using System.Collections.Generic;

/// <summary>
/// A bundle of sounds played one after another (or at random). Every bundle made is known here, so a
/// level start can send every sequential bundle back to its first sound.
/// </summary>
public class AudioBundle
{
    private static readonly List<AudioBundle> s_allBundles = new List<AudioBundle>();

    public AudioBundle()
    {
        s_allBundles.Add(this);
    }

    /// <summary>
    /// Index of the sound a sequential play of this bundle plays next.
    /// </summary>
    public int SequentialPlayIndex { get; set; }

    public static void ResetSequentialPlayIndicesForAllBundles()
    {
        foreach (AudioBundle bundle in s_allBundles)
        {
            bundle.SequentialPlayIndex = 0;
        }
    }
}
