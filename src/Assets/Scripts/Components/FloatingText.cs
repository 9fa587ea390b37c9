using System;
using I2.Loc;
using UnityEngine;

/// <summary>
/// A text that appears over something (an object, a place, a piece of UI), rises and fades, then goes away: info texts,
/// points, currencies, dragon power, celebrations. The static Create methods make them; MuteFor keeps the texts made in the
/// next seconds silent.
/// </summary>
public class FloatingText : MonoBehaviour
{
    public const float k_lifetime = 1.5f;
    public const float k_riseDistance = 1f;
    public const float k_punchScale = 1.3f;

    static readonly Vector3 k_offsetAbove = new Vector3(0f, 0.5f, 0f);
    static readonly Vector3 k_offsetRight = new Vector3(0.5f, 0f, 0f);
    static float s_mutedUntil = -1f;

    UILabel m_label;
    Vector3 m_start;
    Vector3 m_scale = Vector3.one;
    float m_delay;
    float m_elapsed;
    bool m_rise = true;
    bool m_fade = true;
    bool m_punch;
    Action m_onComplete;

    public static void MuteFor(int seconds)
    {
        s_mutedUntil = Time.time + seconds;
    }

    public static GameObject CreateGameObject(InfoTextColorID color)
    {
        GameObject go = new GameObject("FloatingText");
        UILabel label = go.AddComponent<UILabel>();
        label.color = ColorOf(color);
        go.AddComponent<Localization_TextObjectToggler>().m_label = label;
        return go;
    }

    public static void InitTextToggler(GameObject textObject, string text)
    {
        textObject.GetComponent<Localization_TextObjectToggler>().SetText(text);
    }

    public static FloatingText FinishCreation(GameObject textObject, string text, TextTypeID textType, Vector3 position, float delay, float offsetX, float offsetY, float scale, bool playSound)
    {
        FloatingText floating = textObject.GetComponent<FloatingText>();
        if (floating == null)
            floating = textObject.AddComponent<FloatingText>();
        floating.m_label = textObject.GetComponentInChildren<UILabel>();
        if (floating.m_label != null)
            floating.m_label.text = text;
        floating.m_start = position + new Vector3(offsetX, offsetY, 0f);
        floating.m_delay = delay;
        floating.m_scale = textObject.transform.localScale * scale;
        textObject.transform.position = floating.m_start;
        textObject.transform.localScale = floating.m_scale;

        if (playSound && Time.time >= s_mutedUntil)
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_PointsEarned_Short_2);
        return floating;
    }

    public static void CreateInfoText(string text, InfoTextColorID color, DrawnObject overObject)
    {
        CreateInfoText(text, color, overObject, TextAppearLocationID.Above);
    }

    public static void CreateInfoText(string text, InfoTextColorID color, DrawnObject overObject, TextAppearLocationID location)
    {
        CreateInfoText(text, color, overObject, true, true, false, false, location);
    }

    public static void CreateInfoText(string text, InfoTextColorID color, DrawnObject overObject, bool rise, bool fade, bool punch, bool playSound, TextAppearLocationID location)
    {
        if (overObject == null)
            return;

        Vector3 offset = location == TextAppearLocationID.Right ? k_offsetRight : k_offsetAbove;
        GameObject go = CreateGameObject(color);
        InitTextToggler(go, text);
        FloatingText floating = FinishCreation(go, text, TextTypeID.Text, overObject.DrawnCenter + offset, 0f, 0f, 0f, 1f, playSound);
        floating.m_rise = rise;
        floating.m_fade = fade;
        floating.m_punch = punch;
    }

    public static void CreateCurrencyFloatingText(string text, CurrencyID currency, Vector3 position, int itemLevel)
    {
        InfoTextColorID color = currency == CurrencyID.Premium ? InfoTextColorID.Blue : InfoTextColorID.Green;
        FinishCreation(CreateGameObject(color), text, TextTypeID.Text, position, 0f, 0f, 0f, LevelScale(itemLevel), true);
    }

    public static void CreateBonusPointsText(string text, int points, GameObject prefab, Vector3 position, int itemLevel)
    {
        FinishCreation(FromPrefab(prefab), text, TextTypeID.Text, position, 0f, 0f, 0f, LevelScale(itemLevel), true).m_punch = true;
    }

    public static void CreateObjectMatchedPointsText(int points, GameObject prefab, DrawnObject matchedObject)
    {
        if (matchedObject == null)
            return;
        FinishCreation(FromPrefab(prefab), "+" + points, TextTypeID.Text, matchedObject.DrawnCenter, 0f, 0f, 0f, 1f, true);
    }

    public static FloatingText CreateEventCurrencyAtLocation(Vector3 position, int amount)
    {
        return FinishCreation(CreateGameObject(InfoTextColorID.Blue), "+" + amount, TextTypeID.Text, position, 0f, 0f, 0f, 1f, true);
    }

    public static void CreateDragonPowerUp(DrawnObject dragon)
    {
        if (dragon == null || dragon.Definition == null)
            return;
        CreateDragonPowerUpAtLocation(dragon.DrawnCenter, dragon.Definition.DragonPower);
    }

    public static void CreateDragonPowerUpAtLocation(Vector3 position, int delta)
    {
        string text = (delta >= 0 ? "+" : string.Empty) + delta + " " + ScriptLocalization.Script.DragonPower;
        FinishCreation(CreateGameObject(delta >= 0 ? InfoTextColorID.Green : InfoTextColorID.Red), text, TextTypeID.Text, position, 0f, 0f, 0f, 1f, true).m_punch = true;
    }

    public static void CreateCelebrationText(Vector3 position)
    {
        FinishCreation(CreateGameObject(InfoTextColorID.Green), ScriptLocalization.Script.SuccessExclamation, TextTypeID.Text, position, 0f, 0f, 0f, 1.5f, false).m_punch = true;
    }

    // Shows this text over a piece of UI instead of its place in the world.
    public FloatingText OverUI(Component uiObject)
    {
        if (uiObject != null)
        {
            m_start = uiObject.transform.position;
            transform.position = m_start;
        }
        return this;
    }

    public FloatingText Reparent(GameObject parent)
    {
        if (parent != null)
            transform.SetParent(parent.transform, true);
        m_start = transform.position;
        return this;
    }

    public FloatingText AddCompleteCallback(Action onComplete)
    {
        m_onComplete += onComplete;
        return this;
    }

    void Update()
    {
        if (m_delay > 0f)
        {
            m_delay -= Time.deltaTime;
            return;
        }

        m_elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(m_elapsed / k_lifetime);
        if (m_rise)
            transform.position = m_start + Vector3.up * (k_riseDistance * t);
        if (m_punch)
            transform.localScale = m_scale * (1f + (k_punchScale - 1f) * Mathf.Sin(Mathf.Clamp01(t * 4f) * Mathf.PI));
        if (m_fade && m_label != null)
            m_label.alpha = t < 0.5f ? 1f : (1f - t) * 2f;

        if (t >= 1f)
        {
            Action onComplete = m_onComplete;
            m_onComplete = null;
            if (onComplete != null)
                onComplete();
            Destroy(gameObject);
        }
    }

    static GameObject FromPrefab(GameObject prefab)
    {
        return prefab != null ? Instantiate(prefab) : CreateGameObject(InfoTextColorID.Green);
    }

    static float LevelScale(int itemLevel)
    {
        return 1f + 0.1f * Mathf.Max(0, itemLevel - 1);
    }

    static Color ColorOf(InfoTextColorID color)
    {
        switch (color)
        {
            case InfoTextColorID.Red: return Color.red;
            case InfoTextColorID.Blue: return Color.blue;
            default: return Color.green;
        }
    }
}
