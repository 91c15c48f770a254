using System;
using TMPro;
using TwentyTwentyFive;
using TwentyTwentyFive.Movement;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Builds small scenes from the game's classes the way example/ does, and plays them.</summary>
    internal static class Play
    {
        public static void Scene(Action build, int buildIndex = 1)
        {
            Host.AddScene(buildIndex, build);
            Host.Load(buildIndex);
        }

        /// <summary>Down one frame, up the next, then half a second: long enough for a roll.</summary>
        public static void Tap(string key)
        {
            Host.Key(key, true);
            Host.Frames(1);
            Host.Key(key, false);
            Host.Seconds(0.5f);
        }

        public static T Make<T>(string name, Transform parent = null) where T : Component
        {
            var gameObject = new GameObject(name);
            gameObject.transform.parent = parent;
            return gameObject.AddComponent<T>();
        }

        /// <summary>Rows run along x, columns along z: '.' a tile, '#' a closed tile, 'F' a finish.</summary>
        public static BoardManager Board(params string[] rows)
        {
            var board = Make<BoardManager>("Board");
            for (int x = 0; x < rows.Length; x++)
            for (int z = 0; z < rows[x].Length; z++)
            {
                var cell = rows[x][z] == 'F' ? (TileAsset)Make<Finish>("Finish", board.transform) : Make<Tile>("Tile", board.transform);
                cell.transform.position = new Vector3(x, 0, z);
                if (cell is Tile tile) tile.canEnter = rows[x][z] != '#';
            }
            return board;
        }

        /// <summary>A 1×2×1 block standing on cell (x, z), with a score label.</summary>
        public static Roll Player(BoardManager board, int x, int z)
        {
            var roll = Make<Roll>("Player");
            roll.transform.position = new Vector3(x, 1, z);
            roll.boardManager = board;
            var box = roll.GetComponent<BoxCollider>();
            box.size = new Vector3(1, 2, 1);
            Host.Set(roll, "boxCollider", box);
            Host.Set(roll.GetComponent<PlayerScoreManager>(), "_scoreText", Make<TextMeshProUGUI>("Score"));
            return roll;
        }

        public static void Near(Vector3 expected, Vector3 actual) =>
            Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");
    }
}
