using UnityEngine;

/// <summary>
/// Kala's ship: when it spawns it sails down onto its spot from above.
/// </summary>
public class Component_DailyQuest_Ship : MonoBehaviour
{
    private const float k_arrivalHeight = 4f;
    private const float k_arrivalSeconds = 1.5f;

    public void SpawnAnimation()
    {
        Vector3 target = transform.position;
        transform.position = target + Vector3.up * k_arrivalHeight;
        LeanTween.move(gameObject, target, k_arrivalSeconds).setEase(LeanTweenType.easeOutBack);
    }
}
