using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

// The daily login rewards by day, from LoginReward.xml; days past the last one start over.
public static class LoginRewardDataManager
{
    public class LoginReward
    {
        public string ItemId;
        public int ItemAmount;
    }

    private static List<List<LoginReward>> _days;

    public static List<LoginReward> GetLoginReward(int dayIndex)
    {
        if (_days == null)
        {
            LoadXml();
        }
        if (_days.Count == 0 || dayIndex < 1)
        {
            return new List<LoginReward>();
        }
        return _days[(dayIndex - 1) % _days.Count];
    }

    private static void LoadXml()
    {
        _days = new List<List<LoginReward>>();
        TextAsset asset = Resources.Load<TextAsset>("LoginReward");
        if (asset == null)
        {
            return;
        }
        XmlDocument xmlDoc = new XmlDocument();
        using (StringReader sr = new StringReader(asset.text))
        {
            xmlDoc.Load(sr);
        }
        foreach (XmlNode dayNode in xmlDoc.LastChild.ChildNodes)
        {
            List<LoginReward> rewards = new List<LoginReward>();
            foreach (XmlNode rewardNode in dayNode.ChildNodes)
            {
                rewards.Add(new LoginReward
                {
                    ItemId = rewardNode.Attributes["ItemId"].Value,
                    ItemAmount = int.Parse(rewardNode.Attributes["ItemAmount"].Value)
                });
            }
            _days.Add(rewards);
        }
    }
}
