/*
 * Achievement with no conditions of its own; granting just runs the base behavior.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewSpecialAchievement", menuName = "Achievements/SpecialAchievement")]
public class SpecialAchievement : Achievement
{
    public override void GrantAchievement()
    {
        base.GrantAchievement();
    }
}
