// Stand-in for the PathCreation package, which no registry serves: a path is the polyline through
// the points the host gives it, measured by distance along it.
using UnityEngine;

namespace PathCreation
{
    public enum EndOfPathInstruction
    {
        Stop
    }

    public class PathCreator : MonoBehaviour
    {
        public VertexPath path;
        public event System.Action pathUpdated;
    }

    public class VertexPath
    {
        readonly Vector3[] points;
        readonly float[] distances;

        public VertexPath(params Vector3[] points)
        {
            this.points = points;
            distances = new float[points.Length];
            for (int i = 1; i < points.Length; i++)
            {
                distances[i] = distances[i - 1] + (points[i] - points[i - 1]).magnitude;
            }
        }

        public float length => distances[distances.Length - 1];

        /// <summary>
        /// The segment that holds the distance, held within the path's ends, and how far along it.
        /// </summary>
        int Segment(float distance, out float t)
        {
            distance = System.Math.Clamp(distance, 0, length);
            int i = 0;
            while (i < points.Length - 2 && distances[i + 1] < distance)
            {
                i++;
            }
            t = (distance - distances[i]) / (distances[i + 1] - distances[i]);
            return i;
        }

        public Vector3 GetPointAtDistance(float distance, EndOfPathInstruction end)
        {
            int i = Segment(distance, out float t);
            return Vector3.Lerp(points[i], points[i + 1], t);
        }

        public Quaternion GetRotationAtDistance(float distance, EndOfPathInstruction end)
        {
            int i = Segment(distance, out float t);
            return Quaternion.LookRotation(points[i + 1] - points[i]);
        }

        public float GetClosestDistanceAlongPath(Vector3 point)
        {
            float best = 0, bestGap = float.MaxValue;
            for (int i = 0; i < points.Length - 1; i++)
            {
                Vector3 segment = points[i + 1] - points[i];
                float along = System.Math.Clamp(Dot(point - points[i], segment) / Dot(segment, segment), 0, 1);
                float gap = (points[i] + segment * along - point).magnitude;
                if (gap < bestGap)
                {
                    bestGap = gap;
                    best = distances[i] + along * segment.magnitude;
                }
            }
            return best;
        }

        static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    }
}
