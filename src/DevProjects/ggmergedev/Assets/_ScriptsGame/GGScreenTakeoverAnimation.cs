/*
 * A screen overlay that runs the callback given to Init when its confirm button is clicked, then
 * destroys itself.
 */
using System;
using UnityEngine;

public class GGScreenTakeoverAnimation : MonoBehaviour
{
    private Action _onTutorialConfirmed;

    public void Init(Action onTutorialConfirmed)
    {
        _onTutorialConfirmed = onTutorialConfirmed;
    }

    public void OnTutorialConfirmClicked()
    {
        if (_onTutorialConfirmed != null)
        {
            _onTutorialConfirmed();
        }
        Destroy(this.gameObject);
    }
}
