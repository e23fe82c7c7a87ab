/*
 * Copies consolidation degrees and model-factor settings, read through a native classic MStab
 * handle, into a StabilityModel. GetSoilModel checks its input, stores the model in a field that
 * both helpers read, then runs the consolidation step before the model-factor step. A surface
 * dictionary maps the model's geometry surfaces to the layer indices used in the native data.
 */
using System.Collections.Generic;
using System;
using Quarovan.Geotechnics.Soils;
using Quarovan.Geotechnics.Consolidation;
using Quarovan.Stability;
using Quarovan.Geometry;

namespace Quarovan.MStab.IO.Classic
{

    class SoilModelInfo
    {
        /// <summary>
        /// Set by GetSoilModel before either helper runs, and read by both helpers.
        /// </summary>
        private StabilityModel mStabProject = null;  // Pointer to the mstabproject              

        public void GetSoilModel(int handle, StabilityModel stabilityModel, Dictionary<GeometrySurface, int> aSurfaceDictionary)
        {
            if (stabilityModel == null)
            {
                throw new SoilDataException("StabilityModel object not instantiated!");
            }
            else if (stabilityModel.SoilModel == null)
            {
                throw new SoilDataException("Soilmodel object not instantiated!");
            }
            else
            {
                // Must be assigned before the helpers run, since both reach the model only through
                // this field. A SoilDataException from the consolidation step skips the
                // model-factor step and is not rethrown, which leaves the model partly updated.
                mStabProject = stabilityModel;
                try
                {
                    GetConsolidationDegree(handle, aSurfaceDictionary);
                    GetModelFactor(handle);
                }
                catch (SoilDataException) { };
            }
        }

        private void GetConsolidationDegree(int handle, Dictionary<GeometrySurface, int> aSurfaceDictionary)
        {
            try
            {
                ClassicMStabFunctionDefinitions.MStabConsolidationDegree mStabConsolidationDegree = null;
                GetClassicMStab.GetClassicConsolidationDegree(handle, ref mStabConsolidationDegree);
                // The native capillary flag decides whether under- or over-pressure above the
                // phreatic line is used.
                mStabProject.ConsolidationMatrix.UseUnderOverPressureabovephreaticLine = mStabConsolidationDegree.capillair;

                // Visits every ordered pair of surfaces that are present in the dictionary, and
                // leaves surfaces missing from it unchanged. Lookups use Geometry.Surfaces but the
                // matrix uses SoilProfile.Surfaces, so both lists must share one order.
                for (int surfaceCount = mStabProject.Geometry.Surfaces.Count, i = 0; i < surfaceCount; i++)
                {
                    int aSurfaceIndexI = 0;
                    if (aSurfaceDictionary.TryGetValue(mStabProject.Geometry.Surfaces[i], out aSurfaceIndexI))
                    {
                        int aSurfaceIndexJ = 0;
                        for (int j = 0; j < surfaceCount; j++)
                        {
                            if (aSurfaceDictionary.TryGetValue(mStabProject.Geometry.Surfaces[j], out aSurfaceIndexJ))
                            {
                                ConsolidationValue aConsolidationValue = mStabProject.ConsolidationMatrix.GetConsolidationValue(mStabProject.SoilProfile.Surfaces[j], mStabProject.SoilProfile.Surfaces[i]);
                                // A native value of -1.0 keeps the existing matrix value. For
                                // example, if surface i maps to 2 and surface j maps to 0, then
                                // consolidationLayer[2].loadDocLayer[0] = 50 sets the value for
                                // the pair (profile surface j, profile surface i) to 50.
                                if (mStabConsolidationDegree.consolidationLayer[aSurfaceIndexI].loadDocLayer[aSurfaceIndexJ] != -1.0)
                                {
                                    aConsolidationValue.Value = mStabConsolidationDegree.consolidationLayer[aSurfaceIndexI].loadDocLayer[aSurfaceIndexJ];
                                }
                            }
                        }

                    }
                }
            }
            catch (SoilModelException) { };
        }

        private void GetModelFactor(int handle)
        {
            ClassicMStabFunctionDefinitions.MStabModelFactor classicModelFactor = null;
            GetClassicMStab.GetClassicModelFactor(handle, ref classicModelFactor);

            // Each setting is copied one to one from the native struct. Its latStressRatioLength
            // field supplies LatStressRatio.
            mStabProject.SoilModel.ModelFactor.IsEndSecionUsed = classicModelFactor.isEndSectionUsed;
            mStabProject.SoilModel.ModelFactor.LatStressRatio = classicModelFactor.latStressRatioLength;
            mStabProject.SoilModel.ModelFactor.LimitValue = classicModelFactor.limitValue;
            mStabProject.SoilModel.ModelFactor.SectionalLength = classicModelFactor.sectionLength;
            mStabProject.SoilModel.ModelFactor.StandardDeviation = classicModelFactor.standardDeviation;
            mStabProject.SoilModel.ModelFactor.VarEdgeContribution = classicModelFactor.varEdgeContribution;
        }
    }
}
