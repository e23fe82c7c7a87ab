/*
 * Wraps each ClassicGet… function from ClassicMStabFunctionDefinitions in a method that fills one
 * result object for a given handle. Every method follows the same path: create the result only
 * when the caller passed null, seed its string fields with 1024 NUL characters, and call the
 * getter with the handle and the ref argument. A false result becomes a ClassicMStabException that
 * is passed on to the caller. The handle is passed through untouched and is neither checked nor
 * released here.
 */
using Quarovan.Geometry;
using static Quarovan.MStab.IO.Classic.ClassicMStabFunctionDefinitions;
namespace Quarovan.MStab.IO.Classic
{
    /// <summary>
    /// Class containing the get methods for the Classic ClassicMStab
    /// </summary>
    public static class GetClassicMStab
    {
        #region Methods
        /// <summary>
        /// Get classic identification titles
        /// </summary>
        public static void GetClassicIdentificationTitles(int handle, ref MStabIdentificationTitles aIdentificationTitles)
        {
            // A string built from this array is 1024 '\0' characters long. Unlike the other
            // methods, the array is declared outside the try and the titles are seeded even when
            // the caller supplied an object.
            var str = new char[1024];
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if(aIdentificationTitles == null)
                {
                    // Only a null argument is replaced. Because the parameter is ref, the caller's
                    // variable receives the new instance.
                    aIdentificationTitles = new MStabIdentificationTitles();
                }
                // All three titles are overwritten before the call. For example, an object passed
                // in with projectTitle1 = "Dike" reaches the getter with a 1024-NUL string in that
                // field instead.
                aIdentificationTitles.projectTitle1 = new string(str);
                aIdentificationTitles.projectTitle2 = new string(str);
                aIdentificationTitles.projectTitle3 = new string(str);
                
                // The exception thrown here is passed on by the catch directly below.
                if (!ClassicGetIdentificationTitles(handle, ref aIdentificationTitles))
                    throw(new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic consolidationdegree
        /// </summary>
        public static void GetClassicConsolidationDegree(int handle, ref MStabConsolidationDegree aConsolidationDegree)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aConsolidationDegree == null)
                {
                    // This structure gets no string seeding, so it reaches the getter as its
                    // parameterless constructor leaves it.
                    aConsolidationDegree = new MStabConsolidationDegree();
                }
                // Any exception from the getter, a ClassicMStabException included, propagates to
                // the caller, and the same holds in every method of this class.
                if (!ClassicGetConsolidationDegree(handle, ref aConsolidationDegree))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic modelfactor
        /// </summary>
        public static void GetClassicModelFactor(int handle, ref MStabModelFactor aModelfactor)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aModelfactor == null)
                {
                    // An object passed in by the caller is reused as is, so the getter writes into
                    // the caller's existing instance.
                    aModelfactor = new MStabModelFactor();
                }
                if (!ClassicGetModelFactor(handle, ref aModelfactor))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic probabilistic defaults
        /// </summary>
        public static void GetClassicProbabilisticDefaults(int handle, ref MStabProbabilisticDefaults probabilisticDefaults)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (probabilisticDefaults == null)
                {
                    // A null argument is replaced with a fresh MStabProbabilisticDefaults, which
                    // the caller's variable then refers to.
                    probabilisticDefaults = new MStabProbabilisticDefaults();
                }
                if (!ClassicGetProbabilisticDefaults(handle, ref probabilisticDefaults))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic earthquake degree
        /// </summary>
        public static void GetClassicEarthQuakeDegree(int handle, ref MStabEarthQuakeDegree aEarthQuakeDegree)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aEarthQuakeDegree == null)
                {
                    // The earthquake degree and the earthquake data are separate structures filled
                    // by separate getters.
                    aEarthQuakeDegree = new MStabEarthQuakeDegree();
                }
                if (!ClassicGetEarthQuakeDegree(handle, ref aEarthQuakeDegree))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic lineloads
        /// </summary>
        public static void GetClassicLineLoads(int handle, ref MStabLineLoads aLineLoads)
        {
            try
            {
                // Here str is declared inside the try and is used only when a fresh object is
                // built.
                var str = new char[1024];
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aLineLoads == null)
                {
                    aLineLoads = new MStabLineLoads();
                    // A fresh MStabLineLoads gets exactly maxLoads entries. An object from the
                    // caller keeps its own array, whatever its length, and none of its names are
                    // reseeded.
                    aLineLoads.lineLoad = new LineLoad[MStabConstants.maxLoads];
                    for (int i = 0; i < MStabConstants.maxLoads; i++)
                    {
                        aLineLoads.lineLoad[i].itemName = new string(str);
                    }
                }
                if (!ClassicGetLineLoads(handle, ref aLineLoads))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic defaultnail
        /// </summary>
        public static void GetClassicDefaultNail(int handle, ref MStabDefaultNail defaultNail)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (defaultNail == null)
                {
                    // A default nail has no string fields to seed, unlike the nail list below.
                    defaultNail = new MStabDefaultNail();
                }
                if (!ClassicGetDefaultNail(handle, ref defaultNail))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic nail
        /// </summary>
        public static void GetClassicNail(int handle, ref MStabNails aNails)
        {
            try
            {
                var str = new char[1024];
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aNails == null)
                {
                    aNails = new MStabNails();
                    // Like line loads, a new nail list gets maxNails entries, each with a
                    // 1024-NUL itemName; a caller-supplied list is left as it is.
                    aNails.nail = new Nail[MStabConstants.maxNails];
                    for (int i = 0; i < MStabConstants.maxNails; i++)
                    {
                        aNails.nail[i].itemName = new string(str);
                    }
                }
                if (!ClassicGetNails(handle, ref aNails))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic uniformloads
        /// </summary>
        public static void GetClassicUniformLoads(int handle, ref MStabUniformLoads aUniformLoads)
        {
            try
            {
                var str = new char[1024];
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aUniformLoads == null)
                {
                    aUniformLoads = new MStabUniformLoads();
                    // Uniform loads follow the same maxLoads-entry pattern, and each itemName is
                    // seeded with a separate 1024-character string.
                    aUniformLoads.uniformLoad = new UniformLoad[MStabConstants.maxLoads];
                    for (int i = 0; i < MStabConstants.maxLoads; i++)
                    {
                        aUniformLoads.uniformLoad[i].itemName = new string(str);
                    }
                }
                if (!ClassicGetUniformLoads(handle, ref aUniformLoads))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic temporallyloads
        /// </summary>
        public static void GetClassicTemporallyLoadsDegree(int handle, ref MStabTemporaryLoadsDegree aTemporaryLoadsDegree)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aTemporaryLoadsDegree == null)
                {
                    aTemporaryLoadsDegree = new MStabTemporaryLoadsDegree();
                }
                // The method name spells "Temporally" while the structure and getter use
                // "Temporary"; a search must cover both spellings to find the pair.
                if (!ClassicGetTemporaryLoadsDegree(handle, ref aTemporaryLoadsDegree))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic earthquake
        /// </summary>
        public static void GetClassicEarthQuake(int handle, ref MStabEarthQuake aEarthquake)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aEarthquake == null)
                {
                    aEarthquake = new MStabEarthQuake();
                }
                // As with the earthquake degree, a false return is passed on as an exception.
                if (!ClassicGetEarthQuake(handle, ref aEarthquake))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic tree on slope
        /// </summary>
        public static void GetClassicTreeOnSlope(int handle, ref MStabTreeOnSlope aTreeOnSlope)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aTreeOnSlope == null)
                {
                    aTreeOnSlope = new MStabTreeOnSlope();
                }
                // The tree-on-slope data is fetched in one call; a caller-supplied object is
                // filled in place.
                if (!ClassicGetTreeOnSlope(handle, ref aTreeOnSlope))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic geotextile
        /// </summary>
        public static void GetClassicGeoTextiles(int handle, ref MStabGeoTextiles aGeoTextiles)
        {
            try
            {
                var str = new char[1024];
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aGeoTextiles == null)
                {
                    aGeoTextiles = new MStabGeoTextiles();
                    // A new geotextile list gets maxGeotextiles entries. The seeded field is
                    // geoTextileName, not itemName as in the load and nail lists.
                    aGeoTextiles.geoTextiles = new GeoTextile[MStabConstants.maxGeotextiles];
                    for (int i = 0; i < MStabConstants.maxGeotextiles; i++)
                    {
                        aGeoTextiles.geoTextiles[i].geoTextileName = new string(str);
                    }
                }
                if (!ClassicGetGeoTextiles(handle, ref aGeoTextiles))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic circles
        /// </summary>
        public static void GetClassicCircles(int handle, ref MStabCircles aCircles)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aCircles == null)
                {
                    // The circles structure is created bare, with no seeded strings.
                    aCircles = new MStabCircles();
                }
                if (!ClassicGetCircles(handle, ref aCircles))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic forbiddenlines
        /// </summary>
        public static void GetClassicForbiddenLines(int handle, ref MStabForbiddenLines aForbiddenLines)
        {
            try
            {
                var str = new char[1024];
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aForbiddenLines == null)
                {
                    aForbiddenLines = new MStabForbiddenLines();
                    // Forbidden lines also use a maxForbiddenLines-entry array, here named lines,
                    // with itemName seeded on each entry.
                    aForbiddenLines.lines = new ForbiddenLine[MStabConstants.maxForbiddenLines];
                    for (int i = 0; i < MStabConstants.maxForbiddenLines; i++)
                    {
                        aForbiddenLines.lines[i].itemName = new string(str);
                    }
                }
                if (!ClassicGetForbiddenLines(handle, ref aForbiddenLines))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic reference Cu
        /// </summary>
        public static void GetClassicReferenceCu(int handle, ref MStabReferenceLevelCU aReferenceCu)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aReferenceCu == null)
                {
                    aReferenceCu = new MStabReferenceLevelCU();
                }
                // The structure type spells "CU" while the getter spells "Cu"; both refer to the
                // reference-level data filled here.
                if (!ClassicGetReferenceLevelCu(handle, ref aReferenceCu))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic horizontal balance
        /// </summary>
        public static void GetClassicHorizontalBalance(int handle, ref MStabHorizontalBalance aHorizontalBalance)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aHorizontalBalance == null)
                {
                    aHorizontalBalance = new MStabHorizontalBalance();
                }
                // The horizontal balance data comes back through the ref argument in a single
                // call.
                if (!ClassicGetHorizontalBalance(handle, ref aHorizontalBalance))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic slip spencer (1), for circular start phase
        /// </summary>
        public static void GetClassicSpencer1(int handle, ref MStabSlipSpencer aSlipSpencer)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aSlipSpencer == null)
                {
                    aSlipSpencer = new MStabSlipSpencer();
                }
                // Spencer1 and Spencer2 fill the same MStabSlipSpencer type from different
                // getters. Passing one shared object to both methods makes the second getter write
                // into the instance the first one filled, so separate instances are needed to keep
                // both.
                if (!ClassicGetSlipSpencer1(handle, ref aSlipSpencer))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic slip spencer (2), for circular end phase and for uplift phase
        /// </summary>
        public static void GetClassicSpencer2(int handle, ref MStabSlipSpencer aSlipSpencer)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aSlipSpencer == null)
                {
                    aSlipSpencer = new MStabSlipSpencer();
                }
                // This getter covers the circular end phase and the uplift phase named in the
                // summary above, while Spencer1 covers the start phase.
                if (!ClassicGetSlipSpencer2(handle, ref aSlipSpencer))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic slipinterval
        /// </summary>
        public static void GetClassicSlipInterval(int handle, ref MStabSlipInterval slipInterval)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (slipInterval == null)
                {
                    slipInterval = new MStabSlipInterval();
                }
                // This is the only method with its own message text.
                if (!ClassicGetSlipInterval(handle, ref slipInterval))
                    throw (new ClassicMStabException("Could not get slip interval from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic lift slip data
        /// </summary>
        public static void GetClassicSlipLiftData(int handle, ref MStabLiftSlipData aLiftSlipData)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aLiftSlipData == null)
                {
                    aLiftSlipData = new MStabLiftSlipData();
                }
                // Lift slip data is created bare when null and filled by a single getter call.
                if (!ClassicGetLiftSlipData(handle, ref aLiftSlipData))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic requested circleslices
        /// </summary>
        public static void GetClassicRequestedCircleSlices(int handle, ref MStabRequestedCircleSlices aRequestedCircleSlices)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aRequestedCircleSlices == null)
                {
                    aRequestedCircleSlices = new MStabRequestedCircleSlices();
                }
                // The requested circle, lift and Spencer slice counts are three separate
                // structures, each with its own getter.
                if (!ClassicGetRequestedCircleSlices(handle, ref aRequestedCircleSlices))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic requested liftslices
        /// </summary>
        public static void GetClassicRequestedLiftSlices(int handle, ref MStabRequestedLiftSlices aRequestedLiftSlices)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aRequestedLiftSlices == null)
                {
                    aRequestedLiftSlices = new MStabRequestedLiftSlices();
                }
                // Lift slices are read independently of the circle slices above, so calling order
                // between them does not matter here.
                if (!ClassicGetRequestedLiftSlices(handle, ref aRequestedLiftSlices))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic requested spencerslices
        /// </summary>
        public static void GetClassicRequestedSpencerSlices(int handle, ref MStabRequestedSpencerSlices aRequestedSpencerSlices)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aRequestedSpencerSlices == null)
                {
                    aRequestedSpencerSlices = new MStabRequestedSpencerSlices();
                }
                // The Spencer slice settings are distinct from the MStabSlipSpencer data read by
                // Spencer1 and Spencer2.
                if (!ClassicGetRequestedSpencerSlices(handle, ref aRequestedSpencerSlices))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic minimum required circle depth
        /// </summary>
        public static void GetClassicMinimumRequiredCircleDepth(int handle, ref MStabMinimalRequiredCircleDepth aMinimumRequiredCircleDepth)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aMinimumRequiredCircleDepth == null)
                {
                    // The structure name uses "Minimal" while the method uses "Minimum"; both
                    // refer to the same data.
                    aMinimumRequiredCircleDepth = new MStabMinimalRequiredCircleDepth();
                }
                if (!ClassicGetMinimumRequiredCircleDepth(handle, ref aMinimumRequiredCircleDepth))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic start safetyfactor
        /// </summary>
        public static void GetClassicStartSafetyFactor(int handle, ref MStabStartValueSafetyFactor aStartValueSafetyFactor)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aStartValueSafetyFactor == null)
                {
                    aStartValueSafetyFactor = new MStabStartValueSafetyFactor();
                }
                // The getter is named after a start value for the safety factor, matching the
                // MStabStartValueSafetyFactor type.
                if (!ClassicGetStartValueSafetyFactor(handle, ref aStartValueSafetyFactor))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic plotdata
        /// </summary>
        public static void GetClassicPlotData(int handle, ref MStabNewZonePlotData aNewZonePlotData)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aNewZonePlotData == null)
                {
                    aNewZonePlotData = new MStabNewZonePlotData();
                }
                // The method name says plot data, but the structure and getter are the new-zone
                // plot data.
                if (!ClassicGetNewZonePlotData(handle, ref aNewZonePlotData))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic unitweightwater
        /// </summary>
        public static void GetClassicUnitWeightWater(int handle, ref MStabUnitWeightWater aUnitWeightWater)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aUnitWeightWater == null)
                {
                    aUnitWeightWater = new MStabUnitWeightWater();
                }
                // The unit weight of water arrives as one structure; no strings are seeded.
                if (!ClassicGetUnitWeightWater(handle, ref aUnitWeightWater))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic mseepnet
        /// </summary>
        public static void GetClassicMSeepNet(int handle, ref MStabMSeepNet aMSeepNet)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aMSeepNet == null)
                {
                    aMSeepNet = new MStabMSeepNet();
                    // Here the buffer is created only inside the null branch, and only
                    // mSeepFileName is seeded with 1024 NUL characters.
                    var str = new char[1024];
                    aMSeepNet.mSeepFileName = new string(str);
                }
                if (!ClassicGetMSeepNet(handle, ref aMSeepNet))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic external waterlevels
        /// </summary>
        public static void GetClassicExternalWaterLevels(int handle, ref MStabExternalWaterLevels aExternalWaterLevels)
        {
            try
            {
                var str = new char[1024];
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aExternalWaterLevels == null)
                {
                    aExternalWaterLevels = new MStabExternalWaterLevels();
                    // External water levels use 8 entries, not the 10 used by the load and
                    // geotextile lists, and the loop below must keep the same bound of 8.
                    aExternalWaterLevels.waterProperties = new WaterData[8];
                    for (int i = 0; i < 8; i++)
                    {
                        aExternalWaterLevels.waterProperties[i].name = new string(str);
                    }
                }
                if (!ClassicGetWaterLevels(handle, ref aExternalWaterLevels))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic model
        /// </summary>
        public static void GetClassicModel(int handle, ref MStabModel aModel)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aModel == null)
                {
                    aModel = new MStabModel();
                }
                // The model settings are fetched whole; a caller-supplied MStabModel is filled in
                // place.
                if (!ClassicGetModel(handle, ref aModel))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic calculation options
        /// </summary>
        public static void GetClassicCalculationOptions(int handle, ref MStabCalculationOptions aCalcOptions)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aCalcOptions == null)
                {
                    aCalcOptions = new MStabCalculationOptions();
                }
                // Calculation options and genetic algorithm options are separate structures read
                // by separate getters.
                if (!ClassicGetCalculationOptions(handle, ref aCalcOptions))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        /// <summary>
        /// Get classic genetic algorithm options
        /// </summary>
        public static void GetClassicGeneticAlgorithmOptions(int handle, ref MStabGeneticAlgorithmOptions aGeneticAlgorithmOptions)
        {
            try
            {
                //----------------------------------------------------
                //last parameter is: result
                //----------------------------------------------------
                if (aGeneticAlgorithmOptions == null)
                {
                    aGeneticAlgorithmOptions = new MStabGeneticAlgorithmOptions();
                }
                if (!ClassicGetGeneticAlgorithmOptions(handle, ref aGeneticAlgorithmOptions))
                    throw (new ClassicMStabException("Could not get object from ClassicMStab"));
            }
            catch (ClassicMStabException)
            {
                throw;
            }
        }
        #endregion //Methods
    }
}
