/*
 * Data classes for the rows of stress curves: measured sigma-tau rows, bond stresses and shear
 * stresses. Each curve owns the list of its rows.
 */
using System.Collections.Generic;

namespace Quarovan.Geotechnics.Soils
{
    public class SigmaTau
    {
        public double Sigma { get; set; }
        public double Tau { get; set; }
        public double TauCharacteristic { get; set; }
        public double TauMean { get; set; }
    }

    /// <summary>
    /// A sigma-tau curve of measured shear strengths.
    /// </summary>
    public class StressCurve
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int NumberOfTest { get; set; }
        public List<SigmaTau> SigmaTaus { get; } = new List<SigmaTau>();
    }

    public class BondStress
    {
        public double Sigma { get; set; }
        public double Tau { get; set; }
    }

    public class BondStressCurve
    {
        public string Name { get; set; }
        public List<BondStress> BondStresses { get; } = new List<BondStress>();

        /// <summary>
        /// List.Insert shifts later rows up by one. An index equal to the count appends the row; an
        /// index below 0 or above the count throws ArgumentOutOfRangeException.
        /// </summary>
        public void AddBondStress(BondStress bondStress, int index)
        {
            BondStresses.Insert(index, bondStress);
        }
    }

    /// <summary>
    /// Sigma and Tau can be set only through the constructor, so a row never changes after it is
    /// made.
    /// </summary>
    public class ShearStress
    {
        public ShearStress(double sigma, double tau)
        {
            Sigma = sigma;
            Tau = tau;
        }

        public double Sigma { get; }
        public double Tau { get; }
    }

    public class ShearStressCurve
    {
        public List<ShearStress> ShearStresses { get; } = new List<ShearStress>();

        /// <summary>
        /// Rows are appended in call order, with no sorting and no check for duplicates.
        /// </summary>
        public void AddShearStress(ShearStress shearStress)
        {
            ShearStresses.Add(shearStress);
        }
    }
}
