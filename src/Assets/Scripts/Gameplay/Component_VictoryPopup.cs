/*
 * Plays a title and an optional description through Animator triggers, and calls an optional
 * callback once the popup is hidden. Without a description, the header animation event hides the
 * popup by itself. With one, a tap after the bullet animation ends hides it.
 */
using UnityEngine;
using System;

public class Component_VictoryPopup : MonoBehaviour {

    public UILabel title;
    public UILabel description;
    public GameObject bulletPanel;
    public Animator animator;

    public bool inputEnabled = false;

    bool showBulletPoints = false;

    System.Action _onPopupHidden = null;

    void Update()
    {
        if(inputEnabled)
        {
            if (Input.GetMouseButtonDown(0))
            {
                Hide();
            }
        }
    }
    public void Show(string title, string description, System.Action onPopupHidden = null)
    {
        bulletPanel.SetActive(false);
        showBulletPoints = !string.IsNullOrEmpty(description) ? true : false;
        // Input stays off until OnBulletsAnimOver, so a tap during the show animation cannot close
        // the popup.
        inputEnabled = false;
        gameObject.gameObject.SetActive(true);
        animator.SetTrigger(showBulletPoints ? "Play_Bulletted" : "Play");
        this.title.text = title;
        this.description.text = description;
        _onPopupHidden = onPopupHidden;
    }
    public void Hide()
    {
        animator.SetTrigger("End");
        gameObject.SetActive(false);

        if (_onPopupHidden != null)
        {
            _onPopupHidden();
        }
    }
    public void OnHeaderAnimOver()
    {
        if(!showBulletPoints)
            Hide();
    }
    public void OnBulletsAnimOver()
    {
        inputEnabled = true;
    }
}
