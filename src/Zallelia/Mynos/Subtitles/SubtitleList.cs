/*
 * Holds a list of subtitles and a framework version, and serializes them as the root element of an
 * XML document.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Zallelia.Mynos.EventData;

namespace Zallelia.Mynos.Subtitles
{
    [XmlRoot(ElementName = "SubtitleList", Namespace = "http://www.zallelia.example/mynos", IsNullable = false)]
    [System.Serializable]
    public class SubtitleList
    {
        public SubtitleList()
        {
            // A new instance starts with an empty list, so subtitles can be added without a null
            // check.
            Subtitles = new List<SubtitleData>();
        }

        public VersionInfo FrameworkVersion { get; set; }

        public List<SubtitleData> Subtitles { get; set; }
    }
}
