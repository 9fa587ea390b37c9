/*
 * Holds competition welcome fields, but on Awake only logs an error that competition events are
 * deprecated.
 */
using UnityEngine;

public class Component_NGUI_ModalChallengeWelcome : MonoBehaviour
{
    public UILabel Description;
    public Component_NGUI_CompetitionWelcomeRewardItem[] rewardItems;

    private void Awake()
    {
        Debug.LogError("Competition events are deprecated!");
    }
}
