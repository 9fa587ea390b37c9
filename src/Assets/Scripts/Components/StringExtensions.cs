using UnityEngine;

namespace BrataRen.MergeDragons.Util.Extensions
{
    /// <summary>
    /// A prefab or object name read as what it names: a popup's definition, an object's definition.
    /// </summary>
    public static class StringExtensions
    {
        public static ModalDialogDefinition ModalDialogDefinition(this string prefabName)
        {
            return global::ModalDialogDefinition.Create(prefabName);
        }

        // The object's definition, or null when none is loaded under that name (an error in the log when asked to say so).
        public static MatchObjectDefinition MatchObjectDefinition(this string prefabName, bool logErrorIfMissing)
        {
            MatchObjectDefinition def;
            if (!global::MatchObjectDefinition.Definitions.TryGetValue(prefabName, out def) && logErrorIfMissing)
            {
                Debug.LogError("No MatchObjectDefinition named " + prefabName);
            }
            return def;
        }
    }
}
