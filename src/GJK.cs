using System;
using System.Collections.Generic;
using SlimDX;

namespace LittleBigTable
{
    /// <summary>
    /// Support point of a convex shape, here the Minkowski difference of two objects, in a direction.
    /// </summary>
    public delegate Vector3 SupportMapping(Vector3 direction);

    /// <summary>
    /// Gilbert-Johnson-Keerthi tests on the Minkowski difference given by a support mapping: the
    /// two shapes overlap when it holds the origin. For overlapping shapes the expanding polytope
    /// method, started from the GJK simplex, finds the penetration vector.
    /// </summary>
    public class GJK
    {
        private List<Vector3> simplex = new List<Vector3>();

        /// <summary>
        /// True when the origin lies inside the Minkowski difference; false when a support point
        /// shows a separating direction, or after maxIterations.
        /// </summary>
        public bool Intersects(SupportMapping support, int maxIterations)
        {
            Vector3 closest;
            return Descend(support, maxIterations, 0, true, out closest);
        }

        /// <summary>
        /// The vector from the origin to the nearest point of the Minkowski difference's boundary:
        /// the penetration vector for overlapping shapes, the closest point for shapes apart. It
        /// stops when a step gains less than epsilon, or after maxIterations.
        /// </summary>
        public Vector3 GetMinimumDistance(SupportMapping support, int maxIterations, float epsilon)
        {
            Vector3 closest;
            if (!Descend(support, maxIterations, epsilon, false, out closest))
            {
                return closest;
            }
            return ExpandPolytope(support, maxIterations, epsilon);
        }

        /// <summary>
        /// Moves the simplex towards the origin; true once it holds the origin. closest is the
        /// simplex point nearest the origin.
        /// </summary>
        private bool Descend(SupportMapping support, int maxIterations, float epsilon, bool stopWhenSeparated, out Vector3 closest)
        {
            simplex.Clear();
            closest = support(new Vector3(1, 0, 0));
            simplex.Add(closest);
            for (int i = 0; i < maxIterations; i++)
            {
                float distance = closest.Length();
                if (distance < 1e-5f)
                {
                    return true;
                }
                Vector3 w = support(-closest);
                if (stopWhenSeparated && Vector3.Dot(w, closest) > 0)
                {
                    return false;
                }
                if (distance - Vector3.Dot(w, closest) / distance <= epsilon || simplex.Contains(w))
                {
                    return false;
                }
                simplex.Add(w);
                closest = ReduceSimplex();
            }
            return closest.Length() < 1e-5f;
        }

        /// <summary>
        /// Keeps the smallest part of the simplex that holds its point nearest the origin, and
        /// returns that point.
        /// </summary>
        private Vector3 ReduceSimplex()
        {
            List<Vector3> kept = new List<Vector3>();
            Vector3 closest;
            if (simplex.Count == 2)
            {
                closest = ClosestOnSegment(simplex[0], simplex[1], kept);
            }
            else if (simplex.Count == 3)
            {
                closest = ClosestOnTriangle(simplex[0], simplex[1], simplex[2], kept);
            }
            else
            {
                closest = ClosestOnTetrahedron(kept);
            }
            simplex = kept;
            return closest;
        }

        private static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, List<Vector3> kept)
        {
            Vector3 ab = b - a;
            float t = -Vector3.Dot(a, ab) / Vector3.Dot(ab, ab);
            if (!(t > 0))
            {
                kept.Add(a);
                return a;
            }
            if (t >= 1)
            {
                kept.Add(b);
                return b;
            }
            kept.Add(a);
            kept.Add(b);
            return a + t * ab;
        }

        /// <summary>
        /// Closest point to the origin by the triangle's Voronoi regions; a degenerate triangle
        /// falls back to its best edge.
        /// </summary>
        private static Vector3 ClosestOnTriangle(Vector3 a, Vector3 b, Vector3 c, List<Vector3> kept)
        {
            Vector3 ab = b - a, ac = c - a;
            float d1 = -Vector3.Dot(ab, a), d2 = -Vector3.Dot(ac, a);
            float d3 = -Vector3.Dot(ab, b), d4 = -Vector3.Dot(ac, b);
            float d5 = -Vector3.Dot(ab, c), d6 = -Vector3.Dot(ac, c);
            float va = d3 * d6 - d5 * d4, vb = d5 * d2 - d1 * d6, vc = d1 * d4 - d3 * d2;
            if ((d1 <= 0 && d2 <= 0) || (d3 >= 0 && d4 <= d3) || (d6 >= 0 && d5 <= d6) ||
                (vc <= 0 && d1 >= 0 && d3 <= 0) || (vb <= 0 && d2 >= 0 && d6 <= 0) ||
                (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) || !(va + vb + vc > 1e-12f))
            {
                return ClosestOnEdges(new[] { a, b, c }, kept);
            }
            kept.Add(a);
            kept.Add(b);
            kept.Add(c);
            return a + (vb / (va + vb + vc)) * ab + (vc / (va + vb + vc)) * ac;
        }

        private static Vector3 ClosestOnEdges(Vector3[] corners, List<Vector3> kept)
        {
            Vector3 best = corners[0];
            List<Vector3> bestKept = null;
            for (int i = 0; i < corners.Length; i++)
            {
                for (int j = i + 1; j < corners.Length; j++)
                {
                    List<Vector3> edgeKept = new List<Vector3>();
                    Vector3 point = ClosestOnSegment(corners[i], corners[j], edgeKept);
                    if (bestKept == null || point.Length() < best.Length())
                    {
                        best = point;
                        bestKept = edgeKept;
                    }
                }
            }
            kept.AddRange(bestKept);
            return best;
        }

        /// <summary>
        /// Zero when the origin is inside the tetrahedron; otherwise the nearest point over the
        /// faces that the origin lies outside of (every face, if the tetrahedron is flat).
        /// </summary>
        private Vector3 ClosestOnTetrahedron(List<Vector3> kept)
        {
            Vector3 best = new Vector3();
            List<Vector3> bestKept = null;
            for (int i = 0; i < 4; i++)
            {
                Vector3 a = simplex[i], b = simplex[(i + 1) % 4], c = simplex[(i + 2) % 4], d = simplex[(i + 3) % 4];
                Vector3 normal = Vector3.Cross(b - a, c - a);
                float side = Vector3.Dot(normal, d - a);
                if (Math.Abs(side) > 1e-9f && Vector3.Dot(normal, a) * side <= 0)
                {
                    continue;
                }
                List<Vector3> faceKept = new List<Vector3>();
                Vector3 point = ClosestOnTriangle(a, b, c, faceKept);
                if (bestKept == null || point.Length() < best.Length())
                {
                    best = point;
                    bestKept = faceKept;
                }
            }
            if (bestKept == null)
            {
                kept.AddRange(simplex);
                return new Vector3(0, 0, 0);
            }
            kept.AddRange(bestKept);
            return best;
        }

        /// <summary>
        /// Expanding polytope: grows the simplex that holds the origin towards the boundary face
        /// nearest the origin, and returns the vector to that face.
        /// </summary>
        private Vector3 ExpandPolytope(SupportMapping support, int maxIterations, float epsilon)
        {
            List<Vector3> points = new List<Vector3>(simplex);
            Vector3[] directions = { new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 1, 0),
                                     new Vector3(0, -1, 0), new Vector3(0, 0, 1), new Vector3(0, 0, -1) };
            // A simplex that holds the origin on a face, an edge or a corner is first made a
            // tetrahedron.
            for (int i = 0; i < 2 * directions.Length && points.Count < 4; i++)
            {
                Vector3 direction = directions[i % directions.Length];
                if (points.Count == 3)
                {
                    direction = Vector3.Cross(points[1] - points[0], points[2] - points[0]);
                    direction = i % 2 == 0 ? direction : -direction;
                }
                else if (points.Count == 2 && i >= directions.Length)
                {
                    direction = Vector3.Cross(points[1] - points[0], direction);
                }
                Vector3 w = support(direction);
                if (AddsDimension(points, w))
                {
                    points.Add(w);
                }
            }
            if (points.Count < 4)
            {
                return new Vector3(0, 0, 0);
            }

            Vector3 inside = (points[0] + points[1] + points[2] + points[3]) / 4;
            List<int[]> faces = new List<int[]>();
            AddFace(points, faces, 0, 1, 2, inside);
            AddFace(points, faces, 0, 1, 3, inside);
            AddFace(points, faces, 0, 2, 3, inside);
            AddFace(points, faces, 1, 2, 3, inside);

            Vector3 normal = new Vector3();
            float distance = 0;
            for (int iteration = 0; iteration < maxIterations; iteration++)
            {
                int nearest = 0;
                distance = float.MaxValue;
                for (int f = 0; f < faces.Count; f++)
                {
                    Vector3 n = FaceNormal(points, faces[f]);
                    float d = Vector3.Dot(n, points[faces[f][0]]);
                    if (d < distance)
                    {
                        distance = d;
                        normal = n;
                        nearest = f;
                    }
                }
                Vector3 w = support(normal);
                if (Vector3.Dot(w, normal) - distance < epsilon || points.Contains(w))
                {
                    break;
                }
                // Faces that see w go; the edges that only one of them had form the horizon,
                // which is joined to w.
                List<int[]> horizon = new List<int[]>();
                for (int f = faces.Count - 1; f >= 0; f--)
                {
                    if (Vector3.Dot(FaceNormal(points, faces[f]), w - points[faces[f][0]]) > 0)
                    {
                        for (int e = 0; e < 3; e++)
                        {
                            int from = faces[f][e], to = faces[f][(e + 1) % 3];
                            int twin = horizon.FindIndex(edge => edge[0] == to && edge[1] == from);
                            if (twin >= 0)
                                horizon.RemoveAt(twin);
                            else
                                horizon.Add(new[] { from, to });
                        }
                        faces.RemoveAt(f);
                    }
                }
                points.Add(w);
                foreach (int[] edge in horizon)
                {
                    faces.Add(new[] { edge[0], edge[1], points.Count - 1 });
                }
            }
            return distance * normal;
        }

        private static bool AddsDimension(List<Vector3> points, Vector3 w)
        {
            Vector3 toW = w - points[0];
            if (points.Count == 1)
                return toW.Length() > 1e-6f;
            Vector3 across = Vector3.Cross(points[1] - points[0], toW);
            if (points.Count == 2)
                return across.Length() > 1e-6f;
            return Math.Abs(Vector3.Dot(Vector3.Cross(points[1] - points[0], points[2] - points[0]), toW)) > 1e-6f;
        }

        /// <summary>
        /// Adds the face wound so that its normal points away from the inside point.
        /// </summary>
        private static void AddFace(List<Vector3> points, List<int[]> faces, int a, int b, int c, Vector3 inside)
        {
            int[] face = { a, b, c };
            if (Vector3.Dot(FaceNormal(points, face), points[a] - inside) < 0)
            {
                face = new[] { a, c, b };
            }
            faces.Add(face);
        }

        private static Vector3 FaceNormal(List<Vector3> points, int[] face)
        {
            Vector3 normal = Vector3.Cross(points[face[1]] - points[face[0]], points[face[2]] - points[face[0]]);
            normal.Normalize();
            return normal;
        }
    }
}
