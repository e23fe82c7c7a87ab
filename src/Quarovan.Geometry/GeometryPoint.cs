namespace Quarovan.Geometry
{
    /// <summary>
    /// A point in space; Z is the vertical axis of a cross-section.
    /// </summary>
    public class Point3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    /// <summary>
    /// A named point of a geometry.
    /// </summary>
    public class GeometryPoint
    {
        public GeometryPoint()
        {
        }

        public GeometryPoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Copies the coordinates and the name of another point.
        /// </summary>
        public GeometryPoint(GeometryPoint point) : this(point.X, point.Y, point.Z)
        {
            Name = point.Name;
        }

        public string Name { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point3D GetPoint3D()
        {
            return new Point3D { X = X, Y = Y, Z = Z };
        }
    }
}
