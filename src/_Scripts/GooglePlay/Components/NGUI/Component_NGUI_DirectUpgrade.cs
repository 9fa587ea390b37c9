/*
 * Shows an upgrade cost label that follows a target object every frame at a fixed offset and small
 * fixed scale. Clicks are forwarded to the target's DirectUpgradeObject, so SetTarget must be
 * called before any click.
 */
using UnityEngine;

public class Component_NGUI_DirectUpgrade : MonoBehaviour
{
    public UILabel UpgradeCost;
    private GameObject _target;
    private Vector3 _offset;

    public void Init(int upgradeCost)
    {
        UpgradeCost.text = upgradeCost.ToString();
    }

    public void SetTarget(Vector3 offset, GameObject target)
    {
        _offset = offset;
        _target = target;

    }

    void Update()
    {
        if (_target != null)
        {
            transform.position = _target.transform.position + _offset;
            transform.localScale = 0.006f * Vector3.one;
        }
    }

    public void OnUpgradeClicked()
    {
        _target.GetComponent<DirectUpgradeObject>().OnUpgradeClicked();
    }

}
