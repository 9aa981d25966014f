using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// The tutorials, from Resources "TutorialConfig":
// <Tutorials><Tutorial ID="1" [Trigger="PVELevelTutorialTrigger" Data="1001"]>
//   <Step [Trigger=".." Data=".."] [Condition="IsReadyToNextTutorial"]><Action Name="EnterTutorialLevel" Params="983"/></Step>
// </Tutorial></Tutorials>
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
            info.trigger = Attribute(node, "Trigger");
            info.triggerData = Attribute(node, "Data");
            foreach (XmlNode stepNode in node.SelectNodes("Step"))
            {
                TutorialStepInfo step = new TutorialStepInfo();
                step.trigger = Attribute(stepNode, "Trigger");
                step.triggerData = Attribute(stepNode, "Data");
                step.condition = Attribute(stepNode, "Condition");
                foreach (XmlNode actionNode in stepNode.SelectNodes("Action"))
                {
                    TutorialActionInfo action = new TutorialActionInfo();
                    action.name = Attribute(actionNode, "Name");
                    string parameters = Attribute(actionNode, "Params");
                    action.parameters = parameters == null ? new string[0] : parameters.Split(',');
                    step.actions.Add(action);
                }
                info.steps.Add(step);
            }
            sTutorialDict[info.tutorialId] = info;
        }
    }

    private static string Attribute(XmlNode node, string name)
    {
        XmlAttribute attribute = node.Attributes[name];
        return attribute == null ? null : attribute.Value;
    }
}
