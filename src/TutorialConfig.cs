using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// The tutorials, from Resources "TutorialConfig": <Tutorials><Tutorial ID="1"/>...</Tutorials>.
public static class TutorialConfig
{
    private const string FILE = "TutorialConfig";

    public static Dictionary<int, TutorialInfo> sTutorialDict = new Dictionary<int, TutorialInfo>();

    public static void LoadXML()
    {
        sTutorialDict.Clear();
        TextAsset asset = Resources.Load<TextAsset>(FILE);
        if (asset == null)
        {
            return;
        }
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(asset.text);
        foreach (XmlNode node in doc.SelectNodes("Tutorials/Tutorial"))
        {
            TutorialInfo info = new TutorialInfo();
            info.tutorialId = int.Parse(node.Attributes["ID"].Value);
            sTutorialDict[info.tutorialId] = info;
        }
    }
}
