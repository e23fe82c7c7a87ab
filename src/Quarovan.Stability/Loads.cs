/*
 * Load records of a stability model. LineLoad and UniformLoad inherit Name and Magnitude from
 * Load; Earthquake and TreeOnSlope stand alone. StabilityModel.Create adds line loads, uniform
 * loads and trees to their lists, but throws for a plain Load.
 */
namespace Quarovan.Stability
{
    public class Load
    {
        public string Name { get; set; }
        public double Magnitude { get; set; }
    }

    public class LineLoad : Load
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double Direction { get; set; }
        public double Distribution { get; set; }
    }

    public class UniformLoad : Load
    {
        /// <summary>
        /// This enum has no members, so LoadType stays at 0.
        /// </summary>
        public enum LoadTypeEnum
        {
        }

        public LoadTypeEnum LoadType { get; set; }
        public double XStart { get; set; }
        public double XEnd { get; set; }
        public double DistributionAngle { get; set; }
    }

    public class Earthquake
    {
        public double HorQuakeFact { get; set; }
        public double VerQuakeFact { get; set; }
        public double FreeWaterFact { get; set; }
    }

    public class TreeOnSlope
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double WindForce { get; set; }
        public double WidthOfRootZone { get; set; }
        public double AngleOfDistribution { get; set; }
    }
}
