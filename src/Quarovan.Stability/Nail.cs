/*
 * Settings of one soil nail. Its two stress curves are get-only and are created with the nail, so
 * each nail owns its own tables. Rows are added through ShearStressCurve.AddShearStress.
 * StabilityModel keeps a DefaultNail separate from its list of nails.
 */
using Quarovan.Geotechnics.Soils;

namespace Quarovan.Stability
{
    /// <summary>
    /// A soil nail with its lateral and shear stress curves.
    /// </summary>
    public class Nail
    {
        public string Name { get; set; }
        public bool UseDefault { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double Direction { get; set; }
        public double CriticalAngle { get; set; }
        public double HorizontalSpacing { get; set; }
        public double Length { get; set; }
        public double DiameterNail { get; set; }
        public double DiameterGrout { get; set; }
        public double YieldForce { get; set; }
        public double PlasticMoment { get; set; }
        public double BendingStiffness { get; set; }
        public double MaxMom { get; set; }
        public double EI { get; set; }
        public double MaxPullForce { get; set; }
        public bool UseFacing { get; set; }
        public bool UseLateralStress { get; set; }
        public bool UseShearStress { get; set; }
        /// <summary>
        /// Both curves share the ShearStressCurve type. Only the property a row is added to decides
        /// whether it is a shear or a lateral row.
        /// </summary>
        public ShearStressCurve ShearStressCurve { get; } = new ShearStressCurve();
        public ShearStressCurve LateralStressCurve { get; } = new ShearStressCurve();
    }
}
