using SlimDX;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;

namespace LittleBigTable
{
    /// <summary>
    /// A pickable object on the table plane z = 0, carried by a body of the 2D physics world.
    /// </summary>
    public abstract class Object
    {
        public SceneManager SceneMgr;
        public bool WillBeRendered = true;
        public bool IsPhysics;
        public ObjectUIStatus Status = ObjectUIStatus.Released;
        public Vector2 RelToCenter;
        public FixedMouseJoint MouseJoint;
        public bool Petrified;
        public float Hit;
        public float TotalHitBurden;
        public bool IsDisposed;
        protected Body body;

        public Body GetBody()
        {
            return body;
        }

        public Vector3 GetPosition()
        {
            return new Vector3(body.Position.X, body.Position.Y, 0);
        }

        /// <summary>
        /// True when the screen point (x, y) falls on the object; pickPos is that point on the table.
        /// </summary>
        public abstract bool Pick(float x, float y, out Vector3 pickPos, Camera camera);

        /// <summary>
        /// Takes the body and the mouse joint out of the world.
        /// </summary>
        public void Dispose(World world)
        {
            if (MouseJoint != null)
            {
                world.RemoveJoint(MouseJoint);
            }
            world.RemoveBody(body);
            IsDisposed = true;
        }
    }
}
