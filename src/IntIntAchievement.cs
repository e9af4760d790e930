/*
 * Grants an achievement once every configured condition holds, each condition comparing an integer
 * property against a threshold. SetProperties attaches properties to conditions by position and
 * subscribes to their update events. Each update rechecks all conditions, and granting or
 * disabling unsubscribes.
 */
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "NewIntIntAchievement", menuName = "Achievements/IntIntAchievement")]
public class IntIntAchievement : Achievement
{
    [SerializeField] List<Condition> conditions;

    public void SetProperties(List<AchievementProperty<int>> properties)
    {
        for (int i = 0; i < properties.Count; i++)
        {
            // Properties beyond the number of configured conditions are ignored.
            if (i < conditions.Count)
            {
                conditions[i].property = properties[i];
                conditions[i].property.PropertyUpdatedEvent += CheckForCondition;
            }
        }
    }

    public void CheckForCondition()
    {
        for(int i =0; i< conditions.Count; i ++)
        {
            if(!conditions[i].CheckCondition())
            {
                return;
            }
        }
        GrantAchievement();
    }

    public override void GrantAchievement()
    {
        base.GrantAchievement();
        for (int i = 0; i < conditions.Count; i++)
        {
            // Unsubscribing means later property updates cannot trigger a second grant.
            conditions[i].property.PropertyUpdatedEvent -= CheckForCondition;
        }
    }

    protected void OnDisable()
    {
        for (int i=0; i< conditions.Count; i ++)
        {
            if(conditions[i].property != null)
            {
                conditions[i].property.PropertyUpdatedEvent -= CheckForCondition;
            }
        }
    }
}

[System.Serializable]
public class Condition
{
    public bool greaterThan;
    public int comparisonValue;
    public AchievementProperty<int> property;

    public bool CheckCondition()
    {
        // Despite the name, greaterThan includes equality: with comparisonValue 10, a value of 10
        // passes either way.
        return greaterThan ? property.value >= comparisonValue : property.value <= comparisonValue;
    }
}
