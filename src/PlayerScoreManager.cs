/*
 * Holds the player's score in memory, mirrors it to an optional label through the property setter,
 * and persists it under one PlayerPrefs key; Start restores the saved value.
 */
using TMPro;
using UnityEngine;

namespace TwentyTwentyFive
{
    public class PlayerScoreManager : MonoBehaviour
{
    private int _currentPlayerScore;
    [SerializeField] private TextMeshProUGUI _scoreText;
    private string PlayerScoreKey = "CurrentPlayerScore";

    void Start()
    {
        CurrentPlayerScore = LoadPlayerScore();
    }

    public int CurrentPlayerScore
    {
      get => _currentPlayerScore;
      set
      {
        _currentPlayerScore = value;
        if (_scoreText != null) 
        {
            _scoreText.text = $"Score: {value}";
        }
      }
    }

    public void SavePlayerScore()
    {
        // Changes made through the property stay in memory until this is called.
        PlayerPrefs.SetInt(PlayerScoreKey, CurrentPlayerScore);
        PlayerPrefs.Save();
    }

    public void ResetPlayerScore()
    {
        CurrentPlayerScore = 0;
        PlayerPrefs.SetInt(PlayerScoreKey, CurrentPlayerScore);
        PlayerPrefs.Save();
    }

    public int LoadPlayerScore()
    {
        // A missing key gives 0.
        if (PlayerPrefs.HasKey(PlayerScoreKey))
        {
            return PlayerPrefs.GetInt(PlayerScoreKey);
        }
        return 0;
    }
}
}
