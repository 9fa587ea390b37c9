/*
 * Shows the target only while the DrawnObject has no death component and the game is not on low
 * quality. The target is refreshed in Awake and on the object's death-added and death-removed
 * events.
 */
using UnityEngine;

public class Component_VfxToggler : MonoBehaviour
{
    [SerializeField]
    private DrawnObject drawnObject;
    [SerializeField]
    private GameObject target;
    private bool isDead;

    /// <summary>
    /// Read only when UpdateTarget runs, so a quality change by itself does not refresh the target.
    /// </summary>
    private bool lowQuality { get { return Game.IsOnLowQuality; } }

    private void Awake()
    {
        if (drawnObject == null) drawnObject = GetComponent<DrawnObject>();
        if (drawnObject != null)
        {
            drawnObject.OnDeathComponentAdded += OnDeathAdded;
            drawnObject.OnDeathComponentRemoved += OnDeathRemoved;
        }

        UpdateTarget();
    }

    private void OnDeathAdded(DrawnObject drawnObj, Component_FilledWithDeath death)
    {
        isDead = true;
        UpdateTarget();
    }
    private void OnDeathRemoved(DrawnObject drawnObj)
    {
        isDead = false;
        UpdateTarget();
    }
    private void UpdateTarget()
    {
        if (target != null) target.SetActive(!isDead && !lowQuality);
    }
}
