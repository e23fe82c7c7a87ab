/*
 * Copies calculation settings from a classic stability data source, identified by an integer
 * handle, into a StabilityModel. GetCalculation first fills nine classic records through
 * GetClassicMStab calls, each passed by ref and starting from null, and only then assigns to the
 * model. Because every read comes before the first assignment, a read that throws leaves the model
 * unchanged. Most values are copied or cast one to one, while the default shear strength model and
 * the requested slice count are picked case by case. A CalculationException ends the method
 * without being rethrown.
 */
using Quarovan.Stability;

#pragma warning disable 169

namespace Quarovan.MStab.IO.Classic
{
    internal class Calculation
    {
        public void GetCalculation(int handle, StabilityModel stabilityModel)
        {
            try
            {
                // Each record starts as null and is filled by the call that takes it by ref, so
                // every later use depends on that call having assigned it.
                ClassicMStabFunctionDefinitions.MStabRequestedCircleSlices mStabRequestedCircles = null;
                GetClassicMStab.GetClassicRequestedCircleSlices(handle, ref mStabRequestedCircles);

                ClassicMStabFunctionDefinitions.MStabRequestedLiftSlices mStabRequestedLift = null;
                GetClassicMStab.GetClassicRequestedLiftSlices(handle, ref mStabRequestedLift);

                ClassicMStabFunctionDefinitions.MStabRequestedSpencerSlices mStabRequestedSpencer = null;
                GetClassicMStab.GetClassicRequestedSpencerSlices(handle, ref mStabRequestedSpencer);

                ClassicMStabFunctionDefinitions.MStabMinimalRequiredCircleDepth mStabMinimalRequiredCircleDepth = null;
                GetClassicMStab.GetClassicMinimumRequiredCircleDepth(handle, ref mStabMinimalRequiredCircleDepth);

                ClassicMStabFunctionDefinitions.MStabStartValueSafetyFactor mStabStartValueSafetyFactor = null;
                GetClassicMStab.GetClassicStartSafetyFactor(handle, ref mStabStartValueSafetyFactor);

                ClassicMStabFunctionDefinitions.MStabNewZonePlotData mStabNewZonePlotData = null;
                GetClassicMStab.GetClassicPlotData(handle, ref mStabNewZonePlotData);

                ClassicMStabFunctionDefinitions.MStabModel mStabModel = null;
                GetClassicMStab.GetClassicModel(handle, ref mStabModel);

                ClassicMStabFunctionDefinitions.MStabCalculationOptions mStabCalculationOptions = null;
                GetClassicMStab.GetClassicCalculationOptions(handle, ref mStabCalculationOptions);

                ClassicMStabFunctionDefinitions.MStabGeneticAlgorithmOptions mStabGeneticAlgorithmOptions = null;
                GetClassicMStab.GetClassicGeneticAlgorithmOptions(handle, ref mStabGeneticAlgorithmOptions);

                // Stability model settings
                stabilityModel.ModelOption = (Geotechnics.Soils.ModelOptions) mStabModel.calcType;

                // Only the codes 1 to 6 are mapped. Any other value, including 0, leaves
                // DefaultShearStrengthModel at whatever the model already held. For example, code
                // 3 gives FixedPhiCPhi.
                switch (mStabModel.defaulStrength)
                {
                    case 1:
                        {
                            stabilityModel.DefaultShearStrengthModel = Geotechnics.Soils.ShearStrengthModel.SHANSEP;
                            break;
                        }
                    case 2:
                        {
                            stabilityModel.DefaultShearStrengthModel = Geotechnics.Soils.ShearStrengthModel.Constant;
                            break;
                        }
                    case 3:
                        {
                            stabilityModel.DefaultShearStrengthModel = Geotechnics.Soils.ShearStrengthModel.FixedPhiCPhi;
                            break;
                        }
                    case 4:
                        {
                            stabilityModel.DefaultShearStrengthModel = Geotechnics.Soils.ShearStrengthModel.FixedPhiC;
                            break;
                        }
                    case 5:
                        {
                            stabilityModel.DefaultShearStrengthModel = Geotechnics.Soils.ShearStrengthModel.Undrained;
                            break;
                        }
                    case 6:
                        {
                            stabilityModel.DefaultShearStrengthModel = Geotechnics.Soils.ShearStrengthModel.UserDefined;
                            break;
                        }
                }

                // These four flags are copied straight from the classic model record with no
                // conversion.
                stabilityModel.HasZonePlot = mStabModel.zonePlot;
                stabilityModel.HasNails = mStabModel.nails;
                stabilityModel.IsReliability = mStabModel.probabilistic;
                stabilityModel.HasGeotextile = mStabModel.geoTextile;

                // Only the code 2 selects Probabilistic, and every other code falls back to
                // SafetyFactor. So 1 gives SafetyFactor and 2 gives Probabilistic.
                stabilityModel.DefaultInputModeAnalysisOption = mStabModel.defaultInputValues == 2 ? Geotechnics.Soils.ReliabilityAnalysisOption.Probabilistic : Geotechnics.Soils.ReliabilityAnalysisOption.SafetyFactor;
                // True selects Metric and false selects Imperial.
                stabilityModel.Measurement = mStabModel.globalMeasurements ? Geotechnics.Measurement.Metric : Geotechnics.Measurement.Imperial;

                // The slice count comes from the record that matches the method. Bishop and both
                // Fellennius variants use the circle record, Spencer uses the Spencer record, and
                // every other option, including any unlisted cast value, uses the lift record. For
                // example, calcType mapped to Spencer takes striveSpencer.
                if (stabilityModel.ModelOption == Geotechnics.Soils.ModelOptions.Bishop || stabilityModel.ModelOption == Geotechnics.Soils.ModelOptions.FellenniusBishop || stabilityModel.ModelOption == Geotechnics.Soils.ModelOptions.Fellennius)
                    stabilityModel.RequestedNumberOfSlices = mStabRequestedCircles.StriveCircle;
                else if (stabilityModel.ModelOption == Geotechnics.Soils.ModelOptions.Spencer)
                    stabilityModel.RequestedNumberOfSlices = mStabRequestedSpencer.striveSpencer;
                else
                    stabilityModel.RequestedNumberOfSlices = mStabRequestedLift.striveLift;

                stabilityModel.MoveGrid = mStabCalculationOptions.moveCalcGridOn;
                // Both enum values are cast directly from the stored integers, so their numbering
                // must match the classic codes. An unknown number becomes an unnamed enum value
                // without any error.
                stabilityModel.SearchAlgorithm = (SearchAlgorithm) mStabCalculationOptions.searchAlgorithm;
                stabilityModel.ProbabilisticCalculationType = (ProbabilisticCalculationType) mStabCalculationOptions.probCalculationType;
                // The minimal required circle depth becomes the minimum slip plane depth
                // constraint.
                stabilityModel.SlipPlaneConstraints.SlipPlaneMinDepth = mStabMinimalRequiredCircleDepth.minimalRequiredDepth;
                stabilityModel.StartValueSafetyFactor = mStabStartValueSafetyFactor.startValueSafetyFactor;
                stabilityModel.ZoneAreas.RemoldingFactor = mStabNewZonePlotData.remoldingFactor;
                stabilityModel.ZoneAreas.SchematizationFactor = mStabNewZonePlotData.schematizationFactor;
                // End section friction is always switched off here, whatever the source holds.
                stabilityModel.IsEndSectionFrictionUsed = false;
                // The genetic algorithm settings are copied field by field from the options
                // record.
                stabilityModel.GeneticAlgorithmOptions.PopulationCount = mStabGeneticAlgorithmOptions.populationCount;
                stabilityModel.GeneticAlgorithmOptions.EliteCount = mStabGeneticAlgorithmOptions.eliteCount;
                stabilityModel.GeneticAlgorithmOptions.GenerationCount = mStabGeneticAlgorithmOptions.generationCount;
                stabilityModel.GeneticAlgorithmOptions.CrossOverScatterFraction = mStabGeneticAlgorithmOptions.crossOverScatterFraction;
                stabilityModel.GeneticAlgorithmOptions.CrossOverSinglePointFraction = mStabGeneticAlgorithmOptions.crossOverSinglePointFraction;
                stabilityModel.GeneticAlgorithmOptions.CrossOverDoublePointFraction = mStabGeneticAlgorithmOptions.crossOverDoublePointFraction;
                stabilityModel.GeneticAlgorithmOptions.MutationJumpFraction = mStabGeneticAlgorithmOptions.mutationJumpFraction;
                stabilityModel.GeneticAlgorithmOptions.MutationCreepFraction = mStabGeneticAlgorithmOptions.mutationCreepFraction;
                stabilityModel.GeneticAlgorithmOptions.MutationInverseFraction = mStabGeneticAlgorithmOptions.mutationInverseFraction;
                stabilityModel.GeneticAlgorithmOptions.MutationRate = mStabGeneticAlgorithmOptions.mutationRate;
                stabilityModel.GeneticAlgorithmOptions.MutationCreepReduction = mStabGeneticAlgorithmOptions.mutationCreepReduction;
                // The seed is fixed at 1 rather than read from the source, so repeated imports
                // give the same seed.
                stabilityModel.GeneticAlgorithmOptions.Seed = 1;
            }
            catch (CalculationException)
            {
            }
        }
    }
}
