using UnityEngine;

/// <summary>
/// Kala's ship: when it spawns it sails down onto its spot from above. While Kala has no quest (its reward collected,
/// until the next one comes on a camp entry past the refresh time) the ship takes no taps.
/// </summary>
public class Component_DailyQuest_Ship : MonoBehaviour
{
    private const float k_arrivalHeight = 4f;
    private const float k_arrivalSeconds = 1.5f;

    private Collider2D m_collider;

    public void SpawnAnimation()
    {
        Vector3 target = transform.position;
        transform.position = target + Vector3.up * k_arrivalHeight;
        LeanTween.move(gameObject, target, k_arrivalSeconds).setEase(LeanTweenType.easeOutBack);
    }

    void Update()
    {
        if (m_collider == null)
        {
            m_collider = GetComponentInChildren<Collider2D>();
        }
        m_collider.enabled = Game.Instance.DailyQuestManager.HasQuest();
    }
}
