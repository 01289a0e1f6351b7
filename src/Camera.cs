/*
 * Keeps a left-handed SlimDX view matrix and a perspective projection. InitializeCamera should run
 * first: it stores the eye, target, up vector and projection values, builds ViewMatrix with
 * LookAtLH, resets the stored rotation to identity and calls UpdateCamera. After that, Rotation,
 * Translation and MoveForward post-multiply ViewMatrix, so motion builds up in the matrix.
 * SetPosition, SetLookAt and SetUp only store vectors and never rebuild it.
 */
namespace LittleBigTable
{
    public class Camera
    {
        #region Variables
        public SlimDX.Vector3 Position;
        public SlimDX.Vector3 LookAt;
        private SlimDX.Vector3 Up;
        public SlimDX.Matrix ViewMatrix;
        public SlimDX.Matrix ProjectionMatrix;

        private float Fov;
        private int Width;
        private int Height;
        private float Near;
        private float Far;

        /// <summary>
        /// Latest yaw-pitch-roll matrix from Rotation, identity after InitializeCamera; MoveForward
        /// turns +Z by it.
        /// </summary>
        private SlimDX.Matrix rotation;
        private SlimDX.Matrix translation;
        #endregion

        public Camera()
        {
        }
        /// <summary>
        /// Field-by-field copy; SlimDX vectors and matrices are structs, so later changes to either
        /// camera do not reach the other.
        /// </summary>
        public Camera(Camera camera)
        {
            this.Position = camera.Position;
            this.LookAt = camera.LookAt;
            this.Up = camera.Up;
            this.ViewMatrix = camera.ViewMatrix;
            this.ProjectionMatrix = camera.ProjectionMatrix;

            this.Fov = camera.Fov;
            this.Width = camera.Width;
            this.Height = camera.Height;
            this.Near = camera.Near;
            this.Far = camera.Far;
            this.rotation = camera.rotation;

        }

        public int GetWidth()
        {
            return Width;
        }

        public int GetHeight()
        {
            return Height;
        }

        public void InitializeCamera(SlimDX.Vector3 posValue, SlimDX.Vector3 targetValue, SlimDX.Vector3 upValue, float FovValue, int WidthValue, int HeightValue, float NearValue, float FarValue)
        {
            Position = posValue;
            LookAt = targetValue;
            Up = upValue;

            Fov = FovValue;
            Width = WidthValue;
            Height = HeightValue;
            Near = NearValue;
            Far = FarValue;

            SlimDX.Matrix.LookAtLH(ref Position, ref LookAt, ref Up, out ViewMatrix);

            this.rotation = SlimDX.Matrix.Identity;

            UpdateCamera();
        }

        public void SetProjectionValues(float FovValue, int WidthValue, int HeightValue, float NearValue, float FarValue)
        { 
            Fov = FovValue;
            Width = WidthValue;
            Height = HeightValue;
            Near = NearValue;
            Far = FarValue;

            UpdateCamera();
        }

        public void SetPosition(SlimDX.Vector3 posValue)
        {
            Position = posValue;
        }

        public void SetLookAt(SlimDX.Vector3 targetValue)
        {
            LookAt = targetValue;
        }

        public void SetUp(SlimDX.Vector3 upValue)
        {
            Up = upValue;
        }

        public SlimDX.Vector3 GetPosition()
        {
            return Position;
        }

        public SlimDX.Vector3 GetLookAt()
        {
            return LookAt;
        }

        public SlimDX.Vector3 GetUpAxis()
        {
            return Up;
        }

        public SlimDX.Matrix GetViewMatrix()
        {
            return ViewMatrix;
        }

        public SlimDX.Matrix GetProjectionMatrix()
        {
            return ProjectionMatrix;
        }

        /// <summary>
        /// Aspect is Width over Height in floats, so 800 by 600 gives 1.333; a Height of 0 makes it
        /// infinite or NaN.
        /// </summary>
        public void UpdateCamera()
        {
            ProjectionMatrix = SlimDX.Matrix.PerspectiveFovLH(Fov, (float)Width/(float)Height, Near, Far);
        }

        /// <summary>
        /// The direction is +Z turned by the stored rotation and is written into LookAt. ViewMatrix
        /// is then post-multiplied by a translation of scale along that direction; with identity
        /// rotation and scale 2, that is (0, 0, 2). Position is left as is.
        /// </summary>
        public void MoveForward(float scale)
        {
            LookAt = SlimDX.Vector3.TransformCoordinate(SlimDX.Vector3.UnitZ, this.rotation);
            this.ViewMatrix *= SlimDX.Matrix.Translation(scale * LookAt);
        }
        /// <summary>
        /// Angles are radians. The stored rotation holds only these angles, while ViewMatrix
        /// compounds every call.
        /// </summary>
        public void Rotation(float y, float p, float r)
        {
            this.rotation = SlimDX.Matrix.RotationYawPitchRoll(y, p, r);
            ViewMatrix *= this.rotation;
        }
        public void Translation(float x, float y, float z)
        {
            this.ViewMatrix = SlimDX.Matrix.Multiply(this.ViewMatrix, SlimDX.Matrix.Translation(x, y, z));
        }
        /// <summary>
        /// Each output component is the dot product of v with the top three entries of one column,
        /// so the matrix's translation row is ignored; the parameter hides the rotation field.
        /// </summary>
        public SlimDX.Vector3 Multiply(SlimDX.Vector3 v, SlimDX.Matrix rotation)
        {
            float x = v.X * rotation.get_Columns(0).X + v.Y * rotation.get_Columns(0).Y + v.Z * rotation.get_Columns(0).Z;
            float y = v.X * rotation.get_Columns(1).X + v.Y * rotation.get_Columns(1).Y + v.Z * rotation.get_Columns(1).Z;
            float z = v.X * rotation.get_Columns(2).X + v.Y * rotation.get_Columns(2).Y + v.Z * rotation.get_Columns(2).Z;
            return new SlimDX.Vector3(x, y, z);
        }
        /// <summary>
        /// Stores the size only; ProjectionMatrix keeps the old aspect until UpdateCamera runs.
        /// </summary>
        public void SetWidthHeight(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
