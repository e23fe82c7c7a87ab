using System;
using System.Collections.Generic;

namespace Quarovan.Geometry
{
    /// <summary>
    /// A loop of curves, and the surface that an outer loop bounds.
    /// </summary>
    public class GeometryLoop
    {
        public string Name { get; set; }
        public List<GeometryCurve> CurveList { get; } = new List<GeometryCurve>();

        /// <summary>
        /// The end points of the curves in loop order, each once. The walk starts at the end of
        /// the first curve that the second curve does not touch.
        /// </summary>
        public List<GeometryPoint> Points
        {
            get
            {
                var points = new List<GeometryPoint>();
                for (int i = 0; i < CurveList.Count; i++)
                {
                    GeometryPoint first = CurveList[i].HeadPoint;
                    GeometryPoint second = CurveList[i].EndPoint;
                    bool turn = points.Count == 0
                        ? CurveList.Count > 1 && (first == CurveList[1].HeadPoint || first == CurveList[1].EndPoint)
                        : second == points[points.Count - 1];
                    if (turn)
                    {
                        first = CurveList[i].EndPoint;
                        second = CurveList[i].HeadPoint;
                    }
                    if (!points.Contains(first)) points.Add(first);
                    if (!points.Contains(second)) points.Add(second);
                }
                return points;
            }
        }

        /// <summary>
        /// True when the polygon through the points encloses an area.
        /// </summary>
        public bool HasArea()
        {
            List<GeometryPoint> points = Points;
            double area = 0.0;
            for (int i = 0; i < points.Count; i++)
            {
                GeometryPoint p1 = points[i];
                GeometryPoint p2 = points[(i + 1) % points.Count];
                area += p1.X * p2.Z - p2.X * p1.Z;
            }
            return Math.Abs(area) / 2.0 > 1.0e-9;
        }
    }

    public class GeometrySurface
    {
        public GeometryLoop OuterLoop { get; private set; }

        public void SetOuterLoop(GeometryLoop loop)
        {
            OuterLoop = loop;
        }
    }

    /// <summary>
    /// A named line through points, in order.
    /// </summary>
    public class GeometryPointString
    {
        public string Name { get; set; }
        public List<GeometryPoint> Points { get; } = new List<GeometryPoint>();
    }
}
