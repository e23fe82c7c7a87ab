/*
 * Converts a classic stability input file into a StabilityModel through a handle managed by
 * MStabSerializerDefinitions, and exposes P/Invoke wrappers for the serializer's soil-list and
 * soil-parameter routines. ConvertProject hands off to Converter.ConvertClassicMStab, which checks
 * the .sti extension, creates a handle and loads the file. It then passes the handle through
 * header, soil, geometry, water net, soil model, loads, definitions, geotextile, calculation and
 * probabilistic-default readers in a fixed order. The geometry reader yields the surface, arc and
 * point maps that several later readers take. Every path destroys the handle, and failures end in
 * a null result or an unchanged model rather than an exception.
 */
using System;
using Quarovan.Stability;
namespace Quarovan.MStab.IO.Classic
{
    public class ClassicMstabConvertor
    {
        /// <returns><see cref="StabilityModel"/>The new object</returns>
        public object ConvertProject(string oldProjectFileName)
        {
            // A fresh Converter is made on each call, so no state carries over between
            // conversions. The result is null when the extension is wrong, the file fails to load
            // or any step throws, and callers must cast a non-null result to StabilityModel.
            return new Converter().ConvertClassicMStab(oldProjectFileName);
        }
    }   
    /// <summary>
    /// Public forwarders over entry points in DGSMStabSerializer.dll. Each takes the integer
    /// serializer handle, passes its other arguments on unchanged and returns the native bool,
    /// while the extern declarations themselves stay private.
    /// </summary>
    public static class ClassicSoilFunctionDefinitions
    {
        #region DllImports
        /*Soils*/
        [System.Runtime.InteropServices.DllImport(SoilConstants.dgsSerializer)]
        private static extern bool GetExternalSoilNameList(int aHandle, ref SoilNameList aResult);
        
        /// <summary>
        /// The list is passed by value with the default In direction, so it is marshalled into the
        /// native call only and nothing the native side writes is copied back into it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(SoilConstants.dgsSerializer)]
        private static extern bool SetExternalSoilNameList(int aHandle, SoilNameList aResult);
        
        /// <summary>
        /// The ref argument lets the native side fill the managed SoilParamList, including its
        /// embedded array of maxParamNr strings.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(SoilConstants.dgsSerializer)]
        private static extern bool GetExternalSoilParamList(int aHandle, ref SoilParamList aResult);
        
        /// <summary>
        /// The soil and the parameter are both identified by string. The double result comes back
        /// through aResult, and the bool return is the only success signal.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(SoilConstants.dgsSerializer)]
        private static extern bool GetExternalSoilItemByName(int aHandle, string aSoilName, string aSoilParam, ref double aResult);
        
        [System.Runtime.InteropServices.DllImport(SoilConstants.dgsSerializer)]
        private static extern bool SetExternalSoilItemByName(int aHandle, string aSoilName, string aSoilParam, double aUpdateValue);
        
        /// <summary>
        /// Exchanges the two table-name strings of SoilParamListString for the named soil; the
        /// getter fills the object through ref, and the setter only sends it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(SoilConstants.dgsSerializer)]
        private static extern bool GetExternalSoilItemString(int aHandle, string aSoilName, ref SoilParamListString aResult);
        
        [System.Runtime.InteropServices.DllImport(SoilConstants.dgsSerializer)]
        private static extern bool SetExternalSoilItemString(int aHandle, string aSoilName, SoilParamListString aUpdateValue);   
        #endregion //DllImports   
        #region Methods
        /*Soils*/
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible")]
        public static bool ClassicGetSoilNameList(int handle, ref SoilNameList aResult)
        {
            // Because aResult is passed on by ref, whatever the native side writes into it reaches
            // the caller's variable directly.
            return GetExternalSoilNameList(handle, ref aResult);
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible")]
        public static bool ClassicSetSoilNameList(int handle, SoilNameList aResult)
        {
            return SetExternalSoilNameList(handle, aResult);
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible")]
        public static bool ClassicGetSoilParamList(int handle, ref SoilParamList aResult)
        {
            return GetExternalSoilParamList(handle, ref aResult);
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible")]
        public static bool ClassicGetSoilItemByName(int handle, string aSoilName, string aSoilParam, ref double aResult)
        {
            return GetExternalSoilItemByName(handle, aSoilName, aSoilParam, ref aResult);
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible")]
        public static bool ClassicSetSoilItemByName(int handle, string aSoilName, string aSoilParam, double aUpdateValue)
        {
            return SetExternalSoilItemByName(handle, aSoilName, aSoilParam, aUpdateValue);
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible")]
        public static bool ClassicGetSoilItemString(int handle, string aSoilName, ref SoilParamListString aResult)
        {
            return GetExternalSoilItemString(handle, aSoilName, ref aResult);
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible")]
        public static bool ClassicSetSoilItemString(int handle, string aSoilName, SoilParamListString aUpdateValue)
        {
            return SetExternalSoilItemString(handle, aSoilName, aUpdateValue);
        }
        #endregion //Methods
        #region Classes and structures
        /*Soils*/
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
        public class SoilNameList
        {
            /// <summary>
            /// dummy is private and never set in managed code, yet it holds the first slot of the
            /// sequential layout. Removing it would shift numberOfItems and the array to offsets
            /// the native side does not expect.
            /// </summary>
            private int dummy;
            public int numberOfItems;
            /// <summary>
            /// ByValArray with SizeConst embeds maxSoilGroups (100) string slots directly in the
            /// structure rather than a pointer to a separate array.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = SoilConstants.maxSoilGroups)]
            public string[] soilName;
        }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
        public class SoilParamList
        {
            private int dummy;
            public int numberOfItems;
            /// <summary>
            /// The embedded array here has maxParamNr (1024) slots, so this structure is far larger
            /// than SoilNameList when marshalled.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = SoilConstants.maxParamNr)]
            public string[] soilParams;
        }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
        public class SoilParamListString
        {
            /// <summary>
            /// Dummy keeps the leading slot so the two string fields sit at the offsets the native
            /// side reads; the field order must stay as it is.
            /// </summary>
            private int Dummy;
            public string StressTableName;
            public string SoilBondStressTableName;
        }
        public static class SoilConstants
        {
            /// <summary>
            /// Every DllImport in ClassicSoilFunctionDefinitions names this constant, so all soil
            /// routines load the same library.
            /// </summary>
            public const string dgsSerializer = "DGSMStabSerializer.dll";
            /// <summary>
            /// maxParamNr and maxSoilGroups are baked into the SizeConst of the embedded arrays, so
            /// changing them changes the marshalled layout itself.
            /// </summary>
            public const int maxParamNr = 1024;
            public const int maxSoilGroups = 100;
        }
        #endregion //Classes and structures
    }
    public class Converter
    {
        public StabilityModel ConvertClassicMStab(string classicFileName)
        {
            // Sets the invariant culture on the calling thread, so culture-sensitive parsing and
            // formatting here, and the ToLower below, behave the same on every machine. The
            // setting stays in place after the method returns.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            var mstabDllInterface = new MStabSerializerDefinitions();
            try
            {
                // The handle exists before the file name is checked, which is why the catch below
                // must also destroy it when the name is rejected.
                mstabDllInterface.ClassicCreateHandle();
            
                var stabilityModel = new StabilityModel();
            
                // A case-insensitive suffix test: "Dike.STI" and "dike.sti" pass, while
                // "dike.sti.bak" is rejected before any load is tried.
                if (!classicFileName.ToLower().EndsWith(".sti"))
                {
                    throw (new Exception("Incorrect filename format"));
                }
                // A false result from the load becomes an exception and goes to the catch below,
                // which yields a null return.
                if (!mstabDllInterface.ClassicLoadMStabFile(classicFileName))
                {
                    throw (new Exception("Could not load classic MStab input file"));
                }

                // The whole model build runs inside
                // DataEventPublisher.InvokeWithoutPublishingEvents. The handle value is read from
                // ClassicGetHandle at this point and passed in as a plain int.
                Standard.EventPublisher.DataEventPublisher.InvokeWithoutPublishingEvents(() =>
                                                                                             {
                                                                                                 CreateStabilityModel(
                                                                                                     mstabDllInterface.
                                                                                                         ClassicGetHandle,
                                                                                                     stabilityModel,
                                                                                                     classicFileName);
                                                                                             });

                // On the success path the handle is destroyed before the model is returned. No
                // finally is used, so the catch repeats this call for the failure path.
                mstabDllInterface.ClassicDestroyHandle();

                return stabilityModel;
            }
            catch (Exception)
            {
                // Any exception from the handle calls, the checks or the build ends here. The
                // method then falls through to return null.
                mstabDllInterface.ClassicDestroyHandle();
            }
            return null;
        }

        public void ImportGeoDataFromClassicGeoFile(StabilityModel stabilityModel, string classicFileName)
        {
            // Like the .sti import, this changes the thread culture to invariant for good, not
            // only for this call.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            var mstabDllInterface = new MStabSerializerDefinitions();
            try
            {
                // Any exception in this try, including a rejected extension or a failed load, is
                // caught and dropped. The caller cannot tell from the outcome whether geometry was
                // added.
                mstabDllInterface.ClassicCreateHandle();
            
                // Only names ending in ".geo", in any letter case, are accepted. "Dike.GEO"
                // passes, while "dike.sti" is rejected.
                if (!classicFileName.ToLower().EndsWith(".geo"))
                {
                    throw(new Exception("Incorrect filename format"));    
                }
                if (!mstabDllInterface.ClassicLoadMStabFile(classicFileName))
                {
                    throw (new Exception("Could not load classic MStab input file"));
                }
                // Geometry is added to the model the caller supplied rather than to a new one;
                // nothing else is read from the file.
                CreateGeoObjects(mstabDllInterface.ClassicGetHandle, stabilityModel);

            }
            catch (Exception)
            {
            }
            finally
            {
                // The finally destroys the handle on every path, whether the import succeeded, was
                // rejected or threw.
                mstabDllInterface.ClassicDestroyHandle();
            }
        }

        private void CreateStabilityModel(int handle, StabilityModel stabilityModel, string classicFileName)
        {
            // This check sits outside the try, so a zero handle throws to the caller. In
            // ConvertClassicMStab that exception is caught and turns into a null result.
            if (handle == 0)
            {
                throw(new Exception("Invalid ClassicMStab FileHandle"));    
            }
            // An exception from any reader skips every later step and is passed on, so that
            // ConvertClassicMStab returns null rather than a partly filled model.
            try
            {
                //-----------------------------------------------
                // Header
                //-----------------------------------------------
                var header = new Header();
                // Only the header reader gets the file name; it writes into
                // stabilityModel.ProjectInfo.
                header.GetHeaderInfo(handle, classicFileName, stabilityModel.ProjectInfo);

                //-----------------------------------------------
                // Soil data
                //-----------------------------------------------
                var soilData = new SoilData();
                // stabilityModel is a by-value parameter of this method. If GetSoilData assigned a
                // new instance through ref, the later steps here would use that instance, but
                // ConvertClassicMStab would still return its own.
                soilData.GetSoilData(handle, ref stabilityModel);

                //-----------------------------------------------
                // Geometry
                //-----------------------------------------------
                System.Collections.Generic.Dictionary<Quarovan.Geometry.GeometrySurface, int> dictSurfaces = null;
                System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<Quarovan.Geometry.GeometryCurve>> geometryArcs = null;
                System.Collections.Generic.Dictionary<Quarovan.Geometry.GeometryCurve, System.Collections.Generic.List<Quarovan.Geometry.GeometryCurve>> geometryCurveToPoints = null;
                System.Collections.Generic.List<Quarovan.Geometry.GeometryPoint> nonOptimalizedPoints = null;
                var geometry = new Geometry();
                // The four maps start as null and are filled here through ref. The water net, soil
                // model, loads and definitions readers all take dictSurfaces, so geometry must be
                // read before them.
                geometry.GetGeometryData(handle, stabilityModel, ref dictSurfaces, ref geometryArcs, ref geometryCurveToPoints, ref nonOptimalizedPoints);

                //-----------------------------------------------
                // Waternet
                //-----------------------------------------------
                var waternet = new Waternet();
                // The water net reader needs three outputs of the geometry step: the surface map,
                // the arcs grouped by long key and the list of non-optimised points.
                waternet.GetWaterNet(handle, stabilityModel, dictSurfaces, geometryArcs, nonOptimalizedPoints);

                //-----------------------------------------------
                // SoilModel
                //-----------------------------------------------
                var soilModel = new SoilModelInfo();
                // The soil model is assigned using the surface map, so it depends on the geometry
                // surfaces built above.
                soilModel.GetSoilModel(handle, stabilityModel, dictSurfaces);

                //-----------------------------------------------
                // Loads
                //-----------------------------------------------
                var loads = new Loads();
                // Loads and definitions both receive dictSurfaces as well, so their position after
                // the geometry step must be kept.
                loads.GetLoads(handle, stabilityModel, dictSurfaces);

                //-----------------------------------------------
                // Definitions
                //-----------------------------------------------
                var definitions = new Definitions();
                definitions.GetDefinitions(handle, stabilityModel, dictSurfaces);

                //-----------------------------------------------
                // GeoTextiles
                //-----------------------------------------------
                var geoTextiles = new GeoTextiles();
                // Geotextiles and calculation settings take only the handle and the model, not the
                // geometry maps.
                geoTextiles.GetGeoTextiles(handle, stabilityModel);

                //-----------------------------------------------
                // Calculation
                //-----------------------------------------------
                var calculation = new Calculation();
                // After the calculation settings, the same SoilData instance used for soils reads
                // the probabilistic defaults, which makes that the last step.
                calculation.GetCalculation(handle, stabilityModel);

                //-----------------------------------------------
                // Probabilistic defaults
                //-----------------------------------------------
                soilData.GetProbabilisticDefaults(handle, stabilityModel);

            }
            catch (Exception)
            {
                throw;
            }
        }

        private void CreateGeoObjects(int handle, StabilityModel stabilityModel)
        {
            // A zero handle throws before the try. In ImportGeoDataFromClassicGeoFile that
            // exception is caught and dropped, so the model stays as it was.
            if (handle == 0)
            {
                throw (new Exception("Invalid ClassicMStab FileHandle"));
            }
            try
            {
                //-----------------------------------------------
                // Geometry
                //-----------------------------------------------
                System.Collections.Generic.Dictionary<Quarovan.Geometry.GeometrySurface, int> dictSurfaces = null;
                System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<Quarovan.Geometry.GeometryCurve>> geometryArcs = null;
                System.Collections.Generic.Dictionary<Quarovan.Geometry.GeometryCurve, System.Collections.Generic.List<Quarovan.Geometry.GeometryCurve>> geometryCurveToPoints = null;
                System.Collections.Generic.List<Quarovan.Geometry.GeometryPoint> nonOptimalizedPoints = null;
                var geometry = new Geometry();
                // This is the same geometry step as in the full import. Any exception it raises is
                // dropped by the catch below.
                geometry.GetGeometryData(handle, stabilityModel, ref dictSurfaces, ref geometryArcs, ref geometryCurveToPoints, ref nonOptimalizedPoints);

            }
            catch (Exception)
            {

            }
        }
    }

}
