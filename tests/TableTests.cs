/*
 * Checks the 2D table that a SceneManager runs on a Farseer World. Covered are adding and deleting
 * objects together with their body and mouse joint, mapping a screen pixel onto the table,
 * picking, dragging with the held left button, the hit count taken from contacts, and the walls
 * made around an area. The World is read from the private SceneWorld field. Circles come from
 * Circle, which sets them up as physics objects and adds them to the scene unless add is false.
 */
using System;
using System.Linq;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using SlimDX;
using Xunit;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;

namespace LittleBigTable.Tests
{
    public class TableTests
    {
        private static CircleObject Circle(SceneManager scene, Vector2 position, bool add = true)
        {
            CircleObject circle = new CircleObject();
            scene.InitializeCircle(circle, new InitializeInf { Position = position, IsPhysics = true }, 5);
            // With add false, the circle still has a body but is not in the scene's object set;
            // such circles serve only as contact partners.
            if (add)
                scene.AddObject(circle);
            return circle;
        }

        private static Vector2 Offset(Vector2 p, float dx)
        {
            return new Vector2(p.X + dx, p.Y);
        }

        [Fact]
        public void ObjectsAreAddedCountedAndDeleted()
        {
            using (Window w = new Window())
            {
                World world = w.Field<World>("SceneWorld");
                CircleObject circle = Circle(w.Scene, new Vector2(0, 0));
                // After one add, one object is counted and stored at index 0, pointing back at its
                // scene, with a mouse joint in the world that starts disabled.
                Assert.Equal(1, w.Scene.CountRendered());
                Assert.Same(circle, w.Scene.GetObjectSets().GetObjectByIndex(0));
                Assert.Same(w.Scene, circle.SceneMgr);
                Assert.Contains(circle.MouseJoint, world.JointList);
                Assert.False(circle.MouseJoint.Enabled);

                // Deleting must empty the set, dispose the circle, and take both its body and its
                // joint out of the world.
                w.Scene.DeleteObject(circle);
                Assert.Equal(0, w.Scene.GetObjectSets().GetObjectCount());
                Assert.True(circle.IsDisposed);
                Assert.DoesNotContain(circle.GetBody(), world.BodyList);
                Assert.DoesNotContain(circle.MouseJoint, world.JointList);
            }
        }

        [Fact]
        public void ScreenCentreMapsToWhereTheCameraLooksOnTheTable()
        {
            using (Window w = new Window())
            {
                Camera camera = w.Scene.GetCamera();
                Vector3 eye = camera.Position, look = camera.LookAt - camera.Position;
                // This is where the ray from the eye toward LookAt meets the plane Z = 0: eye.Z +
                // t · look.Z = 0 gives t = −eye.Z / look.Z.
                Vector3 expected = eye + (-eye.Z / look.Z) * look;
                // Pixel (320, 240) is taken as the screen centre, where the camera looks.
                Vector2 p = w.Scene.GetWorldPositionFromScreen(320, 240);
                Assert.Equal(expected.X, p.X, 0.01);
                Assert.Equal(expected.Y, p.Y, 0.01);
                // Setting the mouse to the same pixel must give exactly that table point.
                w.Scene.SetMousePosition(320, 240);
                Assert.Equal(p, w.Scene.GetPickingPositionFromBackGround());
            }
        }

        [Fact]
        public void PickFindsTheTopObjectUnderTheCursor()
        {
            using (Window w = new Window())
            {
                Vector2 centre = w.Scene.GetWorldPositionFromScreen(320, 240);
                // A circle under the centre pixel is picked there, but not at pixel (0, 0).
                CircleObject below = Circle(w.Scene, centre);
                w.Scene.SetMousePosition(320, 240);
                Assert.True(w.Scene.Pick(below));
                w.Scene.SetMousePosition(0, 0);
                Assert.False(w.Scene.Pick(below));

                // A second circle added 1 unit to the right still covers the centre, and now only
                // it is picked there, the later one lying on top.
                CircleObject top = Circle(w.Scene, Offset(centre, 1));
                w.Scene.SetMousePosition(320, 240);
                Assert.False(w.Scene.Pick(below));
                Assert.True(w.Scene.Pick(top));
            }
        }

        [Fact]
        public void HandleInputDragsTheObjectUnderTheHeldButton()
        {
            using (Window w = new Window())
            {
                Vector2 grab = w.Scene.GetWorldPositionFromScreen(320, 240);
                CircleObject circle = Circle(w.Scene, Offset(grab, 1));
                w.Scene.SetMousePosition(320, 240);
                // The press lands 1 unit left of the circle's centre. The circle becomes Pressed
                // and keeps the offset of cursor minus centre, −1 in X.
                w.LeftButton(true);
                w.Scene.HandleInput(false);
                Assert.Equal(ObjectUIStatus.Pressed, circle.Status);
                Assert.Equal(-1, circle.RelToCenter.X, 0.001);

                w.Scene.SetMousePosition(330, 240);
                Vector2 moved = w.Scene.GetWorldPositionFromScreen(330, 240);
                // With false, the body jumps to the cursor while keeping that offset, so its X is
                // the new point + 1.
                w.Scene.HandleInput(false);
                Assert.Equal(moved.X + 1, circle.GetBody().Position.X, 0.001);
                Assert.Equal(moved.Y, circle.GetBody().Position.Y, 0.001);

                w.Scene.SetMousePosition(340, 240);
                Vector2 target = w.Scene.GetWorldPositionFromScreen(340, 240);
                // With true, the move goes through the mouse joint instead: the joint is enabled
                // with its anchor at the new point + 1, and the body stays where it was.
                w.Scene.HandleInput(true);
                Assert.True(circle.MouseJoint.Enabled);
                Assert.Equal(target.X + 1, circle.MouseJoint.WorldAnchorB.X, 0.001);
                Assert.Equal(moved.X + 1, circle.GetBody().Position.X, 0.001);

                // Releasing the button turns the status to Moved and disables the joint. With the
                // cursor then away from the circle, the next call gives Released.
                w.LeftButton(false);
                w.Scene.HandleInput(true);
                Assert.Equal(ObjectUIStatus.Moved, circle.Status);
                Assert.False(circle.MouseJoint.Enabled);
                w.Scene.SetMousePosition(0, 0);
                w.Scene.HandleInput(true);
                Assert.Equal(ObjectUIStatus.Released, circle.Status);
            }
        }

        [Fact]
        public void CalculateHitSumsTheObjectsContactsAndPetrifiedAddsFifty()
        {
            using (Window w = new Window())
            {
                World world = w.Field<World>("SceneWorld");
                CircleObject circle = Circle(w.Scene, new Vector2(0, 0));
                CircleObject other = Circle(w.Scene, new Vector2(8, 0), false);
                CircleObject third = Circle(w.Scene, new Vector2(20, 0), false);
                // Along the normal (1, 0), the circle's velocity 2 against the other's −1 gives 2
                // − (−1) = 3; the Y velocity 5 doesn't count.
                circle.GetBody().LinearVelocity = new XnaVector2(2, 5);
                other.GetBody().LinearVelocity = new XnaVector2(-1, 0);
                Contact hit = new Contact(circle.GetBody().FixtureList[0], other.GetBody().FixtureList[0]);
                hit.Manifold.LocalNormal = new XnaVector2(1, 0);
                // A contact between the two other circles, which the circle is no part of, must be
                // left out of its count.
                Contact elsewhere = new Contact(other.GetBody().FixtureList[0], third.GetBody().FixtureList[0]);
                elsewhere.Manifold.LocalNormal = new XnaVector2(1, 0);
                world.ContactManager.ContactList.Add(hit);
                world.ContactManager.ContactList.Add(elsewhere);
                circle.TotalHitBurden = 100;

                w.Scene.CalculateHit(circle);
                Assert.Equal(3, circle.Hit);
                // The hit is taken from the burden: 100 − 3 = 97.
                Assert.Equal(97, circle.TotalHitBurden);
                circle.Petrified = true;
                w.Scene.CalculateHit(circle);
                Assert.Equal(3, circle.Hit);
                // When Petrified, another 50 is taken: 97 − 3 − 50 = 44, while Hit stays 3.
                Assert.Equal(44, circle.TotalHitBurden);
            }
        }

        [Fact]
        public void CreateBlocksAroungdWallsTheAreaEdges()
        {
            using (Window w = new Window())
            {
                World world = w.Field<World>("SceneWorld");
                int before = world.BodyList.Count;
                // The area is centred at (10, 20), 100 wide and 60 high, so X runs from −40 to 60
                // and Y from −10 to 50.
                w.Scene.CreateBlocksAround(new Vector2(10, 20), 100, 60);
                // The new walls are taken to be the bodies after the count found before the call.
                Body[] walls = world.BodyList.Skip(before).ToArray();
                Assert.Equal(4, walls.Length);
                Assert.All(walls, wall => Assert.True(wall.IsStatic));
                // A wall's extent on an axis is its body position plus its least or greatest local
                // vertex; this ignores any body rotation.
                Func<Body, Func<XnaVector2, float>, float> min = (b, axis) => axis(b.Position) + ((PolygonShape)b.FixtureList[0].Shape).Vertices.Min(axis);
                Func<Body, Func<XnaVector2, float>, float> max = (b, axis) => axis(b.Position) + ((PolygonShape)b.FixtureList[0].Shape).Vertices.Max(axis);
                // The walls come in the order right, left, top, bottom, with their inner faces on
                // the area's edges. So the right wall starts at X = 60, the left ends at −40, the
                // top starts at Y = 50, and the bottom ends at −10.
                Assert.Equal(60, min(walls[0], v => v.X));
                Assert.Equal(-40, max(walls[1], v => v.X));
                Assert.Equal(50, min(walls[2], v => v.Y));
                Assert.Equal(-10, max(walls[3], v => v.Y));
            }
        }
    }
}
