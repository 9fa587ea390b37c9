/*
 * Holds score threshold label references; its only runtime behaviour is logging an error on Awake.
 */
using UnityEngine;

public class Component_Competition_ScoreThreshold : MonoBehaviour {
    public UILabel labelNextAt;
    public UILabel labelSpinnerRewards;
    public UILabel labelScoreAmount;
    void Awake() {
        Debug.LogError("Competition events are deprecated!");
    }   
}
