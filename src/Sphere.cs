/*
 * Builds a unit sphere mesh of 324 triangles in which no vertex is shared: each triangle owns
 * three vertices, so the indices simply count up. The constructor generates positions from
 * spherical angles into gVerticesSphere and derives the index table. It fills PositionFace with
 * corners, centroid and bounding radius, then copies the positions into vertices. Last it calls
 * CalculateNormalTangentBinormal, which reads those positions. Normals are set per face, so
 * shading is flat.
 */
using System;
using System.Linq;
using SlimDX;

namespace LittleBigTable
{
    class Sphere
    {
        public const int SPHERE_NUM_TRIANGLES = 324;
        public const int SPHERE_NUM_VERTICES = 972;
        public const int SPHERE_NUM_INDICES = 972;

        /// <summary>
        /// Index buffer with three entries per triangle; it has as many entries as there are
        /// vertices because no vertex is shared, and 972 fits in a short.
        /// </summary>
        public short[] faces;
        public Face[] PositionFace;
        public Vertex[] vertices;

        /// <summary>
        /// Row a holds triangle a's vertex numbers, always 3a, 3a+1 and 3a+2.
        /// </summary>
        private int[,] gIndicesSphere; //Indices
        /// <summary>
        /// Flat triples, one per vertex, 2916 doubles, stored in y, z, x order of the angle
        /// formulas.
        /// </summary>
        private double[] gVerticesSphere; //Points
        /// <summary>
        /// The UV deltas are fixed at (1,0) and (0,1), so den is 1. The results are the two edges
        /// leaving vertex1, normalized: tangent points toward vertex2 and binormal toward vertex3.
        /// </summary>
        public void CalculateTangentBinormal(TempVertexType vertex1, TempVertexType vertex2, TempVertexType vertex3, ref Vector3 tangent, ref Vector3 binormal)
        {
            // Calculate the two vectors for this face.
            float[] vector1 = new float[3];
            float[] vector2 = new float[3];
            vector1[0] = vertex2.x - vertex1.x;
            vector1[1] = vertex2.y - vertex1.y;
            vector1[2] = vertex2.z - vertex1.z;
            vector2[0] = vertex3.x - vertex1.x;
            vector2[1] = vertex3.y - vertex1.y;
            vector2[2] = vertex3.z - vertex1.z;

            float[] uvector = new float[2];
            float[] vvector = new float[2];
            uvector[0] = 1 - 0f;
            vvector[0] = 0 - 0f;
            uvector[1] = 0 - 0f;
            vvector[1] = 1 - 0f;

            // Calculate the denominator of the tangent/binormal equation.
            float den = 1.0f / (uvector[0] * vvector[1] - uvector[1] * vvector[0]);

            // Calculate the cross products and multiply by the coefficient to get the tangent and binormal.
            tangent.X = (vvector[1] * vector1[0] - vvector[0] * vector2[0]) * den;
            tangent.Y = (vvector[1] * vector1[1] - vvector[0] * vector2[1]) * den;
            tangent.Z = (vvector[1] * vector1[2] - vvector[0] * vector2[2]) * den;
            binormal.X = (uvector[0] * vector2[0] - uvector[1] * vector1[0]) * den;
            binormal.Y = (uvector[0] * vector2[1] - uvector[1] * vector1[1]) * den;
            binormal.Z = (uvector[0] * vector2[2] - uvector[1] * vector1[2]) * den;

            // Normalize the tangent and then store it.
            tangent.Normalize();

            // Normalize the binormal and then store it.
            binormal.Normalize();
        }
        /// <summary>
        /// The normal is tangent cross binormal, scaled to unit length, or zero when it is shorter
        /// than 0.001. Example: in the top row v is 0, so the first triangle's second and third
        /// corners both sit at the pole. Its two edges are then equal, the cross product is zero,
        /// and that triangle gets a zero normal.
        /// </summary>
        public void CalculateNormal(Vector3 tangent, Vector3 binormal, ref Vector3 normal)
        {
            normal.X = (tangent.Y * binormal.Z) - (tangent.Z * binormal.Y);
            normal.Y = (tangent.Z * binormal.X) - (tangent.X * binormal.Z);
            normal.Z = (tangent.X * binormal.Y) - (tangent.Y * binormal.X);
            float length = (float)Math.Sqrt((normal.X * normal.X) + (normal.Y * normal.Y) + (normal.Z * normal.Z));
            if (length <= 0.001f)
            {
                normal = new Vector3(0, 0, 0);
            }
            else
            {
                normal.X = normal.X / length;
                normal.Y = normal.Y / length;
                normal.Z = normal.Z / length;
            }
        }
        /// <summary>
        /// Must run after vertices hold their positions. Every vertex belongs to exactly one
        /// triangle, so writing a face's normal, tangent and binormal to its three corners
        /// overwrites nothing from another face.
        /// </summary>
        public void CalculateNormalTangentBinormal()
        {
            int i;
            TempVertexType vertex1, vertex2, vertex3;
            Vector3 tangent = new Vector3(0, 0, 0);
            Vector3 binormal = new Vector3(0, 0, 0);
            Vector3 normal = new Vector3(0, 0, 0);
            vertex1 = new TempVertexType();
            vertex2 = new TempVertexType();
            vertex3 = new TempVertexType();

            int faceCount = SPHERE_NUM_TRIANGLES;
            for (i = 0; i < faceCount; i++)
            {
                vertex1.x = vertices[gIndicesSphere[i, 0]].pos.X;
                vertex1.y = vertices[gIndicesSphere[i, 0]].pos.Y;
                vertex1.z = vertices[gIndicesSphere[i, 0]].pos.Z;
                vertex2.x = vertices[gIndicesSphere[i, 1]].pos.X;
                vertex2.y = vertices[gIndicesSphere[i, 1]].pos.Y;
                vertex2.z = vertices[gIndicesSphere[i, 1]].pos.Z;
                vertex3.x = vertices[gIndicesSphere[i, 2]].pos.X;
                vertex3.y = vertices[gIndicesSphere[i, 2]].pos.Y;
                vertex3.z = vertices[gIndicesSphere[i, 2]].pos.Z;
                // Calculate the tangent and binormal of that face.
                CalculateTangentBinormal(vertex1, vertex2, vertex3, ref tangent, ref binormal);

                CalculateNormal(tangent, binormal, ref normal);

                vertices[gIndicesSphere[i, 0]].normal = normal;
                vertices[gIndicesSphere[i, 0]].tangent = tangent;
                vertices[gIndicesSphere[i, 0]].binormal = binormal;
                
                vertices[gIndicesSphere[i, 1]].normal = normal;
                vertices[gIndicesSphere[i, 1]].tangent = tangent;
                vertices[gIndicesSphere[i, 1]].binormal = binormal;

                vertices[gIndicesSphere[i, 2]].normal = normal;
                vertices[gIndicesSphere[i, 2]].tangent = tangent;
                vertices[gIndicesSphere[i, 2]].binormal = binormal;

                PositionFace[i].normal = normal;

                // Every triangle gets the same three texture coordinates, so each face shows the
                // same patch of texture rather than one wrap around the sphere.
                vertices[gIndicesSphere[i, 0]].tex = new Vector2(0, 0);
                vertices[gIndicesSphere[i, 1]].tex = new Vector2(0.5f, 0);
                vertices[gIndicesSphere[i, 2]].tex = new Vector2(0, 0.5f);
            }
        }
        public Sphere()
        {
            faces = new short[SPHERE_NUM_INDICES];

            PositionFace = new Face[SPHERE_NUM_TRIANGLES];
            int wt;
            for (wt = 0; wt < SPHERE_NUM_TRIANGLES; wt++)
            {
                PositionFace[wt] = new Face();
            }

            vertices = new Vertex[SPHERE_NUM_VERTICES];
            for (wt = 0; wt < SPHERE_NUM_VERTICES; wt++)
            {
                vertices[wt] = new Vertex();
            }

            gVerticesSphere = new double[SPHERE_NUM_VERTICES * 3];
            gIndicesSphere = new int[SPHERE_NUM_TRIANGLES, 3];

            int a = 0;

            int i = 0;
            double u = 0.0;
            double v = 0.0;
            // Steps of 20 degrees in radians, with 3.14 standing in for pi. u sweeps around the
            // pole axis, and v runs from the pole at v = 0 toward the opposite pole.
            double du = 20.0 / 180.0 * 3.14f;
            double dv = 20.0 / 180.0 * 3.14f;
            double x, y, z, x1, y1, z1, x2, y2, z2, x3, y3, z3;
            float radius = 1; 
            u = 0;
            // With the 3.14 approximation and float rounding in du, u runs 0 to 17 steps, 18
            // columns; changing du or a bound changes the triangle count and overruns
            // gVerticesSphere.
            for (; u <= 6.28; u += du)
            {
                v = 0;
                for (; v <= 3.14; v += dv)
                {
                    // The four corners of the quad from (v,u) to (v+dv,u+du): unprimed is
                    // (v+dv,u+du), 1 is (v,u+du), 2 is (v,u) and 3 is (v+dv,u).
                    x = radius * Math.Sin(v + dv) * Math.Cos(u + du);
                    y = radius * Math.Sin(v + dv) * Math.Sin(u + du);
                    z = radius * Math.Cos(v + dv);

                    x1 = radius * Math.Sin(v) * Math.Cos(u + du);
                    y1 = radius * Math.Sin(v) * Math.Sin(u + du);
                    z1 = radius * Math.Cos(v);

                    x2 = radius * Math.Sin(v) * Math.Cos(u);
                    y2 = radius * Math.Sin(v) * Math.Sin(u);
                    z2 = radius * Math.Cos(v);

                    x3 = radius * Math.Sin(v + dv) * Math.Cos(u);
                    y3 = radius * Math.Sin(v + dv) * Math.Sin(u);
                    z3 = radius * Math.Cos(v + dv);
                    
                    // Each triple is written as y, z, x, so the formulas' z axis through the poles
                    // becomes the mesh's Y axis. The quad is split along the diagonal from the
                    // unprimed corner to corner 2 into triangles (0,1,2) and (0,2,3), six vertices
                    // and 18 doubles per pass. 18 columns of 9 quads, two triangles each, make
                    // 324.
                    gVerticesSphere[i] = y;
                    i++;
                    gVerticesSphere[i] = z;
                    i++;
                    gVerticesSphere[i] = x;
                    i++;

                    gVerticesSphere[i] = y1;
                    i++;
                    gVerticesSphere[i] = z1;
                    i++;
                    gVerticesSphere[i] = x1;
                    i++;

                    gVerticesSphere[i] = y2;
                    i++;
                    gVerticesSphere[i] = z2;
                    i++;
                    gVerticesSphere[i] = x2;
                    i++;

                    gVerticesSphere[i] = y;
                    i++;
                    gVerticesSphere[i] = z;
                    i++;
                    gVerticesSphere[i] = x;
                    i++;

                    gVerticesSphere[i] = y2;
                    i++;
                    gVerticesSphere[i] = z2;
                    i++;
                    gVerticesSphere[i] = x2;
                    i++;

                    gVerticesSphere[i] = y3;
                    i++;
                    gVerticesSphere[i] = z3;
                    i++;
                    gVerticesSphere[i] = x3;
                    i++;
                }
            }

            int indexCount = 0;
            

            // The indices run in plain sequence because every triangle wrote its own three
            // vertices above.
            for (a = 0; a < SPHERE_NUM_TRIANGLES; a++)
            {
                gIndicesSphere[a, 0] = indexCount;
                indexCount++;
                gIndicesSphere[a, 1] = indexCount;
                indexCount++;
                gIndicesSphere[a, 2] = indexCount;
                indexCount++;
            }

            int k = 0;
            i = 0;

            int index = 0;

            // One pass per triangle, three indices each, so i ends at SPHERE_NUM_TRIANGLES.
            while (k < faces.Length)
            {
                // Vertex n's triple starts at gVerticesSphere[3n].
                PositionFace[i].v1 = new Vector3((float)gVerticesSphere[gIndicesSphere[i, 0] * 3], (float)gVerticesSphere[gIndicesSphere[i, 0] * 3 + 1], (float)gVerticesSphere[gIndicesSphere[i, 0] * 3 + 2]);
                PositionFace[i].v2 = new Vector3((float)gVerticesSphere[gIndicesSphere[i, 1] * 3], (float)gVerticesSphere[gIndicesSphere[i, 1] * 3 + 1], (float)gVerticesSphere[gIndicesSphere[i, 1] * 3 + 2]);
                PositionFace[i].v3 = new Vector3((float)gVerticesSphere[gIndicesSphere[i, 2] * 3], (float)gVerticesSphere[gIndicesSphere[i, 2] * 3 + 1], (float)gVerticesSphere[gIndicesSphere[i, 2] * 3 + 2]);
                // The centroid, together with the largest corner distance from it, gives a sphere
                // centred on the centroid that encloses the triangle.
                PositionFace[i].position = (PositionFace[i].v1 + PositionFace[i].v2 + PositionFace[i].v3) / 3.0f;
                Vector3 VecTemp = PositionFace[i].v1 - PositionFace[i].position;
                Vector3 VecTemp1 = PositionFace[i].v2 - PositionFace[i].position;
                Vector3 VecTemp2 = PositionFace[i].v3 - PositionFace[i].position;
                PositionFace[i].radius = Math.Max(VecTemp.Length(), Math.Max(VecTemp1.Length(), VecTemp2.Length()));


                faces[k] = (short)gIndicesSphere[i, 0];
                k++;
                faces[k] = (short)gIndicesSphere[i, 1];
                k++;
                faces[k] = (short)gIndicesSphere[i, 2];
                k++;
                i++;
            }
            k = 0;

            index = 0;
            // Vertex n takes doubles 3n to 3n+2 in order, so pos.X receives the formulas' y and
            // pos.Z their x.
            for (index = 0; index < vertices.Length; index++)
            {
                vertices[index].pos.X = (float)gVerticesSphere[k];
                k++;
                vertices[index].pos.Y = (float)gVerticesSphere[k];
                k++;
                vertices[index].pos.Z = (float)gVerticesSphere[k];
                k++;
            }
            
            // ---- Refresh vertex normals --------
            CalculateNormalTangentBinormal();
        }
    }
}
