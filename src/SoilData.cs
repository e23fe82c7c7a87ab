/*
 * Builds the soil part of a StabilityModel from a classic stability input that is already open and
 * addressed by an integer handle. GetSoilData first stores the model in a field and calls
 * StressCurves, which reads the nail stress options, bond stress curves and sigma-tau curves into
 * the model's SoilModel. Only then does it read each named soil parameter by parameter, looking up
 * the soil's stress or bond stress table by name among those curves. GetProbabilisticDefaults
 * separately replaces the model's ProbabilisticDefaults with values read from the same handle.
 * Both use ConvertToDistributionType, which throws on codes it does not know.
 */
using System;
using System.Drawing;
using Quarovan.Geotechnics.Soils;
using Quarovan.MStab;
using Quarovan.Probabilistic;
using Quarovan.Stability;

namespace Quarovan.MStab.IO.Classic
{
    /// <summary>
    /// Raised by GetSoilData and StressCurves when the model or its SoilModel is missing. It has
    /// the four constructors of a standard exception, including the protected one used for
    /// deserialization.
    /// </summary>
    [Serializable]
    public class SoilDataException : Exception
    {
        public SoilDataException()
        {
        }

        public SoilDataException(string message)
            : base(message)
        {
        }

        public SoilDataException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Used only when a serialized exception is read back; it hands the stored data to
        /// Exception.
        /// </summary>
        protected SoilDataException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Calls on one instance share the mStabProject field, which GetSoilData sets before
    /// StressCurves reads it.
    /// </summary>
    internal class SoilData
    {
        /// <summary>
        /// Set by GetSoilData and read by StressCurves; it is null until the first GetSoilData
        /// call.
        /// </summary>
        private StabilityModel mStabProject;
        
        /// <summary>
        /// Reads every soil from the handle and adds it to stabilityModel.SoilModel, after first
        /// loading the stress and bond stress curves that soils refer to. The ref parameter is read
        /// but never reassigned, so the caller's reference is unchanged. Any exception raised while
        /// reading leaves the method, including SoilDataException from StressCurves and the
        /// conversion errors of the helper methods. Soils created before such a failure stay in the
        /// model.
        /// </summary>
        public void GetSoilData(int handle, ref StabilityModel stabilityModel)
        {
            // Both null checks come before the try block, so their SoilDataException reaches the
            // caller directly.
            if (stabilityModel == null)
                throw new SoilDataException("NewMStabProject not instantiated!");
            // Must be assigned before StressCurves runs below, because that method works on this
            // field rather than on the parameter.
            mStabProject = stabilityModel;
            
            if (stabilityModel.SoilModel == null)
                throw new SoilDataException("SoilModel not instantiated!");

            try
            {
                // Curves are loaded first because the stress table and bond stress table lookups
                // further down search the lists this call fills. A soil naming a curve that was
                // not loaded by then would not find it.
                StressCurves(handle);

                ClassicSoilFunctionDefinitions.SoilNameList lSoilNameList = null;
                // One scratch variable receives every parameter read. Each value is copied into
                // the soil before the next read overwrites it.
                double tempValue = -1;
                // The returned structure carries the soil names and their count. numberOfItems,
                // not the array length, bounds the loop below.
                GetClassicSoil.GetClassicSoilList(handle, ref lSoilNameList);

                // With numberOfItems 0 no soil is added, and the default material below is left
                // untouched.
                for (int arrayCounter = 0; arrayCounter < lSoilNameList.numberOfItems; arrayCounter++)
                {
                    // Names equal to "undetermined" in any letter case are skipped, so
                    // "Undetermined" and "UNDETERMINED" both get no Soil.
                    if (!lSoilNameList.soilName[arrayCounter].ToLower().Equals("undetermined"))
                    {
                        // A new Soil is made for each name. Any property not read below keeps the
                        // value the Soil constructor gives it.
                        var soil = new Soil();

                        // The soil name doubles as its description and is the key used for every
                        // parameter read below.
                        soil.Name = lSoilNameList.soilName[arrayCounter];
                        soil.Description = lSoilNameList.soilName[arrayCounter];

                        // above phreatic level
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilGamDry", ref tempValue);
                        // The value is stored as read, with no check of range or sign. The same
                        // holds for every parameter below that is not clamped with Math.Max.
                        soil.AbovePhreaticLevel = tempValue;

                        // below phreatic level
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilGamWet", ref tempValue);
                        soil.BelowPhreaticLevel = tempValue;

                        // Soil color
                        int color;
                        int Blue, Green, Red;
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilColor", ref tempValue);
                        // The double is truncated toward zero to get the packed integer. A
                        // COLORREF keeps red in bits 0–7, green in bits 8–15 and blue in bits
                        // 16–23.
                        color = (int) tempValue; // this is the COLORREF stored as an double
                        Red = color & 0x00FF0000;
                        Green = (color & 0x0000FF00);
                        Blue = (color & 0x000000FF);
                        Green = Green >> 8;
                        Red = Red >> 16;
                        // Color.FromArgb(int, int, int) takes red, green and blue in that order.
                        // So the low byte held in Blue becomes the red channel and the byte held
                        // in Red becomes blue, which follows COLORREF order. Example: 0x00336699
                        // gives Blue = 0x99, Green = 0x66 and Red = 0x33, and so a colour with
                        // R=0x99, G=0x66, B=0x33. After the masks and shifts each argument is at
                        // most 255, and alpha is 255.
                        soil.Color = Color.FromArgb(Blue, Green, Red);

                        // Shear strength type
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilMatStrengthType", ref tempValue);
                        // Only code 0 marks the default model. The cast below truncates rather
                        // than rounds, so 2.9 picks MohrCoulomb. Codes outside 0 to 6 match no
                        // case and leave ShearStrengthModel unassigned here.
                        soil.UseDefaultShearStrengthModel = 0 == tempValue;
                        switch ((int) tempValue)
                        {
                            case 0:
                                soil.UseDefaultShearStrengthInput = true;
                                break;
                            case 1:
                                soil.ShearStrengthModel = Geotechnics.Soils.ShearStrengthModel.ConstantShearStrength;
                                break;
                            case 2:
                                soil.ShearStrengthModel = Geotechnics.Soils.ShearStrengthModel.MohrCoulomb;
                                break;
                            case 3:
                                soil.ShearStrengthModel = Geotechnics.Soils.ShearStrengthModel.MohrCoulombWithTensionCutOff;
                                break;
                            case 4:
                                soil.ShearStrengthModel = Geotechnics.Soils.ShearStrengthModel.TensionMohrCoulomb;
                                break;
                            case 5:
                                soil.ShearStrengthModel = Geotechnics.Soils.ShearStrengthModel.CPhiReduction;
                                break;
                            case 6:
                                soil.ShearStrengthModel = Geotechnics.Soils.ShearStrengthModel.MohrCoulombCPhiReduction;
                                break;
                        }

                        // Probabilistic input values
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilProbInputValues", ref tempValue);
                        // Code 0 turns UseDefaultShearStrengthInput on. Code 1 selects
                        // Probabilistic and code 2 ProbabilisticAndCharacteristic; any other code
                        // leaves InputModeReliabilityAnalysisOption unassigned here.
                        soil.UseDefaultShearStrengthInput = 0 == tempValue;
                        switch ((int) tempValue)
                        {
                            case 1:
                                soil.InputModeReliabilityAnalysisOption = ReliabilityAnalysisOption.Probabilistic;
                                break;
                            case 2:
                                soil.InputModeReliabilityAnalysisOption =
                                    ReliabilityAnalysisOption.ProbabilisticAndCharacteristic;
                                break;
                        }

                        // Mohr Coulomb
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilCohesion", ref tempValue);
                        soil.Cohesion = tempValue;
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilPhi", ref tempValue);
                        soil.FrictionAngle = tempValue;

                        // ratio Cu/pc
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilRatioCuPc", ref tempValue);
                        // Values of zero or below are raised to 0.0001, so RatioCuPc is always
                        // positive: a stored 0 becomes 0.0001, while 0.25 passes through. The
                        // passive and active ratios read next are not clamped.
                        soil.RatioCuPc = Math.Max(tempValue, 0.0001);
	                    GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilRatioCuPcPassive", ref tempValue);
	                    soil.RatioCuPcPassive = tempValue;
	                    GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilRatioCuPcActive", ref tempValue);
	                    soil.RatioCuPcActive = tempValue;

                        // Pc
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilPOP", ref tempValue);
                        soil.POP = tempValue;
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilStrengthIncreaseExponent", ref tempValue);
                        soil.StrengthIncreaseExponent = tempValue;

                        // Cu-model
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilRRatio", ref tempValue);
                        soil.RRatio = tempValue;
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilCuTop", ref tempValue);
                        soil.CuTop = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilCuActiveTop", ref tempValue);
                        // The active and passive Cu values at top and bottom get the same 0.0001
                        // floor. CuTop, CuBottom and CuGradient are taken as read.
                        soil.CuActiveTop = Math.Max(tempValue, 0.0001);
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilCuPassiveTop", ref tempValue);
                        soil.CuPassiveTop = Math.Max(tempValue, 0.0001);

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilCuBottom", ref tempValue);
                        soil.CuBottom = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilCuActiveBottom", ref tempValue);
                        soil.CuActiveBottom = Math.Max(tempValue, 0.0001);
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilCuPassiveBottom", ref tempValue);
                        soil.CuPassiveBottom = Math.Max(tempValue, 0.0001);

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilCuGradient", ref tempValue);
                        soil.CuGradient = tempValue;
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilExcessPorePressure", ref tempValue);
                        soil.ExcessPorePressure = tempValue;
                        // Rest Slope
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilRestSlope", ref tempValue);

                        // The cast truncates toward zero before matching. Code 0 gives a rest
                        // slope of 2 and code 1 gives 4; every other code, such as 2 or -1, gives
                        // 0. A stored 0.7 also truncates to 0 and gives 2.
                        int intRestSlope = (int)tempValue;
                        switch (intRestSlope)
                        {
                            case 0:
                                soil.RestSlope = 2;
                                break;
                            case 1:
                                soil.RestSlope = 4;
                                break;
                            default:
                                soil.RestSlope = 0;
                                break;

                        }
                        // shear strength from external table
                        ClassicSoilFunctionDefinitions.SoilParamListString lParamStringList = null;
                        // Returns the soil's string parameters; only the two table names are used
                        // here.
                        GetClassicSoil.GetClassicSoilItemString(handle, lSoilNameList.soilName[arrayCounter],
                                                                ref lParamStringList);

                        // A stress table name takes precedence. The bond stress table is only
                        // looked up when the stress table name is empty, so a soil naming both
                        // gets just its stress table. Names are matched with string ==, which is
                        // exact and case-sensitive.
                        if (!lParamStringList.StressTableName.Equals(""))
                        {
                            soil.StressTable = stabilityModel.SoilModel.StressCurves.Find(
                                x => x.Name == lParamStringList.StressTableName);
                        }
                        else if (!lParamStringList.SoilBondStressTableName.Equals(""))
                        {
                            soil.BondStressTable =
                                stabilityModel.SoilModel.BondStressCurves.Find(
                                    x => x.Name == lParamStringList.SoilBondStressTableName);
                        }

                        // Standard deviations
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilStdCohesion", ref tempValue);
                        // Standard deviations are written into stochast objects the Soil already
                        // holds, so those objects must exist after construction. No mean is set on
                        // any of them in this method.
                        soil.CohesionStochast.Deviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilStdCu", ref tempValue);
                        soil.CuStochast.Deviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilStdCuGradient", ref tempValue);
                        soil.CuGradientStochast.Deviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilStdCuTop", ref tempValue);
                        soil.CuTopStochast.Deviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilStdPn", ref tempValue);
                        // PnStochast gets a deviation and a distribution type here, but no design
                        // deviation or design factor.
                        soil.PnStochast.Deviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilStdPhi", ref tempValue);
                        soil.FrictionAngleStochast.Deviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilStdPOP", ref tempValue);
                        soil.POPStochast.Deviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilStdRatioCuPc", ref tempValue);
                        soil.RatioCuPcStochast.Deviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilStdRatioCuPcActive", ref tempValue);
                        soil.RatioCuPcActiveStochast.Deviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilStdRatioCuPcPassive", ref tempValue);
                        soil.RatioCuPcPassiveStochast.Deviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilStdRRatio", ref tempValue);
                        soil.RRatioStochast.Deviation = tempValue;

                        // Types of distribution
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDistCohesion", ref tempValue);
                        // Each distribution code goes through ConvertToDistributionType. A code
                        // outside 0 to 4 throws and stops the whole import, leaving the soils
                        // created so far in the model.
                        soil.CohesionStochast.DistributionType = ConvertToDistributionType(tempValue);

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDistCu", ref tempValue);
                        soil.CuStochast.DistributionType = ConvertToDistributionType(tempValue);

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDistCuGradient", ref tempValue);
                        soil.CuGradientStochast.DistributionType = ConvertToDistributionType(tempValue);

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDistCuTop", ref tempValue);
                        soil.CuTopStochast.DistributionType = ConvertToDistributionType(tempValue);

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDistPhi", ref tempValue);
                        soil.FrictionAngleStochast.DistributionType = ConvertToDistributionType(tempValue);

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDistPn", ref tempValue);
                        soil.PnStochast.DistributionType = ConvertToDistributionType(tempValue);

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDistPOP", ref tempValue);
                        soil.POPStochast.DistributionType = ConvertToDistributionType(tempValue);

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDistRatioCuPc", ref tempValue);
                        soil.RatioCuPcStochast.DistributionType = ConvertToDistributionType(tempValue);
                        // The shift is fixed at 0.0001 rather than read from the handle; it is the
                        // same value as the floor applied to RatioCuPc above.
                        soil.RatioCuPcStochast.Shift = 0.0001;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDistRatioCuPcActive", ref tempValue);
                        soil.RatioCuPcActiveStochast.DistributionType = ConvertToDistributionType(tempValue);

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDistRatioCuPcPassive", ref tempValue);
                        soil.RatioCuPcPassiveStochast.DistributionType = ConvertToDistributionType(tempValue);

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDistRRatio", ref tempValue);
                        soil.RRatioStochast.DistributionType = ConvertToDistributionType(tempValue);

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDistStressTable", ref tempValue);
                        // StressTableStochast gets only its distribution type from the soil; its
                        // deviation and design values are not read here.
                        soil.StressTableStochast.DistributionType = ConvertToDistributionType(tempValue);

                        // Design deviations
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilFormReferencePn", ref tempValue);
                        // FormReferencePn is a plain soil property, unlike the design deviations
                        // that follow, which go into the matching stochasts.
                        soil.FormReferencePn = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDesignStdPOP", ref tempValue);
                        soil.POPStochast.DesignDeviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDesignStdCohesion", ref tempValue);
                        soil.CohesionStochast.DesignDeviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDesignStdPhi", ref tempValue);
                        soil.FrictionAngleStochast.DesignDeviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDesignStdCu", ref tempValue);
                        soil.CuStochast.DesignDeviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDesignStdRatioCuPc", ref tempValue);
                        soil.RatioCuPcStochast.DesignDeviation = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDesignStdRRatio", ref tempValue);
                        soil.RRatioStochast.DesignDeviation = tempValue;

                        // Design factors
                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDesignPartialPOP", ref tempValue);
                        // Design partial factors are read only for POP, cohesion, friction angle,
                        // Cu, RatioCuPc and RRatio. The other stochasts keep the design factor the
                        // Soil came with.
                        soil.POPStochast.DesignFactor = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDesignPartialCohesion", ref tempValue);
                        soil.CohesionStochast.DesignFactor = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDesignPartialPhi", ref tempValue);
                        soil.FrictionAngleStochast.DesignFactor = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDesignPartialCu", ref tempValue);
                        soil.CuStochast.DesignFactor = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDesignPartialRatioCuPc", ref tempValue);
                        soil.RatioCuPcStochast.DesignFactor = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilDesignPartialRRatio", ref tempValue);
                        soil.RRatioStochast.DesignFactor = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilExcessPorePressure", ref tempValue);
                        soil.ExcessPorePressure = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilPorePressureFactor", ref tempValue);
                        soil.PorePressureFactor = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilUseProbDefaults", ref tempValue);
                        // Only an exact 1.0 turns the defaults on; 0, 2 or 0.999 all give false.
                        soil.UseDefaultProbabilisticValues = tempValue == 1;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],
                                                                      "SoilSoilGroup", ref tempValue);
                        // Convert.ToInt32 rounds to the nearest integer, with halves going to the
                        // even neighbour, so 2.5 gives 2 and 3.5 gives 4. A value beyond the int
                        // range throws OverflowException.
                        soil.SoilGroup = Convert.ToInt32(tempValue);

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter],"SoilSoilType", ref tempValue);
                        // An unknown soil type code makes ConvertToSoilType throw, which ends the
                        // import.
                        soil.SoilType = ConvertToSoilType(tempValue);

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter], "SoilBeddingAngle", ref tempValue);
                        // BeddingAngle, PermeabKx and WhitesConstant are stored as read, without
                        // conversion.
                        soil.BeddingAngle = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter], "SoilPermeabKx", ref tempValue);
                        soil.PermeabKx = tempValue;

                        GetClassicSoil.GetClassicSoilParamValueDouble(handle, lSoilNameList.soilName[arrayCounter], "SoilWhitesConstant", ref tempValue);
                        soil.WhitesConstant = tempValue;

                        // A soil joins the model only after all its parameters are set, so a soil
                        // whose reads fail is never added.
                        stabilityModel.SoilModel.Create(soil);
                    }
                }
                // When at least one soil exists, the first entry of Soils becomes the default.
                // With none, DefaultStabilitySoilMaterial keeps its earlier value.
                if(stabilityModel.SoilModel.Soils.Count >0)
                    stabilityModel.SoilModel.DefaultStabilitySoilMaterial = stabilityModel.SoilModel.Soils[0];


            }
            catch (Exception ex)
            {
                // Rethrowing passes every failure from the loop and from StressCurves on to the
                // caller; nothing is absorbed here.
                throw ex;
            }
        }

        /// <summary>
        /// Replaces stabilityModel.ProbabilisticDefaults with a fresh object filled from the
        /// handle. Neither stabilityModel nor the returned defaults is checked for null, so a null
        /// there ends in a NullReferenceException. A distribution code outside 0 to 4 throws from
        /// ConvertToDistributionType after the new object is already attached, leaving it partly
        /// filled.
        /// </summary>
        public void GetProbabilisticDefaults(int handle, StabilityModel stabilityModel)
        {
            ClassicMStabFunctionDefinitions.MStabProbabilisticDefaults classicDefaults = null;
            GetClassicMStab.GetClassicProbabilisticDefaults(handle, ref classicDefaults);
            var probabilisticDefaults = new ProbabilisticDefaults();

            // The object is attached before it is filled. The model holds the same reference, so
            // every value set below shows up in the model.
            stabilityModel.ProbabilisticDefaults = probabilisticDefaults;

            // Soil
            // Cohesion
            probabilisticDefaults.CohesionStochast.DesignFactor = classicDefaults.cohesionDesignPartial;
            probabilisticDefaults.CohesionStochast.DesignDeviation = classicDefaults.cohesionDesignStdDev;
            probabilisticDefaults.CohesionStochast.DistributionType = ConvertToDistributionType(classicDefaults.cohesionDistribution);
            // Cohesion, compression, Cu, friction angle, POP, RatioCuPc and stress table stochasts
            // receive a total variation. Consolidation and hydraulic pressure receive a total
            // standard deviation as Deviation instead.
            probabilisticDefaults.CohesionStochast.Variation = classicDefaults.cohesionVariationTotal;

            // Compression stochast
            probabilisticDefaults.CompressionStochast.DesignFactor = classicDefaults.compressionRatioDesignPartial;
            probabilisticDefaults.CompressionStochast.DesignDeviation = classicDefaults.compressionRatioDesignStdDev;
            probabilisticDefaults.CompressionStochast.DistributionType =
                ConvertToDistributionType(classicDefaults.compressionRatioDistribution);
            probabilisticDefaults.CompressionStochast.Variation = classicDefaults.compressionRatioVariationTotal;

            // Consolidation stochast
            probabilisticDefaults.ConsolidationStochast.DesignFactor = classicDefaults.consolidationCoefDesignPartial;
            probabilisticDefaults.ConsolidationStochast.DesignDeviation = classicDefaults.consolidationCoefDesignStdDev;
            probabilisticDefaults.ConsolidationStochast.DistributionType =
                ConvertToDistributionType(classicDefaults.consolidationCoefDistribution);
            probabilisticDefaults.ConsolidationStochast.Deviation = classicDefaults.consolidationCoefTotalStdDev;

            // Cu
            probabilisticDefaults.CuStochast.DesignFactor = classicDefaults.cuDesignPartial;
            probabilisticDefaults.CuStochast.DesignDeviation = classicDefaults.cuDesignStdDev;
            probabilisticDefaults.CuStochast.DistributionType = ConvertToDistributionType(classicDefaults.cuDistribution);
            probabilisticDefaults.CuStochast.Variation = classicDefaults.cuVariationTotal;

            // HydraulicPressureStochast
            probabilisticDefaults.HydraulicPressureStochast.DesignFactor = classicDefaults.hydraulicPressureDesignPartial;
            probabilisticDefaults.HydraulicPressureStochast.DesignDeviation = classicDefaults.hydraulicPressureDesignStdDev;
            probabilisticDefaults.HydraulicPressureStochast.DistributionType =
                ConvertToDistributionType(classicDefaults.hydraulicPressureDistribution);
            probabilisticDefaults.HydraulicPressureStochast.Deviation = classicDefaults.hydraulicPressureTotalStdDev;

            // FrictionAngleStochast
            probabilisticDefaults.FrictionAngleStochast.DesignFactor = classicDefaults.phiDesignPartial;
            probabilisticDefaults.FrictionAngleStochast.DesignDeviation = classicDefaults.phiDesignStdDev;
            probabilisticDefaults.FrictionAngleStochast.DistributionType = ConvertToDistributionType(classicDefaults.phiDistribution);
            probabilisticDefaults.FrictionAngleStochast.Variation = classicDefaults.phiVariationTotal;

            // POPStochast
            probabilisticDefaults.POPStochast.DesignFactor = classicDefaults.popDesignPartial;
            probabilisticDefaults.POPStochast.DesignDeviation = classicDefaults.popDesignStdDev;
            probabilisticDefaults.POPStochast.DistributionType = ConvertToDistributionType(classicDefaults.popDistribution);
            probabilisticDefaults.POPStochast.Variation = classicDefaults.popVariationTotal;

            // RatioCuPcStochast
            probabilisticDefaults.RatioCuPcStochast.DesignFactor = classicDefaults.ratioCuPcDesignPartial;
            probabilisticDefaults.RatioCuPcStochast.DesignDeviation = classicDefaults.ratioCuPcDesignStdDev;
            probabilisticDefaults.RatioCuPcStochast.DistributionType = ConvertToDistributionType(classicDefaults.ratioCuPcDistribution);
            probabilisticDefaults.RatioCuPcStochast.Variation = classicDefaults.ratioCuPcVariationTotal;

            // StressTableStochast
            probabilisticDefaults.StressTableStochast.DesignFactor = classicDefaults.stressTableDesignPartial;
            probabilisticDefaults.StressTableStochast.DesignDeviation = classicDefaults.stressTableDesignStdDev;
            probabilisticDefaults.StressTableStochast.DistributionType =
                ConvertToDistributionType(classicDefaults.stressTableDistribution);
            probabilisticDefaults.StressTableStochast.Variation = classicDefaults.stressTableVariationTotal;

            // Modelfactors
            // Bishop
            probabilisticDefaults.LimitValueBishopStochast.DistributionType =
                ConvertToDistributionType(classicDefaults.limitValueBishopDistribution);
            // The two model factor stochasts get a distribution, a mean and a deviation, but no
            // design factor or design deviation.
            probabilisticDefaults.LimitValueBishopStochast.Mean = classicDefaults.limitValueBishopMean;
            probabilisticDefaults.LimitValueBishopStochast.Deviation = classicDefaults.limitValueBishopStdDev;

            // Van
            probabilisticDefaults.LimitValueVanStochast.DistributionType =
                ConvertToDistributionType(classicDefaults.limitValueVanDistribution);
            probabilisticDefaults.LimitValueVanStochast.Mean = classicDefaults.limitValueVanMean;
            probabilisticDefaults.LimitValueVanStochast.Deviation = classicDefaults.limitValueVanStdDev;
        }

        #region StressCurves

        /// <summary>
        /// Loads the nail options and both kinds of curve from the handle into mStabProject, which
        /// GetSoilData must have set. Each curve is added through Create and then named by writing
        /// to the last entry of the matching list. This relies on Create appending the new curve at
        /// the end.
        /// </summary>
        private void StressCurves(int handle)
        {
            if (mStabProject.SoilModel == null)
                throw new SoilDataException("Soilmodel not instantiated!");

            // Unlike the other reads, this structure is created here and passed in, rather than
            // starting as null.
            var lSoilResistance = new ClassicMStabFunctionDefinitions.MStabSoilResistance();
            GetClassicSoil.GetClassicSoilResistance(handle, ref lSoilResistance);

            // Zero selects Limit and any nonzero value selects Resultant. The pull-out flag below
            // works the same way, with Limit and Combined.
            if (lSoilResistance.soilResistanceDowelAction == 0)
            {
                mStabProject.NailLateralStress = NailLateralStress.Limit;
            }
            else
            {
                mStabProject.NailLateralStress = NailLateralStress.Resultant;
            }

            if (lSoilResistance.soilResistancePullOut == 0)
            {
                mStabProject.NailShearStress = NailShearStress.Limit;
            }
            else
            {
                mStabProject.NailShearStress = NailShearStress.Combined;
            }

            ClassicMStabFunctionDefinitions.MStabBondStressDiagrams lBondstresses = null;
            GetClassicSoil.GetClassicMStabBondStresses(handle, ref lBondstresses);

            // numberOfEntries bounds the curves and stressPointCount the points of each curve, not
            // the array lengths.
            for (int lArrayCounter = 0; lArrayCounter < lBondstresses.numberOfEntries; lArrayCounter++)
            {
                var bondstresscurve = new BondStressCurve();
                for (int lStressArrayCounter = 0; lStressArrayCounter < lBondstresses.curves[lArrayCounter].stressPointCount; lStressArrayCounter++)
                {
                    var stressPoint = lBondstresses.curves[lArrayCounter].stressPoint[lStressArrayCounter];
                    var bondStress = new BondStress();
                    bondStress.Sigma = stressPoint.sigma;
                    bondStress.Tau = stressPoint.tau;
                    // Each point is added with its index in the classic curve as its position,
                    // starting at 0.
                    bondstresscurve.AddBondStress(bondStress, lStressArrayCounter);
                }

                mStabProject.SoilModel.Create(bondstresscurve);
                if (bondstresscurve.GetType() == typeof (BondStressCurve))
                {
                    // The name is written after Create, on the last BondStressCurves entry, rather
                    // than on bondstresscurve itself.
                    mStabProject.SoilModel.BondStressCurves[mStabProject.SoilModel.BondStressCurves.Count - 1].Name = lBondstresses.curves[lArrayCounter].itemName;
                }
            }

            ClassicMStabFunctionDefinitions.MStabSigmaTauCurves lSigmaTauCurves = null;
            GetClassicSoil.GetClassicMStabSigmaTau(handle, ref lSigmaTauCurves);

            for (int lArrayCounter = 0; lArrayCounter < lSigmaTauCurves.numberOfEntries; lArrayCounter++)
            {
                var stressCurve = new StressCurve();
                stressCurve.NumberOfTest = lSigmaTauCurves.curves[lArrayCounter].numberOfTests;
                for (int curveArrayCounter = 0; curveArrayCounter < lSigmaTauCurves.curves[lArrayCounter].stressPointCount; curveArrayCounter++)
                {
                    var stressPoint = lSigmaTauCurves.curves[lArrayCounter].stressPoint[curveArrayCounter];
                    var sigmatau = new SigmaTau();
                    sigmatau.Sigma = stressPoint.sigma;
                    sigmatau.Tau = stressPoint.tau;
                    // Characteristic and mean tau are copied as read, with no fallback to Tau as
                    // StressCurveReader applies.
                    sigmatau.TauCharacteristic = stressPoint.tauCharacteristic;
                    sigmatau.TauMean = stressPoint.tauMean;
                    stressCurve.SigmaTaus.Add(sigmatau);
                }
                mStabProject.SoilModel.Create(stressCurve);
                // Same naming step as for bond stress curves: the last StressCurves entry is taken
                // to be the one just created.
                mStabProject.SoilModel.StressCurves[mStabProject.SoilModel.StressCurves.Count - 1].Name = lSigmaTauCurves.curves[lArrayCounter].itemName;
            }
        }
        #region PrivateMethods
        /// <summary>
        /// Convert.ToInt32 first rounds to the nearest integer, with halves going to even, so 0.4
        /// maps to ldNormal and 3.6 to ldStudent. Any result outside 0 to 4, for example -1 or 5,
        /// throws a plain Exception naming the rounded code.
        /// </summary>
        private DistributionType ConvertToDistributionType(double lTempValue)
        {
            var tempValue = Convert.ToInt32(lTempValue);
            switch (tempValue)
            {
                case 0:
                    return DistributionType.ldNormal;
                case 1:
                    return DistributionType.ldLogNormal;
                case 2:
                    return DistributionType.ldLogNormalt;
                case 3:
                    return DistributionType.ldLogNormalC;
                case 4:
                    return DistributionType.ldStudent;
                default:
                    throw new Exception("Cannot convert distribution type: " + tempValue);
            }
        }

        /// <summary>
        /// Uses the same rounding and range rule as ConvertToDistributionType. Codes 0 to 4 map to
        /// a SoilType, so 1.2 rounds to 1 and gives Clay; anything else throws a plain Exception.
        /// </summary>
        private SoilType ConvertToSoilType(double lTempValue)
        {
            var tempValue = Convert.ToInt32(lTempValue);
            switch (tempValue)
            {
                case 0:
                    return SoilType.SandLimestoneOrRubble;
                case 1:
                    return SoilType.Clay;
                case 2:
                    return SoilType.Peat;
                case 3:
                    return SoilType.Loam;
                case 4:
                    return SoilType.ClayWithSmallSand;
                default:
                    throw new Exception("Cannot convert soil type: " + tempValue);
            }
        }
        #endregion
        #endregion
    }
}
