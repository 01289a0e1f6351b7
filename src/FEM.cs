/*
 * Assembles one global stiffness matrix from the 12-by-12 matrices of tetrahedra, inverts it once,
 * and moves nodes on each Deformation call. Global arrays hold three entries per node in x, y, z
 * order, so node n owns indices 3n to 3n+2. CreateStiffnessMatrix must come before Deformation,
 * because it sizes ElasticForces, DeltaU and Accumulate and fills StiffnessMatrixInv. Each step
 * zeroes displacement components whose running total has reached 0.05 in size, turns DeltaU into
 * forces element by element, maps those back through the inverse to a new DeltaU, and adds it to
 * the node positions.
 */
using System;
using System.Collections.Generic;

namespace LittleBigTable
{
    class FEM
    {
        private int NodesNum;
        //各元素的集合成为刚度矩阵，有限元的时候总是在建立类似的东西，这东西就像是一个标准
        //刚度矩阵的基矩阵
        float[,] StiffnessMatrix, StiffnessMatrixInv;
        public float[] ElasticForces;
        //DeltaU: 位移增量
        public float[] DeltaU;
        /// <summary>
        /// Running total of each DeltaU component since CreateStiffnessMatrix; Deformation checks
        /// it against 0.05.
        /// </summary>
        public float[] Accumulate;

        public List<tetrahendra> tetrahendras;




        /// <summary>
        /// N must exceed every id in ts. A node shared by several tetrahedra receives the sum of
        /// all their blocks.
        /// </summary>
        public void CreateStiffnessMatrix(int N, List<tetrahendra> ts)
        {
            NodesNum = N;
            ElasticForces = new float[3 * N];
            StiffnessMatrix = new float[3 * N, 3 * N];

            DeltaU = new float[3 * N];
            Accumulate = new float[3 * N];
            for (int i = 0; i < 3 * N; i++)
            {
                for (int j = 0; j < 3 * N; j++)
                {
                    StiffnessMatrix[i, j] = 0;
                }
                Accumulate[i] = 0;
            }
            for (int i = 0; i < 3 * N; i++)
            {
                ElasticForces[i] = 0;
            }
            // Block (i, j) of an element lands at global rows from 3·id[i] and columns from
            // 3·id[j]; with id[1] = 5 and id[2] = 7, element entry [4, 7] adds into global [16,
            // 22].
            for (int k = 0; k < ts.Count; k++)
            {
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        StiffnessMatrix[ts[k].id[i] * 3, ts[k].id[j] * 3] += ts[k].ElementStiffnessMatrix[i * 3, j * 3];
                        StiffnessMatrix[ts[k].id[i] * 3, ts[k].id[j] * 3 + 1] += ts[k].ElementStiffnessMatrix[i * 3, j * 3 + 1];
                        StiffnessMatrix[ts[k].id[i] * 3, ts[k].id[j] * 3 + 2] += ts[k].ElementStiffnessMatrix[i * 3, j * 3 + 2];

                        StiffnessMatrix[ts[k].id[i] * 3 + 1, ts[k].id[j] * 3] += ts[k].ElementStiffnessMatrix[i * 3 + 1, j * 3];
                        StiffnessMatrix[ts[k].id[i] * 3 + 1, ts[k].id[j] * 3 + 1] += ts[k].ElementStiffnessMatrix[i * 3 + 1, j * 3 + 1];
                        StiffnessMatrix[ts[k].id[i] * 3 + 1, ts[k].id[j] * 3 + 2] += ts[k].ElementStiffnessMatrix[i * 3 + 1, j * 3 + 2];

                        StiffnessMatrix[ts[k].id[i] * 3 + 2, ts[k].id[j] * 3] += ts[k].ElementStiffnessMatrix[i * 3 + 2, j * 3];
                        StiffnessMatrix[ts[k].id[i] * 3 + 2, ts[k].id[j] * 3 + 1] += ts[k].ElementStiffnessMatrix[i * 3 + 2, j * 3 + 1];
                        StiffnessMatrix[ts[k].id[i] * 3 + 2, ts[k].id[j] * 3 + 2] += ts[k].ElementStiffnessMatrix[i * 3 + 2, j * 3 + 2];
                    }
                }
            }
            // rinv works in place, so it gets a copy and StiffnessMatrix keeps the assembled
            // values; a singular matrix makes it throw ArithmeticException out of this method.
            float[,] InverStiffnessMatrix = new float[3 * N, 3 * N];
            for (int i = 0; i < 3 * N; i++)
            {
                for (int j = 0; j < 3 * N; j++)
                {
                    InverStiffnessMatrix[i, j] = StiffnessMatrix[i, j];
                }
            }
            rinv(InverStiffnessMatrix, 3 * N);
            StiffnessMatrixInv = InverStiffnessMatrix;
            float[,] I = new float[3 * N, 3 * N];
            float sum = 0;
            for (int i = 0; i < 3 * N; i++)
            {
                for (int j = 0; j < 3 * N; j++)
                {
                    for (int k = 0; k < 3 * N; k++)
                    {
                        sum += (StiffnessMatrix[i, k]) * (StiffnessMatrixInv[k, j]);
                    }
                    I[i, j] = sum;
                    sum = 0;
                }
            }
        }

        //FEM, finite element method
        private void BuildTetrahentraMesh(Face faces)
        { }
        /// <summary>
        /// Gathers each tetrahedron's four nodes' DeltaU into a 12-vector, multiplies it by the
        /// element matrix and scatter-adds the 12 results back; clearing ElasticForces first keeps
        /// the last step's forces out.
        /// </summary>
        private void CalculateElasticForce(List<tetrahendra> ts)
        {
            float[] tempElastic = new float[12];
            float[] tempU = new float[12];
            Array.Clear(ElasticForces, 0, ElasticForces.Length);
            for (int i = 0; i < ts.Count; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    tempU[j * 3] = DeltaU[3 * ts[i].id[j]];
                    tempU[j * 3 + 1] = DeltaU[3 * ts[i].id[j] + 1];
                    tempU[j * 3 + 2] = DeltaU[3 * ts[i].id[j] + 2];
                }
                for (int l = 0; l < 12; l++)
                {
                    float sum = 0;
                    for (int m = 0; m < 12; m++)
                    {
                        sum += ts[i].ElementStiffnessMatrix[l, m] * tempU[m];
                    }
                    tempElastic[l] = sum;

                }
                for (int j = 0; j < 4; j++)
                {
                    ElasticForces[3 * ts[i].id[j]] += tempElastic[j * 3];
                    ElasticForces[3 * ts[i].id[j] + 1] += tempElastic[j * 3 + 1];
                    ElasticForces[3 * ts[i].id[j] + 2] += tempElastic[j * 3 + 2];
                }
            }
        }
        /// <summary>
        /// Gauss-Jordan inversion in place with full pivoting. The pivot is the entry of largest
        /// absolute value. When it is too small to change 1.0, the matrix is singular and the
        /// method throws.
        /// </summary>
        public static void rinv(float[,] a, int n)
        {
            int[] p = new int[n];
            int[] q = new int[n];
            int i, j, k;
            for (k = 0; k <= n - 1; k++)
            {
                float d = 0.0f;
                for (i = k; i <= n - 1; i++) for (j = k; j <= n - 1; j++) if (Math.Abs(a[i, j]) > d) { d = Math.Abs(a[i, j]); p[k] = i; q[k] = j; }
                if ((d + 1.0) == 1.0) throw new ArithmeticException("矩阵奇异");
                if (p[k] != k) for (j = 0; j <= n - 1; j++) { float t; t = a[k, j]; a[k, j] = a[p[k], j]; a[p[k], j] = t; }
                if (q[k] != k) for (i = 0; i <= n - 1; i++) { float t; t = a[i, k]; a[i, k] = a[i, q[k]]; a[i, q[k]] = t; }
                // Takes the reciprocal of the pivot, then scales its row, eliminates elsewhere,
                // and finally fixes its column. Each step reads what the one before wrote, so the
                // order matters. For n = 1 and a = [4], a[0,0] becomes 0.25.
                a[k, k] = 1 / a[k, k];
                for (j = 0; j <= n - 1; j++) if (j != k) a[k, j] = a[k, j] * a[k, k];
                for (i = 0; i <= n - 1; i++) if (i != k) { for (j = 0; j <= n - 1; j++) if (j != k) { a[i, j] = a[i, j] - a[i, k] * a[k, j]; } }
                for (i = 0; i <= n - 1; i++) if (i != k) a[i, k] = -a[i, k] * a[k, k];
            }
            // Swaps are undone last to first with roles exchanged: a row swap at step k is undone
            // as a column swap and a column swap as a row swap, because a row permutation of a
            // matrix becomes a column permutation of its inverse.
            for (k = n - 1; k >= 0; k--)
            {
                if (q[k] != k) for (j = 0; j <= n - 1; j++) { float t; t = a[k, j]; a[k, j] = a[q[k], j]; a[q[k], j] = t; }
                if (p[k] != k) for (i = 0; i <= n - 1; i++) { float t; t = a[i, k]; a[i, k] = a[i, p[k]]; a[i, p[k]] = t; }
            }
        }
        public void Deformation(ref List<SlimDX.Vector3> NodesPosition, List<tetrahendra> ts)
        {
            for (int i = 0; i < 3 * NodesNum; i++)
            {
                // Components whose total has reached ±0.05 are zeroed before forces are built; an
                // Accumulate of 0.06 on one axis of a node freezes that axis.
                if (Accumulate[i] >= 0.05f || Accumulate[i] <= -0.05f)
                {
                    DeltaU[i] = 0;
                }
            }

            CalculateElasticForce(ts);

            // When ts is the list used for assembly, the forces equal the assembled matrix times
            // DeltaU, so this product returns DeltaU up to rounding. Each step therefore repeats
            // the last displacement, with frozen components kept near zero.
            for (int i = 0; i < 3 * NodesNum; i++)
            {
                float sum = 0;
                for (int j = 0; j < 3 * NodesNum; j++)
                {
                    sum += StiffnessMatrixInv[i, j] * ElasticForces[j];
                }
                DeltaU[i] = sum;
                Accumulate[i] += DeltaU[i];
            }
            int count = 0;

            // Reads DeltaU three values per position in order, so NodesPosition may hold at most
            // NodesNum entries, numbered like the tetrahedron ids.
            for (int i = 0; i < NodesPosition.Count; i++)
            {
                SlimDX.Vector3 delta;
                delta.X = DeltaU[count];
                count++;
                delta.Y = DeltaU[count];
                count++;
                delta.Z = DeltaU[count];
                count++;
                NodesPosition[i] += delta;
            }
        }

    }

}
