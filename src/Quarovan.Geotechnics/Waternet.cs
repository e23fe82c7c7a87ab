using System.Collections.Generic;
using System.Linq;
using Quarovan.Geometry;

namespace Quarovan.Geotechnics
{
    /// <summary>
    /// One water pressure schematisation: a phreatic line, head lines and the waternet lines
    /// that take their head from them.
    /// </summary>
    public class Waternet
    {
        public string Name { get; set; }
        public double UnitWeight { get; set; }
        public bool IsCurrentWaternet { get; set; }
        public double ExternalWaterLevel { get; set; }
        public PhreaticLine PhreaticLine { get; set; }
        public List<HeadLine> HeadLineList { get; } = new List<HeadLine>();
        public List<WaternetLine> WaternetLineList { get; } = new List<WaternetLine>();
    }

    public class PhreaticLine : GeometryPointString
    {
    }

    public class HeadLine : GeometryPointString
    {
    }

    /// <summary>
    /// A line along which the head of its head line (phreatic or head line) acts.
    /// </summary>
    public class WaternetLine : GeometryPointString
    {
        public GeometryPointString HeadLine { get; set; }

        public double GetMeanZ()
        {
            return Points.Average(point => point.Z);
        }

        /// <summary>
        /// The points of this line that lie on the other line, in order.
        /// </summary>
        public List<GeometryPoint> GetCommonPart(GeometryPointString line)
        {
            return Points.FindAll(point => Enumerable.Range(0, line.Points.Count - 1).Any(i =>
                new GeometryCurve(line.Points[i], line.Points[i + 1]).ContainsPoint(point.GetPoint3D(), 1.0e-6)));
        }

        /// <summary>
        /// A new list of the points with fromX &lt;= X &lt;= toX, in order.
        /// </summary>
        public List<GeometryPoint> GetRange(double fromX, double toX)
        {
            return Points.FindAll(point => point.X >= fromX && point.X <= toX);
        }
    }
}
