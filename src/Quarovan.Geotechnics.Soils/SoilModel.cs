using System;
using System.Collections.Generic;
using Quarovan.Geometry;

namespace Quarovan.Geotechnics.Soils
{
    /// <summary>
    /// The soils of a model, with the stress and bond-stress curves they use.
    /// </summary>
    public class SoilModel
    {
        public List<Soil> Soils { get; } = new List<Soil>();
        public List<StressCurve> StressCurves { get; } = new List<StressCurve>();
        public List<BondStressCurve> BondStressCurves { get; } = new List<BondStressCurve>();
        public Soil DefaultStabilitySoilMaterial { get; set; }
        public ModelFactor ModelFactor { get; } = new ModelFactor();

        /// <summary>
        /// Appends a soil, stress curve or bond-stress curve to its list.
        /// </summary>
        public void Create(object soilObject)
        {
            switch (soilObject)
            {
                case Soil soil:
                    Soils.Add(soil);
                    break;
                case StressCurve stressCurve:
                    StressCurves.Add(stressCurve);
                    break;
                case BondStressCurve bondStressCurve:
                    BondStressCurves.Add(bondStressCurve);
                    break;
                default:
                    throw new ArgumentException("Not a soil object: " + soilObject);
            }
        }
    }

    public class ModelFactor
    {
        public double LimitValue { get; set; }
        public double StandardDeviation { get; set; }
        public double SectionalLength { get; set; }
        public bool IsEndSecionUsed { get; set; }
        public double LatStressRatio { get; set; }
        public double VarEdgeContribution { get; set; }
    }

    /// <summary>
    /// A soil layer: the soil on a geometry surface.
    /// </summary>
    public class SoilLayer2D
    {
        public Soil Soil { get; set; }
        public GeometrySurface GeometrySurface { get; set; }
    }

    /// <summary>
    /// The soil layers of a cross-section, in the order of the geometry surfaces.
    /// </summary>
    public class SoilProfile
    {
        public List<SoilLayer2D> Surfaces { get; } = new List<SoilLayer2D>();
    }
}
