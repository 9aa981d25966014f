using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The battle's extra goals and how far they are: items collected, combos made.
public class UILoot : MonoBehaviour
{
    [SerializeField]
    private Text txtGoals;

    private Dictionary<EExtraGoal, Object> extraGoalDic;

    public void GenerateLootItem(Dictionary<EExtraGoal, Object> goals)
    {
        extraGoalDic = goals;
        foreach (Object goal in goals.Values)
        {
            GoalData goalData = goal as GoalData;
            if (goalData != null)
            {
                goalData.pos = transform.position;
            }
        }
    }

    private void Update()
    {
        if (extraGoalDic == null)
        {
            return;
        }
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (KeyValuePair<EExtraGoal, Object> goal in extraGoalDic)
        {
            GoalData goalData = goal.Value as GoalData;
            if (goalData != null)
            {
                sb.AppendFormat("{0} {1}/{2} ", goal.Key, goalData.currentCount, goalData.goalCount);
            }
        }
        txtGoals.text = sb.ToString().TrimEnd();
    }
}
