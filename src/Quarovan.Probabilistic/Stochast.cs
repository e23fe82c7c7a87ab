/*
 * Data types for stochastic variables: a distribution type and its describing numbers, plus a set
 * of default stochasts. These types store values only; they compute nothing.
 */
namespace Quarovan.Probabilistic
{
    /// <summary>
    /// An unset DistributionType has the value 0, which is ldNormal.
    /// </summary>
    public enum DistributionType
    {
        ldNormal,
        ldLogNormal,
        ldLogNormalt,
        ldLogNormalC,
        ldStudent
    }

    /// <summary>
    /// A stochastic variable: its distribution and the numbers that describe it.
    /// </summary>
    public class Stochast
    {
        public DistributionType DistributionType { get; set; }
        public double Mean { get; set; }
        public double Deviation { get; set; }
        public double Variation { get; set; }
        public double Shift { get; set; }
        public double DesignFactor { get; set; }
        public double DesignDeviation { get; set; }
    }

    /// <summary>
    /// The default stochasts of soil parameters and model factors.
    /// </summary>
    public class ProbabilisticDefaults
    {
        /// <summary>
        /// Each default is a separate Stochast created with its ProbabilisticDefaults and cannot be
        /// replaced. StabilityModel.ProbabilisticDefaults is settable, however, so a whole set of
        /// defaults can be swapped at once.
        /// </summary>
        public Stochast CohesionStochast { get; } = new Stochast();
        public Stochast CompressionStochast { get; } = new Stochast();
        public Stochast ConsolidationStochast { get; } = new Stochast();
        public Stochast CuStochast { get; } = new Stochast();
        public Stochast HydraulicPressureStochast { get; } = new Stochast();
        public Stochast FrictionAngleStochast { get; } = new Stochast();
        public Stochast POPStochast { get; } = new Stochast();
        public Stochast RatioCuPcStochast { get; } = new Stochast();
        public Stochast StressTableStochast { get; } = new Stochast();
        public Stochast LimitValueBishopStochast { get; } = new Stochast();
        public Stochast LimitValueVanStochast { get; } = new Stochast();
    }
}
