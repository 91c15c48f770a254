/*
 * Builds small metaball scenes and checks what they produce after the host runs frames or seconds.
 * The tests cover the mesh a Container builds from its balls, the manager's spawning and its 'a'
 * and 'b' keys, each ball's drift and factor swing, timed moves of a BouncingBall, and a
 * MetaLight's intensity. Each test builds its objects inside a Play.Scene callback and keeps them
 * in locals captured by that callback, so those locals start as null and are filled during the
 * load. Each test then advances time with Host.Frames or Host.Seconds before asserting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwentyTwentyFive;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Tests
{
    public class BlobTests
    {
        /// <summary>A 20³ grid of 0.1 under threshold 1, with balls of the given factor at the given points.</summary>
        private static Mesh Blob(float factor, params Vector3[] balls)
        {
            // The build callback assigns container, and the mesh is read only after one host frame
            // has run with the balls in place.
            Container container = null;
            Play.Scene(() =>
            {
                container = Play.Make<Container>("Blob");
                // Host.Set writes gridScale by name; 20 cells a side at resolution 0.1 gives a
                // grid 2 units across.
                Host.Set(container, "gridScale", new Vector3Int(20, 20, 20));
                container.resolution = 0.1f;
                container.threshold = 1f;
                container.calculateNormals = true;
                foreach (var position in balls)
                {
                    var ball = Play.Make<MetaBall>("Ball", container.transform);
                    ball.factor = factor;
                    ball.transform.localPosition = position;
                    // Each ball is parented under the container and also added to container.balls.
                    container.balls.Add(ball);
                }
            });
            Host.Frames(1);
            return container.GetComponent<MeshFilter>().mesh;
        }

        [Fact]
        public void TheBlobIsDrawnEveryFrameWithOutwardNormals()
        {
            var centre = new Vector3(0.01f, 0.02f, 0.03f);
            var mesh = Blob(0.25f, centre);
            Assert.NotEmpty(mesh.triangles);
            Assert.Equal(mesh.vertices.Length, mesh.normals.Length);
            // Every normal must point away from the centre: for each vertex, its offset from the
            // centre dotted with its normal must be positive.
            Assert.All(mesh.vertices.Zip(mesh.normals), p => Assert.True(Vector3.Dot(p.First - centre, p.Second) > 0));
            // The mesh read before the move is checked again afterwards, so the test requires the
            // container to refill that same mesh each frame; after the ball is re-centred at x
            // 0.3, the vertices' mean x must lie near 0.3.
            var ball = UnityEngine.Object.FindObjectOfType<MetaBall>();
            ball.transform.localPosition = new Vector3(0.3f, 0, 0);
            Host.Frames(1);
            Assert.InRange(mesh.vertices.Average(v => v.x), 0.29f, 0.31f);
        }

        [Fact]
        public void OneBallGivesAClosedSurfaceAtSqrtFactorOverThreshold()
        {
            var centre = new Vector3(0.01f, 0.02f, 0.03f);
            var mesh = Blob(0.36f, centre);
            // With factor 0.36 and threshold 1, sqrt(0.36 / 1) = 0.6, and the 0.57 to 0.63 range
            // leaves room for the 0.1 grid.
            Assert.All(mesh.vertices, v => Assert.InRange(Vector3.Distance(v, centre), 0.57f, 0.63f));
            // A closed surface shares every undirected edge between exactly two triangles, so each
            // edge is counted here.
            var edges = new Dictionary<(Vector3, Vector3), int>();
            var t = mesh.triangles;
            for (int i = 0; i < t.Length; i += 3)
            for (int k = 0; k < 3; k++)
            {
                Vector3 a = mesh.vertices[t[i + k]], b = mesh.vertices[t[i + (k + 1) % 3]];
                // Ordering the pair by (x, y, z) makes (a, b) and (b, a) the same key, so both
                // triangles on an edge count toward one entry.
                var key = (a.x, a.y, a.z).CompareTo((b.x, b.y, b.z)) < 0 ? (a, b) : (b, a);
                edges[key] = edges.GetValueOrDefault(key) + 1;
            }
            Assert.All(edges.Values, count => Assert.Equal(2, count));
            // A container with no balls must yield a mesh with no vertices.
            Assert.Empty(Blob(0.36f).vertices);
        }

        [Fact]
        public void TheManagerSpawnsBallAmountBallsAndAAndBAddMore()
        {
            Container container = null;
            Play.Scene(() =>
            {
                container = Play.Make<Container>("Blob");
                container.resolution = 0.1f;
                container.threshold = 1f;
                var manager = container.gameObject.AddComponent<MetaBallManager>();
                // Host.Set gives the manager a BouncingBall on a prefab from Host.Prefab, and the
                // manager spawns its balls from it.
                Host.Set(manager, "_metaBall", Host.Prefab("Ball").AddComponent<BouncingBall>());
                manager.ballAmount = 3;
                manager.ganzScaleFactor = 1f;
            }, 0);
            Host.Frames(1);
            Assert.Equal(3, container.balls.Count);
            // After one frame with ballAmount 3 and ganzScaleFactor 1, resolution must have gone
            // from 0.1 to 0.6 and threshold from 1 to 6, to four decimal places.
            Assert.Equal(0.6f, container.resolution, 4);
            Assert.Equal(6f, container.threshold, 4);
            // 'a' adds a fourth ball at grid position (3, 3, 1); 'b' adds a fifth at the local
            // origin.
            Play.Tap("a");
            Assert.Equal(4, container.balls.Count);
            Assert.Equal(new Vector3(3, 3, 1), container.balls[3].PositionInGrid);
            Play.Tap("b");
            Assert.Equal(5, container.balls.Count);
            Play.Near(Vector3.zero, container.balls[4].transform.localPosition);
        }

        [Fact]
        public void EachBallDriftsWithinItsBoundsAndItsFactorSwings()
        {
            MetaBall ball = null;
            Play.Scene(() =>
            {
                ball = Play.Make<MetaBall>("Ball");
                ball.factor = 1f;
                ball.transform.localPosition = new Vector3(1, 2, 3);
                ball.gameObject.AddComponent<BounceTransform>().bounceSpeed = 1f;
            });
            var bounce = ball.GetComponent<BounceTransform>();
            var offsets = new List<Vector3>();
            var factors = new List<float>();
            // Over 600 frames, each frame records the offset from the start position (1, 2, 3) and
            // the factor's difference from 1.
            for (int i = 0; i < 600; i++)
            {
                Host.Frames(1);
                offsets.Add(ball.transform.localPosition - new Vector3(1, 2, 3));
                factors.Add(ball.factor - 1f);
            }
            // The y offset must stay between minPosition.y and maxPosition.y plus randomFactor,
            // with 1e-4 slack for float error; the next line bounds the factor the same way.
            Assert.All(offsets, o => Assert.InRange(o.y, bounce.minPosition.y - 1e-4f, bounce.maxPosition.y + bounce.randomFactor + 1e-4f));
            Assert.All(factors, f => Assert.InRange(f, bounce.minFactor - 1e-4f, bounce.maxFactor + bounce.randomFactor + 1e-4f));
            // An x spread over 0.02 and a factor spread over 0.1 show that both values really
            // move.
            Assert.True(offsets.Max(o => o.x) - offsets.Min(o => o.x) > 0.02f);
            Assert.True(factors.Max() - factors.Min() > 0.1f);
        }

        [Fact]
        public void ABallReachesItsPointAfterDurationThenIgnoresRequestsAndWithoutContainerStays()
        {
            BouncingBall ball = null, follower = null, loose = null;
            Play.Scene(() =>
            {
                var container = Play.Make<Container>("Blob");
                ball = Play.Make<BouncingBall>("Ball", container.transform);
                follower = Play.Make<BouncingBall>("Follower", container.transform);
                loose = Play.Make<BouncingBall>("Loose");
                ball.duration = 1f;
            });
            Host.Frames(1);
            var target = new Vector3(1, 2, 3);
            ball.StartCoroutine(ball.MoveToPosition(target));
            loose.StartCoroutine(loose.MoveToPosition(target));
            // With duration 1, the ball is still unfrozen at 0.5 s, and by 1.1 s it has reached
            // the target and frozen.
            Host.Seconds(0.5f);
            Assert.False(ball.frozen);
            Host.Seconds(0.6f);
            Play.Near(target, ball.transform.position);
            Assert.True(ball.frozen);
            // A move requested after freezing must leave the ball at the target.
            ball.StartCoroutine(ball.MoveToPosition(Vector3.zero));
            Host.Seconds(1.1f);
            Play.Near(target, ball.transform.position);
            // loose has no Container above it, so the same request leaves it at the origin.
            Play.Near(Vector3.zero, loose.transform.position);
            // follower is driven by hand with each frame's deltaTime; after 200 frames it must be
            // frozen and within 0.1 of the target.
            for (int i = 0; i < 200; i++)
            {
                Host.Frames(1);
                follower.UpdatePositionTo(Time.deltaTime, target);
            }
            Assert.True(follower.frozen);
            Assert.True(Vector3.Distance(target, follower.transform.position) < 0.1f);
        }

        [Fact]
        public void TheLightFollowsTheBallsDistancePlusTheSineTerm()
        {
            MetaLight metaLight = null;
            Play.Scene(() =>
            {
                var ball = Play.Make<MetaBall>("Ball");
                ball.transform.localPosition = new Vector3(3, 4, 0);
                metaLight = Play.Make<MetaLight>("Light");
                metaLight.linkedMetaball = ball;
                metaLight.intensity = 2f;
            });
            Host.Frames(1);
            var light = metaLight.GetComponent<Light>();
            // The ball is 5 from the origin, and the asserted ranges, 10 to 14 here and 0 to 4 at
            // distance 0, both run from 2 × distance to 2 × distance + 4.
            Assert.InRange(light.intensity, 10f, 14f);
            metaLight.linkedMetaball.transform.localPosition = Vector3.zero;
            Host.Frames(1);
            Assert.InRange(light.intensity, 0f, 4f);
        }
    }
}
