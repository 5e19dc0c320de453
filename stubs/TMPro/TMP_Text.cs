// Small replacement for the TextMesh Pro plug-in (TMPro.TMP_Text, TMP_TextInfo, TMP_LinkInfo): a text component that parses its <link="id">…</link> tags; there is no layout.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        private static readonly Regex LinkTag = new Regex("<link=(?:\"([^\"]*)\"|'([^']*)'|([^>]*))>");

        private string m_text = "";
        private readonly TMP_TextInfo m_textInfo = new TMP_TextInfo();

        public string text
        {
            get { return m_text; }
            set
            {
                m_text = value ?? "";
                var links = new List<TMP_LinkInfo>();
                foreach (Match m in LinkTag.Matches(m_text))
                {
                    string id = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                    links.Add(new TMP_LinkInfo(id));
                }
                m_textInfo.linkInfo = links.ToArray();
                m_textInfo.linkCount = links.Count;
            }
        }

        public TMP_TextInfo textInfo { get { return m_textInfo; } }
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public int linkCount;
    }

    public struct TMP_LinkInfo
    {
        private readonly string linkId;

        internal TMP_LinkInfo(string id)
        {
            linkId = id;
        }

        public string GetLinkID() { return linkId; }
    }

    public static class TMP_TextUtilities
    {
        /// <summary>The index of the link under the position. With no layout every link covers the whole text, so: the first link, or -1 when there is none.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            return text.textInfo.linkCount > 0 ? 0 : -1;
        }
    }
}
