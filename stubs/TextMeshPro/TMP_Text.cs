// Stand-in for TextMeshPro (TMPro): text components keep their text and font; the links are read from the text's <link="id"> tags; nothing is drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }

    public class TextMeshProFont : TMP_FontAsset
    {
    }

    public struct TMP_LinkInfo
    {
        public int hashCode;
        public string linkName { get; set; }
        // Where the link's visible text starts, and its length, among the text's visible characters.
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public int characterCount;
    }

    public class TMP_Text : MonoBehaviour
    {
        static readonly Regex s_tag = new Regex("<(/?)([a-zA-Z]+)(?:=\"?([^\">]*)\"?)?[^>]*>");

        string m_text = "";

        public TMP_FontAsset font { get; set; }
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();

        public string text
        {
            get { return m_text; }
            set
            {
                m_text = value ?? "";
                var links = new List<TMP_LinkInfo>();
                int visible = 0, last = 0, open = -1;
                foreach (Match tag in s_tag.Matches(m_text))
                {
                    visible += tag.Index - last;
                    last = tag.Index + tag.Length;
                    if (!string.Equals(tag.Groups[2].Value, "link", System.StringComparison.OrdinalIgnoreCase)) continue;
                    if (tag.Groups[1].Value.Length == 0)
                    {
                        string id = tag.Groups[3].Value;
                        links.Add(new TMP_LinkInfo { hashCode = id.GetHashCode(), linkName = id, linkTextfirstCharacterIndex = visible });
                        open = links.Count - 1;
                    }
                    else if (open >= 0)
                    {
                        TMP_LinkInfo link = links[open];
                        link.linkTextLength = visible - link.linkTextfirstCharacterIndex;
                        links[open] = link;
                        open = -1;
                    }
                }
                textInfo.characterCount = visible + m_text.Length - last;
                textInfo.linkInfo = links.ToArray();
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public static class TMP_TextUtilities
    {
        // With nothing drawn, the text is taken as one line across the screen: the position's x picks the visible character; answers the index of the link holding it, or -1.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            TMP_TextInfo info = text.textInfo;
            if (info.characterCount == 0 || Screen.width <= 0) return -1;
            int character = (int)(position.x / Screen.width * info.characterCount);
            for (int i = 0; i < info.linkInfo.Length; i++)
            {
                TMP_LinkInfo link = info.linkInfo[i];
                if (character >= link.linkTextfirstCharacterIndex && character < link.linkTextfirstCharacterIndex + link.linkTextLength) return i;
            }
            return -1;
        }
    }
}
