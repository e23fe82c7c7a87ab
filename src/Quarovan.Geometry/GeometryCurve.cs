using System;

namespace Quarovan.Geometry
{
    /// <summary>
    /// A straight curve from its head point to its end point.
    /// </summary>
    public class GeometryCurve
    {
        public GeometryCurve()
        {
        }

        public GeometryCurve(GeometryPoint headPoint, GeometryPoint endPoint)
        {
            HeadPoint = headPoint;
            EndPoint = endPoint;
        }

        public string Name { get; set; }
        public GeometryPoint HeadPoint { get; set; }
        public GeometryPoint EndPoint { get; set; }

        /// <summary>
        /// True when the two curves share an end point.
        /// </summary>
        public bool AreConnected(GeometryCurve curve)
        {
            return HeadPoint == curve.HeadPoint || HeadPoint == curve.EndPoint ||
                   EndPoint == curve.HeadPoint || EndPoint == curve.EndPoint;
        }

        /// <summary>
        /// True when the point lies on the segment, within the tolerance.
        /// </summary>
        public bool ContainsPoint(Point3D point, double tolerance)
        {
            double dx = EndPoint.X - HeadPoint.X, dy = EndPoint.Y - HeadPoint.Y, dz = EndPoint.Z - HeadPoint.Z;
            double lengthSquared = dx * dx + dy * dy + dz * dz;
            double t = 0.0;
            if (lengthSquared > 0.0)
            {
                t = ((point.X - HeadPoint.X) * dx + (point.Y - HeadPoint.Y) * dy + (point.Z - HeadPoint.Z) * dz) / lengthSquared;
                t = Math.Max(0.0, Math.Min(1.0, t));
            }
            double ex = HeadPoint.X + t * dx - point.X, ey = HeadPoint.Y + t * dy - point.Y, ez = HeadPoint.Z + t * dz - point.Z;
            return Math.Sqrt(ex * ex + ey * ey + ez * ez) <= tolerance;
        }
    }
}
