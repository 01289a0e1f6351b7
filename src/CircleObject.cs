using SlimDX;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;
using Device = SlimDX.Direct3D11.Device;

namespace LittleBigTable
{
    /// <summary>
    /// A round table object on a circle body.
    /// </summary>
    public class CircleObject : Object
    {
        private float Radius;

        /// <summary>
        /// Makes the circle body at objInf's position and, for a physics object, its mouse joint,
        /// disabled until a drag enables it.
        /// </summary>
        public void InitializeParameters(Device device, Shader shader, World world, InitializeInf objInf, float radius, TextureManager textureMgr)
        {
            Radius = radius;
            IsPhysics = objInf.IsPhysics;
            body = BodyFactory.CreateCircle(world, radius, 1f, new Microsoft.Xna.Framework.Vector2(objInf.Position.X, objInf.Position.Y));
            body.IsStatic = !IsPhysics;
            if (IsPhysics)
            {
                MouseJoint = new FixedMouseJoint(body, body.Position);
                MouseJoint.Enabled = false;
                world.AddJoint(MouseJoint);
            }
        }

        /// <summary>
        /// Casts the screen point through the camera onto the table plane z = 0.
        /// </summary>
        public override bool Pick(float x, float y, out Vector3 pickPos, Camera camera)
        {
            Matrix viewProjection = camera.GetViewMatrix() * camera.GetProjectionMatrix();
            Vector3 near = Vector3.Unproject(new Vector3(x, y, 0), 0, 0, camera.GetWidth(), camera.GetHeight(), 0, 1, viewProjection);
            Vector3 far = Vector3.Unproject(new Vector3(x, y, 1), 0, 0, camera.GetWidth(), camera.GetHeight(), 0, 1, viewProjection);
            float t = near.Z / (near.Z - far.Z);
            pickPos = near + t * (far - near);
            return t >= 0 && (pickPos - GetPosition()).Length() <= Radius;
        }
    }
}
