/*
 * Represents one simulated, drawable mesh object on SlimDX Direct3D 11. Geometry comes from
 * SetGeometry or createCube, which pack each vertex into a 14-float record in vertices and upload
 * vertex and 16-bit index buffers. Each step, EulerSolver, MidPointSolver or RungeKutta4 advances
 * Position and Velocity using SolveAccelerate. Render re-uploads the buffers, rebuilds worldMatrix
 * from Scale, quaternion and Position, draws, and then refreshes the world-space faces and
 * vertices. The face-pair tests and SupportPoint read the worldMatrix left by the last Render, so
 * Render must run before their world-space results follow the current pose.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SlimDX;
using SlimDX.DXGI;
using SlimDX.D3DCompiler;
using SlimDX.Direct3D11;
using SlimDX.Windows;
using Buffer = SlimDX.Direct3D11.Buffer;
using Device = SlimDX.Direct3D11.Device;


namespace LittleBigTable
{
    public class ZD3DObject 
    {
	    /// <summary>
	    /// Object-to-world transform, assigned only in Render from Scale, quaternion and Position.
	    /// Face2Face, UpdateVertices, UpdateFaces and UpdateGeometry all read the value the last
	    /// Render left, so their world-space results do not see a later change to Position or
	    /// rotation until Render runs again.
	    /// </summary>
	    private Matrix worldMatrix;
         public List<Constraint> ConstraintList;
        public Vector3 Position;
        /// <summary>
        /// Stage values written by MidPointSolver (stages 1 and 2) and RungeKutta4 (stages 1 to 4);
        /// they still hold the last step's intermediate values after the step returns.
        /// </summary>
        public Vector3 Position1;
        public Vector3 Position2;
        public Vector3 Position3;
        public Vector3 Position4;
        public Vector3 Scale;
        /// <summary>
        /// Index into WorldVertices of the vertex picked by the most recent SupportPoint call.
        /// </summary>
        public int indexSplit;
        public Vector3 Velocity;
        public Vector3 Velocity1;
        public Vector3 Velocity2;
        public Vector3 Velocity3;
        public Vector3 Velocity4;
        /// <summary>
        /// Accumulated rotation as one vector: its direction is the axis and its length is the
        /// angle in radians. EulerSolver keeps this length at or below 2π.
        /// </summary>
        public Vector3 AngleAxis;
        public Vector3 Accelerate;
        public Vector3 Accelerate1;
        public Vector3 Accelerate2;
        public Vector3 Accelerate3;
        public Vector3 Accelerate4;
        /// <summary>
        /// World-space copies of Vertices at the same indices, refreshed by UpdateVertices();
        /// createCube leaves this array empty.
        /// </summary>
        public Vertex[] WorldVertices;
        public List<int> indices;
        /// <summary>
        /// Bounding-sphere radius about the local origin, computed with Scale in SetGeometry and
        /// used by CollisionDetectionObj2Obj.
        /// </summary>
        public float Radius;


        private int vertexSize;
        private Buffer vertexBuffer;
        /// <summary>
        /// Interleaved vertex data, 14 floats per vertex: position (3), texture coordinates (2),
        /// normal (3), tangent (3) and binormal (3). This array is what gets uploaded to the GPU.
        /// </summary>
        public float[] vertices;
        /// <summary>
        /// Orientation written by SetRotation, MultiplyRotation and EulerSolver, and read by Render
        /// and by the normal transforms in UpdateVertices and UpdateFaces.
        /// </summary>
        private Quaternion quaternion;
        public float Angle;
        public Vector3 AngularVelocity;
        public float Mass;
        protected ShaderResourceView colorTextureRV;
        protected ShaderResourceView normalTextureRV;
        private bool isStatic;
        /// <summary>
        /// Local-space triangles supplied to SetGeometry. WorldPositionFace holds their world-space
        /// images at the same indices.
        /// </summary>
        public Face[] PositionFace;
        public Face[] WorldPositionFace;
        /// <summary>
        /// Index list in 16-bit values, matching the R16_UInt index buffer format used when
        /// binding.
        /// </summary>
        public short[] Faces;
        public Vertex[] Vertices;
        /// <summary>
        /// Local-space positions taken from vertices in SetGeometry. UpdateGeometry writes them
        /// back into vertices and, for non-rigid bodies, transforms them into
        /// PurePositionWorldPosition.
        /// </summary>
        public Vector3[] PurePosition;
        public Vector3[] PurePositionWorldPosition;
        public Vector3[] verticesPosition;
        /// <summary>
        /// When true, UpdateGeometry skips recomputing PurePositionWorldPosition.
        /// </summary>
        public bool IsRigidBody;
        /// <summary>
        /// Number of indices drawn by Render: 36 for the cube, or faces.Length after SetGeometry.
        /// UpdateVertices(Device) also uses it to size the vertex DataStream.
        /// </summary>
        private int vertexCount;



        /// <summary>
        /// Sets defaults: zero motion, a uniform Scale of 10 and Mass 500. It creates the texture
        /// views at once, so device and textureMgr must already be usable. Radius is computed from
        /// Scale inside SetGeometry, so change Scale before loading geometry if a different size is
        /// wanted.
        /// </summary>
        public ZD3DObject(Device device, Shader shader, string colorName, string normalName, TextureManager textureMgr)
        {
            Position = new Vector3(0, 0, 0);
            Velocity = new Vector3(0, 0, 0);
            Accelerate = new Vector3(0, 0, 0);
            Scale = new Vector3(10.0f, 10.0f, 10.0f);
            SetTextures(device, shader, colorName, normalName, textureMgr);
            IsRigidBody = false;
            Mass = 500;
            ConstraintList = new List<Constraint>();
        }
        /// <summary>
        /// Sphere-overlap test that compares the squared centre distance with the squared sum of
        /// radii, so no square root is needed. Example: centres 15 apart on X with radii 10 and 8
        /// give 225 - 324 = -99 &lt; 0, so the result is true. Spheres that exactly touch
        /// (difference 0) count as not colliding.
        /// </summary>
        public bool CollisionDetectionObj2Obj(ZD3DObject obj)
        {
            Vector3 relativeV = this.Velocity - obj.Velocity;
            Vector3 relativeP =  this.Position-obj.Position;
            float sumR = this.Radius + obj.Radius;
            float DistDifference =  relativeP.X * relativeP.X - sumR * sumR + relativeP.Y * relativeP.Y  +  relativeP.Z * relativeP.Z;
             if (DistDifference < 0.0)
            {
                return true;
            }
             return false;
        }
        /// <summary>
        /// Pairs every face of this object with every face of obj and returns at the first hit, so
        /// the cost grows with the product of the two face counts. Through Face2Face, each pair
        /// checks only obj's triangle edges against this object's triangle.
        /// </summary>
        public bool NarrowphaseCollisionDetection(ZD3DObject obj)
        {
            for (int i = 0; i < PositionFace.Length; i++)
            {
                for (int j = 0; j < obj.PositionFace.Length; j++)
                {
                    if (Face2Face(PositionFace[i], obj.PositionFace[j], obj))
                        return true;
                }
            }
            return false;
        }
        //-----------Support points--------

        public Vector3 SupportPoint(Vector3 Direction)
        {
            // Returns the world-space vertex furthest along Direction. Direction need not be unit
            // length, because only the order of the projections matters. WorldVertices is
            // refreshed first, so the result uses the last world matrix from Render. On ties the
            // earliest vertex wins because the comparison is strict. With no world vertices the
            // method returns Vector3.Zero and sets indexSplit to 0.
            Vector3 point;
            float maxProj = float.MinValue;
            point = Vector3.Zero;
            UpdateVertices();
            int pt = 0;
            int index = 0;
            foreach (Vertex vertex in WorldVertices)
            {
                // Measuring from Position instead of the origin shifts every projection by the
                // same amount, dot(Direction, Position), so it does not change which vertex wins.
                Vector3 vertexToObject = vertex.pos - Position;
                float proj = Vector3.Dot(Direction, vertexToObject);

                if (proj > maxProj)
                {
                    maxProj = proj;
                    index = pt;
                    point = vertex.pos;
                  
                }
                pt++;
            }
            // Records which entry of WorldVertices was chosen, so callers can find the vertex
            // again.
            indexSplit = index;
            return point;
        }
        //----------triangle collision-----------
        private bool getLinePlaneIntersectionPoint(Vector3 vLineStart, Vector3 vLineEnd,
    Vector3 vPointInPlane,
    Vector3 vPlaneNormal, ref Vector3 vIntersection)
        {
            // Intersects the segment from vLineStart to vLineEnd with the plane through
            // vPointInPlane, using t = dot(planePoint - start, n) / dot(end - start, n). Example:
            // start (0,0,-1), end (0,0,1), plane point at the origin and normal (0,0,1) give 1 /
            // 2, so t = 0.5 and the intersection is (0,0,0). vIntersection is written only when
            // the method returns true.
            Vector3 vLineDir; // Variables to store the vectors
            Vector3 vLineToPlane;
            vLineDir.X = vLineEnd.X - vLineStart.X;
            vLineDir.Y = vLineEnd.Y - vLineStart.Y;
            vLineDir.Z = vLineEnd.Z - vLineStart.Z;


            float numerator = Vector3.Dot(vLineDir, vPlaneNormal);

            // Rejects segments that are nearly parallel to the plane. Neither vector is
            // normalised, so the 0.001 cut-off applies to the product of the segment length, the
            // normal length and the cosine between them.
            if (Math.Abs(numerator) < 0.001f)
            {
                return false; // The dot product returned 0, thus no intersection
            }

            vLineToPlane.X = vPointInPlane.X - vLineStart.X;
            vLineToPlane.Y = vPointInPlane.Y - vLineStart.Y;
            vLineToPlane.Z = vPointInPlane.Z - vLineStart.Z;

            float numerator2 = Vector3.Dot(vLineToPlane, vPlaneNormal);


            // A t in [0,1] puts the crossing between the endpoints, inclusive. Other values are
            // crossings of the infinite line beyond the segment and are rejected below.
            float t = numerator2 / numerator;

            //check if the point is between start and end of line
            if (t < 0.0f || t > 1.0f)
            {
                return false;
            }

            // Find the point of intersection
            vIntersection.X = vLineStart.X + vLineDir.X * t;
            vIntersection.Y = vLineStart.Y + vLineDir.Y * t;
            vIntersection.Z = vLineStart.Z + vLineDir.Z * t;
            return true;
        }
        /// <summary>
        /// Angle-sum test. For a point in the triangle's plane, the three angles between the
        /// directions to the corners add up to 2π only when the point is inside; points outside
        /// give a smaller sum. Example: at the centroid of an equilateral triangle each angle is
        /// 120°, for a total of about 6.283. Comparing with 6.28 within 0.01 accepts sums from 6.27
        /// to 6.29, which includes 2π. The point is expected to lie on the plane already, as
        /// getLinePlaneIntersectionPoint produces it.
        /// </summary>
        private bool isPointInsideTriangle(Vector3 vIntersectionPoint,
        Face tri)
        {

            Vector3[] vTemp = new Vector3[3];

            float angle = 0.0f;

            vTemp[0] = vIntersectionPoint - tri.v1;
            vTemp[0].Normalize();
            vTemp[1] = vIntersectionPoint - tri.v2;
            vTemp[1].Normalize();
            vTemp[2] = vIntersectionPoint - tri.v3;
            vTemp[2].Normalize();


                // Each Acos of a dot of unit vectors gives one angle in [0, π].
                angle = (float)Math.Acos(Vector3.Dot(vTemp[0], vTemp[1]));
                angle += (float)Math.Acos(Vector3.Dot(vTemp[1], vTemp[2]));
                angle += (float)Math.Acos(Vector3.Dot(vTemp[2], vTemp[0]));

            if (Math.Abs(angle - 6.28f) < 0.01f)
                return true;

            return false;
        }


        /// <summary>
        /// Transforms f1 by this object's world matrix and f2 by obj's, then treats each edge of
        /// the second triangle as a segment and tests whether it pierces the first. It returns true
        /// at the first edge that crosses face1's plane at a point inside face1. An edge lying in
        /// face1's plane is never reported, because near-parallel segments are rejected. Both faces
        /// are expected in local space, as PositionFace holds them.
        /// </summary>
        public bool Face2Face(Face f1, Face f2, ZD3DObject obj)
        {
            Face face1 = new Face();
            face1.v1 = Multiply(f1.v1, worldMatrix);
            face1.v2 = Multiply(f1.v2, worldMatrix);
            face1.v3 = Multiply(f1.v3, worldMatrix);

            Face face2 = new Face();
            face2.v1 = Multiply(f2.v1, obj.worldMatrix);
            face2.v2 = Multiply(f2.v2, obj.worldMatrix);
            face2.v3 = Multiply(f2.v3, obj.worldMatrix);

            bool intersect = false;
            Vector3 interpoint = new Vector3(0, 0, 0);
            Vector3 v = face1.v2 - face1.v1;
            Vector3 v2 = face1.v3 - face1.v1;

            // The cross product of two edges gives face1's plane normal. Its length is twice the
            // triangle area and it is not normalised, which the plane intersection does not
            // require.
            Vector3 f1Norm = Vector3.Cross(v, v2);
            intersect = getLinePlaneIntersectionPoint(face2.v1, face2.v2, face1.v1, f1Norm, ref interpoint);

            if (intersect)
            {
                if (isPointInsideTriangle(interpoint, face1))
                {

                    return true;
                }

            }
            intersect = getLinePlaneIntersectionPoint(face2.v2, face2.v3, face1.v1, f1Norm, ref interpoint);
            if (intersect)
            {
                if (isPointInsideTriangle(interpoint, face1))
                {

                    return true;
                }
            }
            intersect = getLinePlaneIntersectionPoint(face2.v3, face2.v1, face1.v1, f1Norm, ref interpoint);
            if (intersect)
            {
                if (isPointInsideTriangle(interpoint, face1))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Transforms v as a point with w = 1. Each output component is v dotted with the first
        /// three entries of a matrix column, plus that column's W entry, with no division by w.
        /// Translation therefore enters, while a pure rotation matrix leaves direction vectors such
        /// as normals unshifted.
        /// </summary>
        public Vector3 Multiply(Vector3 v, Matrix matrix)
        {
            float X = v.X * matrix.get_Columns(0).X + v.Y * matrix.get_Columns(0).Y + v.Z * matrix.get_Columns(0).Z + matrix.get_Columns(0).W;
            float Y = v.X * matrix.get_Columns(1).X + v.Y * matrix.get_Columns(1).Y + v.Z * matrix.get_Columns(1).Z + matrix.get_Columns(1).W;
            float Z = v.X * matrix.get_Columns(2).X + v.Y * matrix.get_Columns(2).Y + v.Z * matrix.get_Columns(2).Z + matrix.get_Columns(2).W;
            return new Vector3(X,Y,Z);
        }



        /// <summary>
        /// Replaces the orientation. The axis is scaled by angle and that vector's length is passed
        /// as the rotation angle, so the angle used is angle times the axis length. Example: angle
        /// 0.5 with axis (0,2,0) gives the scaled axis (0,1,0) and an angle of 1. A unit axis
        /// yields exactly angle.
        /// </summary>
        public void SetRotation(float angle, Vector3 angleAxis)
        {
            angleAxis = angle * angleAxis;
            quaternion = Quaternion.RotationAxis(angleAxis, angleAxis.Length());
        }

        /// <summary>
        /// Composes a further rotation of angle about angleAxis with the current orientation
        /// through Quaternion.Multiply. SetRotation replaces the orientation instead. Here angle is
        /// passed unchanged.
        /// </summary>
        public void MultiplyRotation(float angle, Vector3 angleAxis)
        {
            quaternion = Quaternion.Multiply(quaternion, Quaternion.RotationAxis(angleAxis, angle));
        }

        /// <summary>
        /// Explicit Euler step. Position moves with the velocity from before this step, and only
        /// then is velocity advanced, so swapping those two lines would change the scheme. The
        /// rotation part integrates AngleAxis from AngularVelocity and rebuilds quaternion from it,
        /// replacing any orientation set by SetRotation or MultiplyRotation.
        /// </summary>
        public void EulerSolver(float dt)
        {
            Position += dt * Velocity;
            Velocity += dt * SolveAccelerate(Position, Velocity, dt);
            AngleAxis += AngularVelocity * dt;
            Vector3 unitAxis = AngleAxis;
            unitAxis.Normalize();

            // Wraps the angle into [0, 2π] while keeping the axis. Example: a length of 7 becomes
            // 7 - 6.283 = 0.717 along the same unit axis. The loop repeats for lengths above 4π.
            while (AngleAxis.Length() > 2 * Math.PI)
            {
                AngleAxis = (float)(AngleAxis.Length() - 2 * Math.PI) * unitAxis;

            }


            // RotationAxis receives the unit axis and the wrapped length as the angle.
            quaternion = Quaternion.RotationAxis(unitAxis, AngleAxis.Length());

            // Stores the acceleration at the updated state for callers to read.
            Accelerate = SolveAccelerate(Position, Velocity, dt);
        }
        public void AddConstraint(Constraint constraint)
        {
            ConstraintList.Add(constraint);
        }
        /// <summary>
        /// Second-order midpoint step. It evaluates the acceleration at the start, advances half a
        /// step to a trial state, and then uses the trial state's velocity and acceleration for the
        /// full step. The stage calls pass time offsets 0 and dt/2.
        /// </summary>
        public void MidPointSolver(float dt)
        {
            Position1 = Position;
            Velocity1 = Velocity;
            Accelerate1 = SolveAccelerate(Position1, Velocity1,0);

            Position2 = Position + 0.5f * Velocity1 * dt;
            Velocity2 = Velocity + 0.5f * Accelerate1 * dt;
            Accelerate2 = SolveAccelerate(Position2, Velocity2, dt / 2);

            Position += Velocity2 * dt;
            Velocity += Accelerate2 * dt;

            Accelerate = Accelerate2;
        }

        /// <summary>
        /// Classical fourth-order Runge-Kutta: four stages at offsets 0, dt/2, dt/2 and dt,
        /// combined with weights 1, 2, 2, 1 over 6. Example with the constant acceleration from
        /// SolveAccelerate, starting at rest with dt = 0.1: the stage velocities in z are 0, -0.5,
        /// -0.5 and -1. Position.z therefore changes by 0.1/6 * (-3) = -0.05 and Velocity.z by -1,
        /// matching the exact result for constant acceleration.
        /// </summary>
        public void RungeKutta4(float dt)
        {
            Position1 = Position;
            Velocity1 = Velocity;
            Accelerate1 = SolveAccelerate(Position1, Velocity1,0);

            Position2 = Position + 0.5f * Velocity1 * dt;
            Velocity2 = Velocity + 0.5f * Accelerate1 * dt;
            Accelerate2 = SolveAccelerate(Position2, Velocity2,dt/2);

            Position3 = Position + 0.5f * Velocity2 * dt;
            Velocity3 = Velocity + 0.5f * Accelerate2 * dt;
            Accelerate3 =  SolveAccelerate(Position3, Velocity3,dt/2);

            Position4 = Position + Velocity3 * dt;
            Velocity4 = Velocity + Accelerate3 * dt;
            Accelerate4 =  SolveAccelerate(Position4, Velocity4,dt);


            Position = Position + dt / 6 * (Velocity1 + 2 * Velocity2 + 2 * Velocity3 + Velocity4);
            Velocity = Velocity + dt / 6 * (Accelerate1 + 2 * Accelerate2 + 2 * Accelerate3 + Accelerate4);
            // Accelerate holds the weighted average of the stages, which here equals the constant
            // acceleration.
            Accelerate = (Accelerate1 + 2 * Accelerate2 + 2 * Accelerate3 + Accelerate4)/6;
        }

        /// <summary>
        /// Returns the same acceleration of 10 units along -Z for any input, so the arguments do
        /// not change the result and Z acts as the vertical axis.
        /// </summary>
        public Vector3 SolveAccelerate(Vector3 position, Vector3 velocity, float dt)
        {
            Vector3 Acc = new Vector3(0, 0, 0);
            
            // Gravity
            Acc += new Vector3(0,0,-10);
            return Acc;
        }

     
		/// <summary>
		/// Creates a shader resource view for each non-null file name from the texture that
		/// TextureManager.MatchTextures returns. A null name leaves the existing view as it was.
		/// The method returns true on every path, and exceptions from resource creation propagate
		/// to the caller.
		/// </summary>
		public bool SetTextures(Device device, Shader shader, string colorTextureFileName, string normalTextureFileName, TextureManager textureMgr)
		{
			if (null != colorTextureFileName) 
			{
                colorTextureRV = new ShaderResourceView(device, textureMgr.MatchTextures(device, colorTextureFileName));
			}
			if (null != normalTextureFileName) 
			{
                normalTextureRV = new ShaderResourceView(device, textureMgr.MatchTextures(device, normalTextureFileName));
			}
			return true;
		}

		/// <summary>
		/// Draws the object each frame. It re-uploads the interleaved vertex data first, so values
		/// written by UpdateGeometry appear this frame. It then rebuilds worldMatrix from Scale,
		/// quaternion and Position, binds both textures, passes the transform to the shader and
		/// draws vertexCount indices. The world-space faces and vertices are refreshed after
		/// drawing, so collision queries that follow see this frame's transform.
		/// </summary>
		public void Render(Shader shader, Device device, Lighting lighting, Camera camera) 
		{
            UpdateVertices(device);

            Quaternion qua = new Quaternion(0, 0, 0, 0);

            // Scaling and rotation both happen about the origin, followed by translation to
            // Position.
            worldMatrix = Matrix.Transformation(new Vector3(0, 0, 0), qua,
                                                    Scale,  new Vector3(0, 0, 0),
                                                    quaternion, Position);
            // These effect variable names must match the texture variables declared in the
            // shader's effect.
            shader.GetEffect().GetVariableByName("colorTexture").AsResource().SetResource(colorTextureRV);
            shader.GetEffect().GetVariableByName("normalTexture").AsResource().SetResource(normalTextureRV);
            shader.Set3DModel(device, Position, Scale, quaternion, 1.0f);
			shader.Render(device, lighting, camera, vertexCount);
            UpdateFaces();
            UpdateVertices();
		}
        //---------Cube--------------
        public void createCube(Device device)
        {
            // Builds a cube spanning -1 to 1 on each axis as 12 separate triangles (36 vertices,
            // two triangles per face, no shared vertices), each vertex made from 8 floats by the
            // Vertex constructor. It then computes tangent-space vectors per triangle, packs the
            // 14-float interleaved array and makes the identity index list 0..35. Finally it
            // creates both GPU buffers and binds them to slot 0 of the immediate context.
            vertexCount = 36;
            Vertices = new Vertex[vertexCount];
            // One PositionFace slot per triangle: 36 / 3 = 12.
            PositionFace = new Face[vertexCount / 3];
            //Front Face
            float[] data1 = { -1.0f, 1.0f, -1.0f, 0.0f, 0.0f, 0.0f, 0.0f, -1.0f };
            Vertices[0] = new Vertex(data1);

            float[] data2 = { 1.0f, 1.0f, -1.0f, 1.0f, 0.0f, 0.0f, 0.0f, -1.0f };
            Vertices[1] = new Vertex(data2);

            float[] data3 = { -1.0f, -1.0f, -1.0f, 0.0f, 1.0f, 0.0f, 0.0f, -1.0f };
            Vertices[2] = new Vertex(data3);

            //Front Face2

            float[] data4 = { -1.0f, -1.0f, -1.0f, 0.0f, 1.0f, 0.0f, 0.0f, -1.0f };
            Vertices[3] = new Vertex(data4);

            float[] data5 = { 1.0f, 1.0f, -1.0f, 1.0f, 0.0f, 0.0f, 0.0f, -1.0f };
            Vertices[4] = new Vertex(data5);

            float[] data6 = { 1.0f, -1.0f, -1.0f, 1.0f, 1.0f, 0.0f, 0.0f, -1.0f };
            Vertices[5] = new Vertex(data6);

            //Right Face

            float[] data7 = { 1.0f, 1.0f, -1.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f };
            Vertices[6] = new Vertex(data7);

            float[] data8 = { 1.0f, 1.0f, 1.0f, 1.0f, 0.0f, 1.0f, 0.0f, 0.0f };
            Vertices[7] = new Vertex(data8);

            float[] data9 = { 1.0f, -1.0f, -1.0f, 0.0f, 1.0f, 1.0f, 0.0f, 0.0f };
            Vertices[8] = new Vertex(data9);

            //Right face2

            float[] data10 = { 1.0f, -1.0f, -1.0f, 0.0f, 1.0f, 1.0f, 0.0f, 0.0f };
            Vertices[9] = new Vertex(data10);

            float[] data11 = { 1.0f, 1.0f, 1.0f, 1.0f, 0.0f, 1.0f, 0.0f, 0.0f };
            Vertices[10] = new Vertex(data11);

            float[] data12 = { 1.0f, -1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 0.0f, 0.0f };
            Vertices[11] = new Vertex(data12);

            //Top Face

            float[] data13 = { 1.0f, 1.0f, 1.0f, 0.0f, 0.0f, 0.0f, 0.0f, 1.0f };
            Vertices[12] = new Vertex(data13);

            float[] data14 = { -1.0f, 1.0f, 1.0f, 1.0f, 0.0f, 0.0f, 0.0f, 1.0f };
            Vertices[13] = new Vertex(data14);

            float[] data15 = { 1.0f, -1.0f, 1.0f, 0.0f, 1.0f, 0.0f, 0.0f, 1.0f };
            Vertices[14] = new Vertex(data15);

            //Top Face2

            float[] data16 = { 1.0f, -1.0f, 1.0f, 0.0f, 1.0f, 0.0f, 0.0f, 1.0f };
            Vertices[15] = new Vertex(data16);

            float[] data17 = { -1.0f, 1.0f, 1.0f, 1.0f, 0.0f, 0.0f, 0.0f, 1.0f };
            Vertices[16] = new Vertex(data17);

            float[] data18 = { -1.0f, -1.0f, 1.0f, 1.0f, 1.0f, 0.0f, 0.0f, 1.0f };
            Vertices[17] = new Vertex(data18);


            //Left Face

            float[] data19 = { -1.0f, 1.0f, 1.0f, 0.0f, 0.0f, -1.0f, 0.0f, 0.0f };
            Vertices[18] = new Vertex(data19);

            float[] data20 = { -1.0f, 1.0f, -1.0f, 1.0f, 0.0f, -1.0f, 0.0f, 0.0f };
            Vertices[19] = new Vertex(data20);

            float[] data21 = { -1.0f, -1.0f, 1.0f, 0.0f, 1.0f, -1.0f, 0.0f, 0.0f };
            Vertices[20] = new Vertex(data21);

            //Left face2

            float[] data22 = { -1.0f, -1.0f, 1.0f, 0.0f, 1.0f, -1.0f, 0.0f, 0.0f };
            Vertices[21] = new Vertex(data22);

            float[] data23 = { -1.0f, 1.0f, -1.0f, 1.0f, 0.0f, -1.0f, 0.0f, 0.0f };
            Vertices[22] = new Vertex(data23);

            float[] data24 = { -1.0f, -1.0f, -1.0f, 1.0f, 1.0f, -1.0f, 0.0f, 0.0f };
            Vertices[23] = new Vertex(data24);

            //Bottom Face

            float[] data25 = { -1.0f, 1.0f, 1.0f, 0.0f, 0.0f, 0.0f, 1.0f, 0.0f };
            Vertices[24] = new Vertex(data25);

            float[] data26 = { 1.0f, 1.0f, 1.0f, 1.0f, 0.0f, 0.0f, 1.0f, 0.0f };
            Vertices[25] = new Vertex(data26);

            float[] data27 = { -1.0f, 1.0f, -1.0f, 0.0f, 1.0f, 0.0f, 1.0f, 0.0f };
            Vertices[26] = new Vertex(data27);

            //Bottom Face2

            float[] data28 = { -1.0f, 1.0f, -1.0f, 0.0f, 1.0f, 0.0f, 1.0f, 0.0f };
            Vertices[27] = new Vertex(data28);

            float[] data29 = { 1.0f, 1.0f, 1.0f, 1.0f, 0.0f, 0.0f, 1.0f, 0.0f };
            Vertices[28] = new Vertex(data29);

            float[] data30 = { 1.0f, 1.0f, -1.0f, 1.0f, 1.0f, 0.0f, 1.0f, 0.0f };
            Vertices[29] = new Vertex(data30);

            //Rear Face

            float[] data31 = { -1.0f, -1.0f, -1.0f, 0.0f, 0.0f, 0.0f, -1.0f, 0.0f };
            Vertices[30] = new Vertex(data31);

            float[] data32 = { 1.0f, -1.0f, -1.0f, 1.0f, 0.0f, 0.0f, -1.0f, 0.0f };
            Vertices[31] = new Vertex(data32);

            float[] data33 = { -1.0f, -1.0f, 1.0f, 0.0f, 1.0f, 0.0f, -1.0f, 0.0f };
            Vertices[32] = new Vertex(data33);

            //Rear Face2

            float[] data34 = { -1.0f, -1.0f, 1.0f, 0.0f, 1.0f, 0.0f, -1.0f, 0.0f };
            Vertices[33] = new Vertex(data34);

            float[] data35 = { 1.0f, -1.0f, -1.0f, 1.0f, 0.0f, 0.0f, -1.0f, 0.0f };
            Vertices[34] = new Vertex(data35);

            float[] data36 = { 1.0f, -1.0f, 1.0f, 1.0f, 1.0f, 0.0f, -1.0f, 0.0f };
            Vertices[35] = new Vertex(data36);

            // Assigning through the foreach variable compiles only because Vertex is a class, so
            // these writes change the stored vertices. CalculateNormalTangentBinormal overwrites
            // the zeroed vectors.
            foreach (Vertex v in Vertices)
            {
                v.binormal = new Vector3(0, 0, 0);
                v.tangent = new Vector3(0, 0, 0);
                v.normal = new Vector3(0, 0, 0);
            }
            // With empty world arrays, UpdateFaces and UpdateVertices() loop zero times for the
            // cube, and SupportPoint returns Vector3.Zero.
            WorldPositionFace = new Face[0];
            WorldVertices = new Vertex[0];
            this.CalculateNormalTangentBinormal();


            // 14 floats per vertex gives 36 * 14 = 504 floats.
            int sizevertices = 14 * vertexCount;
            vertices = new float[sizevertices];
            int lvertice = 0;
            for (int i = 0; i < vertexCount; i++)
            {
                vertices[lvertice] = Vertices[i].pos.X;
                lvertice++;
                vertices[lvertice] = Vertices[i].pos.Y;
                lvertice++;
                vertices[lvertice] = Vertices[i].pos.Z;
                lvertice++;
                vertices[lvertice] = Vertices[i].tex.X;
                lvertice++;
                vertices[lvertice] = Vertices[i].tex.Y;
                lvertice++;
                vertices[lvertice] = Vertices[i].normal.X;
                lvertice++;
                vertices[lvertice] = Vertices[i].normal.Y;
                lvertice++;
                vertices[lvertice] = Vertices[i].normal.Z;
                lvertice++;
                vertices[lvertice] = Vertices[i].tangent.X;
                lvertice++;
                vertices[lvertice] = Vertices[i].tangent.Y;
                lvertice++;
                vertices[lvertice] = Vertices[i].tangent.Z;
                lvertice++;

                vertices[lvertice] = Vertices[i].binormal.X;
                lvertice++;
                vertices[lvertice] = Vertices[i].binormal.Y;
                lvertice++;
                vertices[lvertice] = Vertices[i].binormal.Z;
                lvertice++;
            }

            verticesPosition = new Vector3[vertexCount];
            for (int i = 0; i < vertexCount; i++)
            {
                // verticesPosition keeps the cube's local positions apart from the packed array.
                verticesPosition[i] = Vertices[i].pos;

            }

            int indicesize = vertexCount;
            short[] faces = new short[indicesize];
            for (int i = 0; i < indicesize; i++)
            {
                faces[i] = (short)i;
            }

            // The stride is 14 * 4 = 56 bytes, so the vertex buffer holds 36 * 56 = 2016 bytes,
            // exactly the packed array.
            vertexSize = 14 * sizeof(float);
            DataStream ds;
            ds = new DataStream(vertexCount * vertexSize, true, true);
            ds.WriteRange(vertices);
            ds.Position = 0;
            vertexBuffer = new Buffer(device, ds, new BufferDescription()
            {
                BindFlags = BindFlags.VertexBuffer,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                SizeInBytes = (int)ds.Length,
                Usage = ResourceUsage.Default
            });
            ds.Dispose();

            // Two bytes per 16-bit index: 36 * 2 = 72 bytes.
            ds = new DataStream(indicesize * 2, true, true);
            ds.WriteRange(faces);
            ds.Position = 0;
            Buffer indexBuffer = new Buffer(device, ds, new BufferDescription()
            {
                BindFlags = BindFlags.IndexBuffer,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                SizeInBytes = (int)ds.Length,
                Usage = ResourceUsage.Default
            });
            ds.Dispose();
            Faces = faces;
            // Render binds again through UpdateVertices(Device) before each draw, so this binding
            // only matters until then.
            device.ImmediateContext.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
            device.ImmediateContext.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffer, vertexSize, 0));
            device.ImmediateContext.InputAssembler.SetIndexBuffer(indexBuffer, Format.R16_UInt, 0);
        }
        //------Update Vertex

        public void UpdateGeometry()
        {
            // Writes PurePosition back into the position slots of each 14-float record. Vertex i
            // occupies indices 14i to 14i + 13 with its position at 14i to 14i + 2; for example,
            // vertex 3 uses 42, 43 and 44. The next Render uploads these values. For non-rigid
            // bodies the world positions are recomputed from the last worldMatrix. SetGeometry
            // must fill PurePosition first, and the caller may change its entries in between.
            for (int i = 0; i < PurePosition.Length; i++)
            {
                vertices[i * 14 + 0] = PurePosition[i].X;
                vertices[i * 14 + 1] = PurePosition[i].Y;
                vertices[i * 14 + 2] = PurePosition[i].Z;

            }
            if (!IsRigidBody)
            {
                for (int i = 0; i < PurePositionWorldPosition.Length; i++)
                {
                    PurePositionWorldPosition[i] = Multiply(PurePosition[i], worldMatrix);
                }


            }
        }
        //-------SetVertex
        public void SetGeometry(Vertex[] V, short[] faces, Device device,Face[] positionFace)
        {
            // Loads an external mesh. It records the index list, computes Radius, keeps V as
            // Vertices and allocates world-space arrays of matching length. It then packs and
            // uploads the interleaved data, extracts PurePosition and binds the buffers. Scale
            // must already be final, because Radius uses it. UpdateFaces runs against the current
            // worldMatrix, so the world faces only reflect the pose once Render has set that
            // matrix.
            Faces = faces;
            float maxSquaredLength = 0;
            for (int i = 0; i < V.Length; i++)
            {
                // Squared length of the scaled position. Example: vertex (1,1,1) with Scale 10
                // gives 300, so Radius = √300 ≈ 17.32. An empty V leaves Radius at 0.
                float temp = V[i].pos.X * Scale.X * V[i].pos.X * Scale.X + V[i].pos.Y * Scale.Y * V[i].pos.Y * Scale.Y +
                    V[i].pos.Z * Scale.Z * V[i].pos.Z * Scale.Z;
                if (maxSquaredLength < temp)
                {
                    maxSquaredLength = temp;
                }
            }
            Radius =(float)Math.Sqrt(maxSquaredLength);
            Vertices = V;
            // The world arrays hold new objects rather than the elements of V, so UpdateVertices()
            // fills them without changing the local vertices.
            WorldVertices = new Vertex[V.Length];
            for (int i = 0; i < WorldVertices.Length; i++)
            {
                WorldVertices[i]= new Vertex();
            }
            PositionFace = positionFace;
            WorldPositionFace = new Face[positionFace.Length];
            for (int i = 0; i < WorldPositionFace.Length; i++)
            {
                 WorldPositionFace[i] = new Face();
            }
            UpdateFaces();


           // vertexCount becomes the index count used for drawing, which can differ from V.Length
           // when triangles share vertices.
           vertexCount = faces.Length;
            int sizevertices = 14 * V.Length;
            vertices = new float[sizevertices];
            int lvertice = 0;
            for (int i = 0; i < V.Length; i++)
            {
                vertices[lvertice] = V[i].pos.X;
                lvertice++;
                vertices[lvertice] = V[i].pos.Y;
                lvertice++;
                vertices[lvertice] = V[i].pos.Z;
                lvertice++;
                vertices[lvertice] = V[i].tex.X;
                lvertice++;
                vertices[lvertice] = V[i].tex.Y;
                lvertice++;
                vertices[lvertice] = V[i].normal.X;
                lvertice++;
                vertices[lvertice] = V[i].normal.Y;
                lvertice++;
                vertices[lvertice] = V[i].normal.Z;
                lvertice++;
                vertices[lvertice] = V[i].tangent.X;
                lvertice++;
                vertices[lvertice] = V[i].tangent.Y;
                lvertice++;
                vertices[lvertice] = V[i].tangent.Z;
                lvertice++;
               
                vertices[lvertice] = V[i].binormal.X;
                lvertice++;
                vertices[lvertice] = V[i].binormal.Y;
                lvertice++;
                vertices[lvertice] = V[i].binormal.Z;
                lvertice++;
            }

            vertexSize = 14 * sizeof(float);
            DataStream ds;
            ds = new DataStream(vertices.Length * vertexSize, true, true);
            ds.WriteRange(vertices);
            ds.Position = 0;
            vertexBuffer = new Buffer(device, ds, new BufferDescription()
            {
                BindFlags = BindFlags.VertexBuffer,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                SizeInBytes = (int)ds.Length,
                Usage = ResourceUsage.Default
            });
            ds.Dispose();

            ds = new DataStream(faces.Length * 2, true, true);
            ds.WriteRange(faces);
            ds.Position = 0;
            Buffer indexBuffer = new Buffer(device, ds, new BufferDescription()
            {
                BindFlags = BindFlags.IndexBuffer,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                SizeInBytes = (int)ds.Length,
                Usage = ResourceUsage.Default
            });
            ds.Dispose();
            //--------GetPure Position
            PurePosition = new Vector3[vertices.Length/14];
            // vertices.Length / 14 equals V.Length, so there is one entry per vertex.
            PurePositionWorldPosition = new Vector3[vertices.Length / 14];
            for (int i = 0; i < PurePosition.Length; i++)
            {
                PurePosition[i].X = vertices[i * 14 + 0];
                PurePosition[i].Y = vertices[i * 14 + 1];
                PurePosition[i].Z = vertices[i * 14 + 2];
            }
            //----------Assign Buffer
            device.ImmediateContext.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
            device.ImmediateContext.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffer, vertexSize, 0));
            device.ImmediateContext.InputAssembler.SetIndexBuffer(indexBuffer, Format.R16_UInt, 0);
        }



        /// <summary>
        /// Rebuilds WorldVertices. Positions go through the full world matrix, while normals go
        /// only through the rotation built from quaternion, so scale and translation leave them
        /// unchanged. Vertices must have at least as many entries as WorldVertices.
        /// </summary>
        public void UpdateVertices()
        {
            for (int i = 0; i < WorldVertices.Length; i++)
            {
                WorldVertices[i].pos = Multiply(Vertices[i].pos, worldMatrix);
                WorldVertices[i].normal = Multiply(Vertices[i].normal, Matrix.RotationQuaternion(quaternion));
            }

        }
        /// <summary>
        /// Applies the same split to faces: the corners and position get the full world transform,
        /// the normal only the rotation. The center is the mean of the three world corners; for
        /// example, (0,0,0), (3,0,0) and (0,3,0) give (1,1,0).
        /// </summary>
        public void UpdateFaces()
        {
            for (int i = 0; i < WorldPositionFace.Length; i++)
            {
                WorldPositionFace[i].v1 = Multiply(PositionFace[i].v1, worldMatrix);
                WorldPositionFace[i].v2 = Multiply(PositionFace[i].v2, worldMatrix);
                WorldPositionFace[i].v3 = Multiply(PositionFace[i].v3, worldMatrix);
                WorldPositionFace[i].center = (WorldPositionFace[i].v1 + 
                    WorldPositionFace[i].v2 + WorldPositionFace[i].v3) / 3;
                WorldPositionFace[i].position = Multiply(PositionFace[i].position, worldMatrix);
                WorldPositionFace[i].normal = Multiply(PositionFace[i].normal, Matrix.RotationQuaternion(quaternion));
            }
          
        }
        /// <summary>
        /// Creates new vertex and index buffers from the current vertices and Faces arrays, binds
        /// them to the input assembler and then disposes its own handles to them. Render calls this
        /// on every frame, so each frame allocates GPU buffers anew.
        /// </summary>
        public void UpdateVertices(Device device)
        {
            DataStream ds;
            // The size is vertexCount * 56 bytes: the index count times the stride.
            ds = new DataStream(vertexCount * vertexSize, true, true);
            ds.WriteRange(vertices);
            ds.Position = 0;
            vertexBuffer = new Buffer(device, ds, new BufferDescription()
            {
                BindFlags = BindFlags.VertexBuffer,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                SizeInBytes = (int)ds.Length,
                Usage = ResourceUsage.Default
            });
            ds.Dispose();
            ds = new DataStream(Faces.Length * 2, true, true);
            ds.WriteRange(Faces);
            ds.Position = 0;
            Buffer indexBuffer = new Buffer(device, ds, new BufferDescription()
            {
                BindFlags = BindFlags.IndexBuffer,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                SizeInBytes = (int)ds.Length,
                Usage = ResourceUsage.Default
            });
            ds.Dispose();
            device.ImmediateContext.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
            device.ImmediateContext.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffer, vertexSize, 0));
            device.ImmediateContext.InputAssembler.SetIndexBuffer(indexBuffer, Format.R16_UInt, 0);


            vertexBuffer.Dispose();
            indexBuffer.Dispose();
        }

        /// <summary>
        /// Re-uploads the existing vertices array as a 36-vertex mesh with identity indices 0..35
        /// and binds it. The vertexBuffer here is a local variable and does not replace the field.
        /// vertices must hold at least 36 * 14 floats, as it does after createCube.
        /// </summary>
        public void LoadModel(Device device)
        {

            vertexCount = 36;
            int indexCount = vertexCount;
            short[] faces = new short[indexCount];
            int i = 0;
            for (i = 0; i < indexCount; i++)
            {
                faces[i] = (short)i;
            }
            //mesh construction.
            DataStream ds;
            ds = new DataStream(vertexCount * (14 * sizeof(float)), true, true);
            ds.WriteRange(vertices);
            ds.Position = 0;
            Buffer vertexBuffer = new Buffer(device, ds, new BufferDescription()
            {
                BindFlags = BindFlags.VertexBuffer,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                SizeInBytes = (int)ds.Length,
                Usage = ResourceUsage.Default
            });
            ds.Dispose();

            ds = new DataStream(indexCount * 2, true, true);
            ds.WriteRange(faces);
            ds.Position = 0;
            Buffer indexBuffer = new Buffer(device, ds, new BufferDescription()
            {
                BindFlags = BindFlags.IndexBuffer,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                SizeInBytes = (int)ds.Length,
                Usage = ResourceUsage.Default
            });
            ds.Dispose();
            device.ImmediateContext.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
            device.ImmediateContext.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffer, (14 * sizeof(float)), 0));
            device.ImmediateContext.InputAssembler.SetIndexBuffer(indexBuffer, Format.R16_UInt, 0);
            vertexBuffer.Dispose();
            indexBuffer.Dispose();
        }

        /// <summary>
        /// Processes Vertices three at a time as separate triangles. It computes one tangent,
        /// binormal and normal per triangle and writes them to all three corners, which gives flat
        /// shading. faceCount uses integer division, so any vertices left after the last full group
        /// of three keep their old values.
        /// </summary>
        public void CalculateNormalTangentBinormal()
        {
            int faceCount, i, index;
            TempVertexType vertex1, vertex2, vertex3;
            Vector3 tangent = new Vector3(0.0f, 0.0f, 0.0f);
            Vector3 binormal = new Vector3(0.0f, 0.0f, 0.0f);
            Vector3 normal = new Vector3(0, 0, 0);
            faceCount = vertexCount / 3;
            index = 0;
            for (i = 0; i < faceCount; i++)
            {
                vertex1.x = Vertices[index].pos.X;
                vertex1.y = Vertices[index].pos.Y;
                vertex1.z = Vertices[index].pos.Z;
                vertex1.tu = Vertices[index].tex.X;
                vertex1.tv = Vertices[index].tex.Y;
                vertex1.nx = Vertices[index].normal.X;
                vertex1.ny = Vertices[index].normal.Y;
                vertex1.nz = Vertices[index].normal.Z;
                index++;
                vertex2.x = Vertices[index].pos.X;
                vertex2.y = Vertices[index].pos.Y;
                vertex2.z = Vertices[index].pos.Z;
                vertex2.tu = Vertices[index].tex.X;
                vertex2.tv = Vertices[index].tex.Y;
                vertex2.nx = Vertices[index].normal.X;
                vertex2.ny = Vertices[index].normal.Y;
                vertex2.nz = Vertices[index].normal.Z;
                index++;




                vertex3.x = Vertices[index].pos.X;
                vertex3.y = Vertices[index].pos.Y;
                vertex3.z = Vertices[index].pos.Z;
                vertex3.tu = Vertices[index].tex.X;
                vertex3.tv = Vertices[index].tex.Y;
                vertex3.nx = Vertices[index].normal.X;
                vertex3.ny = Vertices[index].normal.Y;
                vertex3.nz = Vertices[index].normal.Z;
                index++;


                // The normal comes from the tangent and binormal rather than from the positions,
                // so its direction follows the texture layout.
                this.CalculateTangentBinormal(vertex1, vertex2, vertex3, ref tangent, ref binormal);

                CalculateNormal(tangent, binormal, ref normal);

                Vertices[index - 1].normal.X = normal.X;
                Vertices[index - 1].normal.Y = normal.Y;
                Vertices[index - 1].normal.Z = normal.Z;
                Vertices[index - 1].tangent.X = tangent.X;
                Vertices[index - 1].tangent.Y = tangent.Y;
                Vertices[index - 1].tangent.Z = tangent.Z;
                Vertices[index - 1].binormal.X = binormal.X;
                Vertices[index - 1].binormal.Y = binormal.Y;
                Vertices[index - 1].binormal.Z = binormal.Z;


                Vertices[index - 2].normal.X = normal.X;
                Vertices[index - 2].normal.Y = normal.Y;
                Vertices[index - 2].normal.Z = normal.Z;
                Vertices[index - 2].tangent.X = tangent.X;
                Vertices[index - 2].tangent.Y = tangent.Y;
                Vertices[index - 2].tangent.Z = tangent.Z;
                Vertices[index - 2].binormal.X = binormal.X;
                Vertices[index - 2].binormal.Y = binormal.Y;
                Vertices[index - 2].binormal.Z = binormal.Z;

                Vertices[index - 3].normal.X = normal.X;
                Vertices[index - 3].normal.Y = normal.Y;
                Vertices[index - 3].normal.Z = normal.Z;
                Vertices[index - 3].tangent.X = tangent.X;
                Vertices[index - 3].tangent.Y = tangent.Y;
                Vertices[index - 3].tangent.Z = tangent.Z;
                Vertices[index - 3].binormal.X = binormal.X;
                Vertices[index - 3].binormal.Y = binormal.Y;
                Vertices[index - 3].binormal.Z = binormal.Z;

            }
        }




        /// <summary>
        /// Solves for the vectors T and B with edge1 = du1·T + dv1·B and edge2 = du2·T + dv2·B by
        /// inverting the 2×2 matrix of texture deltas. Example: edge1 (2,0,0) with UV delta (1,0)
        /// and edge2 (0,-2,0) with UV delta (0,1) give den = 1, T = (2,0,0) normalised to (1,0,0)
        /// and B = (0,-2,0) normalised to (0,-1,0).
        /// </summary>
        public void CalculateTangentBinormal(TempVertexType vertex1, TempVertexType vertex2, TempVertexType vertex3,
                                     ref Vector3 tangent, ref Vector3 binormal)
        {
            float[] vector1 = new float[3],
	  				vector2 = new float[3];
            float[] tuVector = new float[2],
                    tvVector = new float[2];
            vector1[0] = vertex2.x - vertex1.x;
            vector1[1] = vertex2.y - vertex1.y;
            vector1[2] = vertex2.z - vertex1.z;

            vector2[0] = vertex3.x - vertex1.x;
            vector2[1] = vertex3.y - vertex1.y;
            vector2[2] = vertex3.z - vertex1.z;
            tuVector[0] = vertex2.tu - vertex1.tu;
            tvVector[0] = vertex2.tv - vertex1.tv;

            tuVector[1] = vertex3.tu - vertex1.tu;
            tvVector[1] = vertex3.tv - vertex1.tv;

            // When the UV determinant is zero, float division gives infinity rather than throwing
            // an exception, and the normalised results are not finite numbers.
            float den = 1.0f / (tuVector[0] * tvVector[1] - tuVector[1] * tvVector[0]);

            tangent.X =   (tvVector[1] * vector1[0] - tvVector[0] * vector2[0]) * den;
            tangent.Y =   (tvVector[1] * vector1[1] - tvVector[0] * vector2[1]) * den;
            tangent.Z =   (tvVector[1] * vector1[2] - tvVector[0] * vector2[2]) * den;

            binormal.X =  (tuVector[0] * vector2[0] - tuVector[1] * vector1[0]) * den;
            binormal.Y =  (tuVector[0] * vector2[1] - tuVector[1] * vector1[1]) * den;
            binormal.Z =  (tuVector[0] * vector2[2] - tuVector[1] * vector1[2]) * den;


            tangent.Normalize();


            binormal.Normalize();


        }

        /// <summary>
        /// Computes the normal as tangent × binormal and normalises it. Continuing the example:
        /// (1,0,0) × (0,-1,0) = (0,0,-1). Parallel inputs give length 0, and the float divisions
        /// then produce NaN components.
        /// </summary>
        public void CalculateNormal(Vector3 tangent, Vector3 binormal, ref Vector3 normal)
        {
            normal.X = (tangent.Y * binormal.Z) - (tangent.Z * binormal.Y);
            normal.Y = (tangent.Z * binormal.X) - (tangent.X * binormal.Z);
            normal.Z = (tangent.X * binormal.Y) - (tangent.Y * binormal.X);

            float length = (float)Math.Sqrt((normal.X * normal.X) + (normal.Y *
                                                                    normal.Y) + (normal.Z * normal.Z));
            normal.X = normal.X / length;
            normal.Y = normal.Y / length;
            normal.Z = normal.Z / length;


        }
        public void createSphere()
        {

        }


    }
}
