/*
 * Fills the row's four texts in one call or blanks them all. The rank is also kept as a number,
 * with 0 for an empty row.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// One leaderboard row: rank, name, "#trailer" and statistic value.
/// </summary>
public class LeaderboardEntry : MonoBehaviour
{
    public TMP_Text positionText;
    public TMP_Text nameText;
    public TMP_Text trailerText;
    public TMP_Text valueText;

    public int position;

    public void SetValues(int position, string name, string trailer, int statValue)
    {
        this.position = position;
        positionText.text = position.ToString();
        // A null name shows "Unnamed", while a null trailer shows nothing at all.
        nameText.text = name ?? "Unnamed";
        trailerText.text = trailer == null ? string.Empty : "#" + trailer;
        valueText.text = statValue.ToString();
    }

    public void SetEmpty()
    {
        position = 0;
        positionText.text = nameText.text = trailerText.text = valueText.text = string.Empty;
    }
}
