using UnityEngine;

[CreateAssetMenu(fileName = "NewBoolAchievement", menuName = "Achievements/BoolAchievement")]
public class BoolAchievement : Achievement {

    [Tooltip("Should achievement activate on true or false value?")]
    public bool conditionValue;
    public AchievementProperty<bool> property;

    public BoolAchievement()
    {

    }

    /// <summary>
    /// Set the property and subscribe to its PropertyUpdatedEvent; called when this achievement is added to list of achievements
    /// </summary>
    public void SetProperty(AchievementProperty<bool> boolProperty)
    {
        // Until this runs, property is unset and CheckForCondition has nothing to read.
        property = boolProperty;
        property.PropertyUpdatedEvent += CheckForCondition;
    }

    /// <summary>
    /// Checks to see if the property value has changed to the condition value
    /// </summary>
    public void CheckForCondition()
    {
        // Grants on any update where the value equals conditionValue, including when it was
        // already equal before.
        if(property.value == conditionValue)
        {
            GrantAchievement();
        }
    }

    /// <summary>
    /// Unsubscribes from the property changed event of the property after achievement is achieved
    /// </summary>
    public override void GrantAchievement()
    {
        base.GrantAchievement();
        // Unsubscribing after the grant keeps later updates from granting again.
        property.PropertyUpdatedEvent -= CheckForCondition;
    }

    /// <summary>
    /// Also unsubscribes when the asset is disabled. Removing a handler that is not attached does
    /// nothing.
    /// </summary>
    protected void OnDisable()
    {
        if(property != null)
        {
            property.PropertyUpdatedEvent -= CheckForCondition;
        }
    }
}
