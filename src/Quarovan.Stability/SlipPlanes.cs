/*
 * Slip-plane search definitions and zone data of a stability model. SlipCircle and
 * SlipPlaneUpliftVan combine grids and tangent lines that start as null until they are assigned.
 * SlipPlane and ReferenceLevelLine are point strings whose type alone lets StabilityModel.Create
 * pick their list. All values are stored as given.
 */
using Quarovan.Geometry;

namespace Quarovan.Stability
{
    /// <summary>
    /// This enum has no members, so ZoneAreas.Calculationside stays at 0.
    /// </summary>
    public enum StabilityCalculationSide
    {
    }

    /// <summary>
    /// An unset value, such as ZoneAreas.StandardOvertopping, is Standard.
    /// </summary>
    public enum ZoneOvertoppingType
    {
        Standard,
        NoOvertopping
    }

    /// <summary>
    /// Bounds and counts are kept as given, with no check that left is below right, that bottom is
    /// below top or that the counts are positive.
    /// </summary>
    public class SlipCircleGrid
    {
        public string Name { get; set; }
        public double GridXLeft { get; set; }
        public double GridXRight { get; set; }
        public int GridXNumber { get; set; }
        public double GridZBottom { get; set; }
        public double GridZTop { get; set; }
        public int GridZNumber { get; set; }
    }

    public class SlipCircleTangentLine
    {
        public string Name { get; set; }
        public int TangentLineNumber { get; set; }
        public double TangentLineZTop { get; set; }
        public double TangentLineZBottom { get; set; }
        public bool AutomaticAtBoundaries { get; set; }
    }

    /// <summary>
    /// Every SlipCircle has one of these, because its property is get-only; UseFixedPoint starts as
    /// false.
    /// </summary>
    public class SlipCircleFixedPoint
    {
        public bool UseFixedPoint { get; set; }
        public double XFixed { get; set; }
        public double ZFixed { get; set; }
    }

    /// <summary>
    /// The search definition of slip circles: a grid of centres, tangent lines and an optional
    /// fixed point.
    /// </summary>
    public class SlipCircle
    {
        public string Name { get; set; }
        /// <summary>
        /// The fixed point always exists, whereas the grid and the tangent line below stay null
        /// until they are assigned.
        /// </summary>
        public SlipCircleFixedPoint SlipCircleFixedPoint { get; } = new SlipCircleFixedPoint();
        public SlipCircleGrid SlipCircleGrid { get; set; }
        public SlipCircleTangentLine SlipCircleTangentLine { get; set; }
    }

    /// <summary>
    /// Holds two grids, left and right, plus one tangent line; all three start as null.
    /// </summary>
    public class SlipPlaneUpliftVan
    {
        public string Name { get; set; }
        public SlipCircleGrid SlipPlaneLeftGrid { get; set; }
        public SlipCircleGrid SlipPlaneRightGrid { get; set; }
        public SlipCircleTangentLine SlipPlaneTangentLine { get; set; }
    }

    /// <summary>
    /// Adds nothing to GeometryPointString; the type only lets StabilityModel.Create tell these
    /// lines apart from reference level lines.
    /// </summary>
    public class SlipPlane : GeometryPointString
    {
    }

    public class ReferenceLevelLine : GeometryPointString
    {
    }

    /// <summary>
    /// Each instance is one line, given as separate start and end coordinates rather than
    /// GeometryPoints.
    /// </summary>
    public class ForbiddenLines
    {
        public string Name { get; set; }
        public double StartX { get; set; }
        public double StartZ { get; set; }
        public double EndX { get; set; }
        public double EndZ { get; set; }
    }

    /// <summary>
    /// StabilityModel keeps a single instance of this, and each call to Create with a new one
    /// replaces the last.
    /// </summary>
    public class HorizontalBalance
    {
        public string Name { get; set; }
        public double XLeft { get; set; }
        public double XRight { get; set; }
        public double ZTop { get; set; }
        public double ZBottom { get; set; }
        public int NZInterval { get; set; }
    }

    /// <summary>
    /// The zone plot data: safety zones, road and rest profile settings.
    /// </summary>
    public class ZoneAreas
    {
        public double DikeTableHeight { get; set; }
        public double SafetyZone1a { get; set; }
        public double SafetyZone1b { get; set; }
        public double SafetyZone2a { get; set; }
        public double SafetyZone2b { get; set; }
        public double SafetyZone3a { get; set; }
        public double SafetyZone3b { get; set; }
        /// <summary>
        /// The enum has no members, so this stays at 0.
        /// </summary>
        public StabilityCalculationSide Calculationside { get; set; }
        public double LeftSideMinimalRoad { get; set; }
        public double RightSideMinimalRoad { get; set; }
        public double RestProfileStartX { get; set; }
        public double DesignLevelInfluenceX { get; set; }
        public double DesignLevelInfluenceY { get; set; }
        public ZoneOvertoppingType StandardOvertopping { get; set; }
        public double RemoldingFactor { get; set; }
        public double SchematizationFactor { get; set; }
    }
}
