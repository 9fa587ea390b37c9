using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Short texts dragons shout as they do things: loaded once per category from the localization terms
/// "Shouts/<category>_1", "_2", … and shown over the dragon as a floating text.
/// </summary>
public static class Shouts
{
    private static readonly Dictionary<ShoutCategoryID, List<string>> s_termsPerCategory = new Dictionary<ShoutCategoryID, List<string>>();

    public static void LoadShouts()
    {
        s_termsPerCategory.Clear();
        foreach (ShoutCategoryID category in Enum.GetValues(typeof(ShoutCategoryID)))
        {
            List<string> terms = new List<string>();
            for (int n = 1; ; n++)
            {
                string term = "Shouts/" + category + "_" + n;
                string text = LocalizationManager.GetTermTranslation(term);
                if (string.IsNullOrEmpty(text) || text == term)
                    break;
                terms.Add(term);
            }
            s_termsPerCategory[category] = terms;
        }
    }

    public static void Shout(ShoutCategoryID category, ShoutPrefabID prefab, Monster shouter)
    {
        List<string> terms;
        if (shouter == null || !s_termsPerCategory.TryGetValue(category, out terms) || terms.Count == 0)
            return;

        string text = LocalizationManager.GetTermTranslation(terms[UnityEngine.Random.Range(0, terms.Count)]);
        GameObject prefabObject = Resources.Load<GameObject>(prefab.ToString());
        GameObject textObject = prefabObject != null ? UnityEngine.Object.Instantiate(prefabObject) : FloatingText.CreateGameObject(InfoTextColorID.Blue);
        FloatingText.FinishCreation(textObject, text, TextTypeID.Text, shouter.DrawnCenter, 0f, 0f, 0.5f, 1f, false);
    }
}
