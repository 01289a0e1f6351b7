/*
 * Wraps a model's vertices in a coarse lattice of FEM nodes cut into tetrahedra, and carries node
 * displacements back to the vertices. BuildPosition must run first. It takes the vertex bounding
 * box, shifts vertices so its minimum corner is the origin, and sets node spacing. It then calls
 * BuildMesh to create nodes, per-node lists and five tetrahedra per lattice cell, and binds each
 * vertex to its nearest node in C. UpdatePosition later moves each bound vertex by its node's
 * three DeltaU entries, divided by the vertex's distance from that node.
 */
using System.Collections.Generic;

namespace LittleBigTable
{
    /// <summary>
    /// id holds four global node indices; the 12-by-12 matrix runs x, y, z of local node 0, then
    /// nodes 1, 2 and 3.
    /// </summary>
    class tetrahendra
    {
        //数据结构
        public int[] id = new int[4];
        public SlimDX.Vector3 v0, v1, v2, v3;
        public SlimDX.Vector3 f0, f1, f2, f3;
        public SlimDX.Vector3 prevV0, prevV1, prevV2, prevV3;
        public int idV0, idV1, idV2, idV3;
        public int PrevIDV0, PrevIDV1, PrevIDV2, PrevIDV3;
        public float[,] ElementStiffnessMatrix = new float[12, 12];
        

        //维持弹性体积
        public tetrahendra()
        {
            // Every element gets this same matrix whatever its shape: 1 on the diagonal and 0.9 on
            // the diagonals 3, 6 and 9 places above and below. The one exception is 0.2 on the
            // diagonal 9 below, so [0,9] is 0.9 but [9,0] is 0.2. Offsets of 3, 6 and 9 join the
            // same axis of different local nodes, so x couples only to x, y to y and z to z.
            for (int row = 0; row < 12; row++)
            {
                ElementStiffnessMatrix[row, row] = 1;
            }
            //减去非0的值作为弹性力系数，值越大网格越稳固，但会使得弹性形变受限制
            //虽然不太清楚下面这9个，六个，三个的系数具体是什么含义，但是合理地修改它们会影响形变速度和稳定度。
            //形变后的网格和形变前网格之间应该为相似网格，为此应该修改它们

            //如果后续形变不正常，建议修改这里的参数。应该做相似假定。
            for (int u = 0; u < 12 - 3; u++)
            {
                ElementStiffnessMatrix[0 + u, 3 + u] = 0.9f;
            }
            for (int u = 0; u < 12 - 6; u++)
            {
                ElementStiffnessMatrix[0 + u, 6 + u] = 0.9f;
            }
            for (int u = 0; u < 12 - 9; u++)
            {
                ElementStiffnessMatrix[0 + u, 9 + u] = 0.9f;
            }
            for (int u = 0; u < 12 - 3; u++)
            {
                ElementStiffnessMatrix[3 + u, 0 + u] = 0.9f;
            }
            for (int u = 0; u < 12 - 6; u++)
            {
                ElementStiffnessMatrix[6 + u, 0 + u] = 0.9f;
            }
            for (int u = 0; u < 12 - 9; u++)
            {
                ElementStiffnessMatrix[9 + u, 0 + u] = 0.2f;
            }
        }

        /// <summary>
        /// Only copies the four node positions picked by id, which must be set first;
        /// ElementStiffnessMatrix is not touched.
        /// </summary>
        public void UpdateElementMatrix(List<SlimDX.Vector3> Positions)
        {
            v0 = Positions[id[0]];
            v1 = Positions[id[1]];
            v2 = Positions[id[2]];
            v3 = Positions[id[3]];
        }
    }

    /// <summary>
    /// Link from a node to one tetrahedron: index is its position in Tetrahendrons, and nodeNum is
    /// the node's slot in that tetrahedron's id, 0 to 3.
    /// </summary>
    struct MappingFromNodesToT
    {
        public int index;
        public int nodeNum;
        //nodeNum 应该为0,123
        public MappingFromNodesToT(int idx, int nNm)
        {
            index = idx;
            nodeNum = nNm;
        }
    }

    class tetrahendraMesh
    {
        /// <summary>
        /// Node count from BuildMesh: X·Y·Z, so 27 with the default 3 per axis.
        /// </summary>
        public int numVertices;
        /// <summary>
        /// Vertices in the shifted frame that node positions use; UpdatePosition moves them
        /// alongside the caller's array.
        /// </summary>
        private SlimDX.Vector3[] UpdatedPosition;
        /// <summary>
        /// A count of 1 divides by zero in BuildPosition and yields no lattice cells.
        /// </summary>
        public int XVertices = 3, YVertices = 3, ZVertices = 3;
        public SlimDX.Vector3 Interval = new SlimDX.Vector3(10, 10, 10);
        /// <summary>
        /// Seeded at opposite extremes so the first vertex replaces them; nothing resets them, so a
        /// second BuildPosition call keeps the box of earlier calls.
        /// </summary>
        SlimDX.Vector3 MinimumXYZ = new SlimDX.Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        SlimDX.Vector3 MaximumXYZ = new SlimDX.Vector3(float.MinValue, float.MinValue, float.MinValue);

        //数据结构
        public List<SlimDX.Vector3> NodesPosition;
        public List<List< MappingFromNodesToT>> Mapping;
        public List<SlimDX.Vector3> PrevNodesPosition;
        /// <summary>
        /// Filled in creation order, five per cell, so Mapping indices point straight into this
        /// list.
        /// </summary>
        public List<tetrahendra> Tetrahendrons;
        
        //有限元四面体网格的形变和动画显示
        public List<List<int>> C;

        public void BuildPosition(ref SlimDX.Vector3[] positions)
        {
            C = new List<List<int>>();
            UpdatedPosition = new SlimDX.Vector3[positions.Length];
            // An empty array leaves these at float.MaxValue and float.MinValue, and the extents
            // overflow to negative infinity.
            for (int i = 0; i < positions.Length; i++)
            {
                if (positions[i].X < MinimumXYZ.X)
                {
                    MinimumXYZ.X = positions[i].X;
                }
                if (positions[i].Y < MinimumXYZ.Y)
                {
                    MinimumXYZ.Y = positions[i].Y;
                }
                if (positions[i].Z < MinimumXYZ.Z)
                {
                    MinimumXYZ.Z = positions[i].Z;
                }
            }
            for (int i = 0; i < positions.Length; i++)
            {
                if (positions[i].X > MaximumXYZ.X)
                {
                    MaximumXYZ.X = positions[i].X;
                }
                if (positions[i].Y > MaximumXYZ.Y)
                {
                    MaximumXYZ.Y = positions[i].Y;
                }
                if (positions[i].Z > MaximumXYZ.Z)
                {
                    MaximumXYZ.Z = positions[i].Z;
                }
            }

            for (int i = 0; i < positions.Length; i++)
            {
                UpdatedPosition[i] = positions[i] - MinimumXYZ;
            }

            // With an extent of 30 on an axis and 3 vertices, Interval is 15. A flat model gives 0
            // on that axis, and every node then shares one coordinate there.
            Interval.X = (MaximumXYZ.X - MinimumXYZ.X) / (XVertices - 1);
            Interval.Y = (MaximumXYZ.Y - MinimumXYZ.Y) / (YVertices - 1);
            Interval.Z = (MaximumXYZ.Z - MinimumXYZ.Z) / (ZVertices - 1);

            BuildMesh();
            //本质就是将位置信息转移到网格节点上。
            for (int i = 0; i < UpdatedPosition.Length; i++)
            {
                // Brute-force nearest node, with vertices times nodes distance checks. The strict
                // less-than keeps the lowest-numbered node on a tie, and each vertex joins exactly
                // one list of C.
                SlimDX.Vector3 smallDiffVector = new SlimDX.Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
                int minimumIndex = 0;
                for (int j = 0; j < NodesPosition.Count; j++)
                {
                    if ((UpdatedPosition[i] - NodesPosition[j]).Length() < smallDiffVector.Length())
                    {
                        smallDiffVector = UpdatedPosition[i] - NodesPosition[j];
                        minimumIndex = j;
                    }
                }
                C[minimumIndex].Add(i);
            }
        }

        /// <summary>
        /// Node i's shift is DeltaU[3i] to DeltaU[3i+2], divided by each bound vertex's distance
        /// from the node. A vertex 2 away gets half the entry, one 0.5 away gets twice it, and one
        /// on the node gets an infinite or NaN shift. DeltaU needs three entries per list in C.
        /// NodesPosition is not moved, so later calls measure from the original node spots.
        /// </summary>
        public void UpdatePosition(ref SlimDX.Vector3[] positions, float[] DeltaU)
        { 
            for (int i = 0; i < C.Count; i++)
            {
                
                for (int j = 0; j < C[i].Count; j++)
                {
                    // The distance is taken once, before UpdatedPosition changes, so all six shifts
                    // below use the same one.
                    float distance = (UpdatedPosition[C[i][j]] - NodesPosition[i]).Length();
                    positions[C[i][j]].X += DeltaU[3 * i] / distance;
                    positions[C[i][j]].Y += DeltaU[3 * i + 1] / distance;
                    positions[C[i][j]].Z += DeltaU[3 * i + 2] / distance;
                    UpdatedPosition[C[i][j]].X += DeltaU[3 * i] / distance;
                    UpdatedPosition[C[i][j]].Y += DeltaU[3 * i + 1] / distance;
                    UpdatedPosition[C[i][j]].Z += DeltaU[3 * i + 2] / distance;
                }
            }
        }

        //这个函数，[XYZ]Vertices是节点的个数。根据顶点的个数和间隔，计算出节点的位置和个数。
        public void BuildMesh()
        {
            // Replaces nodes, Mapping and Tetrahendrons but appends to C, so C must be fresh, as
            // BuildPosition makes it, or it gains surplus lists.
            Mapping = new List<List<MappingFromNodesToT>>();
            NodesPosition = new List<SlimDX.Vector3>();
            Tetrahendrons = new List<tetrahendra>();
            //XYZ中每n-1组合在一起就是标准的8顶点立方体，
            numVertices = 0;
            for (int i = 0; i < XVertices; i++)
            {
                for (int j = 0; j < YVertices; j++)
                {
                    for (int k = 0; k < ZVertices; k++)
                    {
                        // Nodes start at a quarter of the extent and step by half an Interval.
                        // With an extent of 30 and Interval 15, nodes sit at 7.5, 15 and 22.5,
                        // so the lattice covers only the middle part of the box.
                        NodesPosition.Add(new SlimDX.Vector3((MaximumXYZ - MinimumXYZ).X / 4 + i * Interval.X / 2, (MaximumXYZ - MinimumXYZ).Y / 4 + j * Interval.Y / 2, (MaximumXYZ - MinimumXYZ).Z / 4 + k * Interval.Z / 2));
                        // Node (i, j, k) gets index i·Y·Z + j·Z + k, the formula the cell loop
                        // reuses; with 3 per axis, node (1, 2, 0) is 15. Mapping and C grow in
                        // step, so all three share that index.
                        numVertices++;
                        Mapping.Add(new List<MappingFromNodesToT>());
                        C.Add(new List<int>());
                    }
                }
            }
            //一个Element(四面体)这么构建的合理性，从Fig8可以看出。
            //实现mesh的生成，以及上述两个东西的维护。
            int numTetra = 0;
            // There are (X−1)(Y−1)(Z−1) cells, 8 with defaults, hence 40 tetrahedra.
            for (int i = 0; i < XVertices - 1; i++)
            {
                for (int j = 0; j < YVertices - 1; j++)
                {
                    for (int k = 0; k < ZVertices - 1; k++)
                    {
                        // Corner 0 is the cell origin; 1, 2 and 3 step one node along x, y and z;
                        // 4, 5 and 6 step along xy, yz and xz; 7 is the far corner.
                        int indexOfVertices0 = i * YVertices * ZVertices + j * ZVertices + k;
                        int indexOfVertices1 = (i + 1) * YVertices * ZVertices + j * ZVertices + k;
                        int indexOfVertices2 = i * YVertices * ZVertices + (j + 1) * ZVertices + k;
                        int indexOfVertices3 = i * YVertices * ZVertices + j * ZVertices + (k + 1);
                        int indexOfVertices4 = (i + 1) * YVertices * ZVertices + (j + 1) * ZVertices + k;
                        int indexOfVertices5 = i * YVertices * ZVertices + (j + 1) * ZVertices + (k + 1);
                        int indexOfVertices6 = (i + 1) * YVertices * ZVertices + j * ZVertices + (k + 1);
                        int indexOfVertices7 = (i + 1) * YVertices * ZVertices + (j + 1) * ZVertices + (k + 1);
                        // T0, T1, T2 and T3 cut off the corners at 0, 5, 6 and 4, and T4 is the
                        // middle piece on corners 1, 2, 3 and 7; together they fill the cell.
                        tetrahendra T0 = new tetrahendra();
                        T0.id[0] = indexOfVertices0;
                        T0.id[1] = indexOfVertices1;
                        T0.id[2] = indexOfVertices2;
                        T0.id[3] = indexOfVertices3;
                        T0.UpdateElementMatrix(NodesPosition);
                        Mapping[indexOfVertices0].Add(new MappingFromNodesToT(numTetra, 0));
                        Mapping[indexOfVertices1].Add(new MappingFromNodesToT(numTetra, 1));
                        Mapping[indexOfVertices2].Add(new MappingFromNodesToT(numTetra, 2));
                        Mapping[indexOfVertices3].Add(new MappingFromNodesToT(numTetra, 3));
                        numTetra++;

                        tetrahendra T1 = new tetrahendra();
                        T1.id[0] = indexOfVertices2;
                        T1.id[1] = indexOfVertices3;
                        T1.id[2] = indexOfVertices5;
                        T1.id[3] = indexOfVertices7;
                        T1.UpdateElementMatrix(NodesPosition);
                        Mapping[indexOfVertices2].Add(new MappingFromNodesToT(numTetra, 0));
                        Mapping[indexOfVertices3].Add(new MappingFromNodesToT(numTetra, 1));
                        Mapping[indexOfVertices5].Add(new MappingFromNodesToT(numTetra, 2));
                        Mapping[indexOfVertices7].Add(new MappingFromNodesToT(numTetra, 3));
                        numTetra++;

                        tetrahendra T2 = new tetrahendra();
                        T2.id[0] = indexOfVertices1;
                        T2.id[1] = indexOfVertices3;
                        T2.id[2] = indexOfVertices6;
                        T2.id[3] = indexOfVertices7;
                        
                        T2.UpdateElementMatrix(NodesPosition);
                        Mapping[indexOfVertices1].Add(new MappingFromNodesToT(numTetra, 0));
                        Mapping[indexOfVertices3].Add(new MappingFromNodesToT(numTetra, 1));
                        Mapping[indexOfVertices6].Add(new MappingFromNodesToT(numTetra, 2));
                        Mapping[indexOfVertices7].Add(new MappingFromNodesToT(numTetra, 3));
                        numTetra++;

                        tetrahendra T3 = new tetrahendra();
                        T3.id[0] = indexOfVertices1;
                        T3.id[1] = indexOfVertices2;
                        T3.id[2] = indexOfVertices4;
                        T3.id[3] = indexOfVertices7;
                        T3.UpdateElementMatrix(NodesPosition);
                        Mapping[indexOfVertices1].Add(new MappingFromNodesToT(numTetra, 0));
                        Mapping[indexOfVertices2].Add(new MappingFromNodesToT(numTetra, 1));
                        Mapping[indexOfVertices4].Add(new MappingFromNodesToT(numTetra, 2));
                        Mapping[indexOfVertices7].Add(new MappingFromNodesToT(numTetra, 3));
                        numTetra++;

                        tetrahendra T4 = new tetrahendra();
                        T4.id[0] = indexOfVertices1;
                        T4.id[1] = indexOfVertices2;
                        T4.id[2] = indexOfVertices3;

                        T4.id[3] = indexOfVertices7;
                        T4.UpdateElementMatrix(NodesPosition);
                        Mapping[indexOfVertices1].Add(new MappingFromNodesToT(numTetra, 0));
                        Mapping[indexOfVertices2].Add(new MappingFromNodesToT(numTetra, 1));
                        Mapping[indexOfVertices3].Add(new MappingFromNodesToT(numTetra, 2));
                        Mapping[indexOfVertices7].Add(new MappingFromNodesToT(numTetra, 3));
                        numTetra++;
                        // Added in T0 to T4 order, matching the numTetra values stored in Mapping
                        // above.
                        Tetrahendrons.Add(T0);
                        Tetrahendrons.Add(T1);
                        Tetrahendrons.Add(T2);
                        Tetrahendrons.Add(T3);
                        Tetrahendrons.Add(T4);

                    }
                }
            }

        }

    }
}
