using System;
using System.Collections.Generic;

namespace Quarovan.Geometry
{
    /// <summary>
    /// The points, curves, loops and surfaces of a cross-section and its limits.
    /// </summary>
    public class GeometryData
    {
        public double Left { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public List<GeometryPoint> Points { get; } = new List<GeometryPoint>();
        public List<GeometryCurve> Curves { get; } = new List<GeometryCurve>();
        public List<GeometryLoop> Loops { get; } = new List<GeometryLoop>();
        public List<GeometrySurface> Surfaces { get; } = new List<GeometrySurface>();

        /// <summary>
        /// Adds a point, curve, loop or surface to the list of its kind.
        /// </summary>
        public void Create(object geometryObject)
        {
            switch (geometryObject)
            {
                case GeometryPoint point:
                    Points.Add(point);
                    break;
                case GeometryCurve curve:
                    Curves.Add(curve);
                    break;
                case GeometryLoop loop:
                    Loops.Add(loop);
                    break;
                case GeometrySurface surface:
                    Surfaces.Add(surface);
                    break;
                default:
                    throw new ArgumentException("Not a geometry object: " + geometryObject);
            }
        }

        /// <summary>
        /// Drops the curves that no loop holds.
        /// </summary>
        public void DeleteLooseCurves()
        {
            Curves.RemoveAll(curve => !Loops.Exists(loop => loop.CurveList.Contains(curve)));
        }

        /// <summary>
        /// Drops the points that no curve ends at.
        /// </summary>
        public void DeleteLoosePoints()
        {
            Points.RemoveAll(point => !Curves.Exists(curve => curve.HeadPoint == point || curve.EndPoint == point));
        }

        /// <summary>
        /// True when the segments a1-a2 and b1-b2 meet within both segments, ends included, in
        /// the X-Z plane; parallel segments give false. The meeting point's X and Z go into
        /// crossing.
        /// </summary>
        public static bool CheckIfIntersectStricktly(GeometryPoint a1, GeometryPoint a2, GeometryPoint b1, GeometryPoint b2,
            ref GeometryPoint crossing)
        {
            double ax = a2.X - a1.X, az = a2.Z - a1.Z;
            double bx = b2.X - b1.X, bz = b2.Z - b1.Z;
            double denominator = ax * bz - az * bx;
            if (Math.Abs(denominator) < 1.0e-12)
            {
                return false;
            }
            double cx = b1.X - a1.X, cz = b1.Z - a1.Z;
            double t = (cx * bz - cz * bx) / denominator;
            double u = (cx * az - cz * ax) / denominator;
            if (t < 0.0 || t > 1.0 || u < 0.0 || u > 1.0)
            {
                return false;
            }
            crossing.X = a1.X + t * ax;
            crossing.Z = a1.Z + t * az;
            return true;
        }
    }
}
