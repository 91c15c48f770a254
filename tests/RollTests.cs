/*
 * Plays the block-rolling level through key and pad input and checks position, the score label,
 * refused rolls, covered cells, finishes, reset, exit and resizing. Level clears PlayerPrefs and
 * loads build index 1 with a board from the given rows and a 1×2×1 player standing on cell (0, 0).
 * Because the callback runs on every load, it reassigns _roll whenever the level reloads. Play.Tap
 * holds a key for one frame and then waits half a second, so a quarter-turn roll has finished
 * before positions are checked.
 */
using System.Linq;
using TMPro;
using TwentyTwentyFive;
using TwentyTwentyFive.Movement;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class RollTests
    {
        /// <summary>
        /// This is static so the scene callback can replace it on reload, which the reset test
        /// checks with NotSame.
        /// </summary>
        private static Roll _roll;

        private static void Level(params string[] rows)
        {
            // Clearing PlayerPrefs keeps a score saved by an earlier test off the label.
            PlayerPrefs.DeleteAll();
            Play.Scene(() => _roll = Play.Player(Play.Board(rows), 0, 0));
        }

        /// <summary>
        /// This reads the first TextMeshProUGUI found; these scenes make only the score label from
        /// Play.Player.
        /// </summary>
        private static string Label() => Object.FindObjectOfType<TextMeshProUGUI>().text;

        [Fact]
        public void KeysRollTheBlockAQuarterTurnAndScoreEachRoll()
        {
            // The block starts standing, centred at (0, 1, 0). 'd' tips it along +z to lie over z
            // 1 and 2, centred at (0, 0.5, 1.5). downArrow rolls it along +x while it stays lying.
            // 'a' stands it back up on z 0. Three rolls make a score of 3.
            Level("...", "...", "...");
            Play.Tap("d");
            Play.Near(new Vector3(0, 0.5f, 1.5f), _roll.transform.position);
            Play.Tap("downArrow");
            Play.Near(new Vector3(1, 0.5f, 1.5f), _roll.transform.position);
            Play.Tap("a");
            Play.Near(new Vector3(1, 1, 0), _roll.transform.position);
            Assert.Equal("Score: 3", Label());
        }

        [Fact]
        public void TheStickIsTurnedByMinus45DegreesButKeysAreNot()
        {
            // 's' lays the block along x over x 1 and 2. The stick's (0, 1) then moves it along
            // +z, so its input is turned. 'w' moves along -x unturned and stands the block on (0,
            // 1).
            Level("...", "...", "...");
            Play.Tap("s");
            Play.Near(new Vector3(1.5f, 0.5f, 0), _roll.transform.position);
            Host.Pad("leftStick", new Vector2(0, 1));
            Host.Frames(1);
            Host.Pad("leftStick", Vector2.zero);
            Host.Seconds(0.5f);
            Play.Near(new Vector3(1.5f, 0.5f, 1), _roll.transform.position);
            Play.Tap("w");
            Play.Near(new Vector3(0, 1, 1), _roll.transform.position);
        }

        [Fact]
        public void RefusedRollsNeitherMoveNorScore()
        {
            // From (0, 0), 'w' and leftArrow would leave the board, and 's' would lie across the
            // closed cell (1, 0), so all three rolls are refused.
            Level("..", "#.", "..");
            Play.Tap("w");
            Play.Tap("leftArrow");
            Play.Tap("s");
            Play.Near(new Vector3(0, 1, 0), _roll.transform.position);
            var blocker = Play.Make<Tile>("Blocker");
            blocker.canEnter = false;
            // Adding a tile whose canEnter is false to a board tile's occupiedBy must also refuse
            // the roll that follows.
            _roll.boardManager.GetComponentsInChildren<Tile>()[1].occupiedBy.Add(blocker);
            Play.Tap("d");
            Play.Near(new Vector3(0, 1, 0), _roll.transform.position);
            Assert.Equal("Score: 0", Label());
        }

        [Fact]
        public void AStandingBlockCoversOneCellAndALyingOneTwo()
        {
            Level("...", "...");
            var board = _roll.boardManager;
            // With (1, 1, 1) and (1, 2, 1), a standing block covers one cell. With centre (1, 0.5,
            // 1.5) and (1, 1, 2), a lying block spans z 1 to 2 and returns (1, 1) then (1, 2).
            Assert.Single(board.PlayerHasMoved(new Vector3(1, 1, 1), new Vector3(1, 2, 1), false));
            var lying = board.PlayerHasMoved(new Vector3(1, 0.5f, 1.5f), new Vector3(1, 1, 2), false);
            Assert.Equal(new[] { new Vector2Int(1, 1), new Vector2Int(1, 2) }, lying);
        }

        [Fact]
        public void CoveringTheFinishEndsTheLevelAndLeavingClearsIt()
        {
            Level(".F..");
            var finish = Object.FindObjectOfType<Finish>();
            int finished = 0;
            var onFinished = new UnityEvent();
            onFinished.AddListener(() => finished++);
            // onFinished is replaced by name with an event that counts its invocations.
            Host.Set(finish, "onFinished", onFinished);
            // In row ".F..", the first 'd' lays the block over z 1 and 2, covering the finish, and
            // the second stands it on z 3, off the finish.
            Play.Tap("d");
            Assert.Equal(1, finished);
            Assert.True(finish.isStandingOn);
            Play.Tap("d");
            Assert.False(finish.isStandingOn);
        }

        [Fact]
        public void FinishesListingEachOtherFireOnlyOnceAllAreCovered()
        {
            Level("FF");
            var finishes = Object.FindObjectsOfType<Finish>();
            int finished = 0;
            foreach (var finish in finishes)
            {
                var onFinished = new UnityEvent();
                onFinished.AddListener(() => finished++);
                Host.Set(finish, "onFinished", onFinished);
            }
            // Each finish lists both finishes, itself included. Entering only the second fires
            // nothing, and entering the first then fires one event in total, not one per finish.
            Host.Set(finishes[0], "otherFinishes", finishes.ToList());
            Host.Set(finishes[1], "otherFinishes", finishes.ToList());
            finishes[1].OnEnter(null);
            Assert.Equal(0, finished);
            finishes[0].OnEnter(null);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void ResetSavesTheScoreAndReloadsTheLevel()
        {
            Level("...");
            var first = _roll;
            Play.Tap("d");
            // 'r' saves the score of 1 and reloads. The new Roll is back at (0, 1, 0), and its
            // label shows 1 because Level cleared PlayerPrefs only before the first load.
            Play.Tap("r");
            Assert.Equal(1, PlayerPrefs.GetInt("CurrentPlayerScore"));
            Assert.NotSame(first, _roll);
            Play.Near(new Vector3(0, 1, 0), _roll.transform.position);
            Assert.Equal("Score: 1", Label());
        }

        [Fact]
        public void ExitGoesBackToTheMenu()
        {
            // Build index 0 is registered as a menu holding only a camera, which escape must load.
            Host.AddScene(0, () => Play.Make<Camera>("Title"));
            Level("..");
            Play.Tap("escape");
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            Assert.NotNull(Object.FindObjectOfType<Camera>());
        }

        [Fact]
        public void ResizingKeepsTheBottomOnTheBoardAndTellsTheBoard()
        {
            Level(".F");
            Host.Frames(1);
            // After one frame, resizing to 1×1×2 lays the block over z 0 and 1 with its bottom at
            // y 0, so its centre is (0, 0.5, 0.5). The board is told, so the finish at z 1 counts
            // as stood on.
            _roll.InitializeWithScalingThatDidNotFullyWorkDuringTheGameJamSadFace(new Vector3(1, 1, 2));
            Play.Near(new Vector3(0, 0.5f, 0.5f), _roll.transform.position);
            Assert.True(Object.FindObjectOfType<Finish>().isStandingOn);
        }
    }
}
