/*
 * Enumerations of soil strength settings, and the Soil class that holds one material's parameters
 * and their stochasts. None of it has behaviour: other code only reads and writes the values. Each
 * Soil creates its own Stochast for every parameter when it is built and never replaces it.
 * StressTable and BondStressTable are plain references that start as null.
 */
using System.Drawing;
using Quarovan.Probabilistic;

namespace Quarovan.Geotechnics.Soils
{
    /// <summary>
    /// With no explicit values, the members count from 0 in the order written, so an unset
    /// ShearStrengthModel is ConstantShearStrength. Inserting or reordering members changes the
    /// number behind every later member.
    /// </summary>
    public enum ShearStrengthModel
    {
        ConstantShearStrength,
        MohrCoulomb,
        MohrCoulombWithTensionCutOff,
        TensionMohrCoulomb,
        CPhiReduction,
        MohrCoulombCPhiReduction,
        SHANSEP,
        Constant,
        FixedPhiCPhi,
        FixedPhiC,
        Undrained,
        UserDefined
    }

    /// <summary>
    /// An unset option has the value 0, which is Probabilistic.
    /// </summary>
    public enum ReliabilityAnalysisOption
    {
        Probabilistic,
        ProbabilisticAndCharacteristic,
        SafetyFactor
    }

    /// <summary>
    /// An unset SoilType has the value 0, which is SandLimestoneOrRubble.
    /// </summary>
    public enum SoilType
    {
        SandLimestoneOrRubble,
        Clay,
        Peat,
        Loam,
        ClayWithSmallSand
    }

    /// <summary>
    /// An unset ModelOptions value, such as StabilityModel.ModelOption, is Bishop.
    /// </summary>
    public enum ModelOptions
    {
        Bishop,
        FellenniusBishop,
        Fellennius,
        Spencer
    }

    /// <summary>
    /// A soil material with its strength parameters and their stochasts.
    /// </summary>
    public class Soil
    {
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Color is a System.Drawing struct; until it is set, it holds the default value, which
        /// equals Color.Empty.
        /// </summary>
        public Color Color { get; set; }
        public SoilType SoilType { get; set; }
        public int SoilGroup { get; set; }
        public double AbovePhreaticLevel { get; set; }
        public double BelowPhreaticLevel { get; set; }
        public bool UseDefaultShearStrengthModel { get; set; }
        public bool UseDefaultShearStrengthInput { get; set; }
        public bool UseDefaultProbabilisticValues { get; set; }
        public ShearStrengthModel ShearStrengthModel { get; set; }
        public ReliabilityAnalysisOption InputModeReliabilityAnalysisOption { get; set; }
        public double Cohesion { get; set; }
        public double FrictionAngle { get; set; }
        public double RatioCuPc { get; set; }
        public double RatioCuPcPassive { get; set; }
        public double RatioCuPcActive { get; set; }
        public double POP { get; set; }
        public double StrengthIncreaseExponent { get; set; }
        public double RRatio { get; set; }
        public double CuTop { get; set; }
        public double CuActiveTop { get; set; }
        public double CuPassiveTop { get; set; }
        public double CuBottom { get; set; }
        public double CuActiveBottom { get; set; }
        public double CuPassiveBottom { get; set; }
        public double CuGradient { get; set; }
        public double ExcessPorePressure { get; set; }
        public double PorePressureFactor { get; set; }
        public int RestSlope { get; set; }
        public double FormReferencePn { get; set; }
        public double BeddingAngle { get; set; }
        public double PermeabKx { get; set; }
        public double WhitesConstant { get; set; }
        /// <summary>
        /// Null until assigned; the soil holds a reference to the curve, not a copy of it.
        /// </summary>
        public StressCurve StressTable { get; set; }
        public BondStressCurve BondStressTable { get; set; }
        /// <summary>
        /// The stochast properties are get-only, so callers change a stochast's fields in place
        /// rather than assign a new Stochast. No two soils share one.
        /// </summary>
        public Stochast CohesionStochast { get; } = new Stochast();
        public Stochast FrictionAngleStochast { get; } = new Stochast();
        public Stochast CuStochast { get; } = new Stochast();
        public Stochast CuTopStochast { get; } = new Stochast();
        public Stochast CuGradientStochast { get; } = new Stochast();
        public Stochast PnStochast { get; } = new Stochast();
        public Stochast POPStochast { get; } = new Stochast();
        public Stochast RatioCuPcStochast { get; } = new Stochast();
        public Stochast RatioCuPcActiveStochast { get; } = new Stochast();
        public Stochast RatioCuPcPassiveStochast { get; } = new Stochast();
        public Stochast RRatioStochast { get; } = new Stochast();
        public Stochast StressTableStochast { get; } = new Stochast();
    }
}
