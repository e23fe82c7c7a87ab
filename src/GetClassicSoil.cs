/*
 * Reads soil data from the native classic reader by handle: the list of soil names, single numeric
 * parameters looked up by soil and parameter name, sigma-tau curves, bond stress diagrams, soil
 * resistance and a soil's stress table names. Where a method sets up a new result object, it first
 * presets every string slot with a buffer of 1024 '\0' characters for the native call to fill.
 * Unlike the geometry reader, failures are mostly absorbed. A false result becomes a
 * ClassicSoilException that is caught at once, so callers get no signal and must judge the
 * returned values themselves.
 */
using System;

namespace Quarovan.MStab.IO.Classic
{
    [Serializable]
    public class ClassicSoilException : Exception
    {
        public ClassicSoilException()
        { }

        public ClassicSoilException(string message)
            : base(message)
        { }

        public ClassicSoilException(string message, Exception inner)
            : base(message, inner)
        { }

        protected ClassicSoilException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }

    /// <summary>
    /// A non-static class whose members are all static; nothing is shared between calls.
    /// </summary>
    class GetClassicSoil
    {
    
        public static void GetClassicSoilList(int handle, ref ClassicSoilFunctionDefinitions.SoilNameList aSoilNameList)
        {            
            char[] chars = new char[1024];
            try
            {
                if (aSoilNameList == null)
                {
                    aSoilNameList = new ClassicSoilFunctionDefinitions.SoilNameList();
                    // Room for maxSoilGroups names, each starting as 1024 '\0' characters; this
                    // set-up happens only for a null argument.
                    aSoilNameList.soilName = new string[ClassicSoilFunctionDefinitions.SoilConstants.maxSoilGroups];
                    for (int i = 0; i < ClassicSoilFunctionDefinitions.SoilConstants.maxSoilGroups; i++)
                    {
                        aSoilNameList.soilName[i] = new string(chars);
                    }
                }

                // The exception thrown here is caught by this method's own handler, so a failed
                // read returns normally and the caller can't tell it from success.
                if (!ClassicSoilFunctionDefinitions.ClassicGetSoilNameList(handle, ref aSoilNameList))
                {
                    throw new ClassicSoilException("Could not get object from ClassicMStab");
                }
            }
            catch (ClassicSoilException)
            {
            }
        }

        public static void GetClassicSoilParamValueDouble(int handle, string SoilName, string SoilParam, ref double SoilValue)
        {
            try
            {
                // SoilName picks the soil and SoilParam the parameter; SoilValue is written only
                // by the native call, and a failed lookup returns without any signal to the
                // caller.
                if (!ClassicSoilFunctionDefinitions.ClassicGetSoilItemByName(handle, SoilName, SoilParam,  ref SoilValue))
                {
                    throw new ClassicSoilException("Could not get object from ClassicMStab");
                }
            }
            catch (ClassicSoilException)
            {
            }
        }

        public static void GetClassicMStabSigmaTau(int handle, ref ClassicMStabFunctionDefinitions.MStabSigmaTauCurves aSigmaTauCurves)
        {            
            try
            {
                char[] chars = new char[1024];
                if (aSigmaTauCurves == null)
                {
                    aSigmaTauCurves = new ClassicMStabFunctionDefinitions.MStabSigmaTauCurves();
                    // maxStressTables curve slots, each with its item name preset to a
                    // 1024-character '\0' buffer, created only when null is passed.
                    aSigmaTauCurves.curves = new ClassicMStabFunctionDefinitions.Curves[ClassicMStabFunctionDefinitions.MStabConstants.maxStressTables];
                    for (int i = 0; i < ClassicMStabFunctionDefinitions.MStabConstants.maxStressTables; i++)
                    {
                        aSigmaTauCurves.curves[i].itemName = new string(chars);
                    }
                }

                // The boolean result of this call is not checked, and nothing in the try throws
                // ClassicSoilException, so any exception raised here propagates.
                ClassicMStabFunctionDefinitions.ClassicGetSigmaTauCurves(handle, ref aSigmaTauCurves);
            }
            catch (ClassicSoilException)
            {
            }
        }

        public static void GetClassicMStabBondStresses(int handle, ref ClassicMStabFunctionDefinitions.MStabBondStressDiagrams bondStressDiagrams)
        {
            try
            {
                char[] chars = new char[1024];
                if (bondStressDiagrams == null)
                {
                    bondStressDiagrams = new ClassicMStabFunctionDefinitions.MStabBondStressDiagrams();
                    // Same layout and name buffers as the sigma-tau curves, using the same
                    // Curves type.
                    bondStressDiagrams.curves = new ClassicMStabFunctionDefinitions.Curves[ClassicMStabFunctionDefinitions.MStabConstants.maxStressTables];
                    for (int i = 0; i < ClassicMStabFunctionDefinitions.MStabConstants.maxStressTables; i++)
                    {
                        bondStressDiagrams.curves[i].itemName = new string(chars);
                    }
                }

                // As with the sigma-tau curves, the call's success flag is ignored.
                ClassicMStabFunctionDefinitions.ClassicGetBondStressDiagrams(handle, ref bondStressDiagrams);
            }
            catch (ClassicSoilException)
            {
            }
        }

        public static void GetClassicSoilResistance(int handle, ref ClassicMStabFunctionDefinitions.MStabSoilResistance soilResistance)
        {
            // No null handling and no exception handling: the object goes straight to the native
            // call, and any exception reaches the caller.
            ClassicMStabFunctionDefinitions.ClassicGetSoilResistance(handle, ref soilResistance);
        }

        public static void GetClassicSoilItemString(int handle, string aSoilName, ref ClassicSoilFunctionDefinitions.SoilParamListString aStressNames)
        {
            try
            {
                char[] chars = new char[1024];
                if (aStressNames == null)
                {
                    aStressNames = new ClassicSoilFunctionDefinitions.SoilParamListString();
                }
                // Both table names are reset to 1024-character '\0' buffers on every call, even on
                // an object the caller supplied, which replaces any names it held.
                aStressNames.StressTableName = new string(chars);
                aStressNames.SoilBondStressTableName = new string(chars);

                // aSoilName selects the soil whose stress table and bond stress table names are
                // read.
                ClassicSoilFunctionDefinitions.ClassicGetSoilItemString(handle, aSoilName, ref aStressNames);
            }
            catch (ClassicSoilException)
            {
            }
        }
    }
}
