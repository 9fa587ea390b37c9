/*
 * Keeps one tower's state and linked arrow and animation objects, and shows a single tap text
 * chosen by tapCount, or hides them all.
 */
using UnityEngine;

public class Component_ZomblinTower : MonoBehaviour
{
    public string type;
    public int tapCount;
    public bool isActive;
    public GameObject arrow;
    public Component_ZomblinTower_Anim animation;
    public GameObject[] TapTexts;

    public void CycleTapText()
    {
        if (TapTexts == null || TapTexts.Length == 0) return;

        // Wraps tapCount around the array, e.g. three texts and tapCount 4 give index 1, shown
        // alone.
        int activeIndex = tapCount % TapTexts.Length;
        for (int i = 0; i < TapTexts.Length; ++i)
            TapTexts[i].SetActive(i == activeIndex);
    }

    public void HideTapText()
    {
        for (int i = 0; i < TapTexts.Length; ++i)
            TapTexts[i].SetActive(false);
    }
}
