using UnityEngine;

[System.Serializable]
public abstract class Achievement : ScriptableObject
{
    /// <summary>
    /// Subscribers receive the asset name, sprite and description when the achievement is granted.
    /// </summary>
    public delegate void achievementAchieved(string name, Sprite texture, string description);
    public event achievementAchieved OnAchievementAchieved;

    public Sprite image;
    public string description;

    /// <summary>
    /// Invokes the OnAchievementAchieved event with the sprite and string of the ScriptableObject
    /// </summary>
    public virtual void GrantAchievement()
    {
        // With no subscribers, granting does nothing.
        if(OnAchievementAchieved != null)
        {
            OnAchievementAchieved(this.name, image, description);
        }
    }
}
