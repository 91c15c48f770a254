/*
 * Exercises three screen effects. The first is the tile pop, which scales tiles in, flies them
 * back and later scales them out before loading the next scene. The second is a camera shake
 * started by space, and the third is a prompt that swaps with the device in use. Each test builds
 * its scene through Play.Scene, drives it with host key, pad and time calls, and checks
 * transforms, active flags and the active build index.
 */
using System.Linq;
using TwentyTwentyFive;
using TwentyTwentyFive.Movement;
using TwentyTwentyFive.TwentyTwentyFive;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

namespace Tests
{
    public class ScreenTests
    {
        [Fact]
        public void TilesPopInThenFlyOutAndTheNextSceneLoads()
        {
            GridTilePopAnimation pop = null;
            Tile upper = null;
            Animator animator = null;
            GameObject confetti = null;
            // Build index 2 is registered as the next scene, which the reversed pop must load.
            Host.AddScene(2, () => Play.Make<Camera>("Next"));
            Play.Scene(() =>
            {
                // Ten tiles fly out in four batches or more, so all three upper tiles start before the last tile.
                var tiles = Enumerable.Range(1, 10).Select(i => Play.Make<BoxCollider>($"Tile {i}").transform).ToArray();
                // Only tile 1 starts off the origin, so its return to (1, 0, 0) shows the tiles
                // end where they began.
                tiles[1].position = new Vector3(1, 0, 0);
                upper = Play.Make<Tile>("Upper");
                upper.gameObject.AddComponent<BoxCollider>();
                upper.transform.position = new Vector3(0, 1, 0);
                animator = Play.Make<Animator>("Flag", upper.transform);
                // The flag animator starts disabled so that enabling it can be checked at the end.
                animator.enabled = false;
                confetti = new GameObject("Confetti");
                pop = Play.Make<GridTilePopAnimation>("Tile pop");
                pop.tiles = tiles;
                // Only the first upper tile has a Tile and a BoxCollider; the other two are bare
                // transforms.
                pop.upperTiles = new[] { upper.transform, new GameObject("Upper 2").transform, new GameObject("Upper 3").transform };
                pop.particleSystems = new[] { confetti };
            });
            Host.Frames(1);
            // After one frame, every tile is scaled to zero, and the upper tile's Tile, collider
            // and confetti are off.
            Assert.All(pop.tiles.Concat(pop.upperTiles), t => Assert.Equal(Vector3.zero, t.localScale));
            Assert.False(upper.enabled || upper.GetComponent<BoxCollider>().enabled || confetti.activeSelf);
            Host.Seconds(0.7f);
            Assert.All(pop.tiles, t => Assert.True(t.position.y > 0.5f));
            // Four seconds later, the positions are restored, every scale is one, and the upper
            // tile's components, confetti and flag animator are all enabled.
            Host.Seconds(4f);
            Play.Near(new Vector3(1, 0, 0), pop.tiles[1].position);
            Play.Near(new Vector3(0, 1, 0), upper.transform.position);
            Assert.All(pop.tiles.Concat(pop.upperTiles), t => Assert.Equal(Vector3.one, t.localScale));
            Assert.True(upper.enabled && upper.GetComponent<BoxCollider>().enabled && confetti.activeSelf && animator.enabled);

            // Reversing turns the upper tile's parts and the confetti off again within one frame.
            pop.ReverseTiles();
            Host.Frames(1);
            Assert.False(upper.enabled || upper.GetComponent<BoxCollider>().enabled || confetti.activeSelf);
            Host.Seconds(4f);
            // The scene stops the old coroutines when it loads, so each tile shows where it was then.
            Assert.All(pop.tiles.Concat(pop.upperTiles), t => Assert.Equal(Vector3.zero, t.localScale));
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void SpaceShakesTheMainCameraThenItReturnsToRest()
        {
            Camera camera = null;
            var rest = new Vector3(1, 2, 3);
            Play.Scene(() =>
            {
                camera = Play.Make<Camera>("Main Camera");
                // The MainCamera tag marks this as the main camera the shake acts on.
                camera.gameObject.tag = "MainCamera";
                camera.gameObject.AddComponent<ScreenShake>();
                camera.transform.position = rest;
            });
            Host.Frames(1);
            bool moved = false;
            Host.Key("space", true);
            Host.Frames(1);
            Host.Key("space", false);
            // Any of the next 20 frames with the camera off its rest position counts as shaking.
            for (int i = 0; i < 20; i++)
            {
                Host.Frames(1);
                moved |= camera.transform.position != rest;
            }
            Assert.True(moved);
            // After 2 s more, the camera must be back within 1e-3 of rest.
            Host.Seconds(2f);
            Play.Near(rest, camera.transform.position);
        }

        [Fact]
        public void ThePromptFollowsTheDeviceInUse()
        {
            GameObject gamepadPrompt = null, keyboardPrompt = null;
            Play.Scene(() =>
            {
                gamepadPrompt = new GameObject("Gamepad prompt");
                keyboardPrompt = new GameObject("Keyboard prompt");
                gamepadPrompt.SetActive(false);
                var toggle = Play.Make<ToggleMaterial>("Prompt");
                toggle.gamepadObject = gamepadPrompt;
                toggle.nonGamepadMaterial = keyboardPrompt;
            });
            // The pad value (1, 0) holds the button for one frame, and one more frame lets the
            // prompt react before the check.
            Host.Pad("buttonSouth", new Vector2(1, 0));
            Host.Frames(1);
            Host.Pad("buttonSouth", Vector2.zero);
            Host.Frames(1);
            Assert.True(gamepadPrompt.activeSelf);
            Assert.False(keyboardPrompt.activeSelf);
            // A keyboard tap must swap the prompts back.
            Play.Tap("x");
            Assert.False(gamepadPrompt.activeSelf);
            Assert.True(keyboardPrompt.activeSelf);
        }
    }
}
