// Stand-in for the Farseer Physics engine and the XNA Vector2 it uses, with only the members
// LittleBigTable calls: a world that keeps the bodies, fixtures, joints and contacts made in it.
// It simulates nothing (nothing in the program steps the world), so there is no Step.
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public static float Dot(Vector2 a, Vector2 b) { return a.X * b.X + a.Y * b.Y; }

        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
    }
}

namespace FarseerPhysics.Common
{
    public class Vertices : List<Vector2> { }
}

namespace FarseerPhysics.Collision
{
    public struct Manifold
    {
        public Vector2 LocalNormal;
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    public abstract class Shape
    {
        public float Density;
        public float Radius;
    }

    public class CircleShape : Shape
    {
        public CircleShape(float radius, float density) { Radius = radius; Density = density; }
    }

    public class PolygonShape : Shape
    {
        public Vertices Vertices;

        public PolygonShape(Vertices vertices, float density) { Vertices = vertices; Density = density; }
    }
}

namespace FarseerPhysics.Dynamics
{
    public class World
    {
        public World(Vector2 gravity) { Gravity = gravity; }

        public Vector2 Gravity { get; set; }
        public List<Body> BodyList { get; } = new List<Body>();
        public List<Joint> JointList { get; } = new List<Joint>();
        public ContactManager ContactManager { get; } = new ContactManager();

        public void AddJoint(Joint joint) { JointList.Add(joint); }
        public void RemoveJoint(Joint joint) { JointList.Remove(joint); }
        /// <summary>
        /// Only the body leaves BodyList here; Farseer's RemoveBody also deletes the body's joints
        /// and fixtures, so here a joint on a removed body stays in JointList unless it is removed
        /// first.
        /// </summary>
        public void RemoveBody(Body body) { BodyList.Remove(body); }
    }

    public class ContactManager
    {
        public List<Contact> ContactList { get; } = new List<Contact>();
    }

    public class Body
    {
        public Body(World world) { world.BodyList.Add(this); }

        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public bool IsStatic { get; set; }
        public bool Enabled { get; set; } = true;
        public float Friction { get; set; }
        public Vector2 LinearVelocity { get; set; }
        public List<Fixture> FixtureList { get; } = new List<Fixture>();

        /// <summary>
        /// Only the two properties are set; Farseer's SetTransform also moves the fixtures'
        /// broad-phase proxies.
        /// </summary>
        public void SetTransform(Vector2 position, float rotation)
        {
            Position = position;
            Rotation = rotation;
        }
    }

    public class Fixture
    {
        public Fixture(Body body, Shape shape)
        {
            Body = body;
            Shape = shape;
            body.FixtureList.Add(this);
        }

        public Body Body { get; private set; }
        public Shape Shape { get; private set; }
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    public class Contact
    {
        public Manifold Manifold;

        public Contact(Fixture fixtureA, Fixture fixtureB)
        {
            FixtureA = fixtureA;
            FixtureB = fixtureB;
        }

        public Fixture FixtureA { get; private set; }
        public Fixture FixtureB { get; private set; }
    }
}

namespace FarseerPhysics.Dynamics.Joints
{
    public class Joint
    {
        public Body BodyA { get; protected set; }
        public bool Enabled { get; set; } = true;
        public Vector2 WorldAnchorB { get; set; }
    }

    /// <summary>Pulls its body towards the target WorldAnchorB.</summary>
    public class FixedMouseJoint : Joint
    {
        public FixedMouseJoint(Body body, Vector2 target)
        {
            BodyA = body;
            WorldAnchorB = target;
        }
    }
}

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        /// <summary>A box of that width and height centred on the body.</summary>
        public static Body CreateRectangle(World world, float width, float height, float density)
        {
            Body body = new Body(world);
            Vertices box = new Vertices { new Vector2(-width / 2, -height / 2), new Vector2(width / 2, -height / 2),
                                          new Vector2(width / 2, height / 2), new Vector2(-width / 2, height / 2) };
            new Fixture(body, new PolygonShape(box, density));
            return body;
        }

        public static Body CreateCircle(World world, float radius, float density, Vector2 position)
        {
            Body body = new Body(world);
            body.Position = position;
            new Fixture(body, new CircleShape(radius, density));
            return body;
        }
    }
}
