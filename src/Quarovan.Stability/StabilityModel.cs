/*
 * A slope stability model that gathers geometry, soils, water data, loads, nails, slip-plane
 * definitions and calculation settings. Most parts are get-only and created with the model, so a
 * new model has an empty instance of each, and callers fill them in place. Create puts loose model
 * objects where their type belongs. UpdateGeometryBounds derives the geometry limits from the
 * geometry points, so it should run after the points are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quarovan.Geometry;
using Quarovan.Geotechnics;
using Quarovan.Geotechnics.Consolidation;
using Quarovan.Geotechnics.Soils;
using Quarovan.Probabilistic;
using Quarovan.Standard.Project;

namespace Quarovan.Stability
{
    /// <summary>
    /// This enum and ProbabilisticCalculationType have no members, so properties of these types
    /// stay at 0.
    /// </summary>
    public enum SearchAlgorithm
    {
    }

    public enum ProbabilisticCalculationType
    {
    }

    /// <summary>
    /// An unset NailLateralStress is Limit.
    /// </summary>
    public enum NailLateralStress
    {
        Limit,
        Resultant,
        UserDefined
    }

    /// <summary>
    /// An unset NailShearStress is Limit.
    /// </summary>
    public enum NailShearStress
    {
        Limit,
        Combined,
        UserDefined
    }

    /// <summary>
    /// A slope stability model: its geometry, soils, water, loads, slip plane definitions and
    /// calculation settings. A new model holds an empty instance of every part.
    /// </summary>
    public class StabilityModel
    {
        /// <summary>
        /// Get-only parts are created per model and cannot be swapped out; only Earthquake and
        /// ProbabilisticDefaults are settable.
        /// </summary>
        public Project ProjectInfo { get; } = new Project();
        public SoilModel SoilModel { get; } = new SoilModel();
        public GeometryData Geometry { get; } = new GeometryData();
        public GeotechnicsData GeotechnicsData { get; } = new GeotechnicsData();
        public SoilProfile SoilProfile { get; } = new SoilProfile();
        public ConsolidationMatrix ConsolidationMatrix { get; } = new ConsolidationMatrix();
        public ConsolidationLoad ConsolidationLoad { get; } = new ConsolidationLoad();
        /// <summary>
        /// Settable, so it can be replaced or set to null after construction.
        /// </summary>
        public Earthquake Earthquake { get; set; } = new Earthquake();
        public Nail DefaultNail { get; } = new Nail();
        public List<Geotextile> Geotextiles { get; } = new List<Geotextile>();
        public List<LineLoad> LineLoads { get; } = new List<LineLoad>();
        public List<UniformLoad> UniformLoads { get; } = new List<UniformLoad>();
        public List<Nail> Nails { get; } = new List<Nail>();
        public List<TreeOnSlope> TreesOnSlope { get; } = new List<TreeOnSlope>();
        public List<SlipCircle> SlipCircles { get; } = new List<SlipCircle>();
        public List<SlipPlane> SlipPlanes { get; } = new List<SlipPlane>();
        public List<ForbiddenLines> ForbiddenLines { get; } = new List<ForbiddenLines>();
        public List<ReferenceLevelLine> ReferenceLevelLines { get; } = new List<ReferenceLevelLine>();
        /// <summary>
        /// These two start as null and are set only through Create, where a later object replaces
        /// an earlier one.
        /// </summary>
        public HorizontalBalance HorizontalBalance { get; private set; }
        public SlipPlaneUpliftVan SlipPlaneUpliftVan { get; private set; }
        public ZoneAreas ZoneAreas { get; } = new ZoneAreas();
        /// <summary>
        /// This property returns the same object as ZoneAreas, so a change made through either name
        /// shows in both.
        /// </summary>
        public ZoneAreas SafetyZoneAreas => ZoneAreas;
        public SlipPlaneConstraints SlipPlaneConstraints { get; } = new SlipPlaneConstraints();
        public GeneticAlgorithmOptions GeneticAlgorithmOptions { get; } = new GeneticAlgorithmOptions();
        public ProbabilisticDefaults ProbabilisticDefaults { get; set; } = new ProbabilisticDefaults();
        public NailLateralStress NailLateralStress { get; set; }
        public NailShearStress NailShearStress { get; set; }
        public int SlipInterval { get; set; }
        public int RequestedNumberOfSlices { get; set; }
        public ModelOptions ModelOption { get; set; }
        public ShearStrengthModel DefaultShearStrengthModel { get; set; }
        public ReliabilityAnalysisOption DefaultInputModeAnalysisOption { get; set; }
        public Measurement Measurement { get; set; }
        public bool HasZonePlot { get; set; }
        public bool HasNails { get; set; }
        public bool HasGeotextile { get; set; }
        public bool IsReliability { get; set; }
        public bool MoveGrid { get; set; }
        public SearchAlgorithm SearchAlgorithm { get; set; }
        public ProbabilisticCalculationType ProbabilisticCalculationType { get; set; }
        public double StartValueSafetyFactor { get; set; }
        public bool IsEndSectionFrictionUsed { get; set; }

        /// <summary>
        /// Puts each object where the model keeps its kind.
        /// </summary>
        public void Create(object modelObject)
        {
            // No two cases overlap in type, so their order does not matter. A plain Load, a
            // GeometryPointString or a geometry, soil or water object matches none of them and
            // throws.
            switch (modelObject)
            {
                // Layers keep the order in which they are created.
                case SoilLayer2D soilLayer:
                    SoilProfile.Surfaces.Add(soilLayer);
                    break;
                case LineLoad lineLoad:
                    LineLoads.Add(lineLoad);
                    break;
                case UniformLoad uniformLoad:
                    UniformLoads.Add(uniformLoad);
                    break;
                case Nail nail:
                    Nails.Add(nail);
                    break;
                case TreeOnSlope tree:
                    TreesOnSlope.Add(tree);
                    break;
                case SlipCircle slipCircle:
                    SlipCircles.Add(slipCircle);
                    break;
                case SlipPlane slipPlane:
                    SlipPlanes.Add(slipPlane);
                    break;
                case ForbiddenLines forbiddenLine:
                    ForbiddenLines.Add(forbiddenLine);
                    break;
                case ReferenceLevelLine referenceLevelLine:
                    ReferenceLevelLines.Add(referenceLevelLine);
                    break;
                case HorizontalBalance horizontalBalance:
                    HorizontalBalance = horizontalBalance;
                    break;
                case SlipPlaneUpliftVan upliftVan:
                    SlipPlaneUpliftVan = upliftVan;
                    break;
                // A null argument matches no type pattern and also throws.
                default:
                    throw new ArgumentException("Not a stability model object: " + modelObject);
            }
        }

        /// <summary>
        /// Sets Left and Right to the smallest and largest X, and Bottom to the smallest Z, of
        /// the geometry points.
        /// </summary>
        public void UpdateGeometryBounds()
        {
            // Enumerable.Min and Max throw on an empty sequence, so the bounds are set only when
            // points exist; otherwise they keep their earlier values. For example, points at (X 0,
            // Z 0), (X 10, Z 2) and (X 4, Z -8) give Left 0, Right 10 and Bottom -8.
            if (Geometry.Points.Count > 0)
            {
                Geometry.Left = Geometry.Points.Min(point => point.X);
                Geometry.Right = Geometry.Points.Max(point => point.X);
                Geometry.Bottom = Geometry.Points.Min(point => point.Z);
            }
        }
    }

    public class SlipPlaneConstraints
    {
        public double SlipPlaneMinDepth { get; set; }
    }

    /// <summary>
    /// All settings are stored as given, with no check that the fractions add up to anything or
    /// that the counts are positive.
    /// </summary>
    public class GeneticAlgorithmOptions
    {
        public int PopulationCount { get; set; }
        public int EliteCount { get; set; }
        public int GenerationCount { get; set; }
        public double CrossOverScatterFraction { get; set; }
        public double CrossOverSinglePointFraction { get; set; }
        public double CrossOverDoublePointFraction { get; set; }
        public double MutationJumpFraction { get; set; }
        public double MutationCreepFraction { get; set; }
        public double MutationInverseFraction { get; set; }
        public double MutationRate { get; set; }
        public double MutationCreepReduction { get; set; }
        public int Seed { get; set; }
    }
}
