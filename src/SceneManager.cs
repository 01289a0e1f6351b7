/*
 * Runs a small 3D physics scene on a Direct3D 10 device. Initialize builds the camera, shader and
 * lighting, then a large soft sphere at list index 0 whose surface feeds a tetrahedral mesh and
 * finite-element solver, then eight rigid balls and the box walls. Each Render call reads the
 * camera keys, pushes the soft sphere's mesh nodes where a rigid ball touches it, draws
 * everything, and only then confines the balls and resolves ball-to-ball contacts. A separate
 * Farseer 2D World serves picking, mouse dragging, boundary blocks and hit totals for the objects
 * in the object sets. Lighting holds the light values passed to every object's Render.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SlimDX;
using SlimDX.Direct2D;
using SlimDX.Direct3D10;
using SlimDX.DirectInput;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;

using Device = SlimDX.Direct3D10.Device;
using Resource = SlimDX.Direct3D10.Resource;




namespace LittleBigTable
{
    /// <summary>
    /// Owns the device, shader, camera, lighting, the collision list and the Farseer World. Every
    /// other method assumes the constructor has already run Initialize.
    /// </summary>
    public class SceneManager
    {
        
        /// <summary>
        /// True only while Render runs: it is set at the start of Render and cleared at the end.
        /// </summary>
        public bool OnRendering;
        private System.DateTime d;
        /// <summary>
        /// FrameCount counts Render calls and Time adds up the milliseconds spent in each frame's
        /// post-draw physics step; Render divides the two to get a per-frame average.
        /// </summary>
        private int FrameCount;
        private long Time;   

        /// <summary>
        /// Set to Euler by the constructor after Initialize.
        /// </summary>
        public SimulationStyle SceneSimulationStyle;

        public Spring SpringConstraint;

        private Camera SceneCamera;
        private D3DDevice SceneDevice;
        private ObjectSets SceneObjSets;
        private TextSets TSets;
        private Shader SceneShader;
        public ZD3DObject SpringMass;
        private World SceneWorld;

        private SlimDX.DXGI.Surface surface;
        private System.DateTime PreviousTime;
        private Object PickingObj;
        private double TimeInterval;
        private Lighting lighting;
        /// <summary>
        /// Hit-tested by GetPickingPositionFromBackGround and GetWorldPositionFromScreen to turn
        /// screen points into world XY.
        /// </summary>
        private CircleObject circle2;
        public float Powder;
        public float Angle;
        public float Mass;
        private Vector3 PickingPosition;
        /// <summary>
        /// Holds two entries, x then y. It stays null until SetMousePosition or HandleInput
        /// allocates it, and Pick and the background pickers index it without a null check.
        /// </summary>
        public int[] MousePosition;
        private TimeSpan interval;
        private IntPtr Handle;
        private Broadphase broadphase;
        private float avryInterval;
        private long fps;
        private int Width;
        private int Height;



        //为试验程序设置的物理参数
        public float GroundCoefficient;
        /// <summary>
        /// BallCoefficient scales the ball-to-ball push when a pair is already separating.
        /// GroundFriction sets the spin decay on the floor, and BallFriction sets the spin change
        /// per ball contact; Initialize sets all four coefficients to 0.1.
        /// </summary>
        public float BallCoefficient;
        public float GroundFriction;
        public float BallFriction;
        private ZD3DObject objectA;
        private ZD3DObject Ground;
        private ZD3DObject Ground1;
        private ZD3DObject Ground2;
        private ZD3DObject Ground3;
        private ZD3DObject Ground4;
        private ZD3DObject Upper;
        private ZD3DObject objectB;
        private Bunny bc;
        private ZD3DObject bunny;
        private ZD3DObject bunny2;
        private GJK gjk;
        public ZD3DObject Bullet;
        private ZD3DObject Base;

        private List<CollisionPairIndices> CollisionPair;   //碰撞对索引
        public List<ZD3DObject> CollisionObj;    //物体集合,数组中的物体形成碰撞对

        private List<ZD3DObject> Gunlist;

        private List<ZD3DObject> SpringList;


        //用于不规则物体碰撞的parameters
        private FEM fem;
        /// <summary>
        /// Built from object 0's surface positions in Initialize and Restart. As Render reads it,
        /// each list C[j] holds the surface-vertex indices tied to node j, and fem's stiffness
        /// matrix is made from its node count and tetrahedra.
        /// </summary>
        private tetrahendraMesh mesh;


        protected RenderTarget dwRenderTarget;

        /// <summary>
        /// Shared by every ZD3DObject and by the background circle, so all their textures go
        /// through one manager.
        /// </summary>
        public TextureManager TextureMgr { get; set; }

        /// <summary>
        /// Reset to false at the start of each HandleInput call, and set when the left button is
        /// down over any object under the cursor.
        /// </summary>
        public bool Pressed { get; set; }




        /// <summary>
        /// Handle, Width and Height must be stored before Initialize, which creates the device and
        /// camera from them. gjk is created after Initialize and is needed by CollisionDetection
        /// and BroadPhaseCollisionDetection.
        /// </summary>
        public SceneManager(System.IntPtr handle, int width, int height)
        {
            Handle = handle;
            Width = width;
            Height = height;
            Width = width;
            Height = height;

            Initialize();
            SceneSimulationStyle = SimulationStyle.Euler;
            gjk = new GJK();



           
        }

        /// <summary>
        /// Adds a random integer kick to object 0 only: X from 0 to 19 and Y from -30 to -21, with
        /// Z unchanged. Throws if CollisionObj is empty.
        /// </summary>
        public void ApplyImpulse()
        {
            Random r = new Random();
            Random R = new Random();
            CollisionObj[0].Velocity += new Vector3(r.Next(20), R.Next(10)-30, 0);
        }
        /// <summary>
        /// Resets the scene without creating new objects. Object 0 gets fresh sphere geometry, the
        /// mesh is rebuilt from it and the stiffness matrix is recomputed, in the same order as
        /// Initialize. Indices 1 to 8 are then placed on a 2x2x2 grid with zero velocity and new
        /// random spin, so CollisionObj must hold at least nine objects. For example a=1, b=0, c=1
        /// gives (17, -3, 53).
        /// </summary>
        public void Restart()
        {
           

            int i = 1;
            Random R = new Random();
            Sphere sphere = new Sphere();
            CollisionObj[0].SetGeometry(sphere.vertices, sphere.faces, SceneDevice.GetDevice(), sphere.PositionFace);
            mesh.BuildPosition(ref CollisionObj[0].PurePosition);

            fem.CreateStiffnessMatrix(mesh.numVertices, mesh.Tetrahendrons);



            ZD3DObject zdr;
            for (int a = 0; a < 2; a++)
            {
                for (int b = 0; b < 2; b++)
                {
                    for (int c = 0; c < 2; c++)
                    {
                        zdr = CollisionObj[i];
                        zdr.IsRigidBody = true;
                        zdr.Position = new Vector3(20 * a - 3, 20 * b - 3, 33 + c * 20);
                        zdr.AngularVelocity = new Vector3(R.Next(2), R.Next(2), R.Next(2));
                        zdr.AngleAxis = new Vector3(R.Next(10), R.Next(10), R.Next(10));
                        zdr.Velocity = new Vector3(0, 0, 0);
                        i++;
                    }
                }
            }
        }
        public void InitializeCollisionPair()
        {

        }
        /// <summary>
        /// Only a rigid object gets pairs, one with every object already in the list, rigid or not.
        /// A non-rigid object is still appended, but it is paired only with rigid objects added
        /// after it.
        /// </summary>
        public void AddCollisionObj(ZD3DObject Obj)
        {
            if (Obj.IsRigidBody)
            {
                for (int i = 0; i < CollisionObj.Count; i++)
                {
                    // index2 is Count before the Add below, which is the index Obj receives. For
                    // example, the third object added gets the pairs (0, 2) and (1, 2).
                    CollisionPairIndices pairs = new CollisionPairIndices(i, CollisionObj.Count, CollisionObj[i], Obj);
                    CollisionPair.Add(pairs);
                }
            }
            CollisionObj.Add(Obj);

        }
        /// <summary>
        /// Resolves overlaps between the pairs in CollisionPair with a velocity push along the line
        /// of centres plus a spin change from the contact slip. Positions are not moved here, so an
        /// overlap is worked off over later frames through the added velocity.
        /// </summary>
        public void BallToBallDetection()
        {
            for (int i = 0; i < CollisionPair.Count; i++)
            {

                if (CollisionObj[CollisionPair[i].index1].CollisionDetectionObj2Obj(CollisionObj[CollisionPair[i].index2]))
                {
                    // normal points from b's centre toward a's, so adding the push to a and
                    // subtracting it from b drives the two apart.
                    Vector3 normal = CollisionPair[i].a.Position - CollisionPair[i].b.Position;

                    // For radii 5 and 5 with centres 8 apart, depth is 2 and pushOut has length 2,
                    // so each velocity below changes by 12. If the pair is already separating, the
                    // push drops to 0.2 and the change to 1.2.
                    float depth = CollisionPair[i].a.Radius + CollisionPair[i].b.Radius - normal.Length();

                    normal.Normalize();

                    Vector3 pushOut = depth * normal;
                    Vector3 RelativeVelocity = CollisionPair[i].a.Velocity - CollisionPair[i].b.Velocity;

                    // V1 and V2 are the surface velocities at each ball's contact point: the
                    // linear velocity plus the angular velocity crossed with the radius vector
                    // toward the other ball.
                    Vector3 V1 = Vector3.Cross(CollisionPair[i].a.AngularVelocity, -normal * CollisionPair[i].a.Radius) + CollisionPair[i].a.Velocity;
                    Vector3 V2 = Vector3.Cross(CollisionPair[i].b.AngularVelocity, +normal * CollisionPair[i].b.Radius) + CollisionPair[i].b.Velocity;

                    Vector3 FrictionNormal = depth * (V1 - V2) / (V1 - V2).Length();

                    Vector3 Right = Vector3.Dot(FrictionNormal, -normal) * -normal;



                    Vector3 Left = FrictionNormal - Right;
                    // A positive dot product means the pair is already separating, so the push-out
                    // impulse is reduced by BallCoefficient (0.1 by default).
                    if (Vector3.Dot(normal, RelativeVelocity) > 0)
                    {
                        pushOut *= BallCoefficient;
                    }


                    // Both bodies get six times the push in opposite directions, so the pair's
                    // summed velocity is unchanged.
                    CollisionPair[i].a.Velocity += 6 * pushOut;
                    CollisionPair[i].b.Velocity -= 6 * pushOut;

                    Vector3 direction = (V1 - V2);
                    // The spin axis is perpendicular to both the centre line and the slip
                    // direction V1 - V2. After normalizing, each angular velocity grows by
                    // BallFriction along it, however fast the slip is.
                    Vector3 axisA = Vector3.Cross(normal * CollisionPair[i].a.Radius, direction);
                    Vector3 axisB = Vector3.Cross(normal * CollisionPair[i].a.Radius, direction);
                    axisA.Normalize();
                    axisB.Normalize();
                    CollisionPair[i].a.AngularVelocity += BallFriction * axisA;
                    CollisionPair[i].b.AngularVelocity += BallFriction * axisB;
                }
            }
        }
        /// <summary>
        /// For each pair that passes the object-to-object test, GJK on the pair's support function
        /// confirms the overlap and returns a minimum-distance vector, and the two velocities are
        /// pushed apart along it.
        /// </summary>
        public void CollisionDetection()
        {
            for (int i = 0; i < CollisionPair.Count; i++)
            {

                if (CollisionObj[CollisionPair[i].index1].CollisionDetectionObj2Obj(CollisionObj[CollisionPair[i].index2]))
                {
                    if (gjk.Intersects(CollisionPair[i].SupportFunction, 20))
                    {
                        Vector3 result = gjk.GetMinimumDistance(CollisionPair[i].SupportFunction, 20, 0.1f);

                        Vector3 normal = CollisionPair[i].p1 - CollisionPair[i].p2;
                        Vector3 realNormal = CollisionPair[i].a.WorldVertices[CollisionPair[i].a.indexSplit].normal;

                        realNormal.Normalize();
                        normal = result.Length() * realNormal * 0.5f;

                        // The push is 18 times the GJK minimum-distance vector, added to a and
                        // taken from b.
                        CollisionPair[i].a.Velocity += 18 * result;
                        CollisionPair[i].b.Velocity -= 18 * result;

                    }



                }
            }

        }
        /// <summary>
        /// Counts the objects in the object sets whose WillBeRendered flag is set; CollisionObj
        /// entries are not counted.
        /// </summary>
        public int CountRendered()
        {
            int result = 0;
            for (int i = 0; i < SceneObjSets.GetObjectCount(); i++)
            {
                if (SceneObjSets.GetObjectByIndex(i).WillBeRendered)
                {
                    result++;
                }
            }

            return result;
        }
        /// <summary>
        /// Allocates a new two-element array on each call, with x at index 0 and y at index 1, for
        /// Pick, HandleInput and the background pickers.
        /// </summary>
        public void SetMousePosition(int x, int y)
        {
            MousePosition = new int[2];
            MousePosition[0] = x;
            MousePosition[1] = y;
        }
       public Lighting GetLighting()
       {
           return lighting;
       }
       public ObjectSets GetObjectSets()
       {
           return SceneObjSets;
       }
       public Shader GetShader()
       {
           return SceneShader;
       }
       /// <summary>
       /// Adds four static Farseer rectangles, 16 thick with friction 1, whose inner faces lie on
       /// the edges of the width by height box around center. Each is offset by half the box plus
       /// 8, which is half its own thickness. For example, center (0, 0) and width 100 put the
       /// right block's centre at X = 58, spanning 50 to 66.
       /// </summary>
       public void CreateBlocksAround(Vector2 center, float width, float height)
       {
           Body body1 = BodyFactory.CreateRectangle(SceneWorld, 16f, height, 0);
           body1.Position = new Microsoft.Xna.Framework.Vector2(center.X + width / 2 + 8, center.Y);
           body1.IsStatic = true;
           body1.Enabled = true;
           body1.Friction = 1;
           Body body2 = BodyFactory.CreateRectangle(SceneWorld, 16, height, 0);
           body2.Position = new Microsoft.Xna.Framework.Vector2(center.X - width / 2 - 8, center.Y);
           body2.IsStatic = true;
           body2.Enabled = true;
           body2.Friction = 1;
           Body body3 = BodyFactory.CreateRectangle(SceneWorld, width, 16, 0);
           body3.Position = new Microsoft.Xna.Framework.Vector2(center.X, center.Y + height / 2 + 8);
           body3.IsStatic = true;
           body3.Enabled = true;
           body3.Friction = 1;
           Body body4 = BodyFactory.CreateRectangle(SceneWorld, width, 16, 0);
           body4.Position = new Microsoft.Xna.Framework.Vector2(center.X, center.Y - height / 2 - 8);
           body4.IsStatic = true;
           body4.Enabled = true;
           body4.Friction = 1;
       }

        //得到除去平面的picking位置
       public Vector2 GetPickingPositionFromBackGround()
       {
           // Uses the current MousePosition. A miss returns (0, 0), the same value as a hit at the
           // world origin.
           Vector3 pickPos = new Vector3();
           if (circle2.Pick(MousePosition[0], MousePosition[1], out pickPos, SceneCamera))
           {
               return new Vector2(pickPos.X, pickPos.Y);
           }
           return new Vector2(0, 0);
       }
       /// <summary>
       /// Works like the method above, but for an explicit screen point.
       /// </summary>
       public Vector2 GetWorldPositionFromScreen(float x, float y)
       {
           Vector3 pickPos = new Vector3();
           if (circle2.Pick(x, y, out pickPos, SceneCamera))
           {
               return new Vector2(pickPos.X, pickPos.Y);
           }

           return new Vector2(0, 0);
       }
       /// <summary>
       /// Advances each rigid ball with EulerSolver(0.1f), then checks it against an axis-aligned
       /// box. The sides at plus and minus 50 on X and Y and the top at Z = 50 clamp the centre
       /// back onto the wall and reverse the whole velocity and the whole spin. The floor at Z =
       /// -45 instead applies friction and a penalty push.
       /// </summary>
       public void Confine()
       {
           foreach (ZD3DObject zdr in CollisionObj)
           {
               if (zdr.IsRigidBody)
               {
                   zdr.EulerSolver(0.1f);
                   float confine = 50;
                   if (zdr.Position.X < -confine)
                   {
                       zdr.Position.X += (-confine - zdr.Position.X);
                       zdr.Velocity = -zdr.Velocity;
                       zdr.AngularVelocity = -zdr.AngularVelocity;
                   }
                   if (zdr.Position.Y < -confine)
                   {
                       zdr.Velocity = -zdr.Velocity;
                       zdr.AngularVelocity = -zdr.AngularVelocity;
                       zdr.Position.Y += (-confine - zdr.Position.Y);
                   }
                   if (zdr.Position.Z < -45)
                   {
                       Vector3 normal = new Vector3(0, 0, 1);

                       // V1 is the unit slip direction of the ball's contact point on the floor,
                       // made from the linear velocity and the spin with the floor normal +Z.
                       Vector3 V1 = -Vector3.Cross(zdr.AngularVelocity, normal * zdr.Radius) + zdr.Velocity;
                       V1.Normalize();

                       // Removes one unit of speed along the slip each step. For example, velocity
                       // (3, 0, 0) with no spin gives V1 = (1, 0, 0) and leaves (2, 0, 0); its
                       // length of 2 is below 2.1, so the ball then stops.
                       zdr.Velocity -= V1;
                     
                       if (zdr.Velocity.Length() < 2.1f)
                       {
                           zdr.Velocity = Vector3.Zero;
                       }
                       // Spin decays by a factor of 1 - 0.1 x GroundFriction per step, which is
                       // 0.99 with the default of 0.1.
                       zdr.AngularVelocity *= 1 - GroundFriction * 0.1f;

                       Vector3 direction = Vector3.Cross(V1, new Vector3(0, 0, 1));
                       direction.Normalize();

                       // Turns the spin by 0.2 about the axis V1 x Z, which is perpendicular to
                       // the slip and lies in the floor plane.
                       zdr.AngularVelocity -= 0.2f * direction;
                       

                       // The penalty force is 10 times the penetration depth. For example, a ball
                       // at Z = -46 gains 10 in Z velocity. When the ball is already moving upward
                       // the push is scaled by GroundCoefficient, which damps the rebound.
                       if (zdr.Velocity.Z < 0)
                       {
                           zdr.Velocity.Z += (10) * (-45 - zdr.Position.Z);
                       }
                       else
                       {
                           zdr.Velocity.Z += (10) * (-45 - zdr.Position.Z) * GroundCoefficient;
                       }
                   }
                   if (zdr.Position.X > confine)
                   {
                       zdr.Velocity = -zdr.Velocity;
                       zdr.AngularVelocity = -zdr.AngularVelocity;
                       zdr.Position.X += (confine - zdr.Position.X);
                   }
                   if (zdr.Position.Y > confine)
                   {
                       zdr.Velocity = -zdr.Velocity;
                       zdr.AngularVelocity = -zdr.AngularVelocity;
                       zdr.Position.Y += (confine - zdr.Position.Y);
                   }
                   if (zdr.Position.Z > confine)
                   {
                       zdr.Velocity = -zdr.Velocity;
                       zdr.AngularVelocity = -zdr.AngularVelocity;
                       zdr.Position.Z += (confine - zdr.Position.Z);
                   }
               }
           }
       }

        /// <summary>
        /// Builds the scene in a fixed order: coefficients and camera first, then the device from
        /// Handle, Width and Height, the shader compiled from Effet.fx, the Farseer World and the
        /// texture manager, and only then the background circle, which needs all four. The soft
        /// sphere is added first so that it sits at index 0, where Render, Restart and ApplyImpulse
        /// expect it.
        /// </summary>
        public void Initialize()
        {
            GroundCoefficient = 0.1f;
            BallCoefficient = 0.1f;
            GroundFriction = 0.1f;
            BallFriction = 0.1f;
            d = new DateTime();
            FrameCount = 0;
            Time = 0;
            OnRendering = false;
            SceneCamera = new Camera();
            // The up vector is +Z, which matches the floor test on Z in Confine.
            SceneCamera.InitializeCamera(new Vector3(60, 60, 60), new Vector3(-50, 0, -100), new Vector3(0, 0, 1), 0.8f, Width, Height, 0.1f, 4000f);

            SceneDevice = new D3DDevice();
            SceneDevice.CreateDevice(Handle, Width, Height);
            SceneObjSets = new ObjectSets();
            SceneShader = new Shader();
            SceneShader.CompileShader(SceneDevice.GetDevice(), "Effet.fx", "fx_5_0");
            // Gravity in this 2D World is 30 units toward negative Y; the ZD3DObjects are never
            // given this World here.
            SceneWorld = new World(new Microsoft.Xna.Framework.Vector2(0, -30));
            TextureMgr = new TextureManager();
            // The background circle that screen points are picked through: centred on the table and
            // as wide as the camera sees, kept out of the object sets.
            circle2 = new CircleObject();
            InitializeCircle(circle2, new InitializeInf() { Position = new Vector2(0, 0), IsPhysics = false }, 4000f);

     
            lighting = new Lighting();
            lighting.SetLightPosition(new Vector3(0, 40, -30));
            lighting.SetAmbientValue(0.4f);
            lighting.SetSpotIntensity(2f);

            CollisionObj = new List<ZD3DObject>();
            CollisionPair = new List<CollisionPairIndices>();

            bc = new Bunny();
            Model1 M1 = new Model1();
            Model2 M2 = new Model2();
            Cubic cub = new Cubic();
            Sphere sph = new Sphere();

            fem = new FEM();
            mesh = new tetrahendraMesh();
            Random r = new Random();
            ZD3DObject zdr;

            // Runs once and places one sphere of scale 30 at the origin. IsRigidBody is not set
            // here and the list is still empty, so no pairs are made; its positions seed the
            // tetrahedral mesh.
            for (int i = 0; i < 1; i++)
            {
                for (int j = 0; j < 1; j++)
                {
                    for (int k = 0; k <1; k++)
                    {
                        zdr = new ZD3DObject(SceneDevice.GetDevice(), SceneShader, "white.jpg", "glazed_brick_N.jpg", TextureMgr);
                        zdr.Position =
                                new Vector3(20 * i, 20 * j + 0.1f*i*j, k * 20);
                        zdr.Scale = new Vector3(30, 30, 30);
                        zdr.SetGeometry(sph.vertices, sph.faces, SceneDevice.GetDevice(), sph.PositionFace);
                        
                        AddCollisionObj(zdr);
                        mesh.BuildPosition(ref zdr.PurePosition);
                    }
                }
            }
            // Adds eight rigid balls of scale 5 on a 2x2x2 grid, with X and Y in {-7, 13} and Z in
            // {23, 43}. Each spin component is 0 or 1 and each AngleAxis component is 0 to 9.
            // Adding them in turn gives 1 + 2 + ... + 8 = 36 collision pairs, eight of them
            // against the soft sphere.
            for (int i = 0; i < 2; i++)
            {

                for (int j = 0; j < 2; j++)
                {
                    for (int k = 0; k < 2; k++)
                    {
                         zdr = new ZD3DObject(SceneDevice.GetDevice(), SceneShader, "Wood.jpg", "bump_N_round.jpg", TextureMgr);
                         zdr.IsRigidBody = true;
                         zdr.Position = new Vector3(
                               20*i-7, 20*j-7, 23 + k *20);
                        zdr.AngularVelocity = new Vector3(r.Next(2), r.Next(2), r.Next(2));
                        zdr.AngleAxis = new Vector3(r.Next(10), r.Next(10), r.Next(10));
                        zdr.Scale = new Vector3(5, 5, 5);
                        zdr.SetGeometry(sph.vertices, sph.faces, SceneDevice.GetDevice(), sph.PositionFace);
                        
                        

                       
                        
                        
                        AddCollisionObj(zdr);
                        
                    }
                }
             }
           

            // Built only after the mesh has its nodes and tetrahedra from the soft sphere.
            fem.CreateStiffnessMatrix(mesh.numVertices, mesh.Tetrahendrons);
            #region
            // Adds a floor cube at Z = -50 and wall cubes at X = -50, X = 50, Y = -50 and Y = 50,
            // each 100 across. None of them go into CollisionObj; Confine enforces the box limits
            // directly on ball positions.
            Ground = new ZD3DObject(SceneDevice.GetDevice(), SceneShader, "Wood.jpg", "glazed_brick_N.jpg", TextureMgr);
            Ground.Position =
                                            new Vector3(0f, 0f, -50);
            Ground.Scale = new Vector3(100f, 100f, 1f);
            Ground.createCube(SceneDevice.GetDevice());


            Ground1 = new ZD3DObject(SceneDevice.GetDevice(), SceneShader, "Wood.jpg", "glazed_brick_N.jpg", TextureMgr);
            Ground1.Position =
                                            new Vector3(-50f,0f, 0);
            Ground1.Scale = new Vector3(1f, 100f, 100f);
            Ground1.createCube(SceneDevice.GetDevice());

            Ground2 = new ZD3DObject(SceneDevice.GetDevice(), SceneShader, "Wood.jpg", "glazed_brick_N.jpg", TextureMgr);
            Ground2.Position =
                                            new Vector3(50f, 0f, 0);
            Ground2.Scale = new Vector3(1f, 100f, 100f);
            Ground2.createCube(SceneDevice.GetDevice());

            Ground3 = new ZD3DObject(SceneDevice.GetDevice(), SceneShader, "Wood.jpg", "glazed_brick_N.jpg", TextureMgr);
            Ground3.Position =
                                            new Vector3(0f, -50f, 0);
            Ground3.Scale = new Vector3(100f, 1f, 100f);
            Ground3.createCube(SceneDevice.GetDevice());

            Ground4 = new ZD3DObject(SceneDevice.GetDevice(), SceneShader, "Wood.jpg", "glazed_brick_N.jpg", TextureMgr);
            Ground4.Position =
                                            new Vector3(0f, 50f, 0);
            Ground4.Scale = new Vector3(100f, 1f, 100f);
            Ground4.createCube(SceneDevice.GetDevice());
            #endregion

            // Created over the finished list; Render and BroadPhaseCollisionDetection call Update
            // and Clear on it each step.
            broadphase = new Broadphase(CollisionObj);

            
        }

        /// <summary>
        /// Bullet and SpringMass must already be assigned by the caller, since this method only
        /// sets their state.
        /// </summary>
        public void ResetObjects()
        {
            
            Bullet.Mass = Mass;
            // Angle is divided by 3.14 inside the trig calls for position and velocity. The launch
            // speed is Powder × 0.02 / Mass; for example, Powder 500 with Mass 2 gives 5. A zero
            // Mass makes the speed infinite.
            Bullet.Position = new Vector3(20f * (float)Math.Cos(Angle / 3.14), 0f, -20f * (float)Math.Sin(Angle / 3.14));
            float totalV = (Powder * 0.02f) / Bullet.Mass;
            Bullet.Velocity = new Vector3(totalV * (float)Math.Cos(Angle / 3.14), 0f, -totalV * (float)Math.Sin(Angle / 3.14));
            Bullet.Scale = new Vector3(3f, 3f, 3f);


            // SpringMass is put back at rest at (-60, 0, -20) with no acceleration.
            SpringMass.Position = new Vector3(-60f, 0f, -20f);
            SpringMass.Velocity = new Vector3(0f, 0f, 0f);

            SpringMass.Scale = new Vector3(3f, 3f, 3f);
            SpringMass.Accelerate = new Vector3(0f, 0f, 0f);





        }
        public Camera GetCamera()
        {
            return SceneCamera;
        }
        /// <summary>
        /// Also sets the object's SceneMgr back-reference to this manager.
        /// </summary>
        public void AddObject(Object obj)
        {

            SceneObjSets.AddObject(obj);
            obj.SceneMgr = this;
        }
        /// <summary>
        /// Ignores null and already disposed objects, so deleting twice is harmless. Dispose
        /// receives the World before the object is removed from the sets.
        /// </summary>
        public void DeleteObject(Object obj)
        {
            if(obj!=null && !obj.IsDisposed)
            {
                obj.Dispose(SceneWorld);
                SceneObjSets.DeleteObject(obj);
            }
        }

        /// <summary>
        /// Runs one frame: camera keys, soft-body deformation, drawing, then physics. The physics
        /// part runs after EndScene, so the frame shows positions from before this step's Confine
        /// and contact response.
        /// </summary>
        public void Render(float dt)
        {


            OnRendering = true;
            MoveView();
            int sampleIndex = 48;
            if(mesh.C[sampleIndex/3].Count>0)
            {
            }
            int hitVertex=0;
            bool IsHit = false;
            Vector3 Veloc = new Vector3(0, 0, 0);

            // Only the soft body at index 0 is tested against each rigid ball. For each ball the
            // first surface vertex found inside its radius is recorded. A later ball that also
            // hits overwrites hitVertex and Veloc, so only the last hitting ball drives the
            // deformation this frame.
            for(int j=0;j<CollisionObj.Count;j++)
            {
                if(CollisionObj[j].IsRigidBody)
                {
                    if(CollisionObj[0].CollisionDetectionObj2Obj(CollisionObj[j]))
                    {
                        for(int k=0;k< CollisionObj[0].PurePositionWorldPosition.Length;k++)
                        {
                            if((CollisionObj[0].PurePositionWorldPosition[k]-CollisionObj[j].Position).Length()<CollisionObj[j].Radius)
                            {
                                IsHit = true;
                                hitVertex = k;
                                Veloc=CollisionObj[j].Velocity ;
                                break;
                            }
                        }
                    }
                }
            }

            // Scales the hitting ball's velocity down and clamps each component to plus or minus
            // 0.1. For example, (6, -9, 0) becomes (0.2, -0.3, 0) and then (0.1, -0.1, 0); without
            // a hit, Veloc stays zero.
            Veloc /= 30;

            if (Veloc.X < -0.1f) Veloc.X = -0.1f;
            if (Veloc.X > 0.1f) Veloc.X = 0.1f;
            if (Veloc.Y < -0.1f) Veloc.Y = -0.1f;
            if (Veloc.Y > 0.1f) Veloc.Y = 0.1f;
            if (Veloc.Z < -0.1f) Veloc.Z = -0.1f;
            if (Veloc.Z > 0.1f) Veloc.Z = 0.1f;

         
            if(IsHit)
            {
                // Every tetrahedral node j whose list mesh.C[j] contains the hit surface vertex
                // hitVertex gets the clamped displacement. DeltaU is laid out as three entries per
                // node (x, y, z), so node j uses indices 3j, 3j+1 and 3j+2.
                for(int j=0;j<mesh.C.Count;j++)
                {
                    for (int k = 0; k < mesh.C[j].Count; k++)
                    {
                        if(mesh.C[j][k]==hitVertex)
                        {
                            fem.DeltaU[3 * j] = Veloc.X;
                            fem.DeltaU[3*j+1]=Veloc.Y;
                            fem.DeltaU[3*j+2]=Veloc.Z;

                            break;
                        }
                    }
                }
            }



            // Deformation and UpdatePosition run every frame, hit or not; DeltaU is written above
            // only on a hit.
            fem.Deformation(ref mesh.NodesPosition, mesh.Tetrahendrons);
           
            mesh.UpdatePosition(ref CollisionObj[0].PurePosition,fem.DeltaU);
            CollisionObj[0].UpdateGeometry();

          
            
            // All CollisionObj entries are drawn, then the floor and two of the walls, and
            // UnBindMap runs before EndScene.
            SceneDevice.BeginScene(SceneShader.GetEffect());
            SceneCamera.UpdateCamera();
            for (int i = 0; i < CollisionObj.Count; i++)
            {
                CollisionObj[i].Render(SceneShader,SceneDevice.GetDevice(), lighting, SceneCamera);
            }

            Ground.Render(SceneShader,SceneDevice.GetDevice(), lighting,SceneCamera);
            Ground1.Render(SceneShader, SceneDevice.GetDevice(), lighting, SceneCamera);
            Ground3.Render(SceneShader, SceneDevice.GetDevice(), lighting, SceneCamera);

            
            SceneDevice.UnBindMap(SceneShader.GetEffect());
            SceneDevice.EndScene();
            // current is taken after drawing and next after the physics, so Time measures only
            // Confine and the contact steps.
            System.DateTime current=System.DateTime.Now;
            

            // Confine moves the rigid balls by one Euler step before the broadphase is updated and
            // the ball contacts are resolved.
            Confine();
            

            broadphase.Update(CollisionObj);
            
            BallToBallDetection();
            broadphase.Clear(CollisionObj.Count);
            

            System.DateTime next=System.DateTime.Now;
            
            System.TimeSpan ts=next.Subtract(current);
            // ts.Milliseconds is only the milliseconds part of the span, 0 to 999, not its total
            // length; s is the average of these over all frames.
            Time += ts.Milliseconds;
            FrameCount++;

            float s = (float)Time / (float)FrameCount;
            OnRendering = false;
            
        }
        public D3DDevice GetDevice()
        {
            return SceneDevice;
        }
        /// <summary>
        /// Sweeps the current positions into the broadphase, builds a fresh pair for every
        /// broadphase neighbour and, on a GJK overlap, pushes the two bodies apart by one unit along
        /// the surface normal of a. It also zeroes both angular velocities.
        /// </summary>
        public void BroadPhaseCollisionDetection()
        {
            
            broadphase.Update(CollisionObj);
            for (int i = 0; i < broadphase.indexInv.Length; i++)
            {
                for (int j = 0; j < broadphase.indexInv[i].Count; j++)
                {
                    CollisionPairIndices pair = new CollisionPairIndices(i, broadphase.indexInv[i][j], CollisionObj[i], CollisionObj[broadphase.indexInv[i][j]]);
                    if (gjk.Intersects(pair.SupportFunction, 20))
                    {
                        Vector3 result = gjk.GetMinimumDistance(pair.SupportFunction, 20, 0.1f);

                        //计算出的result是凸定点的坐标差,而不是投影方向
                        Vector3 p1 = new Vector3(0, 0, 0);
                        Vector3 p2 = new Vector3(0, 0, 0);

                        pair.SupportPoints(result, ref p1, ref p2);

                        Vector3 normal = pair.p1 - pair.p2;
                        Vector3 realNormal = pair.a.WorldVertices[pair.a.indexSplit].normal;
                        realNormal.Normalize();
                        normal = result.Length() * realNormal;   //投影方向

                        pair.a.Velocity -= realNormal;
                        pair.b.Velocity += realNormal;

                        pair.a.AngularVelocity = new Vector3(0, 0, 0);
                        pair.b.AngularVelocity = new Vector3(0, 0, 0);



                    }
                }
            }
            broadphase.Clear(CollisionObj.Count);
        }
      
        /// <summary>
        /// Tests objects from the last added to the first and stops at the first one under the
        /// cursor. It returns true, and records PickingObj and PickingPosition, only when that
        /// object is obj, so an obj covered by a later object reports false. MousePosition must be
        /// set first.
        /// </summary>
        public bool Pick(Object obj)               
        {
            Vector3 pickPos = new Vector3();
          

            for (int i = SceneObjSets.GetObjectCount() - 1; i >= 0; i--)
            {
               
                if (SceneObjSets.GetObjectByIndex(i).Pick(MousePosition[0], MousePosition[1], out pickPos,SceneCamera))
                {
                    if (SceneObjSets.GetObjectByIndex(i) != obj)
                        return false;
                    PickingObj = obj;
                    PickingPosition = pickPos;
                    

                    return true;
                }
               
            }
          
            return false;
        }
        
        /// <summary>
        /// Updates each object's UI status from the cursor and the left mouse button, and drags
        /// physics objects that are held. An object off the cursor becomes Released, and one under
        /// it without the button becomes Moved. With the button down, a Released or Moved object
        /// becomes Touched, and a physics object becomes Pressed once it records its grab offset.
        /// Every object under the cursor is handled, not only the topmost.
        /// </summary>
        public void  HandleInput(bool isMouseJointUsed)       
        {

            if (MousePosition == null)
            {
                 MousePosition = new int[2];
                 MousePosition[0] = 0;
                 MousePosition[0] = 0;
                 MousePosition[1] = 0;
                 MousePosition[1] = 0;
            }
            Pressed = false;
            Vector3 pickPos = new Vector3();
           


            for (int i = SceneObjSets.GetObjectCount() - 1; i >= 0; i--)
            {
                // Every mouse joint starts disabled on each call, so a joint stays on only if its
                // object enables it again below in the same call.
                if (SceneObjSets.GetObjectByIndex(i).IsPhysics)
                    SceneObjSets.GetObjectByIndex(i).MouseJoint.Enabled = false;

                if (SceneObjSets.GetObjectByIndex(i).Pick(MousePosition[0], MousePosition[1], out pickPos,SceneCamera))
                {

                    if (SceneDevice.GetMouseState().IsPressed(0))
                    {
                        Pressed = true;

                        if (SceneObjSets.GetObjectByIndex(i).Status == ObjectUIStatus.Released ||
                            SceneObjSets.GetObjectByIndex(i).Status == ObjectUIStatus.Moved)
                        {
                            SceneObjSets.GetObjectByIndex(i).Status = ObjectUIStatus.Touched;

                        }

                        if ((SceneObjSets.GetObjectByIndex(i).Status == ObjectUIStatus.Pressed))
                        {
                            SceneObjSets.GetObjectByIndex(i).Status = ObjectUIStatus.Pressed;
                            
                        }






                        if (SceneObjSets.GetObjectByIndex(i).IsPhysics)
                        {
                            if (SceneObjSets.GetObjectByIndex(i).Status == ObjectUIStatus.Touched)
                            {
                                // The grab offset is recorded once, on the Touched frame, and
                                // subtracted afterwards. For example, an object at (10, 5) picked
                                // at (12, 5) stores (2, 0), and a later cursor at (20, 8) targets
                                // (18, 8).
                                Vector3 temp = pickPos - SceneObjSets.GetObjectByIndex(i).GetPosition();
                                SceneObjSets.GetObjectByIndex(i).RelToCenter = new Vector2(temp.X, temp.Y);
                                SceneObjSets.GetObjectByIndex(i).Status = ObjectUIStatus.Pressed;

                               
                            }
                            Vector2 tempVec2 = new Vector2(pickPos.X, pickPos.Y) - SceneObjSets.GetObjectByIndex(i).RelToCenter;
                            // With the mouse joint, the body is pulled toward the target through
                            // the World. Without it, SetTransform places the body there at once
                            // and sets its angle to 0.
                            if (isMouseJointUsed)
                            {
                                SceneObjSets.GetObjectByIndex(i).MouseJoint.Enabled = true;
                                SceneObjSets.GetObjectByIndex(i).MouseJoint.WorldAnchorB = new Microsoft.Xna.Framework.Vector2(tempVec2.X, tempVec2.Y);
                            }
                            else
                                SceneObjSets.GetObjectByIndex(i).GetBody().SetTransform(new Microsoft.Xna.Framework.Vector2(tempVec2.X, tempVec2.Y), 0f);
                        }


                    }
                    else
                        SceneObjSets.GetObjectByIndex(i).Status = ObjectUIStatus.Moved;
                }
                else
                    SceneObjSets.GetObjectByIndex(i).Status = ObjectUIStatus.Released;
            }
               
        }
        /// <summary>
        /// Reads the device's keyboard state. A and D rotate by plus or minus 0.1 on the first
        /// rotation argument, W and S by plus or minus 0.1 on the second, and Q and E call
        /// MoveForward with plus or minus 6. Keys are checked independently, so opposite keys held
        /// together cancel. Render calls this once per frame, so these amounts apply per frame.
        /// </summary>
        public void MoveView()
        {
            if (SceneDevice.keyboardState.IsPressed(Key.A))
            {
                SceneCamera.Rotation(0.1f, 0, 0);
            }
            if (SceneDevice.keyboardState.IsPressed(Key.D))
            {
                SceneCamera.Rotation(-0.1f, 0, 0);
            }
            if (SceneDevice.keyboardState.IsPressed(Key.W))
            {
                SceneCamera.Rotation(0, 0.1f, 0);
            }
            if (SceneDevice.keyboardState.IsPressed(Key.S))
            {
                SceneCamera.Rotation(0, -0.1f, 0);
            }
            if (SceneDevice.keyboardState.IsPressed(Key.Q))
            {
                SceneCamera.MoveForward(+6);
            }
            if (SceneDevice.keyboardState.IsPressed(Key.E))
            {
                SceneCamera.MoveForward(-6);
            }
         }
        /// <summary>
        /// Must run after the device, shader, World and TextureMgr exist, since it hands all four
        /// to the circle.
        /// </summary>
        public void InitializeCircle(CircleObject circle, InitializeInf objInf, float radius)
        {
           
            circle.InitializeParameters(SceneDevice.GetDevice(), SceneShader, SceneWorld, objInf, radius,TextureMgr);
           
        }
        /// <summary>
        /// Sums, over every contact in the World that involves obj's body, the absolute component
        /// of the two bodies' relative velocity along the manifold's local normal, and stores the
        /// sum in Hit. TotalHitBurden drops by that sum, and by 50 more when obj is Petrified.
        /// </summary>
        public void CalculateHit(Object obj)
        {

            Microsoft.Xna.Framework.Vector2 VelocityOfHit;
           
            float  totalHit = 0;


            for (int i = 0; i < SceneWorld.ContactManager.ContactList.Count; i++)
            {
                if ((SceneWorld.ContactManager.ContactList[i].FixtureA.Body == obj.GetBody()) ||
                    (SceneWorld.ContactManager.ContactList[i].FixtureB.Body == obj.GetBody()))
                {
                    VelocityOfHit = SceneWorld.ContactManager.ContactList[i].FixtureA.Body.LinearVelocity -
                                          SceneWorld.ContactManager.ContactList[i].FixtureB.Body.LinearVelocity;

                    Microsoft.Xna.Framework.Vector2 absDirection = SceneWorld.ContactManager.ContactList[i].Manifold.LocalNormal;
                    // For example, a normal of (0, 1) with a relative velocity of (3, -4) adds 4.
                    totalHit += Math.Abs(Microsoft.Xna.Framework.Vector2.Dot(absDirection, VelocityOfHit));
                    
                }
            }

            if (obj.Petrified)
            {
                obj.Hit = totalHit;
            }
            else
            {
                obj.Hit = totalHit;

            }
            
            obj.TotalHitBurden -= totalHit;
            if (obj.Petrified)
            {
                obj.TotalHitBurden -= 50;
            }
        }


       
        
   





    }
    /// <summary>
    /// Holds the light position, ambient level and spot intensity that SceneManager hands to each
    /// object's Render; lightDirection is a plain settable property.
    /// </summary>
    public class Lighting
    {
        private float ambientValue;
        private float SpotIntensity;
        private Vector3 lightPosition;
        public Vector3 lightDirection { get; set; }
        /// <summary>
        /// Starts with ambient 0 and the light at the origin; SpotIntensity stays at its default of
        /// 0 until it is set.
        /// </summary>
        public Lighting()
        {
            ambientValue = 0;
            lightPosition = new Vector3(0, 0, 0);
        }
        public void SetAmbientValue(float value)
        {
            ambientValue = value;
        }
        
        public float GetAmbientValue()
        {
            return ambientValue;
        }


        public void SetLightPosition(Vector3 position)
        {
            lightPosition = position;
        }
        public Vector3 GetLightPosition()
        {
            return lightPosition;
        }

        public void SetSpotIntensity(float spotIntensity)
        {
            SpotIntensity= spotIntensity;
        }

        public float GetSpotIntensity()
        {
            return SpotIntensity;
        }

    }




}
