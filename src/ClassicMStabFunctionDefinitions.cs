/*
 * Declares the managed side of a native serializer interface. Pairs of extern Get/Set functions in
 * one native library exchange fixed-layout records of slope-stability input with unmanaged code,
 * and public static Classic* wrappers forward to them one for one. Each call takes an integer
 * handle and one record object: Get forms pass the record by ref so the marshaler copies native
 * values back into it, and Set forms pass it by value so it only travels inward. Every record
 * class begins with a private four-byte field, is laid out sequentially with packing 8, and sizes
 * its embedded arrays from MStabConstants, so field order, types and array lengths must match the
 * native records exactly. The class keeps no fields of its own and passes the handle through
 * untouched.
 */
using System;
using System.Runtime.InteropServices;

namespace Quarovan.MStab.IO.Classic
{
    /// <summary>
    /// Acts only as a container: every member is static or a nested type, so from outside the
    /// records are named ClassicMStabFunctionDefinitions.MStabModel and so on, and the constants
    /// are reached as ClassicMStabFunctionDefinitions.MStabConstants.
    /// </summary>
    public class ClassicMStabFunctionDefinitions
    {
        /// <summary>
        /// Each extern below binds by its own method name to an export of the library named in
        /// MStabConstants.dgsSerializer. No EntryPoint or CallingConvention is given, so the
        /// platform default convention applies, and renaming a declaration changes which export is
        /// looked up. The bool return has no MarshalAs, so it is read as a four-byte Win32 BOOL,
        /// where any nonzero value becomes true.
        /// </summary>
        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalVersion(Int32 aHandle, ref CMStabVersion aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalVersion(Int32 aHandle, CMStabVersion aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalIdentificationTitles(Int32 aHandle, ref MStabIdentificationTitles aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalIdentificationTitles(Int32 aHandle, MStabIdentificationTitles aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalModel(Int32 aHandle, ref MStabModel aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalModel(Int32 aHandle, MStabModel aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalMSeepNet(Int32 aHandle, ref MStabMSeepNet aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalMSeepNet(Int32 aHandle, MStabMSeepNet aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalUnitWeightWater(Int32 aHandle, ref MStabUnitWeightWater aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalUnitWeightWater(Int32 aHandle, MStabUnitWeightWater aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalConsolidationDegree(Int32 aHandle, ref MStabConsolidationDegree aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalConsolidationDegree(Int32 aHandle, MStabConsolidationDegree aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalTemporaryLoadsDegree(Int32 aHandle, ref MStabTemporaryLoadsDegree aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalTemporaryLoadsDegree(Int32 aHandle, MStabTemporaryLoadsDegree aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalFreeWaterDegree(Int32 aHandle, ref MStabFreeWaterDegree aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalFreeWaterDegree(Int32 aHandle, MStabFreeWaterDegree aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalEarthQuakeDegree(Int32 aHandle, ref MStabEarthQuakeDegree aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalEarthQuakeDegree(Int32 aHandle, MStabEarthQuakeDegree aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalCircles(Int32 aHandle, ref MStabCircles aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalCircles(Int32 aHandle, MStabCircles aResult);

        /// <summary>
        /// The two Spencer exports take the same MStabSlipSpencer layout; only the export name
        /// tells them apart.
        /// </summary>
        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalSlipSpencer1(Int32 aHandle, ref MStabSlipSpencer aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalSlipSpencer1(Int32 aHandle, MStabSlipSpencer aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalSlipSpencer2(Int32 aHandle, ref MStabSlipSpencer aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalSlipSpencer2(Int32 aHandle, MStabSlipSpencer aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalSlipInterval(Int32 aHandle, ref MStabSlipInterval aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalSlipInterval(Int32 aHandle, MStabSlipInterval aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalLineLoads(Int32 aHandle, ref MStabLineLoads aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalLineLoads(Int32 aHandle, MStabLineLoads aResult);

        /// <summary>
        /// This overload and the one taking MStabNailTypeDefaults both bind to the export
        /// GetExternalNailTypeDefaults, and C# picks between them by parameter type. Both records
        /// marshal to the same bytes: a four-byte dummy, padding to offset 8, six doubles, then a
        /// four-byte field, because a bool with no MarshalAs crosses as a four-byte BOOL just like
        /// the Int32 here.
        /// </summary>
        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalNailTypeDefaults(Int32 aHandle, ref MStabDefaultNail aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalNails(Int32 aHandle, ref MStabNails aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalNails(Int32 aHandle, MStabNails aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalUniformLoads(Int32 aHandle, ref MStabUniformLoads aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalUniformLoads(Int32 aHandle, MStabUniformLoads aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalTreeOnSlope(Int32 aHandle, ref MStabTreeOnSlope aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalTreeOnSlope(Int32 aHandle, MStabTreeOnSlope aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalEarthQuake(Int32 aHandle, ref MStabEarthQuake aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalEarthQuake(Int32 aHandle, MStabEarthQuake aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalSigmaTauCurves(Int32 aHandle, ref MStabSigmaTauCurves aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalSigmaTauCurves(Int32 aHandle, MStabSigmaTauCurves aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalBondStressDiagrams(Int32 aHandle, ref MStabBondStressDiagrams aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalBondStressDiagrams(Int32 aHandle, MStabBondStressDiagrams aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalMinimalRequiredCircleDepth(Int32 aHandle, ref MStabMinimalRequiredCircleDepth aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalMinimalRequiredCircleDepth(Int32 aHandle, MStabMinimalRequiredCircleDepth aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalStartValueSafetyFactor(Int32 aHandle, ref MStabStartValueSafetyFactor aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalStartValueSafetyFactor(Int32 aHandle, MStabStartValueSafetyFactor aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalReferenceLevelCu(Int32 aHandle, ref MStabReferenceLevelCU aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalReferenceLevelCu(Int32 aHandle, MStabReferenceLevelCU aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalLiftSlipData(Int32 aHandle, ref MStabLiftSlipData aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalLiftSlipData(Int32 aHandle, MStabLiftSlipData aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalWaterLevels(Int32 aHandle, ref MStabExternalWaterLevels aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalWaterLevels(Int32 aHandle, MStabExternalWaterLevels aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalModelFactor(Int32 aHandle, ref MStabModelFactor aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalModelFactor(Int32 aHandle, MStabModelFactor aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalCalculationOptions(Int32 aHandle, ref MStabCalculationOptions aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalCalculationOptions(Int32 aHandle, MStabCalculationOptions aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalGeneticAlgorithmOptions(Int32 aHandle, ref MStabGeneticAlgorithmOptions aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalProbabilisticDefaults(Int32 aHandle, ref MStabProbabilisticDefaults aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalProbabilisticDefaults(Int32 aHandle, MStabProbabilisticDefaults aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalNewZonePlotData(Int32 aHandle, ref MStabNewZonePlotData aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalNewZonePlotData(Int32 aHandle, MStabNewZonePlotData aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalHorizontalBalance(Int32 aHandle, ref MStabHorizontalBalance aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalHorizontalBalance(Int32 aHandle, MStabHorizontalBalance aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalRequestedCircleSlices(Int32 aHandle, ref MStabRequestedCircleSlices aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalRequestedCircleSlices(Int32 aHandle, MStabRequestedCircleSlices aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalRequestedLiftSlices(Int32 aHandle, ref MStabRequestedLiftSlices aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalRequestedLiftSlices(Int32 aHandle, MStabRequestedLiftSlices aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalRequestedSpencerSlices(Int32 aHandle, ref MStabRequestedSpencerSlices aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalRequestedSpencerSlices(Int32 aHandle, MStabRequestedSpencerSlices aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalSoilResistance(Int32 aHandle, ref MStabSoilResistance aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalSoilResistance(Int32 aHandle, MStabSoilResistance aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalModelSpecial(Int32 aHandle, ref MStabModelSpecial aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalModelSpecial(Int32 aHandle, MStabModelSpecial aResult);

        /// <summary>
        /// Second binding of the export used by the MStabDefaultNail overload above; here the final
        /// field is typed bool.
        /// </summary>
        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalNailTypeDefaults(Int32 aHandle, ref MStabNailTypeDefaults aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalNailTypeDefaults(Int32 aHandle, MStabNailTypeDefaults aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalGeoTextiles(Int32 aHandle, ref MStabGeoTextiles aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalGeoTextiles(Int32 aHandle, MStabGeoTextiles aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalForbiddenLines(Int32 aHandle, ref MStabForbiddenLines aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalForbiddenLines(Int32 aHandle, MStabForbiddenLines aResult);

        /// <summary>
        /// SoilGroups is the only record here without the MStab prefix; it still follows the same
        /// dummy-plus-count-plus-fixed-array pattern.
        /// </summary>
        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool GetExternalSoilGroups(Int32 aHandle, ref SoilGroups aResult);

        [DllImport(MStabConstants.dgsSerializer)]
        static extern bool SetExternalSoilGroups(Int32 aHandle, SoilGroups aResult);

        #region wrapper

        /// <summary>
        /// Each wrapper forwards its arguments unchanged to the matching extern and returns the
        /// result as is. None checks the handle or catches exceptions, so a missing library or
        /// export surfaces as DllNotFoundException or EntryPointNotFoundException from the first
        /// call that needs it, and a false result is simply returned to the caller.
        /// </summary>
        public static bool ClassicGetVersion(int handle, ref CMStabVersion aResult)
        {
            return GetExternalVersion(handle, ref aResult);
        }

        public static bool ClassicSetVersion(int handle, CMStabVersion aResult)
        {
            return SetExternalVersion(handle, aResult);
        }

        /// <summary>
        /// The identification record holds string fields, so it is not blittable and is marshaled
        /// through a temporary native copy rather than pinned.
        /// </summary>
        public static bool ClassicGetIdentificationTitles(int handle, ref MStabIdentificationTitles aResult)
        {
            return GetExternalIdentificationTitles(handle, ref aResult);
        }

        public static bool ClassicSetIdentificationTitles(int handle, MStabIdentificationTitles aResult)
        {
            return SetExternalIdentificationTitles(handle, aResult);
        }

        public static bool ClassicGetModel(int handle, ref MStabModel aResult)
        {
            return GetExternalModel(handle, ref aResult);
        }

        public static bool ClassicSetModel(int handle, MStabModel aResult)
        {
            return SetExternalModel(handle, aResult);
        }

        public static bool ClassicGetMSeepNet(int handle, ref MStabMSeepNet aResult)
        {
            return GetExternalMSeepNet(handle, ref aResult);
        }

        public static bool ClassicSetMSeepNet(int handle, MStabMSeepNet aResult)
        {
            return SetExternalMSeepNet(handle, aResult);
        }

        public static bool ClassicGetUnitWeightWater(int handle, ref MStabUnitWeightWater aResult)
        {
            return GetExternalUnitWeightWater(handle, ref aResult);
        }

        public static bool ClassicSetUnitWeightWater(int handle, MStabUnitWeightWater aResult)
        {
            return SetExternalUnitWeightWater(handle, aResult);
        }

        public static bool ClassicGetConsolidationDegree(int handle, ref MStabConsolidationDegree aResult)
        {
            return GetExternalConsolidationDegree(handle, ref aResult);
        }

        public static bool ClassicSetConsolidationDegree(int handle, MStabConsolidationDegree aResult)
        {
            return SetExternalConsolidationDegree(handle, aResult);
        }

        public static bool ClassicGetTemporaryLoadsDegree(int handle, ref MStabTemporaryLoadsDegree aResult)
        {
            return GetExternalTemporaryLoadsDegree(handle, ref aResult);
        }

        public static bool ClassicSetTemporaryLoadsDegree(int handle, MStabTemporaryLoadsDegree aResult)
        {
            return SetExternalTemporaryLoadsDegree(handle, aResult);
        }

        public static bool ClassicGetFreeWaterDegree(int handle, ref MStabFreeWaterDegree aResult)
        {
            return GetExternalFreeWaterDegree(handle, ref aResult);
        }

        public static bool ClassicSetFreeWaterDegree(int handle, MStabFreeWaterDegree aResult)
        {
            return SetExternalFreeWaterDegree(handle, aResult);
        }

        public static bool ClassicGetEarthQuakeDegree(int handle, ref MStabEarthQuakeDegree aResult)
        {
            return GetExternalEarthQuakeDegree(handle, ref aResult);
        }

        public static bool ClassicSetEarthQuakeDegree(int handle, MStabEarthQuakeDegree aResult)
        {
            return SetExternalEarthQuakeDegree(handle, aResult);
        }

        public static bool ClassicGetCircles(int handle, ref MStabCircles aResult)
        {
            return GetExternalCircles(handle, ref aResult);
        }

        public static bool ClassicSetCircles(int handle, MStabCircles aResult)
        {
            return SetExternalCircles(handle, aResult);
        }

        /// <summary>
        /// Spencer1 and Spencer2 use different exports but the same record type; a caller holding
        /// both needs one MStabSlipSpencer instance for each.
        /// </summary>
        public static bool ClassicGetSlipSpencer1(int handle, ref MStabSlipSpencer aResult)
        {
            return GetExternalSlipSpencer1(handle, ref aResult);
        }

        public static bool ClassicSetSlipSpencer1(int handle, MStabSlipSpencer aResult)
        {
            return SetExternalSlipSpencer1(handle, aResult);
        }

        public static bool ClassicGetSlipSpencer2(int handle, ref MStabSlipSpencer aResult)
        {
            return GetExternalSlipSpencer2(handle, ref aResult);
        }

        public static bool ClassicSetSlipSpencer2(int handle, MStabSlipSpencer aResult)
        {
            return SetExternalSlipSpencer2(handle, aResult);
        }

        public static bool ClassicGetSlipInterval(int handle, ref MStabSlipInterval aResult)
        {
            return GetExternalSlipInterval(handle, ref aResult);
        }

        public static bool ClassicSetSlipInterval(int handle, MStabSlipInterval aResult)
        {
            return SetExternalSlipInterval(handle, aResult);
        }

        public static bool ClassicGetLineLoads(int handle, ref MStabLineLoads aResult)
        {
            return GetExternalLineLoads(handle, ref aResult);
        }

        /// <summary>
        /// Reads through the same export as ClassicGetNailTypeDefaults, but into MStabDefaultNail,
        /// whose last field bearingPlate is an Int32 rather than a bool, so the caller sees the raw
        /// four-byte value instead of true or false.
        /// </summary>
        public static bool ClassicGetDefaultNail(int handle, ref MStabDefaultNail aResult)
        {
            return GetExternalNailTypeDefaults(handle, ref aResult);
        }

        public static bool ClassicGetNails(int handle, ref MStabNails aResult)
        {
            return GetExternalNails(handle, ref aResult);
        }

        public static bool ClassicSetLineLoads(int handle, MStabLineLoads aResult)
        {
            return SetExternalLineLoads(handle, aResult);
        }

        public static bool ClassicGetUniformLoads(int handle, ref MStabUniformLoads aResult)
        {
            return GetExternalUniformLoads(handle, ref aResult);
        }

        public static bool ClassicSetUniformLoads(int handle, MStabUniformLoads aResult)
        {
            return SetExternalUniformLoads(handle, aResult);
        }

        public static bool ClassicGetTreeOnSlope(int handle, ref MStabTreeOnSlope aResult)
        {
            return GetExternalTreeOnSlope(handle, ref aResult);
        }

        public static bool ClassicSetTreeOnSlope(int handle, MStabTreeOnSlope aResult)
        {
            return SetExternalTreeOnSlope(handle, aResult);
        }

        public static bool ClassicGetEarthQuake(int handle, ref MStabEarthQuake aResult)
        {
            return GetExternalEarthQuake(handle, ref aResult);
        }

        /// <summary>
        /// The name has a lowercase s after Classic, unlike the other setters; callers must use it
        /// exactly as spelled.
        /// </summary>
        public static bool ClassicsetEarthQuake(int handle, MStabEarthQuake aResult)
        {
            return SetExternalEarthQuake(handle, aResult);
        }

        public static bool ClassicGetSigmaTauCurves(int handle, ref MStabSigmaTauCurves aResult)
        {
            return GetExternalSigmaTauCurves(handle, ref aResult);
        }

        public static bool ClassicSetSigmaTauCurves(int handle, MStabSigmaTauCurves aResult)
        {
            return SetExternalSigmaTauCurves(handle, aResult);
        }

        public static bool ClassicGetBondStressDiagrams(int handle, ref MStabBondStressDiagrams aResult)
        {
            return GetExternalBondStressDiagrams(handle, ref aResult);
        }

        public static bool ClassicSetBondStressDiagrams(int handle, MStabBondStressDiagrams aResult)
        {
            return SetExternalBondStressDiagrams(handle, aResult);
        }

        /// <summary>
        /// The public name says Minimum while the extern and record say Minimal; all refer to the
        /// same export, GetExternalMinimalRequiredCircleDepth.
        /// </summary>
        public static bool ClassicGetMinimumRequiredCircleDepth(int handle, ref MStabMinimalRequiredCircleDepth aResult)
        {
            return GetExternalMinimalRequiredCircleDepth(handle, ref aResult);
        }
        
        public static bool ClassicSetMinimumRequiredCircleDepth(int handle, MStabMinimalRequiredCircleDepth aResult)
        {
            return SetExternalMinimalRequiredCircleDepth(handle, aResult);
        }
        
        public static bool ClassicGetStartValueSafetyFactor(int handle, ref MStabStartValueSafetyFactor aResult)
        {
            return GetExternalStartValueSafetyFactor(handle, ref aResult);
        }

        public static bool ClassicSetStartValueSafetyFactor(int handle, MStabStartValueSafetyFactor aResult)
        {
            return SetExternalStartValueSafetyFactor(handle, aResult);
        }

        public static bool ClassicGetReferenceLevelCu(int handle, ref MStabReferenceLevelCU aResult)
        {
            return GetExternalReferenceLevelCu(handle, ref aResult);
        }

        public static bool ClassicSetReferenceLevelCu(int handle, MStabReferenceLevelCU aResult)
        {
            return SetExternalReferenceLevelCu(handle, aResult);
        }

        public static bool ClassicGetLiftSlipData(int handle, ref MStabLiftSlipData aResult)
        {
            return GetExternalLiftSlipData(handle, ref aResult);
        }

        public static bool ClassicSetLiftSlipData(int handle, MStabLiftSlipData aResult)
        {
            return SetExternalLiftSlipData(handle, aResult);
        }

        public static bool ClassicGetWaterLevels(int handle, ref MStabExternalWaterLevels aResult)
        {
            return GetExternalWaterLevels(handle, ref aResult);
        }

        public static bool ClassicSetWaterLevels(int handle, MStabExternalWaterLevels aResult)
        {
            return SetExternalWaterLevels(handle, aResult);
        }

        public static bool ClassicGetModelFactor(int handle, ref MStabModelFactor aResult)
        {
            return GetExternalModelFactor(handle, ref aResult);
        }

        public static bool ClassicSetModelFactor(int handle, MStabModelFactor aResult)
        {
            return SetExternalModelFactor(handle, aResult);
        }

        public static bool ClassicGetCalculationOptions(int handle, ref MStabCalculationOptions aResult)
        {
            return GetExternalCalculationOptions(handle, ref aResult);
        }

        /// <summary>
        /// Fills the genetic-algorithm record by ref like the other getters; its layout is traced
        /// at the record's declaration.
        /// </summary>
        public static bool ClassicGetGeneticAlgorithmOptions(int handle, ref MStabGeneticAlgorithmOptions aResult)
        {
            return GetExternalGeneticAlgorithmOptions(handle, ref aResult);
        }
        public static bool ClassicSetCalculationOptions(int handle, MStabCalculationOptions aResult)
        {
            return SetExternalCalculationOptions(handle, aResult);
        }

        public static bool ClassicGetProbabilisticDefaults(int handle, ref MStabProbabilisticDefaults aResult)
        {
            return GetExternalProbabilisticDefaults(handle, ref aResult);
        }

        public static bool ClassicSetProbabilisticDefaults(int handle, MStabProbabilisticDefaults aResult)
        {
            return SetExternalProbabilisticDefaults(handle, aResult);
        }

        public static bool ClassicGetNewZonePlotData(int handle, ref MStabNewZonePlotData aResult)
        {
            return GetExternalNewZonePlotData(handle, ref aResult);
        }

        public static bool ClassicSetNewZonePlotData(int handle, MStabNewZonePlotData aResult)
        {
            return SetExternalNewZonePlotData(handle, aResult);
        }

        public static bool ClassicGetHorizontalBalance(int handle, ref MStabHorizontalBalance aResult)
        {
            return GetExternalHorizontalBalance(handle, ref aResult);
        }

        public static bool ClassicSetHorizontalBalance(int handle, MStabHorizontalBalance aResult)
        {
            return SetExternalHorizontalBalance(handle, aResult);
        }

        public static bool ClassicGetRequestedCircleSlices(int handle, ref MStabRequestedCircleSlices aResult)
        {
            return GetExternalRequestedCircleSlices(handle, ref aResult);
        }

        public static bool ClassicSetRequestedCircleSlices(int handle, MStabRequestedCircleSlices aResult)
        {
            return SetExternalRequestedCircleSlices(handle, aResult);
        }

        public static bool ClassicGetRequestedLiftSlices(int handle, ref MStabRequestedLiftSlices aResult)
        {
            return GetExternalRequestedLiftSlices(handle, ref aResult);
        }

        public static bool ClassicSetRequestedLiftSlices(int handle, MStabRequestedLiftSlices aResult)
        {
            return SetExternalRequestedLiftSlices(handle, aResult);
        }

        public static bool ClassicGetRequestedSpencerSlices(int handle, ref MStabRequestedSpencerSlices aResult)
        {
            return GetExternalRequestedSpencerSlices(handle, ref aResult);
        }

        public static bool ClassicSetRequestedSpencerSlices(int handle, MStabRequestedSpencerSlices aResult)
        {
            return SetExternalRequestedSpencerSlices(handle, aResult);
        }

        public static bool ClassicGetSoilResistance(int handle, ref MStabSoilResistance aResult)
        {
            return GetExternalSoilResistance(handle, ref aResult);
        }

        public static bool ClassicSetSoilResistance(int handle, MStabSoilResistance aResult)
        {
            return SetExternalSoilResistance(handle, aResult);
        }

        public static bool ClassicGetModelSpecial(int handle, ref MStabModelSpecial aResult)
        {
            return GetExternalModelSpecial(handle, ref aResult);
        }

        public static bool ClassicSetModelSpecial(int handle, MStabModelSpecial aResult)
        {
            return SetExternalModelSpecial(handle, aResult);
        }

        /// <summary>
        /// Overload resolution on MStabNailTypeDefaults selects the bool-typed extern declared
        /// further up, not the MStabDefaultNail one.
        /// </summary>
        public static bool ClassicGetNailTypeDefaults(int handle, ref MStabNailTypeDefaults aResult)
        {
            return GetExternalNailTypeDefaults(handle, ref aResult);
        }

        public static bool ClassicSetNailTypeDefaults(int handle, MStabNailTypeDefaults aResult)
        {
            return SetExternalNailTypeDefaults(handle, aResult);
        }

        public static bool ClassicGetGeoTextiles(int handle, ref MStabGeoTextiles aResult)
        {
            return GetExternalGeoTextiles(handle, ref aResult);
        }

        public static bool ClassicSetGeoTextiles(int handle, MStabGeoTextiles aResult)
        {
            return SetExternalGeoTextiles(handle, aResult);
        }

        public static bool ClassicGetForbiddenLines(int handle, ref MStabForbiddenLines aResult)
        {
            return GetExternalForbiddenLines(handle, ref aResult);
        }

        public static bool ClassicSetForbiddenLines(int handle, MStabForbiddenLines aResult)
        {
            return SetExternalForbiddenLines(handle, aResult);
        }

        /// <summary>
        /// SoilGroups embeds maxSoilGroups string entries, so it is not blittable and always goes
        /// through a marshaled copy.
        /// </summary>
        public static bool ClassicGetSoilGroups(int handle, ref SoilGroups aResult)
        {
            return GetExternalSoilGroups(handle, ref aResult);
        }

        public static bool ClassicSetSoilGroups(int handle, SoilGroups aResult)
        {
            return SetExternalSoilGroups(handle, aResult);
        }
        #endregion

        /// <summary>
        /// Blittable: six Int32 fields and nothing else, 24 bytes in all, with Dummy at offset 0
        /// and mStabVersion at 4. Because of this the marshaler can pin the object instead of
        /// copying it, so even the by-value Set passes the managed memory directly.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class CMStabVersion
        {
            /// <summary>
            /// Reserves offset 0. Removing it would move every public field four bytes lower and
            /// misalign all of them against the native record, as with the leading dummy in every
            /// record below.
            /// </summary>
            private Int32 Dummy;
            public Int32 mStabVersion;
            public Int32 soilVersion;
            public Int32 geometryVersion;
            public Int32 stressCurveVersion;
            public Int32 bondStressDiagramsVersion;
        }

        /// <summary>
        /// Same shape as MStabSigmaTauCurves. The curves array always crosses at its full
        /// maxStressTables length whatever numberOfEntries holds. Each Curves embeds 100
        /// StressPoint values of 32 bytes, so the stress points alone come to 1000 × 100 × 32 =
        /// 3,200,000 bytes copied on every call.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabBondStressDiagrams
        {
            private Int32 dummy;
            public Int32 numberOfEntries;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxStressTables)]
            public Curves[] curves;
        }

        /// <summary>
        /// Offsets: dummy at 0, moveCalcGridOn as a four-byte BOOL at 4, probCalculationType at 8
        /// and searchAlgorithm at 12, for a total of 16 bytes. Changing the bool to a one-byte
        /// MarshalAs would shift both later fields.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabCalculationOptions
        {
            private int dummy;
            public bool moveCalcGridOn;
            public int probCalculationType;
            public int searchAlgorithm;
        }


        /// <summary>
        /// Dummy and the three Int32 counts fill offsets 0 to 15, so the first double lands at 16
        /// with no padding. The eight doubles then run to offset 80, the record's total size.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabGeneticAlgorithmOptions
        {
            private int dummy;
            public int populationCount;
            public int eliteCount;
            public int generationCount;
            public double crossOverScatterFraction;
            public double crossOverSinglePointFraction;
            public double crossOverDoublePointFraction;
            public double mutationJumpFraction;
            public double mutationCreepFraction;
            public double mutationInverseFraction;
            public double mutationRate;
            public double mutationCreepReduction;
        }

        /// <summary>
        /// Doubles align to 8, so the Int32 fields leave gaps. Dummy is at 0 with padding to 8,
        /// gridXleft at 8, gridXRight at 16, gridNX at 24, padding, gridYBottom at 32, gridYTop at
        /// 40, gridNY at 48, padding, then the tangent doubles from 56. Reordering fields here
        /// changes these offsets even when no field is added.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabCircles
        {
            private Int32 dummy;
            public double gridXleft;
            public double gridXRight;
            public Int32 gridNX;
            public double gridYBottom;
            public double gridYTop;
            public Int32 gridNY;
            public double tanYtop;
            public double tanXBottom;
            public double tanYBottom;
            public double tanXTop;
            public Int32 nTan;
            public double xFixed;
            public double yFixed;
            public bool bUseFixPoint;
        }

        /// <summary>
        /// The array starts at offset 16: dummy at 0, numberOfLayers at 4, capillair as a four-byte
        /// BOOL at 8, then padding because ConsolidationLayer holds doubles. It always holds
        /// maxBoundaries layers of maxBoundaries doubles each, that is 500 × 500 × 8 = 2,000,000
        /// bytes, whatever numberOfLayers says.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabConsolidationDegree
        {
            private Int32 dummy;
            public Int32 numberOfLayers;
            public bool capillair;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxBoundaries)]
            public ConsolidationLayer[] consolidationLayer;
        }

        /// <summary>
        /// Dummy at 0, four bytes of padding, then horQuakeFact at 8, verQuakeFact at 16 and
        /// freeWaterFact at 24; 32 bytes, blittable.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabEarthQuake
        {
            private int dummy;
            public double horQuakeFact;
            public double verQuakeFact;
            public double freeWaterFact;
        }

        /// <summary>
        /// After dummy and nrOfLayers at offsets 0 and 4, quakeDocLayer follows at 8 as
        /// maxBoundaries Int32 values, 2000 bytes of array content.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength, Size = 48)]
        public class MStabEarthQuakeDegree
        {
            private int dummy;
            public Int32 nrOfLayers;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxBoundaries)]
            public Int32[] quakeDocLayer;
        }

        /// <summary>
        /// Offsets: dummy at 0, waterDataUsed as a BOOL at 4, mHW at 8, decimate at 16, exceeding
        /// at 24, numberOfItems at 28, and waterProperties from 32. Its length of eight is a
        /// literal rather than an MStabConstants value, and each WaterData embeds 500 PL entries of
        /// 8 bytes, 4000 bytes apiece.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabExternalWaterLevels
        {
            private int dummy;
            public bool waterDataUsed;
            public double mHW;
            public double decimate;
            public Int32 exceeding;
            public Int32 numberOfItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public WaterData[] waterProperties;
        }

        /// <summary>
        /// The lines array always crosses as maxForbiddenLines entries. Each ForbiddenLine starts
        /// with a string pointer, so the record's byte size differs between 32-bit and 64-bit
        /// processes.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabForbiddenLines
        {
            private int dummy;
            public Int32 numberLines;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxForbiddenLines)]
            public ForbiddenLine[] lines;
        }

        /// <summary>
        /// Same dummy, count and 500-Int32 pattern as MStabEarthQuakeDegree, with no bool between
        /// count and array.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabFreeWaterDegree
        {
            private int dummy;
            public Int32 nrOfLayers;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxBoundaries)]
            public Int32[] loadDocLayer;
        }

        /// <summary>
        /// Ten GeoTextile entries always cross. Each holds a name pointer plus six doubles, so the
        /// name strings are marshaled separately from the inline numbers.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabGeoTextiles
        {
            private int dummy;
            public Int32 numberOfItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxGeotextiles)]
            public GeoTextile[] geoTextiles;
        }

        /// <summary>
        /// Dummy at 0, padding to 8, four doubles at 8 to 39, nYInterval at 40, then four bytes of
        /// trailing padding so the size is a multiple of 8: 48 bytes.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabHorizontalBalance
        {
            private int dummy;
            public double xLeft;
            public double xRight;
            public double yTop;
            public double yBottom;
            public Int32 nYInterval;
        }

        /// <summary>
        /// The three titles have no MarshalAs, so each crosses as a pointer to a null-terminated
        /// string in the default character set, not as an inline character buffer. The native side
        /// must therefore agree on pointer fields at offsets that depend on the process bitness.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabIdentificationTitles
        {
            private int dummy;
            public string projectTitle1;
            public string projectTitle2;
            public string projectTitle3;
        }

        /// <summary>
        /// Two search grids in the same pattern as MStabCircles, each as double, double, Int32,
        /// double, double, Int32, followed by the tangent-line range, its count and a BOOL flag.
        /// Every Int32 followed by a double leaves four bytes of padding.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabLiftSlipData
        {
            private int dummy;
            public double leftGridXleft;
            public double leftGridXright;
            public Int32 leftGridNX;
            public double leftGridYbottom;
            public double leftGridYtop;
            public Int32 leftGridNY;
            public double rightGridXleft;
            public double rightGridXright;
            public Int32 rightGridNX;
            public double rightGridYbottom;
            public double rightGridYtop;
            public Int32 rightGridNY;
            public double bottomTangentLine;
            public double topTangentLine;
            public Int32 numberTangentLines;
            public bool isAutomaticTangentUplift;
        }

        /// <summary>
        /// Count first, then always maxLoads LineLoad entries. Each entry begins with a name
        /// pointer followed by five doubles.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabLineLoads
        {
            private int dummy;
            public int nLineLoads;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxLoads)]
            public LineLoad[] lineLoad;
        }

        /// <summary>
        /// Dummy, padding, six doubles at 8 to 55, and bearingPlate at 56 padded to 64 bytes. The
        /// layout matches MStabNailTypeDefaults byte for byte.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabDefaultNail
        {
            private int dummy;
            public double length;
            public double diameterNail;
            public double diameterGrout;
            public double yieldForce;
            public double plasticMoment;
            public double bendingStiffness;
            public Int32 bearingPlate;
        }

        /// <summary>
        /// Dummy at 0, nNails at 4, CriticalAngle at 8, and the nail array from 16. Every Nail
        /// embeds four arrays of 1000 doubles, 32,000 bytes each, so the ten entries carry over
        /// 320,000 bytes of lateral and shear data per call regardless of nNails.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabNails
        {
            private int dummy;
            public Int32 nNails;
            public double CriticalAngle;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxNails)]
            public Nail[] nail;
        }

        /// <summary>
        /// Dummy at 0, padding, minimalRequiredDepth at 8; 16 bytes, blittable.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabMinimalRequiredCircleDepth
        {
            private int dummy;
            public double minimalRequiredDepth;
        }

        /// <summary>
        /// No doubles, so nothing is padded: dummy 0, calcType 4, defaulStrength 8, probabilistic
        /// 12, defaultInputValues 16, geoTextile 20, nails 24, zonePlot 28, globalMeasurements 32,
        /// for 36 bytes in all. The bool fields each take four bytes as BOOL; that is what keeps
        /// the Int32 fields at these offsets.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabModel
        {
            private int dummy;
            public Int32 calcType;
            public Int32 defaulStrength;
            public bool probabilistic;
            public Int32 defaultInputValues;
            public bool geoTextile;
            public bool nails;
            public bool zonePlot;
            public bool globalMeasurements;
        }

        /// <summary>
        /// Dummy at 0, then limitValue, standardDeviation, referenceLength and sectionLength at 8,
        /// 16, 24 and 32. isEndSectionUsed is a BOOL at 40, padding follows, and
        /// latStressRatioLength and varEdgeContribution sit at 48 and 56, for 64 bytes.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabModelFactor
        {
            private int dummy;
            public double limitValue;
            public double standardDeviation;
            public double referenceLength;
            public double sectionLength;
            public bool isEndSectionUsed;
            public double latStressRatioLength;
            public double varEdgeContribution;
        }

        /// <summary>
        /// Dummy and one BOOL, 8 bytes; the smallest record that still follows the leading-dummy
        /// pattern.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabModelSpecial
        {
            private int dummy;
            public bool isAlternativeStrength;
        }

        /// <summary>
        /// The file name is a pointer, so netMakeZero follows it at offset 16 in a 64-bit process
        /// and at 12 in a 32-bit one, after dummy at 0 and useMSeepnet at 4.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabMSeepNet
        {
            private int dummy;
            public bool useMSeepnet;
            public string mSeepFileName;
            public bool netMakeZero;
        }

        /// <summary>
        /// The bool-typed twin of MStabDefaultNail; the field names differ, but the six doubles and
        /// the trailing four-byte field occupy the same offsets.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabNailTypeDefaults
        {
            private int dummy;
            public double lengthNail;
            public double diameterNail;
            public double diameterGrout;
            public double forceNail;
            public double momentNail;
            public double stiffnessNail;
            public bool bearingPlate;
        }

        /// <summary>
        /// Twelve doubles from dikeTableHeight to safetyZone3b fill offsets 8 to 103, stabilitySide
        /// is at 104, padding follows, remoldingFactor and schematizationFactor sit at 112 and 120,
        /// and standardOvertopping is a BOOL at 128. The record is padded to 136 bytes.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabNewZonePlotData
        {
            private int dummy;
            public double dikeTableHeight;
            public double xStart;
            public double xMHWInfluence;
            public double yMHWInfluence;
            public double safetyZone1a;
            public double safetyZone1b;
            public double safetyZone2a;
            public double safetyZone2b;
            public double xRoadLeft;
            public double xRoadRight;
            public double safetyZone3a;
            public double safetyZone3b;
            public Int32 stabilitySide;
            public double remoldingFactor;
            public double schematizationFactor;
            public bool standardOvertopping;
        }

        /// <summary>
        /// Nine input groups each hold three doubles and an Int32 with four bytes of padding, 32
        /// bytes per group starting at offset 8, so they end at 296. The limit-value block then
        /// places Bishop mean, deviation and distribution at 296, 304 and 312, and Van at 320, 328
        /// and 336, for a total of 344 bytes.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
	    public class MStabProbabilisticDefaults
        {
            private int dummy;
            // Input cohesion
            public double cohesionVariationTotal;
            public double cohesionDesignPartial;
            public double cohesionDesignStdDev;
            public Int32 cohesionDistribution;
            // Input phi
            public double phiVariationTotal;
            public double phiDesignPartial;
            public double phiDesignStdDev;
            public Int32 phiDistribution;
            // Input stress table
            public double stressTableVariationTotal;
            public double stressTableDesignPartial;
            public double stressTableDesignStdDev;
            public Int32 stressTableDistribution;
            // Input Cu/PC
            public double ratioCuPcVariationTotal;
            public double ratioCuPcDesignPartial;
            public double ratioCuPcDesignStdDev;
            public Int32 ratioCuPcDistribution;
            // Input Cu
            public double cuVariationTotal;
            public double cuDesignPartial;
            public double cuDesignStdDev;
            public Int32 cuDistribution;
            // Input POP
            public double popVariationTotal;
            public double popDesignPartial;
            public double popDesignStdDev;
            public Int32 popDistribution;
            // Input compression ratio
            public double compressionRatioVariationTotal;
            public double compressionRatioDesignPartial;
            public double compressionRatioDesignStdDev;
            public Int32 compressionRatioDistribution;
            // Input consolidation coefficient
            public double consolidationCoefTotalStdDev;
            public double consolidationCoefDesignPartial;
            public double consolidationCoefDesignStdDev;
            public Int32 consolidationCoefDistribution;
            // Input hydraulic pressure
            public double hydraulicPressureTotalStdDev;
            public double hydraulicPressureDesignPartial;
            public double hydraulicPressureDesignStdDev;
            public Int32 hydraulicPressureDistribution;
            // Input limit value
            public double limitValueBishopMean;
            public double limitValueBishopStdDev;
            public Int32 limitValueBishopDistribution;
            public double limitValueVanMean;
            public double limitValueVanStdDev;
            public Int32 limitValueVanDistribution;
        }

        /// <summary>
        /// Dummy plus one Int32, 8 bytes, blittable, so Get and Set both pass pinned managed
        /// memory.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabReferenceLevelCU
        {
            private int dummy;
            public Int32 cuReferenceLevel;
        }

        /// <summary>
        /// Each of the three requested-slices records is a dummy plus one Int32, 8 bytes; only the
        /// export used tells them apart.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabRequestedCircleSlices
        {
            private int dummy;
            public Int32 StriveCircle;
        }

        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabRequestedLiftSlices
        {
            private int dummy;
            public Int32 striveLift;
        }

        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabRequestedSpencerSlices
        {
            private int dummy;
            public Int32 striveSpencer;
        }

        /// <summary>
        /// Identical layout to MStabBondStressDiagrams, so the roughly 3.2 MB of embedded stress
        /// points is copied on every call here as well.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabSigmaTauCurves
        {
            private int dummy;
            public Int32 numberOfEntries;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxStressTables)]
            public Curves[] curves;
        }

        /// <summary>
        /// Dummy plus one Int32, 8 bytes, blittable.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabSlipInterval
        {
            private int dummy;
            public Int32 slipInterval;
        }

        /// <summary>
        /// Dummy at 0, nCoordinates at 4, points from 8. The array always carries maxSlipPoints
        /// Point entries of 16 bytes, 1600 bytes, whatever nCoordinates holds.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabSlipSpencer
        {
            private int dummy;
            public Int32 nCoordinates;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxSlipPoints)]
            public Point[] points;
        }

        /// <summary>
        /// Two Int32 values after the dummy, 12 bytes, with no doubles to force padding.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabSoilResistance
        {
            private int dummy;
            public Int32 soilResistanceDowelAction;
            public Int32 soilResistancePullOut;
        }

        /// <summary>
        /// Dummy at 0, padding, startValueSafetyFactor at 8; 16 bytes.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabStartValueSafetyFactor
        {
            private int dummy;
            public double startValueSafetyFactor;
        }

        /// <summary>
        /// Unlike MStabFreeWaterDegree, a BOOL sits before the count: dummy at 0, capillairLoad at
        /// 4, nrOfLayers at 8, and the 500-entry array from 12. Swapping the two fields would shift
        /// the array.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabTemporaryLoadsDegree
        {
            private int dummy;
            public bool capillairLoad;
            public Int32 nrOfLayers;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxBoundaries)]
            public Int32[] loadDocLayer;
        }

        /// <summary>
        /// Dummy, padding, then five doubles at 8 to 47; 48 bytes, blittable.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabTreeOnSlope
        {
            private int dummy;
            public double windForce;
            public double xCoordinate;
            public double yCoordinate;
            public double widthOfRootZone;
            public double angleOfDistribution;
        }

        /// <summary>
        /// Count first, then always maxLoads UniformLoad entries, each starting with a name
        /// pointer.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabUniformLoads
        {
            private int dummy;
            public int nUniformLoads;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxLoads)]
            public UniformLoad[] uniformLoad;
        }

        /// <summary>
        /// Dummy at 0, padding, gamWater at 8; 16 bytes.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class MStabUnitWeightWater
        {
            private int dummy;
            public double gamWater;
        }

        /// <summary>
        /// The name array always crosses as maxSoilGroups elements. The marshaler converts each
        /// element to and from its native string form, so numberOfItems does not limit how many are
        /// converted.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public class SoilGroups
        {
            private int dummy;
            public Int32 numberOfItems;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxSoilGroups)]
            public string[] name;
        }

        /// <summary>
        /// One inline block of maxBoundaries doubles, 4000 bytes, with no count field of its own.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public struct ConsolidationLayer
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxBoundaries)]
            public double[] loadDocLayer;
        }

        /// <summary>
        /// The string pointer moves the later fields with bitness. In 64-bit, stressPointCount is
        /// at 0, itemName at 8, numberOfTests at 16 and stressPoint at 24, for 3224 bytes; in
        /// 32-bit, itemName is at 4, numberOfTests at 8 and stressPoint at 16, for 3216 bytes.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public struct Curves
        {
            public Int32 stressPointCount;
            public string itemName;
            public Int32 numberOfTests;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxStressPoints)]
            public StressPoint[] stressPoint;
        }

        /// <summary>
        /// Name pointer, then four doubles giving the two end points; 40 bytes in a 64-bit process.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public struct ForbiddenLine
        {
            public string itemName;
            public double x1;
            public double y1;
            public double x2;
            public double y2;
        }

        /// <summary>
        /// Name pointer followed by six doubles for the two end points and the two strength values;
        /// 56 bytes in a 64-bit process.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public struct GeoTextile
        {
            public string geoTextileName;
            public double xStart;
            public double yStart;
            public double xEnd;
            public double yEnd;
            public double tensileStrenght;
            public double reductionZone;
        }

        /// <summary>
        /// Name pointer followed by five doubles; 48 bytes in a 64-bit process.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public struct LineLoad
        {
            public string itemName;
	        public double magnitude;
	        public double x;
	        public double y;
	        public double dirAngle;
	        public double distriAngle ;
        }

        /// <summary>
        /// These must be const, because attribute arguments such as DllImport's library name,
        /// SizeConst and Pack accept only compile-time constants. Changing any value here changes
        /// the byte layout of every record that uses it, which must still match the native side.
        /// </summary>
        public static class MStabConstants
        {
            /// <summary>
            /// Resolved through the normal native library search when the first extern is called,
            /// not when this class loads.
            /// </summary>
            public const string dgsSerializer = "DGSMStabSerializer.dll";
            /// <summary>
            /// Sizes six arrays: the consolidation, earthquake, free-water and temporary-load layer
            /// arrays, ConsolidationLayer itself, and WaterData's PL array.
            /// </summary>
            public const int maxBoundaries = 500;
            public const int maxForbiddenLines = 10;
            public const int maxGeotextiles = 10;
            public const int maxLoads = 10;
            public const int maxNails = 10;
            public const int maxSlipPoints = 100;
            public const int maxSoilGroups = 100;
            public const int maxStressPoints = 100;
            /// <summary>
            /// Shared by MStabSigmaTauCurves and MStabBondStressDiagrams; together with
            /// maxStressPoints it fixes their embedded size at 1000 × 100 StressPoint entries.
            /// </summary>
            public const int maxStressTables = 1000;
            public const int pLMaxLength = 8; //PL file will only read byte alignment up to 8
        }

        /// <summary>
        /// itemName is a pointer and useDefault a four-byte BOOL, so in 64-bit x sits at 16 after
        /// padding. The four lateral and shear arrays use the literal 1000 rather than a constant
        /// and make up 32,000 of each entry's bytes, whatever the two point counts hold.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public struct Nail
        {
            public string itemName;
            public bool useDefault;
            public double x;
            public double y;
            public double horizontalSpacing;
            public double direction;
            public double length;
            public double diameterNail;
            public double diameterGrout;
            public double yieldForce;
            public double plasticMoment;
            public double bendingStiffness;
            public Int32 bearingPlate;
            public Int32 NumberOfLateralStressPoints;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
            public double[] LateralDistance;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
            public double[] LateralSigma;
            public Int32 NumberOfShearStressPoints;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
            public double[] ShearDistance;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
            public double[] ShearSigma;
        }

        /// <summary>
        /// Two Int32 values, 8 bytes with no padding; WaterData embeds maxBoundaries of them.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public struct PL
        {
            public Int32 pLTop;
            public Int32 pLBot;
        }

        /// <summary>
        /// Two doubles, 16 bytes, blittable.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public struct Point
        {
            public double x;
            public double y;
        }

        /// <summary>
        /// Four doubles, 32 bytes; this size drives the 3,200 bytes of stress points inside each
        /// Curves entry.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public struct StressPoint
        {
            public double sigma;
            public double tau;
            public double tauCharacteristic;
            public double tauMean;
        }

        /// <summary>
        /// Name pointer, four doubles, then loadType plus four bytes of padding; 48 bytes in a
        /// 64-bit process.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public struct UniformLoad
        {
            public string itemName;
            public double magnitude;
            public double xStart;
            public double xend;
            public double distriAngle;
            public Int32 loadType;
        }

        /// <summary>
        /// In 64-bit, name is at 0, phreaLine at 8, level at 16 after padding, countPls at 24, and
        /// pLs at 28, since PL needs only four-byte alignment. The 4000-byte array brings the size
        /// to 4028, padded to 4032 because of the double.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = MStabConstants.pLMaxLength)]
        public struct WaterData
        {
            public string name;
            public Int32 phreaLine;
            public double level;
            public Int32 countPls;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MStabConstants.maxBoundaries)]
            public PL[] pLs;
        }
    }
}
