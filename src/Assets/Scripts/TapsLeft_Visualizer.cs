using UnityEngine;

/// <summary>
/// Shows how many taps the object above it has left: one pip per tap left.
/// </summary>
public class TapsLeft_Visualizer : MonoBehaviour
{
    public GameObject[] m_pips = new GameObject[0];

    public void TapAmountChanged()
    {
        DrawnObject owner = GetComponentInParent<DrawnObject>();
        int tapsLeft = owner != null ? owner.m_tapsLeft : 0;
        for (int i = 0; i < m_pips.Length; i++)
        {
            if (m_pips[i] != null)
                m_pips[i].SetActive(i < tapsLeft);
        }
    }
}
