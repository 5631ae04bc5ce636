/*
 * Converts lip-sync viseme timelines between List<Viseme> and an XML document, and tidies that
 * XML. The document has Viseme elements under a VisemeToMorph root, each with startingPoint,
 * endPoint and duration attributes in seconds. The document lives in the static XmlDoc and Root
 * pair, so building, cleaning and saving share one state. GenerateXMLDocFromVisemeList or
 * CreateDeclarationAndRoot must set up Root before nodes are appended or the file is saved.
 * Cleaning first folds visemes shorter than a threshold into the next one, then merges neighbours
 * with the same name. Helpers also measure an AudioClip's mean amplitude over a viseme and build
 * random timelines.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Zallelia.Mynos.Systems.LipSync
{
    public class VisemeXML
    {
        /// <summary>
        /// The readers look attributes up by these exact names, so writer and reader must use the
        /// same strings.
        /// </summary>
        public const string ROOTNODE_NAME = "VisemeToMorph";
        public const string VISEMENODE_NAME = "Viseme";
        public const string ATTRIBUTE_STARTINGPOINT_NAME = "startingPoint";
        public const string ATTRIBUTE_ENDPOINT_NAME = "endPoint";
        public const string ATTRIBUTE_DURATION_NAME = "duration";

        /// <summary>
        /// The shared document that all static builders write to; ClearXmlDoc and
        /// CreateDeclarationAndRoot reset it.
        /// </summary>
        private static XmlDocument xmlDoc = new XmlDocument();

        public static XmlDocument XmlDoc
        {
            get { return VisemeXML.xmlDoc; }
            set { VisemeXML.xmlDoc = value; }
        }

        private static XmlNode root;

        public static XmlNode Root
        {
            get { return VisemeXML.root; }
            set { VisemeXML.root = value; }
        }

        /// <summary>
        /// Root is cleared here, so appends throw inside their try and are only logged until
        /// CreateDeclarationAndRoot runs again.
        /// </summary>
        public static void ClearXmlDoc()
        {
            VisemeXML.XmlDoc = new XmlDocument();
            VisemeXML.Root = null;
        }

        /// <summary>
        /// xmlVersion and encoding are not used, and no declaration node is added. The root
        /// therefore stays the document's first child, which CleanXML, DeleteShortVisemes and
        /// ConvertXMLDocToVisemeList rely on.
        /// </summary>
        public static void CreateDeclarationAndRoot(string xmlVersion = "1.0", string encoding = "")
        {
            try
            {
                if (XmlDoc != null)
                {
                    XmlDoc.RemoveAll();
                    Root = XmlDoc.CreateElement(ROOTNODE_NAME);
                    XmlDoc.AppendChild(Root);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// Times are formatted with the current culture and then commas become dots. A
        /// German-locale 0,25 is therefore stored as 0.25 and reads back with the invariant
        /// culture. Any exception, such as a null Root, is logged and the node is dropped.
        /// </summary>
        public static void CreateAndAppendNodeUnderRoot(string visemeName, double start, double end)
        {
            XmlNode childNode = null;

            try
            {
                childNode = XmlDoc.CreateElement(VISEMENODE_NAME);
                childNode.InnerText = visemeName;

                var startPointAttribute = XmlDoc.CreateAttribute(ATTRIBUTE_STARTINGPOINT_NAME);
                startPointAttribute.InnerText = System.Convert.ToString(start).Replace(',', '.');
                childNode.Attributes.Append(startPointAttribute);

                startPointAttribute = XmlDoc.CreateAttribute(ATTRIBUTE_ENDPOINT_NAME);
                startPointAttribute.InnerText = System.Convert.ToString(end).Replace(',', '.');
                childNode.Attributes.Append(startPointAttribute);

                startPointAttribute = XmlDoc.CreateAttribute(ATTRIBUTE_DURATION_NAME);
                // Duration is end minus start; for example, 0.25 to 0.4 gives 0.15.
                startPointAttribute.InnerText = System.Convert.ToString(end - start).Replace(',', '.');
                childNode.Attributes.Append(startPointAttribute);

                Root.AppendChild(childNode);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// The check finds ".xml" anywhere in the path. "visemes" becomes "visemes.xml", while
        /// "a.xml.bak" is saved as it is.
        /// </summary>
        public static void SaveXMLFile(string path)
        {
            if (!path.Contains(".xml"))
            {
                path += ".xml";
            }
            XmlDoc.Save(path);
        }

        public static void SaveXMLFile(string path, List<Viseme> visemeList)
        {
            GenerateXMLDocFromVisemeList(visemeList);
            SaveXMLFile(path);
        }

        /// <summary>
        /// Cleaning returns a new document, so Root is pointed at its element to keep later appends
        /// on the document that was saved.
        /// </summary>
        public static void SaveXMLFile(string path, List<Viseme> visemeList, double filterValue)
        {
            GenerateXMLDocFromVisemeList(visemeList);
            XmlDoc = CleanXML(XmlDoc, filterValue);
            Root = XmlDoc.DocumentElement;
            SaveXMLFile(path);
        }

        public static void GenerateXMLDocFromVisemeList(List<Viseme> vList)
        {
            CreateDeclarationAndRoot("1.0", string.Empty);
            foreach (Viseme vis in vList)
            {
                CreateAndAppendNodeUnderRoot(vis.Vis, vis.Start, vis.End);
            }
        }

        /// <summary>
        /// filterValue is in milliseconds, as DeleteShortVisemes expects.
        /// </summary>
        public static void CleanVisemeXML(double filterValue)
        {
            XmlDoc = CleanXML(XmlDoc, filterValue);
            Root = XmlDoc.DocumentElement;
        }

        /// <summary>
        /// Builds a new document in which each run of consecutive same-named Viseme elements
        /// becomes one element. It spans from the run's first start to its last end, and its
        /// duration is recomputed. Example: AI 0–0.1, AI 0.1–0.3, O 0.3–0.5 becomes AI 0–0.3
        /// (duration 0.3) and O 0.3–0.5. The short-viseme pass runs first and changes the passed
        /// document in place.
        /// </summary>
        public static XmlDocument CleanXML(XmlDocument xmlDoc, double filterValue)
        {
            var copyDoc = new XmlDocument();
            XmlNode newRoot = copyDoc.CreateElement(ROOTNODE_NAME);
            copyDoc.AppendChild(newRoot);

            xmlDoc = DeleteShortVisemes(xmlDoc, filterValue);
            var root = xmlDoc.FirstChild.FirstChild;
            while (root != null)
            {
                string savedStartPointTimeStamp = root.Attributes[ATTRIBUTE_STARTINGPOINT_NAME].InnerText;
                string savedEndPointTimeStamp = root.Attributes[ATTRIBUTE_ENDPOINT_NAME].InnerText;

                if (root.NextSibling != null)
                {
                    // Moves root to the last node of the run. The break stops before NextSibling
                    // is read on the final node.
                    while (root.InnerText == root.NextSibling.InnerText)
                    {
                        savedEndPointTimeStamp = root.NextSibling.Attributes[ATTRIBUTE_ENDPOINT_NAME].InnerText;
                        root = root.NextSibling;

                        if (root.NextSibling == null) break;
                    }
                }

                // The last node of the run is deep-copied into copyDoc and then given the run's
                // start and end.
                var nodeCopy = copyDoc.ImportNode(root, true);

                nodeCopy.Attributes[ATTRIBUTE_STARTINGPOINT_NAME].InnerText = savedStartPointTimeStamp;
                nodeCopy.Attributes[ATTRIBUTE_ENDPOINT_NAME].InnerText = savedEndPointTimeStamp;

                // DeleteShortVisemes changes start and end without touching duration, so the value
                // is recomputed here with the invariant culture.
                nodeCopy.Attributes[ATTRIBUTE_DURATION_NAME].InnerText =
                    (System.Convert.ToDouble(savedEndPointTimeStamp, CultureInfo.InvariantCulture) -
                    System.Convert.ToDouble(savedStartPointTimeStamp, CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);

                newRoot.AppendChild(nodeCopy);
                root = root.NextSibling;
            }
            return copyDoc;
        }

        /// <summary>
        /// minDuration is in milliseconds while the duration attributes are in seconds, hence the
        /// division by 1000. A node shorter than that is removed, and the next node takes over its
        /// start. Example with minDuration 50: A 0–0.03 and B 0.03–0.2 become B 0–0.2. If B were
        /// short too, C would absorb both.
        /// </summary>
        public static XmlDocument DeleteShortVisemes(XmlDocument xmlDoc, double minDuration)
        {
            var documentRoot = xmlDoc.FirstChild;
            var root = xmlDoc.FirstChild.FirstChild;

            while (root != null)
            {
                var rootCopy = root;

                string savedStartPointTimeStamp = root.Attributes[ATTRIBUTE_STARTINGPOINT_NAME].InnerText;
                string savedEndPointTimeStamp = root.Attributes[ATTRIBUTE_ENDPOINT_NAME].InnerText;

                // The last node has nothing to fold into, so it is handled after the loop.
                if (root.NextSibling != null)
                {
                    while (GetVisemeDurationFromNode(root) < (minDuration / 1000.0))
                    {
                        savedEndPointTimeStamp = root.NextSibling.Attributes[ATTRIBUTE_ENDPOINT_NAME].InnerText;

                        var deletable = root.NextSibling;
                        root = documentRoot.RemoveChild(root);
                        // root moves on to the successor, which is the node that survives and is
                        // checked again by the while condition.
                        root = deletable;

                        if (root.NextSibling == null) break;
                    }
                }

                root.Attributes[ATTRIBUTE_STARTINGPOINT_NAME].Value = savedStartPointTimeStamp;
                root.Attributes[ATTRIBUTE_ENDPOINT_NAME].Value = savedEndPointTimeStamp;

                // After a removal, root already points at the surviving node, which is examined
                // once more on the next pass rather than skipped.
                if (root == rootCopy)
                {
                    root = root.NextSibling;
                }
            }

            // A short final node is removed rather than merged, so the timeline can end earlier
            // than before.
            XmlNode lastNode = documentRoot.LastChild;
            if (lastNode != null &&
                (GetVisemeDurationFromNode(lastNode) < (minDuration / 1000.0)))
            {
                documentRoot.RemoveChild(lastNode);
            }

            return xmlDoc;
        }

        public static string GetVisemeNameFromNode(XmlNode node)
        {
            string nodeName = node.InnerText;
            return nodeName;
        }

        /// <summary>
        /// Commas are turned into dots before invariant parsing, so values written in either style
        /// parse. A missing attribute throws.
        /// </summary>
        public static double GetStartValueFromNode(XmlNode node)
        {
            double nodeValue;
            string value = node.Attributes[ATTRIBUTE_STARTINGPOINT_NAME].InnerText;
            value = value.Replace(',', '.');
            nodeValue = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);

            return nodeValue;
        }

        public static double GetEndValueFromNode(XmlNode node)
        {
            double nodeValue;
            string value = node.Attributes[ATTRIBUTE_ENDPOINT_NAME].InnerText;
            value = value.Replace(',', '.');
            nodeValue = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);

            return nodeValue;
        }

        public static double GetVisemeDurationFromNode(XmlNode node)
        {
            double nodeValue;
            string value = node.Attributes[ATTRIBUTE_DURATION_NAME].InnerText;
            value = value.Replace(',', '.');
            nodeValue = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);

            return nodeValue;
        }

        public static string GetAttributevalueFromNode(string attributeName, XmlNode node)
        {
            string value = node.Attributes[attributeName].InnerText;
            return value;
        }

        /// <summary>
        /// Reads every child of the document's first node as a viseme, in document order. Each
        /// child must have startingPoint and endPoint attributes. The duration attribute is not
        /// read.
        /// </summary>
        public static List<Viseme> ConvertXMLDocToVisemeList(XmlDocument doc)
        {
            XmlNode rootNode = doc.FirstChild;
            XmlNodeList nodes = rootNode.ChildNodes;

            List<Viseme> resultList = new List<Viseme>();
            foreach (XmlNode node in nodes)
            {
                string visemeName = GetVisemeNameFromNode(node);
                double startValue = GetStartValueFromNode(node);
                double endValue = GetEndValueFromNode(node);

                Viseme theViseme = new Viseme(startValue, endValue, visemeName);

                resultList.Add(theViseme);
            }

            return resultList;
        }

        /// <summary>
        /// The text is built from the static Root rather than from doc, with one tab-indented line
        /// per child element.
        /// </summary>
        public static string PrintXMLDoc(XmlDocument doc)
        {
            string textRepresentation = string.Empty;

            textRepresentation += "<" + Root.Name + ">" + "\n";
            foreach (XmlNode rootChild in Root.ChildNodes)
            {
                textRepresentation += ("\t" + "<" + rootChild.Name);

                foreach (XmlAttribute rootChildAttribute in rootChild.Attributes)
                {
                    textRepresentation += (" " + rootChildAttribute.Name + " = " +
                                           "\"" + rootChildAttribute.InnerText + "\"");
                }
                textRepresentation += (">" + rootChild.InnerText + "</" + rootChild.Name + ">" + "\n");
            }
            textRepresentation += "</" + Root.Name + ">";

            return textRepresentation;
        }

        /// <summary>
        /// Returns the mean absolute sample value over [startSample, endSample), or -1 when the
        /// range is empty or reversed. Example: samples 0.5, -0.3 and 0.1 average to 0.3.
        /// </summary>
        public static float GetAverageVolumeFromToAudioSample(int startSample, int endSample, AudioClip aClip)
        {
            if (startSample >= endSample)
            {
                Debug.Log("cant get average volume between these samples. start must be less than end sample");
                return -1;
            }

            int count = endSample - startSample;
            var data = new float[count];
            aClip.GetData(data, startSample);

            float[] absArray = new float[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                absArray[i] = Mathf.Abs(data[i]);
            }
            List<float> resultList = new List<float>(absArray);
            float result = resultList.Average();

            return result;
        }

        /// <summary>
        /// The product is truncated toward zero; at 44100 Hz, 0.5 s gives sample 22050.
        /// </summary>
        public static int GetAudioSampleAtSecond(double sec, AudioClip aClip)
        {
            double frequency = (double)aClip.frequency;
            int sample = (int)(frequency * sec);

            return sample;
        }

        /// <summary>
        /// A zero-length viseme maps both ends to the same sample and so yields -1.
        /// </summary>
        public static float GetAverageVolumeOfViseme(Viseme vis, AudioClip aClip)
        {
            int startSample = GetAudioSampleAtSecond(vis.Start, aClip);
            int endSample = GetAudioSampleAtSecond(vis.End, aClip);

            return GetAverageVolumeFromToAudioSample(startSample, endSample, aClip);
        }

        /// <summary>
        /// Builds a back-to-back random timeline starting at 0. The number of slots is clipLength /
        /// minVisemeDuration, truncated. Example: a length of 1.0 and a minimum of 0.1 give up to
        /// 10 visemes. Names are looked up in the PrestonBlair set by index.
        /// </summary>
        public static List<Viseme> GenerateRandomVisemeList(float audioClipLength, float minVisemeDuration, int visemeSetLength)
        {
            System.Random random = new System.Random();
            List<Viseme> result = new List<Viseme>();

            float fDuration = audioClipLength;
            int iTimesDurIsgreaterVisemeLength = (int)(fDuration / minVisemeDuration);
            int iVisemeSetMaxIndex = visemeSetLength - 1;

            for (int j = 0; j < iTimesDurIsgreaterVisemeLength; j++)
            {
                //kein visem wird 3 mal hintereinander angezeigt
                int i = random.Next((iVisemeSetMaxIndex));
                // The first two visemes may share an index. Index 2 must differ from the two
                // before it, and every later index from the three before it.
                if (j == 2)
                {
                    while (i == result[j - 1].Index || i == result[j - 2].Index)
                    {
                        i = random.Next(iVisemeSetMaxIndex);
                    }
                }
                else if (j > 2)
                {
                    while (i == result[j - 1].Index || i == result[j - 2].Index || i == result[j - 3].Index)
                    {
                        i = random.Next(iVisemeSetMaxIndex);
                    }
                }

                string visName = Viseme.ConvertIndexToVisemeName(i);

                double startvalue;
                if (result.Count >= 1)
                {
                    startvalue = result[j - 1].End;
                }
                else
                {
                    startvalue = 0;
                }

                // Next's upper bound is exclusive, so with a minimum of 0.1 each duration is
                // 100–199 whole milliseconds.
                int milliseconds = random.Next((int)(minVisemeDuration * 1000), (int)(2 * minVisemeDuration * 1000));
                double endvalue = startvalue + (milliseconds / 1000f);

                // When a viseme would pass the clip end, it is clamped to the end. If the
                // remaining stretch is shorter than the minimum, it is added to the previous
                // viseme and the list returns at once. Otherwise the clamped viseme is added and
                // setting j ends the loop.
                if (endvalue > fDuration)
                {
                    endvalue = fDuration;
                    double duration = endvalue - startvalue;
                    if (duration < minVisemeDuration && j >= 1)
                    {
                        result[j - 1].End = endvalue;
                        return result;
                    }
                    j = iTimesDurIsgreaterVisemeLength;
                }

                Viseme vm = new Viseme(startvalue, endvalue, visName);
                result.Add(vm);
            }

            return result;
        }

        // =============================================================================
        // Inner classes

        public class VisemeSets
        {
            public class PrestonBlair
            {
                [SerializeField]
                static List<string> prestonSet = new List<string>() {"AI","O","E","U","etc","L","WQ","MBP","FV", "rest"};

                /// <summary>
                /// set in Prestonblair order
                /// </summary>
                public static List<string> PrestonSet
                {
                    get
                    {
                        return prestonSet;
                    }
                }

                /// <summary>
                /// Rebuilds a name-to-index table on every call. An unknown name gives null from
                /// the Hashtable, and the int cast then throws.
                /// </summary>
                public static int GetIndexOfVisemeByName(string name)
                {
                    Hashtable ht = new Hashtable();

                    for (int i = 0; i < PrestonSet.Count; i++)
                    {
                        ht.Add(PrestonSet[i], i);
                    }

                    return ((int)ht[name]);
                }

                /// <summary>
                /// An out-of-range index is logged and returns the name "ERROR", which is not in
                /// the set, so Viseme.Index maps it to -1.
                /// </summary>
                public static string GetNameOfVisemeByIndex(int index)
                {
                    if (index < 0 || index >= PrestonSet.Count)
                    {
                        Debug.Log("viseme index out of range");
                        return "ERROR";
                    }

                    return PrestonSet[index];
                }
            }
        }
    }
}
