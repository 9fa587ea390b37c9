/*
 * Sizes this object's UIWidget to cover the screen in UI units, scaled per axis by Scale. OnEnable
 * reads the UIRoot manual height once, then a coroutine resizes the widget every second until the
 * component is disabled.
 */
using System.Collections;
using UnityEngine;

public class ApplyScreenSize : MonoBehaviour
{
    public Vector2 Scale = Vector2.one;
    public bool applyIPhoneXScreenNotch;

    private int _uiRootManualHeight;

    private void OnEnable()
    {
        UIRoot mainUIRoot = Singleton<UIPanelManager>.Instance.GetComponent<UIRoot>();
        if (mainUIRoot != null)
        {
            _uiRootManualHeight = mainUIRoot.manualHeight;
        }
        else
        {
            // Find UIRoot is not initialized yet - onEnable happens before Start
            _uiRootManualHeight = 1440;
            Debug.LogError("UIRootNotFound. Applying default presumed content height");
        }

        StartCoroutine(ApplyRect());
    }

    private IEnumerator ApplyRect()
    {
        while (true)
        {
            // Example: manual height 1440 on a 1280x720 screen gives ratio 2, half sizes 1280 and
            // 720, so at Scale one the rect spans -1280..1280 by -720..720.
            float ratio = _uiRootManualHeight / NGUITools.screenSize.y;
            float halfSizeX = Mathf.Ceil((NGUITools.screenSize.x * ratio) / 2f);
            float halfSizeY = Mathf.Ceil((NGUITools.screenSize.y * ratio) / 2f);

            GetComponent<UIWidget>()?.SetRect(-halfSizeX * Scale.x, -halfSizeY * Scale.y, 2f * halfSizeX * Scale.x, 2f * halfSizeY * Scale.y);

            // Re-applies once per second, so screen size changes are picked up within about a
            // second.
            yield return new WaitForSeconds(1f);
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
