/*
 * Singleton that holds inspector references to an active-state container, a tap arrow and a drawn
 * object; Awake only logs an error saying competition events are deprecated.
 */
using UnityEngine;

public class PuzzleEventMagicButton : Singleton<PuzzleEventMagicButton> {
    #region Private References

    public GameObject ActiveStateContainer = null;

    public GameObject TapArrow = null;

    #endregion

    #region Member Variables

    private bool ShowedTapArrowThisSession = false;

    #endregion

    #region Public Interface

    public DrawnObject m_drawnObject = null;

    #endregion

    #region GameObject Methods

    private void Awake() {
        Debug.LogError("Competition events are deprecated!");
    }

    #endregion
}
