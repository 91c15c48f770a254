/*
 * Checks the saved player score and the high-score screen through PlayerPrefs, which these tests
 * seed and read directly. HighScores clears PlayerPrefs, writes the current score and any table
 * entries, loads BuildHighScores at build index 2 and runs one frame. BuildHighScores wires a
 * HighScoreManager to a score input, a hidden score display, two labels and a hidden reset button,
 * keeping each in a static field for the asserts. Submit fills the name field and clicks submit
 * through onClick.Invoke.
 */
using TMPro;
using TwentyTwentyFive;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Tests
{
    public class ScoreTests
    {
        /// <summary>
        /// These are static so the build callback, which runs on every load of the scene, can hand
        /// its objects to the tests.
        /// </summary>
        private static ScoreInput _input;
        private static ScoreDisplay _display;
        private static TextMeshProUGUI _scored;
        private static TextMeshProUGUI _yourScore;
        private static Button _reset;

        /// <summary>The high-score screen, with the player's saved score and, at slot i, a saved entry P{i} of score 100 - i.</summary>
        private static void HighScores(int savedScore, int savedEntries = 0)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("CurrentPlayerScore", savedScore);
            for (int i = 0; i < savedEntries; i++)
            {
                // The entries use keys HighScoreName{i} and HighScoreValue{i}; with three entries,
                // P0 holds 100, P1 99 and P2 98.
                PlayerPrefs.SetString($"HighScoreName{i}", $"P{i}");
                PlayerPrefs.SetInt($"HighScoreValue{i}", 100 - i);
            }
            Play.Scene(BuildHighScores, 2);
            Host.Frames(1);
        }

        private static void BuildHighScores()
        {
            var manager = Play.Make<HighScoreManager>("High scores");
            // The player score manager sits on the same object as the high-score manager.
            manager.gameObject.AddComponent<PlayerScoreManager>();
            _input = manager.scoreInput = Play.Make<ScoreInput>("Score input");
            _input.SubmitButton = Play.Make<Button>("Submit", _input.transform);
            _input.NameInput = Play.Make<TMP_InputField>("Name", _input.transform);
            _display = manager.scoreDisplay = Play.Make<ScoreDisplay>("Score display");
            _display.HighScoreText = Play.Make<TextMeshProUGUI>("Top scores", _display.transform);
            // The display and the reset button start inactive; the tests check that submitting
            // shows the display and that 'm' shows the button.
            _display.gameObject.SetActive(false);
            _scored = manager.scoreText = Play.Make<TextMeshProUGUI>("You scored");
            _yourScore = manager.yourScoreText = Play.Make<TextMeshProUGUI>("Your score");
            _reset = manager.ScoreResetButton = Play.Make<Button>("Reset");
            _reset.gameObject.SetActive(false);
        }

        private static void Submit(string name)
        {
            _input.NameInput.text = name;
            _input.SubmitButton.onClick.Invoke();
        }

        [Fact]
        public void ThePlayerScoreIsLoadedSavedAndReset()
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("CurrentPlayerScore", 5);
            PlayerScoreManager score = null;
            Play.Scene(() =>
            {
                score = Play.Make<PlayerScoreManager>("Player");
                Host.Set(score, "_scoreText", Play.Make<TextMeshProUGUI>("Score"));
            });
            Host.Frames(1);
            Assert.Equal(5, score.CurrentPlayerScore);
            // One frame after load, the label reads the saved 5 in the "Score: 5" form.
            Assert.Equal("Score: 5", Object.FindObjectOfType<TextMeshProUGUI>().text);
            score.CurrentPlayerScore = 7;
            score.SavePlayerScore();
            Assert.Equal(7, PlayerPrefs.GetInt("CurrentPlayerScore"));
            score.ResetPlayerScore();
            Assert.Equal(0, score.CurrentPlayerScore);
            Assert.Equal(0, PlayerPrefs.GetInt("CurrentPlayerScore"));
        }

        [Fact]
        public void ANamedSubmitEntersTheTableWhichLastsAndMShowsTheResetButton()
        {
            HighScores(3);
            // The label format has a space before the colon.
            Assert.Equal("You scored : 3", _scored.text);
            Submit("Ann");
            // A named submit writes the table, shows the display, hides the input, disables the
            // your-score label and sets the saved current score to 0.
            Assert.Equal("Top Scores:\n  1. Ann: 3\n", _display.HighScoreText.text);
            Assert.True(_display.gameObject.activeSelf);
            Assert.False(_input.gameObject.activeSelf);
            Assert.False(_yourScore.enabled);
            Assert.Equal(0, PlayerPrefs.GetInt("CurrentPlayerScore"));
            Play.Tap("m");
            Assert.True(_reset.gameObject.activeSelf);
            // The scene is rebuilt without clearing PlayerPrefs, so the table must come back from
            // storage.
            Play.Scene(BuildHighScores, 2);
            Host.Frames(1);
            Assert.Equal("Top Scores:\n  1. Ann: 3\n", _display.HighScoreText.text);
        }

        [Fact]
        public void AnEmptyNameIsRefusedAndChangesNothing()
        {
            HighScores(3);
            // An empty name must leave the screen, the table keys and the saved score of 3
            // untouched.
            Submit("");
            Assert.True(_yourScore.enabled);
            Assert.True(_input.gameObject.activeSelf);
            Assert.False(_display.gameObject.activeSelf);
            Assert.False(PlayerPrefs.HasKey("HighScoreName0"));
            Assert.Equal(3, PlayerPrefs.GetInt("CurrentPlayerScore"));
        }

        [Fact]
        public void TheTableRanksFewestFirstAndPast100DropsTheWorst()
        {
            // The table holds 100 entries valued 100 down to 1, and the new entry scores 0. New
            // ranks first, P99 with 1 moves to slot 1, and slot 99 holds 99, so the entry of 100
            // falls out.
            HighScores(0, 100);
            Submit("New");
            Assert.Equal("New", PlayerPrefs.GetString("HighScoreName0"));
            Assert.Equal(1, PlayerPrefs.GetInt("HighScoreValue1"));
            Assert.Equal(99, PlayerPrefs.GetInt("HighScoreValue99"));
            Assert.StartsWith("Top Scores:\n  1. New: 0\n  2. P99: 1\n", _display.HighScoreText.text);
        }

        [Fact]
        public void TheResetButtonClearsTheTable()
        {
            // With three entries, reset must remove both key kinds and leave only the header line.
            HighScores(2, 3);
            _reset.onClick.Invoke();
            Assert.False(PlayerPrefs.HasKey("HighScoreName0"));
            Assert.False(PlayerPrefs.HasKey("HighScoreValue2"));
            Assert.Equal("Top Scores:\n", _display.HighScoreText.text);
        }

        [Fact]
        public void AButtonLoadsTheSceneOfItsBuildIndex()
        {
            Host.AddScene(2, () => Play.Make<Camera>("High scores"));
            Button menu = null;
            Play.Scene(() =>
            {
                var scenes = Play.Make<SceneManagerWrapper>("Scenes");
                menu = Play.Make<Button>("Scores");
                // The button's listener asks the wrapper for scene 2, which was registered above
                // with only a camera.
                menu.onClick.AddListener(() => scenes.LoadScene(2));
            }, 0);
            menu.onClick.Invoke();
            // The load takes effect only after a frame, so one frame runs before the active index
            // is checked.
            Host.Frames(1);
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            Assert.NotNull(Object.FindObjectOfType<Camera>());
        }
    }
}
