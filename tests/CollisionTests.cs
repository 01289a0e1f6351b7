/*
 * Checks the collision code on the balls of a Window's scene: the GJK overlap depth and gap
 * between two spheres, both scene-level detections, the broadphase pair list, triangle and
 * narrowphase tests, and FEM.rinv's in-place inverse. Most tests start from Overlapping, and every
 * Place is followed by a Render before contacts are tested.
 */
using System;
using System.Collections.Generic;
using SlimDX;
using Xunit;

namespace LittleBigTable.Tests
{
    public class CollisionTests
    {
        /// <summary>
        /// Balls 1 and 2 with centres 8 apart along X, radius 5 each, drawn once at that pose.
        /// </summary>
        private static Window Overlapping()
        {
            Window w = new Window();
            w.ParkBalls();
            w.Place(1, new Vector3(-20, 40, -20));
            w.Place(2, new Vector3(-12, 40, -20));
            w.Scene.Render(0.1f);
            return w;
        }

        /// <summary>
        /// Relative velocity dotted with the separation a − b is positive while the balls move
        /// apart and negative while they close, so a larger value after a detection means they were
        /// pushed apart.
        /// </summary>
        private static float Separating(ZD3DObject a, ZD3DObject b)
        {
            return Vector3.Dot(a.Velocity - b.Velocity, a.Position - b.Position);
        }

        [Fact]
        public void GjkFindsTheOverlapDepthAlongTheLineOfCentres()
        {
            using (Window w = Overlapping())
            {
                CollisionPairIndices pair = new CollisionPairIndices(1, 2, w.Ball(1), w.Ball(2));
                GJK gjk = new GJK();
                // Radii 5 + 5 = 10 against centres 8 apart leave an overlap of 2, expected as a
                // depth vector of length 1.5 to 2.1 that lies almost wholly along −X.
                Assert.True(gjk.Intersects(pair.SupportFunction, 20));
                Vector3 depth = gjk.GetMinimumDistance(pair.SupportFunction, 20, 0.1f);
                Assert.InRange(depth.Length(), 1.5f, 2.1f);
                Assert.True(depth.X < -0.95f * depth.Length());

                // At X = 0 the centres are 20 apart, so the gap along X is 20 − 10 = 10.
                w.Place(2, new Vector3(0, 40, -20));
                w.Scene.Render(0.1f);
                Assert.False(gjk.Intersects(pair.SupportFunction, 20));
                Vector3 gap = gjk.GetMinimumDistance(pair.SupportFunction, 20, 0.1f);
                Assert.InRange(gap.X, 9.8f, 10.5f);
            }
        }

        [Fact]
        public void BothCollisionDetectionsSeparateOverlappingBalls()
        {
            // Each detection gets its own fresh Window, so the first can't change the balls that
            // the second starts from.
            Action<SceneManager>[] detections = { s => s.CollisionDetection(), s => s.BroadPhaseCollisionDetection() };
            foreach (Action<SceneManager> detect in detections)
            {
                using (Window w = Overlapping())
                {
                    float before = Separating(w.Ball(1), w.Ball(2));
                    detect(w.Scene);
                    Assert.True(Separating(w.Ball(1), w.Ball(2)) > before);
                }
            }
        }

        [Fact]
        public void BroadphasePairsOnlyBoxesOverlappingOnAllThreeAxes()
        {
            using (Window w = new Window())
            {
                List<ZD3DObject> balls = new List<ZD3DObject> { w.Ball(1), w.Ball(2), w.Ball(3) };
                // With boxes of half-width 5, ball 2's X range [3, 13] meets ball 1's [−5, 5] on
                // every axis. Ball 3 meets ball 1 on X and Y, but its Z range [15, 25] misses both
                // others.
                w.Ball(1).Position = new Vector3(0, 0, 0);
                w.Ball(2).Position = new Vector3(8, 0, 0);
                w.Ball(3).Position = new Vector3(0, 8, 20);
                Broadphase broadphase = new Broadphase(balls);
                broadphase.Update(balls);
                // The one pair is expected once, under the later ball: entry 1 lists 0, and
                // entries 0 and 2 stay empty.
                Assert.Empty(broadphase.indexInv[0]);
                Assert.Equal(new[] { 0 }, broadphase.indexInv[1]);
                Assert.Empty(broadphase.indexInv[2]);
            }
        }

        [Fact]
        public void TrianglesAndObjectsCollideFaceByFace()
        {
            using (Window w = Overlapping())
            {
                ZD3DObject ball = w.Ball(1);
                // The flat triangle lies in z = 0 and covers (0, 0, 0). The crossing triangle runs
                // from z = −1 to 1 through that point, while the one above stays between z = 2 and
                // 4.
                Face flat = new Face { v1 = new Vector3(-1, -1, 0), v2 = new Vector3(1, -1, 0), v3 = new Vector3(0, 1, 0) };
                Face crossing = new Face { v1 = new Vector3(0, 0, -1), v2 = new Vector3(0, 0, 1), v3 = new Vector3(0.5f, 0, 1) };
                Face above = new Face { v1 = new Vector3(0, 0, 2), v2 = new Vector3(0, 0, 4), v3 = new Vector3(0.5f, 0, 4) };
                Assert.True(ball.Face2Face(flat, crossing, ball));
                Assert.False(ball.Face2Face(flat, above, ball));

                Assert.True(w.Ball(1).NarrowphaseCollisionDetection(w.Ball(2)));
                Assert.False(w.Ball(1).NarrowphaseCollisionDetection(w.Ball(3)));
            }
        }

        [Fact]
        public void RinvInvertsAMatrixWithNegativePivotsAndRefusesASingularOne()
        {
            // The determinant is (−1)(−4) − (−2)(−3) = −2, so the inverse is [[−4, 2], [3, −1]] /
            // −2 = [[2, −1], [−1.5, 0.5]]. rinv writes it back into a, and the first pivot it
            // meets is negative.
            float[,] a = { { -1, -2 }, { -3, -4 } };
            FEM.rinv(a, 2);
            Assert.Equal(2, a[0, 0], 0.0001);
            Assert.Equal(-1, a[0, 1], 0.0001);
            Assert.Equal(-1.5, a[1, 0], 0.0001);
            Assert.Equal(0.5, a[1, 1], 0.0001);
            // The second row is twice the first, so the determinant is 0 and rinv is expected to
            // throw.
            Assert.Throws<ArithmeticException>(() => FEM.rinv(new float[,] { { 1, 2 }, { 2, 4 } }, 2));
        }
    }
}
