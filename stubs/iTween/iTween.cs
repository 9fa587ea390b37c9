// Stand-in for iTween (a tweening library): only its OPTIMIZED switch is used, and kept.
using UnityEngine;

public class iTween : MonoBehaviour
{
    public static bool OPTIMIZED { get; set; }
}
