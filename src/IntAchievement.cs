using UnityEngine;

/// <summary>
/// Grants when the watched int reaches comparisonValue. The comparison is inclusive in both
/// directions.
/// </summary>
[CreateAssetMenuAttribute(fileName = "NewIntAchievement", menuName = "Achievements/IntAchievement")]
public class IntAchievement : Achievement {

    public bool greaterThan;
    public int comparisonValue;
    public AchievementProperty<int> property;

    public IntAchievement()
    {

    }

    /// <summary>
    /// Set the property and subscribe to its PropertyUpdatedEvent; called when this achievement is added to list of achievements
    /// </summary>
    public void SetProperty(AchievementProperty<int> property)
    {
        this.property = property;
        this.property.PropertyUpdatedEvent += CheckForCondition;
    }

    /// <summary>
    /// Checks to see if the property value has changed to the condition value
    /// </summary>
    public void CheckForCondition()
    {
        // With greaterThan true and comparisonValue 5, values of 5 and 6 grant but 4 does not.
        // With it false, 5 and 4 grant.
        if (greaterThan)
        {
            if(property.value >= comparisonValue)
            {
                GrantAchievement();
            }
        }       
        else
        {
            if(property.value <= comparisonValue)
            {
                GrantAchievement();
            }
        }
    }

    /// <summary>
    /// Unsubscribes from the property changed event of the property after achievement is achieved
    /// </summary>
    public override void GrantAchievement()
    {
        base.GrantAchievement();
        // Unsubscribed after the first grant, so later updates cannot fire it again.
        property.PropertyUpdatedEvent -= CheckForCondition;
    }

    /// <summary>
    /// Also unsubscribes when the asset is disabled. Removing a handler that is not attached does
    /// nothing.
    /// </summary>
    protected void OnDisable()
    {
        if (property != null)
        {
            property.PropertyUpdatedEvent -= CheckForCondition;
        }
    }
}
