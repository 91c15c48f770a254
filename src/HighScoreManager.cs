/*
 * Keeps up to 100 name and score entries, persists them to PlayerPrefs as indexed name and value
 * key pairs, and writes them into the score display's text. Start loads and renders the saved
 * entries, then hooks the submit and reset buttons. Submitting takes the saved player score from a
 * PlayerScoreManager on the same GameObject, adds the entry, saves, re-renders, swaps the input
 * panel for the display panel and zeroes the saved player score. Pressing M shows or hides the
 * reset button.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TMPro;
using CS.AudioToolkit;
using UnityEngine.UI;

namespace TwentyTwentyFive
{
public class HighScoreManager : MonoBehaviour
{
    public ScoreInput scoreInput;
    public ScoreDisplay scoreDisplay;
    public TextMeshProUGUI scoreText;

    public TextMeshProUGUI yourScoreText;

    public Button ScoreResetButton;

    /// <summary>
    /// Held in ascending score order after each AddHighScore; LoadHighScores restores it in saved
    /// index order, so that order carries across sessions.
    /// </summary>
    List<HighScoreEntry> highScores = new List<HighScoreEntry>();
    private const int MaxHighScores = 100;

    void Start()
    {
      // for debug
      AudioController.Play("WINFLUTE");
       
      LoadHighScores();

      DisplayHighScores();

      // Attach the OnSubmitScore method to the submit button
      scoreInput.SubmitButton.onClick.AddListener(OnSubmitScore);
      ScoreResetButton.onClick.AddListener(ClearHighScores);
    }

    void Update()
    {
      if(Input.GetKeyDown(KeyCode.M))
      {
        if(ScoreResetButton != null)
        {
        ScoreResetButton.gameObject.SetActive(!ScoreResetButton.gameObject.activeSelf);
        }
      }
    }



    void OnSubmitScore()
    {
      string playerName = scoreInput.NameInput.text;

      var playerScoreManager = GetComponent<PlayerScoreManager>();

      // Read from PlayerPrefs rather than the manager's in-memory value, so only a score that was
      // saved counts.
      int playerScore = playerScoreManager.LoadPlayerScore();


      // An empty name returns before anything is saved or hidden.
      if (string.IsNullOrEmpty(playerName))
      return;

      yourScoreText.enabled = false;

      AddHighScore(playerName, playerScore);
      SaveHighScores();
      // Runs before the player score is zeroed below because it also reads the saved score, so the
      // "You scored" label still shows the submitted value.
      DisplayHighScores();
      scoreInput.gameObject.SetActive(false);
      scoreDisplay.gameObject.SetActive(true);

      playerScoreManager.CurrentPlayerScore = 0;
      playerScoreManager.SavePlayerScore();
    }

    public void ClearHighScores()
    {
      // Remove all stored high scores
      for (int i = 0; i < MaxHighScores; i++)
      {
        PlayerPrefs.DeleteKey($"HighScoreName{i}");
        PlayerPrefs.DeleteKey($"HighScoreValue{i}");
      }
      highScores.Clear();
      DisplayHighScores();
      PlayerPrefs.Save();
    }

    void AddHighScore(string name, int score)
    {
      // Add the new score
      highScores.Add(new HighScoreEntry(name, score));

      // Sort scores in ascending order
      highScores.Sort((a, b) => b.score.CompareTo(a.score));
      // The comparer puts the highest first and Reverse flips that, so scores 5, 9, 2 end as 2, 5,
      // 9.
      highScores.Reverse();

      // Keep only top X scores (the lowest score is first)
      if (highScores.Count > MaxHighScores)
      {
        // Only one entry is dropped, which is enough because each call adds exactly one. Example:
        // 101 entries become 100 by removing the highest, the worst.
        highScores.RemoveAt(highScores.Count - 1);
      }
    }



    void DisplayHighScores()
    {
      var playerScore = GetComponent<PlayerScoreManager>().LoadPlayerScore();
      scoreText.text = $"You scored : {playerScore}";
      scoreDisplay.HighScoreText.text = "Top Scores:\n";
      // Ranks follow list order, so entry 1 is the lowest stored score.
      for (int i = 0; i < highScores.Count; i++)
      {
          
        scoreDisplay.HighScoreText.text += $"  {i + 1}. {highScores[i].name}: {highScores[i].score}\n";
        Debug.Log($"{i + 1}. {highScores[i].name}: {highScores[i].score}\n");
      }
    }

    void SaveHighScores()
    {
      // Save scores
      for (int i = 0; i < highScores.Count; i++)
      {
        PlayerPrefs.SetString($"HighScoreName{i}", highScores[i].name);
        PlayerPrefs.SetInt($"HighScoreValue{i}", highScores[i].score);
      }
      
      PlayerPrefs.Save();
    }

    void LoadHighScores()
    {
      // Load scores
      highScores.Clear();

      for (int i = 0; i < MaxHighScores; i++)
      {

        string nameKey = $"HighScoreName{i}";
        string valueKey = $"HighScoreValue{i}";
        // An index missing either key is skipped without stopping the loop, so later indices still
        // load and move down in the list.
        if (PlayerPrefs.HasKey(nameKey) && PlayerPrefs.HasKey(valueKey))
        {
          string name = PlayerPrefs.GetString(nameKey);
          int score = PlayerPrefs.GetInt(valueKey);
          highScores.Add(new HighScoreEntry(name, score));
          Debug.Log($"Loaded Highscore for {name}, score" + score);
        }

      }
    }
  }

  [Serializable]
  public class HighScoreEntry
  {
    public string name;
    public int score;

    public HighScoreEntry(string name, int score)
    {
      this.name = name;
      this.score = score;
    }
  }

}
