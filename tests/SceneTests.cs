/*
 * Checks the 3D scene that a Window builds. Covered are the program started as its own process,
 * the soft sphere with its tetrahedral mesh and eight rigid balls, and Render steps of 0.1 that
 * drop, bounce and separate balls. Also covered are the finite-element step, mesh binding, camera
 * keys, Restart, ApplyImpulse, ResetObjects and the three integrators. Each test owns its Window
 * in a using block and reaches private parts through w.Field or reflection.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SlimDX;
using Xunit;

namespace LittleBigTable.Tests
{
    public class SceneTests
    {
        [Fact]
        public void StartKeepsRenderingWithoutAnError()
        {
            // Runs the built exe under mono from the test output folder, with stderr redirected so
            // that any error text can be checked.
            ProcessStartInfo start = new ProcessStartInfo("mono", "LittleBigTable.exe")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardError = true
            };
            using (Process program = Process.Start(start))
            {
                // WaitForExit returning false means the program was still running after 5000 ms;
                // only then is it killed and its stderr read.
                Assert.False(program.WaitForExit(5000));
                program.Kill();
                // Mono's X11 backend now and then prints this line for any form; it is not the program's.
                Assert.Equal("", program.StandardError.ReadToEnd().Replace("Could not set X locale modifiers\n", ""));
            }
        }

        [Fact]
        public void StartBuildsTheSoftSphereOnItsLatticeAndEightBalls()
        {
            using (Window w = new Window())
            {
                // One soft object at index 0 and eight rigid balls at indices 1 to 8.
                Assert.Equal(9, w.Scene.CollisionObj.Count);
                Assert.False(w.Ball(0).IsRigidBody);
                Assert.All(w.Scene.CollisionObj.Skip(1), ball => Assert.True(ball.IsRigidBody));
                tetrahendraMesh mesh = w.Field<tetrahendraMesh>("mesh");
                // 27 nodes of three coordinates each give the 81 displacement values that the FEM
                // tests index.
                Assert.Equal(27, mesh.numVertices);
                Assert.Equal(40, mesh.Tetrahendrons.Count);
            }
        }

        [Fact]
        public void RenderDropsBallsAndKeepsThemInTheBox()
        {
            using (Window w = new Window())
            {
                w.ParkBalls();
                w.Place(2, new Vector3(60, 40, 30));
                w.Place(3, new Vector3(-15, 40, -48));
                w.Scene.Render(0.1f);
                // Placed at X = 60, ball 2 is expected to end exactly on X = 50 after one step.
                Assert.Equal(50, w.Ball(2).Position.X);
                // Placed at Z = −48, ball 3 is expected to be turned back, with its Z velocity now
                // positive.
                Assert.True(w.Ball(3).Velocity.Z > 0);
                Assert.Equal(w.Ball(2).PositionFace[0].normal, w.Ball(2).WorldPositionFace[0].normal);
                w.Scene.Render(0.1f);
                Assert.True(w.Ball(1).Position.Z < 30);
                Assert.True(w.Ball(3).Position.Z > -48);
            }
        }

        [Fact]
        public void RenderPushesOverlappingBallsApart()
        {
            using (Window w = new Window())
            {
                w.ParkBalls();
                w.Place(4, new Vector3(-20, 40, -20));
                w.Place(5, new Vector3(-12, 40, -20));
                w.Scene.Render(0.1f);
                // The same 8-unit spacing along X as CollisionTests.Overlapping, here for balls 4
                // and 5: one step must send them apart.
                Assert.True(w.Ball(4).Velocity.X < 0);
                Assert.True(w.Ball(5).Velocity.X > 0);
            }
        }

        [Fact]
        public void BallHittingTheSoftSphereMovesItsVertices()
        {
            using (Window w = new Window())
            {
                w.ParkBalls();
                w.Scene.Render(0.1f);
                w.Scene.Render(0.1f);
                // Clone makes a separate array, so a change made in place to PurePosition still
                // shows against this copy.
                Vector3[] before = (Vector3[])w.Ball(0).PurePosition.Clone();
                // 1.1 times vertex 29's world position puts ball 6 a tenth further out on the line
                // from the origin through that vertex, moving at 3 along −Z.
                w.Place(6, 1.1f * w.Ball(0).PurePositionWorldPosition[29]);
                w.Ball(6).Velocity = new Vector3(0, 0, -3);
                w.Scene.Render(0.1f);
                Assert.NotEqual(before, w.Ball(0).PurePosition);
            }
        }

        [Fact]
        public void DeformationGivesBackTheDisplacementOfANodeSharedByManyElements()
        {
            using (Window w = new Window())
            {
                FEM fem = w.Field<FEM>("fem");
                tetrahendraMesh mesh = w.Field<tetrahendraMesh>("mesh");
                // The first element's stiffness matrix must match a fresh tetrahendra's, compared
                // entry by entry through Cast.
                Assert.Equal(new tetrahendra().ElementStiffnessMatrix.Cast<float>(), mesh.Tetrahendrons[0].ElementStiffnessMatrix.Cast<float>());
                // Index 3 · 13 = 39 is the first of node 13's three components, 13 being the
                // middle of the 27 node indices.
                fem.DeltaU[3 * 13] = 0.01f;
                for (int step = 0; step < 2; step++)
                    fem.Deformation(ref mesh.NodesPosition, mesh.Tetrahendrons);
                // After two Deformation calls, DeltaU must still be 0.01 at index 39 and 0 at the
                // other 80 entries, to four decimals.
                for (int i = 0; i < 81; i++)
                    Assert.Equal(i == 3 * 13 ? 0.01 : 0, fem.DeltaU[i], 4);
            }
        }

        [Fact]
        public void MeshBindsEachVertexToItsNearestNodeAndMovesItsLocalCopyAlong()
        {
            // Corner c of a cube with lowest point low and edge size: bit 0 picks X, bit 1 picks Y
            // and bit 2 picks Z. For example, c = 5 gives (low + size, low, low + size); c = 0 is
            // the lowest corner and c = 7 the highest.
            Func<float, float, Vector3[]> box = (low, size) => Enumerable.Range(0, 8)
                .Select(c => new Vector3(low + size * (c & 1), low + size * (c >> 1 & 1), low + size * (c >> 2))).ToArray();
            // A small box far from the origin and a large one at it: in both, node 0 must bind
            // corner 0 and node 26 must bind corner 7.
            foreach (Vector3[] corners in new[] { box(2000, 30), box(0, 1000) })
            {
                Vector3[] positions = corners;
                tetrahendraMesh mesh = new tetrahendraMesh();
                mesh.BuildPosition(ref positions);
                Assert.Contains(0, mesh.C[0]);
                Assert.Contains(7, mesh.C[26]);
            }
            Vector3[] moved = box(0, 30);
            tetrahendraMesh small = new tetrahendraMesh();
            small.BuildPosition(ref moved);
            // Every one of the 81 components is moved by 0.5. The private UpdatedPosition must
            // then hold the same vertices that moved holds after the call.
            small.UpdatePosition(ref moved, Enumerable.Repeat(0.5f, 81).ToArray());
            Assert.Equal(moved, (Vector3[])typeof(tetrahendraMesh).GetField("UpdatedPosition", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(small));
        }

        [Fact]
        public void KeyHeldInTheWindowTurnsTheCamera()
        {
            using (Window w = new Window())
            {
                Matrix view = w.Scene.GetCamera().GetViewMatrix();
                // Holding W for one step must change the view; after release, a step must leave
                // the view as it was.
                w.Key(Keys.W, true);
                w.Scene.Render(0.1f);
                Assert.NotEqual(view, w.Scene.GetCamera().GetViewMatrix());
                w.Key(Keys.W, false);
                view = w.Scene.GetCamera().GetViewMatrix();
                w.Scene.Render(0.1f);
                Assert.Equal(view, w.Scene.GetCamera().GetViewMatrix());
                // A copy made by the copy constructor and the original, each moved forward by 1,
                // must end with equal LookAt and equal view matrices.
                Camera copy = new Camera(w.Scene.GetCamera());
                copy.MoveForward(1);
                w.Scene.GetCamera().MoveForward(1);
                Assert.Equal(w.Scene.GetCamera().LookAt, copy.LookAt);
                Assert.Equal(w.Scene.GetCamera().GetViewMatrix(), copy.GetViewMatrix());
            }
        }

        [Fact]
        public void RestartPutsTheBallsBackAndRebuildsTheSphere()
        {
            using (Window w = new Window())
            {
                for (int i = 0; i < 20; i++)
                    w.Scene.Render(0.1f);
                w.Scene.Restart();
                // The start points of balls 1 and 8 differ by 20 on each axis.
                Assert.Equal(new Vector3(-3, -3, 33), w.Ball(1).Position);
                Assert.Equal(new Vector3(17, 17, 53), w.Ball(8).Position);
                Assert.All(w.Scene.CollisionObj.Skip(1), ball => Assert.Equal(new Vector3(), ball.Velocity));
                Vertex[] fresh = new Sphere().vertices;
                // The soft sphere's vertices must equal the positions of a newly built Sphere.
                Assert.Equal(fresh.Select(v => v.pos), w.Ball(0).PurePosition);
                Assert.Equal(27, w.Field<tetrahendraMesh>("mesh").numVertices);
            }
        }

        [Fact]
        public void ApplyImpulsePushesTheSoftSphere()
        {
            using (Window w = new Window())
            {
                w.Scene.ApplyImpulse();
                // On a fresh scene, the soft sphere is expected to get an X velocity in [0, 19]
                // and a Y velocity in [−30, −21].
                Assert.InRange(w.Ball(0).Velocity.X, 0, 19);
                Assert.InRange(w.Ball(0).Velocity.Y, -30, -21);
            }
        }

        [Fact]
        public void ResetObjectsLaunchesTheBulletFromPowderAngleAndMass()
        {
            using (Window w = new Window())
            {
                SceneManager s = w.Scene;
                s.Bullet = new ZD3DObject(s.GetDevice().GetDevice(), s.GetShader(), "Wood.jpg", "bump_N_round.jpg", s.TextureMgr);
                s.SpringMass = new ZD3DObject(s.GetDevice().GetDevice(), s.GetShader(), "Wood.jpg", "bump_N_round.jpg", s.TextureMgr);
                s.SpringMass.Velocity = new Vector3(1, 2, 3);
                s.Powder = 500;
                s.Mass = 2;
                // 3.14 · π / 3, about 3.29 radians.
                s.Angle = 3.14f * (float)Math.PI / 3;
                // The bullet is expected 20 units along (0.5, −0.866) in X and Z, as 10 = 20 · 0.5
                // and −17.3205 = −20 · √3 / 2. Its velocity is 5 along the same direction (2.5,
                // −4.3301), and it takes its mass from Mass. The spring mass goes back to (−60, 0,
                // −20) at rest, though it was given velocity (1, 2, 3).
                s.ResetObjects();
                Assert.Equal(2, s.Bullet.Mass);
                Assert.Equal(10, s.Bullet.Position.X, 0.001);
                Assert.Equal(-17.3205, s.Bullet.Position.Z, 0.001);
                Assert.Equal(2.5, s.Bullet.Velocity.X, 0.001);
                Assert.Equal(-4.3301, s.Bullet.Velocity.Z, 0.001);
                Assert.Equal(new Vector3(-60, 0, -20), s.SpringMass.Position);
                Assert.Equal(new Vector3(), s.SpringMass.Velocity);
            }
        }

        [Fact]
        public void IntegratorsFollowConstantGravity()
        {
            using (Window w = new Window())
            {
                ZD3DObject ball = w.Ball(1);
                // Each step starts at the origin with velocity (1, 0, 0) and dt = 0.1. A Z
                // velocity of −1 afterwards means gravity of 10 along −Z.
                Action<float>[] steps = { ball.EulerSolver, ball.MidPointSolver, ball.RungeKutta4 };
                // Euler moves with the old velocity, so Z stays 0; midpoint and RK4 give −½ · 10 ·
                // 0.1² = −0.05.
                float[] dropZ = { 0, -0.05f, -0.05f };
                for (int i = 0; i < steps.Length; i++)
                {
                    ball.Position = new Vector3();
                    ball.Velocity = new Vector3(1, 0, 0);
                    steps[i](0.1f);
                    Assert.Equal(0.1f, ball.Position.X, 5);
                    Assert.Equal(dropZ[i], ball.Position.Z, 5);
                    Assert.Equal(-1, ball.Velocity.Z, 5);
                }
            }
        }
    }
}
