using UnityEngine;

/// <summary>
/// Works like IntAchievement, but the threshold is set from code. Until SetComparisonValue runs, no
/// update grants.
/// </summary>
[CreateAssetMenuAttribute(fileName = "NewDynamicIntAchievement", menuName = "Achievements/DynamicIntAchievement")]
public class DynamicIntAchievement : Achievement {

    public bool greaterThan;

    int dynamicComparisonValue;
    /// <summary>
    /// These fields are private and not serialized, so the threshold starts unset when the asset
    /// loads.
    /// </summary>
    bool comparisonValueSet;

    public AchievementProperty<int> property;

    public DynamicIntAchievement()
    {

    }

    /// <summary>
    /// Set the comparison value in code rather than editor
    /// </summary>
    public void SetComparisonValue(int value)
    {
        dynamicComparisonValue = value;
        comparisonValueSet = true;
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
    /// Checks to see if the property value has changed to the comparison value
    /// </summary>
    public void CheckForCondition()
    {
        // Updates before the threshold is set are ignored, not queued. A value that is already
        // past the threshold only grants on the next update.
        if(comparisonValueSet)
        {
            // Both comparisons are inclusive. With a threshold of 10, a value of 10 grants in
            // either direction.
            if (greaterThan)
            {
                if (property.value >= dynamicComparisonValue)
                {
                    GrantAchievement();
                }
            }
            else
            {
                if (property.value <= dynamicComparisonValue)
                {
                    GrantAchievement();
                }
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

    protected void OnDisable()
    {
        if (property != null)
        {
            property.PropertyUpdatedEvent -= CheckForCondition;
        }
    }
}
