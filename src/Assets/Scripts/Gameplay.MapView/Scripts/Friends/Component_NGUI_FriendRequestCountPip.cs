/*
 * Shows the pending friend request count, polling the friend service every five seconds while
 * enabled. OnEnable starts the polling and OnDisable stops it, so each time it is re-enabled it
 * updates at once.
 */
using BrataRen.MergeDragons;
using System.Collections;
using UnityEngine;

public class Component_NGUI_FriendRequestCountPip : MonoBehaviour
{
    public GameObject FriendMessagePipContainer;
    public UILabel FriendMessagePipValueLabel;

    void OnEnable()
    {
        StartCoroutine(UpdateStatus());
    }

    private IEnumerator UpdateStatus()
    {
        while (true)
        {
            UpdateUI();
            yield return new WaitForSeconds(5f);
        }
    }

    public void UpdateUI()
    {
        int requestCount = LorraVex.GetFriendService().GetRequestCount();

        if (FriendMessagePipContainer != null)
        {
            // A count of zero hides the container, but the label still gets updated to "0".
            FriendMessagePipContainer.SetActive(requestCount > 0);
        }

        if (FriendMessagePipValueLabel != null)
        {
            // Either reference may be left unassigned, and each one is skipped on its own.
            FriendMessagePipValueLabel.text = requestCount.ToString();
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}
