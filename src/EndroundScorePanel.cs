using TMPro;
using UnityEngine;

/// <summary>
/// End-of-round panel showing the player's rank points.
/// </summary>
public class EndroundScorePanel : MonoBehaviour
{
    public TMP_Text scoreText;

    public void Show(int rankPoints)
    {
        gameObject.SetActive(true);
        UpdateScoreValue(rankPoints);
    }

    public void UpdateScoreValue(int rankPoints)
    {
        scoreText.text = rankPoints.ToString();
    }
}
