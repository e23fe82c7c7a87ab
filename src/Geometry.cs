/*
 * Rebuilds the geometry of a classic stability input as points, curves, loops, surfaces and soil
 * layers in a StabilityModel, and sets its Left, Right and Bottom extent. GetGeometryData creates
 * points and curves, then CreateSoilSurface orders each layer's top and bottom curves, cuts them
 * where they cross, splits each layer into bodies, prunes dangling curves and chains the rest into
 * loops. Every step searches and extends the shared lists in stabilityModel.Geometry, matching
 * points by exact coordinates while they are created and with == afterwards. The ref dictionaries
 * return each surface's layer index, each boundary's ordered curves and the map of cut curves to
 * pieces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using Quarovan.Mathematics;
using Quarovan.Geometry;
using Quarovan.Geotechnics.Soils;
using Quarovan.Stability;

namespace Quarovan.MStab.IO.Classic
{
    /// <summary>
    /// Class to read the data from the Metro classic input file.
    /// </summary>
    class Geometry
    {
        #region Private Constants


        /// <summary>
        /// Identifier for the usage of a point.
        /// </summary>
        private enum PointType
        {
            /// <summary>
            /// point not used in a curve
            /// </summary>
            ptNotUsed = 0,

            /// <summary>
            /// point in a curve
            /// </summary>
            ptInCurve = 1,

            /// <summary>
            /// Water point
            /// </summary>
            ptWaterPoint = 2
        }

        /// <summary>
        /// Epsilon value for X comparison in RemoveOpenEndCurves function.
        /// This is a temporary kludge because objects do not yet have a common epsilon for geometry. 
        /// </summary>
        private const double Epsilon = 0.005;
        #endregion

        #region private members

        /// <summary>
        /// Relation between OLD Metro Classic curve index and new geometry curves.
        /// </summary>
        private Dictionary<long, List<long>> curveDictionary;

        /// <summary>
        /// CurveDictionary.
        /// </summary>
        public Dictionary<long, List<long>> CurveDictionary
        {
            // Returns the field's reference, so a caller that changes the dictionary changes the
            // one held here.
            get { return curveDictionary; }
        }

        /// <summary>
        /// Relation between OLD metro classic index and new geometry surfaces.
        /// </summary>
        private Dictionary<long, long> surfaceDictionary;

        /// <summary>
        /// The surface dictionary.
        /// </summary>
        public Dictionary<long, long> SurfaceDictionary
        {
            // Returns the live dictionary in the same way as CurveDictionary.
            get { return surfaceDictionary; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads points, curves, boundaries, layers and constants for the given file handle and
        /// rebuilds them in stabilityModel. The steps are: points, curves, split curves and layer
        /// surfaces, then the outer boundary loop, then the Left/Right/Bottom limits, and finally
        /// removal of curves and points that nothing uses. Water points go only into
        /// waternetGeometryPoints and are never added to the model. A failed read throws before the
        /// model is changed. Each later stage swallows its own exceptions, so a failing stage leaves
        /// a partial geometry and the later stages still run on it.
        /// </summary>
        public void GetGeometryData(int handle, StabilityModel stabilityModel,
            ref Dictionary<GeometrySurface, int> aSurfaceDictionary,
            ref Dictionary<long, List<GeometryCurve>> aBoundaryDictionary,
            ref Dictionary<GeometryCurve, List<GeometryCurve>> aCurveDictionary,
            ref List<GeometryPoint> waternetGeometryPoints)
        {
            // Only GeometryException is caught at the end. Each null check below therefore ends
            // the call quietly with the model untouched. A read failure leaves the method unless
            // it is itself a GeometryException.
            try
            {
                if (stabilityModel == null)
                {
                    throw new GeometryException(@"SoilGeometryModel Object not instantiated");
                }
                if (stabilityModel.Geometry == null)
                {
                    throw new GeometryException(@"GeometryData Object not instantiated");
                }
                if (stabilityModel.SoilModel == null)
                {
                    throw new GeometryException(@"SoilMaterials Object not instantiated");
                }

                // The five reader results start as null and are filled through ref by the
                // GetClassicGeometry calls. Later stages index into them directly.
                List<ClassicGeometryFunctionDefinitions.GeometryPoint> classicGeometryPoints = null;
                List<ClassicGeometryFunctionDefinitions.GeometryCurve> classicGeometryCurves = null;
                ClassicGeometryFunctionDefinitions.GeometryBoundaries classicGeometryBoundaries = null;
                ClassicGeometryFunctionDefinitions.GeometryLayers classicGeometryLayers = null;
                ClassicGeometryFunctionDefinitions.GeometryParam classicGeometryConstants = null;

                // read the data from the input file
                try
                {
                    // A failed read ends the import here, before the model is changed.
                    GetClassicGeometry.GetClassicGeometryPoints(handle, ref classicGeometryPoints);
                    GetClassicGeometry.GetClassicGeometryCurves(handle, ref classicGeometryCurves);
                    GetClassicGeometry.GetClassicGeometryBoundaries(handle, ref classicGeometryBoundaries);
                    GetClassicGeometry.GetClassicGeometryLayers(handle, ref classicGeometryLayers);
                    GetClassicGeometry.GetClassicGeometryConstants(handle, ref classicGeometryConstants);
                }
                catch (Exception)
                {
                    // A bare throw rethrows with the original stack trace. Read errors therefore
                    // leave the method, unlike errors in the later stages, which are swallowed
                    // where they occur.
                    throw;
                }

                // Extreme placeholders. Both branches of the directions block further down
                // overwrite all three, so these values remain only if an exception ends the method
                // in between.
                stabilityModel.Geometry.Left = double.MinValue;
                stabilityModel.Geometry.Right = double.MaxValue;
                stabilityModel.Geometry.Bottom = double.MinValue;
                // A fresh list is assigned on every call, so the caller's list is replaced. The
                // caller gets an empty list when there are no water points.
                waternetGeometryPoints = new List<GeometryPoint>();

                // One name counter serves both created model points and water points, so names are
                // consecutive across both. Skipped duplicates use no number.
                int pointCounter = 0;
                try
                {
                    // add geometry points
                    for (int index = 0; index < classicGeometryPoints.Count; index++)
                    {
                        // Duplicates are found by exact coordinate equality against points already
                        // in the model, using the axis swap applied below: classic x to X, classic
                        // z to Y, classic y to Z. Water points never enter the model, so this
                        // search never finds them.
                        List<GeometryPoint> pointList = stabilityModel.Geometry.Points.FindAll(
                            x => x.X == classicGeometryPoints[index].x && x.Y == classicGeometryPoints[index].z && x.Z == classicGeometryPoints[index].y);

                        // A non-water point whose coordinates already exist is skipped. Curves
                        // that name it later resolve to the first model point at those
                        // coordinates. Example: two classic points both at x 5, y 2, z 0 give one
                        // model point. Water points are always created, even when they repeat.
                        if (pointList.Count == 0 || classicGeometryPoints[index].pointType == (int)PointType.ptWaterPoint)
                        {
                            GeometryPoint geometryPoint = new GeometryPoint()
                            {
                                Name = string.Format("{0}", pointCounter++),
                                X = classicGeometryPoints[index].x,
                                Y = classicGeometryPoints[index].z,
                                Z = classicGeometryPoints[index].y
                            };

                            if (classicGeometryPoints[index].pointType == (int)PointType.ptWaterPoint)
                            {
                                waternetGeometryPoints.Add(geometryPoint);
                            }
                            else
                            {
                                // Only non-water points enter the model, so only these can be
                                // found by the curve and split searches.
                                stabilityModel.Geometry.Create(geometryPoint);
                            }
                        }
                    }

                }
                catch (Exception)
                {
                }

                #region Create geometry curves

                // Maps the 0-based classic curve index to the curve built for it. Curves with a
                // water end get no entry. GetSurfaces looks up boundary curves here.
                var classic2NewCurves = new Dictionary<long, GeometryCurve>();
                try
                {
                    // pointIndices are 1-based positions in the classic point list, hence the - 1
                    // below. A curve whose head or end is a water point is neither created nor
                    // mapped.
                    for (int index = 0; index < classicGeometryCurves.Count; index++)
                    {

                        // The name uses the 1-based classic position even when some curves are
                        // skipped, so names can have gaps, for example Curve 1 then Curve 3.
                        var curve = new GeometryCurve()
                        {
                            Name = string.Format(@"Curve {0}", index + 1)
                        };

                        //if the start or end point is waternet do not add it
                        if (classicGeometryPoints[classicGeometryCurves[index].pointIndices[0] - 1].pointType != (int)PointType.ptWaterPoint
                            && classicGeometryPoints[classicGeometryCurves[index].pointIndices[1] - 1].pointType != (int)PointType.ptWaterPoint)
                        {
                            // Ends are resolved by searching the model for a point with the same
                            // coordinates, not by list position. A curve whose end was merged as a
                            // duplicate therefore gets the surviving point. If nothing matches,
                            // Find returns null.
                            curve.HeadPoint = stabilityModel.Geometry.Points.Find(
                                                   x => x.X ==
                                                        classicGeometryPoints[
                                                            classicGeometryCurves[index].pointIndices[0] - 1].x &&
                                                        x.Y ==
                                                        classicGeometryPoints[
                                                            classicGeometryCurves[index].pointIndices[0] - 1].z &&
                                                        x.Z ==
                                                        classicGeometryPoints[
                                                            classicGeometryCurves[index].pointIndices[0] - 1].y);
                            curve.EndPoint = stabilityModel.Geometry.Points.Find(
                                delegate(GeometryPoint x)
                                {
                                    return x.X == classicGeometryPoints[
                                        classicGeometryCurves[index].pointIndices[1] - 1].x &&
                                           x.Y == classicGeometryPoints[
                                               classicGeometryCurves[index].pointIndices[1] - 1].z && x.Z ==
                                                                                                      classicGeometryPoints
                                                                                                          [
                                                                                                              classicGeometryCurves
                                                                                                                  [index].
                                                                                                                  pointIndices
                                                                                                                  [1] - 1].
                                                                                                          y;
                                });

                            // The curve enters the model before it is mapped. If a later iteration
                            // throws, the empty catch keeps the curves built so far in both the
                            // model and classic2NewCurves.
                            stabilityModel.Geometry.Create(curve);
                            classic2NewCurves.Add(index, curve);
                        }
                    }
                }
                catch (Exception)
                {
                }

                #endregion

                // create soil surfaces and start persisting them in the SoilGeometryModel
                try
                {
                    // Depends on classic2NewCurves from the loop above. It builds the cut curves,
                    // loops, surfaces and soil layers, and fills the three ref dictionaries for
                    // the caller.
                    CreateSoilSurface(classicGeometryLayers, classicGeometryBoundaries, classic2NewCurves, ref stabilityModel, 
                        ref aSurfaceDictionary, ref aBoundaryDictionary, ref aCurveDictionary);
                }
                catch (Exception)
                {
                }

                #region Try to detect geometry boundaries
                // determine the geometry boundaries with the complete geometry boundary loop 
                var geometryBoundaryLoop = new GeometryLoop
                {
                    Name = @"Geometry boundary loop"
                };
                // Collects candidate edge curves. A curve between two surfaces appears in both
                // outer loops, while a curve on the rim of the whole geometry appears in exactly
                // one.
                var outerCurveLoop = new GeometryLoop();
                try
                {
                    //Collect all curves that appear just once in the model
                    foreach (GeometryCurve curve in stabilityModel.Geometry.Curves)
                    {
                        int found = 0;
                        foreach (GeometrySurface surface in stabilityModel.Geometry.Surfaces)
                        {
                            // Membership is tested with == against each surface's outer loop.
                            // Summed over all surfaces, this gives 0 for curves no surface uses, 1
                            // for rim curves and more for shared ones.
                            bool bInSurface = surface.OuterLoop.CurveList.Find(delegate(GeometryCurve y) { return y == curve; }) != null;
                            if (bInSurface) found++;
                        }
                        if (found == 1)
                        {
                            outerCurveLoop.CurveList.Add(curve);
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Without any outer curve (no surfaces) there is no boundary loop to build.
                if (outerCurveLoop.CurveList.Count > 0)
                {
                    // The first rim curve seeds the boundary loop. The walk below starts from one
                    // of its ends and attaches the other rim curves one by one.
                    geometryBoundaryLoop.CurveList.Add(outerCurveLoop.CurveList[0]);


                    // set first value of geometryBoundaryLoopCurve list as head of curves
                    GeometryCurve currentCurve = outerCurveLoop.CurveList[0];

                    // remove first curve
                    outerCurveLoop.CurveList.Remove(outerCurveLoop.CurveList[0]);

                    //Find first Point of loop
                    GeometryPoint mPoint = null;
                    // Picks the walk's start point: the end with the smaller X, or the one with
                    // the smaller Z when both ends share X. Example: head (20, 3) and end (5, 0)
                    // start the walk at the end, X 5.
                    if (currentCurve.HeadPoint.X < currentCurve.EndPoint.X)
                    {
                        mPoint = currentCurve.HeadPoint;
                    }
                    else if (currentCurve.HeadPoint.X == currentCurve.EndPoint.X && currentCurve.HeadPoint.Z < currentCurve.EndPoint.Z)
                    {
                        mPoint = currentCurve.HeadPoint;
                    }
                    else
                    {
                        mPoint = currentCurve.EndPoint;
                    }


                    // Counts how the walk enters each attached curve: +1 at its HeadPoint, -1 at
                    // its EndPoint. A positive total makes the loop list be reversed below.
                    int correctList = 0;
                    try
                    {
                        //check up how many connected curves are found;
                        bool bFound = true;
                        // Each pass scans the remaining rim curves for one touching mPoint and
                        // restarts after a hit. A pass with no hit leaves bFound false and ends
                        // the walk. Rim curves that never join the chain stay in outerCurveLoop
                        // and are left out of the boundary loop.
                        while (bFound && outerCurveLoop.CurveList.Count > 0)
                        {
                            for (int i = 0; i < outerCurveLoop.CurveList.Count; i++)
                            {
                                bFound = false;
                                //We only test if one side of the outerCurveLoop curve is attached 
                                //to the curent curve
                                GeometryCurve curCurve = outerCurveLoop.CurveList[i];
                                if (curCurve != currentCurve)
                                {
                                    if (mPoint == curCurve.EndPoint || mPoint == curCurve.HeadPoint)
                                    {
                                        // mPoint moves to the far end of the attached curve so the
                                        // next pass continues from there. Points are compared with
                                        // ==, which relies on curves sharing point objects as the
                                        // coordinate search arranged.
                                        if (mPoint == curCurve.EndPoint)
                                        {
                                            mPoint = curCurve.HeadPoint;
                                            correctList--;

                                        }
                                        else
                                        {
                                            mPoint = curCurve.EndPoint;
                                            correctList++;

                                        }
                                        currentCurve = curCurve;

                                        geometryBoundaryLoop.CurveList.Add(curCurve);
                                        // Removing the attached curve stops it from being used
                                        // twice and lets the while loop end once every rim curve
                                        // is chained.
                                        outerCurveLoop.CurveList.Remove(curCurve);
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                        }

                        //reverse the list if not correct
                        if (correctList > 0)
                        {
                            // Reverses only the order of curves in the loop. Each curve keeps its
                            // own HeadPoint and EndPoint.
                            geometryBoundaryLoop.CurveList.Reverse();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // The boundary loop joins the model's loops, so its points count toward the
                    // extent below together with each surface's outer loop.
                    stabilityModel.Geometry.Create(geometryBoundaryLoop);
                }
                #endregion

                #region Geometry directions

                // for stability calculation it is necessary to determine the outer 
                // geometry boundaries property in the SoilModel (Left, Right, Bottom)
                if (stabilityModel.Geometry.Loops.Count > 0)
                {
                    // find the maximum and minimum in x-dir
                    double left = Double.MaxValue, right = Double.MinValue, bottom = Double.MaxValue;
                    // Scans the points of every loop in the model. Example: loop points with X in
                    // {0, 20, 45} and Z in {-8, 0, 3} give Left 0, Right 45 and Bottom -8. Y plays
                    // no part.
                    foreach (GeometryLoop loop in stabilityModel.Geometry.Loops)
                    {
                        foreach (GeometryPoint point in loop.Points)
                        {
                            if (point.X < left)
                            {
                                left = point.X;
                            }

                            if (point.X > right)
                            {
                                right = point.X;
                            }

                            if (point.Z < bottom)
                            {
                                bottom = point.Z;
                            }
                        }
                    }
                    stabilityModel.Geometry.Left = left;
                    stabilityModel.Geometry.Right = right;
                    stabilityModel.Geometry.Bottom = bottom;
                }
                else
                {
                    // use default geometry boundaries if no geometry is loaded
                    stabilityModel.Geometry.Left = 0.0;
                    // The fallback extent runs from 0 to 50 horizontally with -10 at the bottom.
                    // It is used when the model holds no loop, for example when no layer produced
                    // a surface with area.
                    stabilityModel.Geometry.Right = 50.0;
                    stabilityModel.Geometry.Bottom = -10.0;
                }
                #endregion

                // Runs after every loop and surface exists, so curves and points are judged
                // against the finished geometry. Curves go first, because removing a curve can
                // leave its points unused.
                stabilityModel.Geometry.DeleteLooseCurves();
                stabilityModel.Geometry.DeleteLoosePoints();
            }
            catch (GeometryException)
            {
            }
        }

        /// <summary>
        /// Rewrites each layer's [top, bottom] lists so that every curve cut by CreateSplitCurves
        /// is replaced in place by its pieces. It then removes the cut originals from the model's
        /// curve list. Example: top [A, B] with A cut into [A1, A2] becomes [A1, A2, B].
        /// </summary>
        private void RegenerateCurveList(Dictionary<GeometryCurve, List<GeometryCurve>> aCurveDictionary, ref List<List<List<GeometryCurve>>> aSurfaceList, ref StabilityModel aMStabProject)
        {
            foreach (List<List<GeometryCurve>> curveList in aSurfaceList)
            {
                for (int curveIndex = 0; curveIndex < curveList[0].Count; curveIndex++)
                {
                    if (aCurveDictionary.ContainsKey(curveList[0][curveIndex]))
                    {
                        GeometryCurve curve = curveList[0][curveIndex];
                        // RemoveAt followed by Insert at curveIndex + k puts the pieces exactly
                        // where the original stood, keeping the rest of the list in order.
                        curveList[0].RemoveAt(curveIndex);

                        for (int newCurveIndex = 0; newCurveIndex < aCurveDictionary[curve].Count; newCurveIndex++)
                        {
                            curveList[0].Insert(curveIndex + newCurveIndex, aCurveDictionary[curve][newCurveIndex]);
                        }
                    }
                }
                for (int curveIndex = 0; curveIndex < curveList[1].Count; curveIndex++)
                {
                    if (aCurveDictionary.ContainsKey(curveList[1][curveIndex]))
                    {
                        GeometryCurve curve = curveList[1][curveIndex];
                        curveList[1].RemoveAt(curveIndex);
                        for (int newCurveIndex = 0; newCurveIndex < aCurveDictionary[curve].Count; newCurveIndex++)
                        {
                            // Bottom lists run right to left while pieces are stored left to
                            // right, so the pieces go in last first. Example: [C1, C2, C3] goes in
                            // as C3, C2, C1.
                            curveList[1].Insert(curveIndex + newCurveIndex, aCurveDictionary[curve][aCurveDictionary[curve].Count - 1 - newCurveIndex]);
                        }
                    }
                }
            }

            foreach (var item in aCurveDictionary)
            {
                // The original object is removed directly from the list. Its points stay, because
                // the pieces are built from those same end points.
                aMStabProject.Geometry.Curves.Remove(aMStabProject.Geometry.Curves.Find(x => x == item.Key));
            }
        }

        /// <summary>
        /// This function creates the soil surfaces.
        /// </summary>
        /// <param name="classicGeometryLayers"> Input
        ///     Collection of all geometry layer object in the Metro input file</param>
        /// <param name="classicGeometryBoundaries">Input
        ///     Collection of all geometry boundary objects in the metro input file</param>
        /// <param name="classic2NewCurves"></param>
        /// <param name="project">The project.</param>
        /// <param name="surfaceDictionary"></param>
        /// <param name="boundaryDictionary"></param>
        /// <param name="curveDictionary"></param>
        private void CreateSoilSurface(
            ClassicGeometryFunctionDefinitions.GeometryLayers classicGeometryLayers, ClassicGeometryFunctionDefinitions.GeometryBoundaries classicGeometryBoundaries,
            Dictionary<long, GeometryCurve> classic2NewCurves, ref StabilityModel project,
            ref Dictionary<GeometrySurface, int> surfaceDictionary, ref Dictionary<long, List<GeometryCurve>> boundaryDictionary, ref Dictionary<GeometryCurve, List<GeometryCurve>> curveDictionary)
        {
            int layerIndex;
            // Null ref dictionaries are created here so the caller receives them. Existing ones
            // are added to.
            if (surfaceDictionary == null)
            {
                surfaceDictionary = new Dictionary<GeometrySurface, int>();
            }
            if (boundaryDictionary == null)
            {
                boundaryDictionary = new Dictionary<long, List<GeometryCurve>>();
            }

            // The order matters. GetSurfaces orders the boundary curves, CreateSplitCurves cuts
            // crossing top and bottom curves, and RegenerateCurveList swaps cut curves for their
            // pieces. After that, each layer's lists share points before bodies are traced.
            var surfaceLists = GetSurfaces(classicGeometryLayers, classicGeometryBoundaries, classic2NewCurves, boundaryDictionary, project);
            // The ref curveDictionary is replaced, not merged, so the caller receives only this
            // run's map from original curves to pieces.
            curveDictionary = CreateSplitCurves(surfaceLists, ref project);

            RegenerateCurveList(curveDictionary, ref surfaceLists, ref project);

            // layerIndex follows the position in surfaceLists. GetSurfaces builds that list in
            // classic layer order, so layerIndex is also the index into
            // classicGeometryLayers.layers.
            layerIndex = -1;
            foreach (List<List<GeometryCurve>> surfaceList in surfaceLists)
            {

                layerIndex++;

                // detect multiple surfaces (this has to happen after (!) the curve splits
                List<List<GeometryCurve>> curveLists = DetectMultipleSurfaces(surfaceList[0], surfaceList[1], project);

                //create a GeometrySurface for all lists
                for (int i = 0; i < curveLists.Count; i++)
                {
                    List<GeometryCurve> curveList = curveLists[i];

                    // Dangling curves are stripped first so CreateGeometryLoop only chains curves
                    // that connect at both ends. A body stripped to nothing creates no surface.
                    RemoveOpenEndCurves(project, curveList);

                    if (curveList.Count > 0)
                    {
                        // May create closing segments and insert them into curveList and the model
                        // wherever consecutive curves do not touch.
                        GeometryLoop outerLoop = CreateGeometryLoop(project, curveList);
                        // A loop without area, such as a body whose curves trace one line, is not
                        // added and produces no surface or soil layer.
                        if (outerLoop.HasArea())
                        {
                            project.Geometry.Create(outerLoop);
                            var geometrySurface = new GeometrySurface();
                            geometrySurface.SetOuterLoop(outerLoop);

                            project.Geometry.Create(geometrySurface);

                            // Apply layermaterial and parameters to soilsurface
                            var soilSurface = new SoilLayer2D();
                            // find this soil in the SoilCollection and assign it to the Surface object
                            soilSurface.Soil = project.SoilModel.Soils.Find(x => x.Description.ToLower().Equals(classicGeometryLayers.layers[layerIndex].materialOfLayer.ToLower()));

                            // assign soils surface to geometry surface
                            soilSurface.GeometrySurface = geometrySurface;

                            // The soil is matched case-insensitively on Description against the
                            // layer's material name. With no match, Soil is assigned null and the
                            // layer is still created. Every surface a layer splits into gets the
                            // same soil and the same layerIndex.
                            project.Create(soilSurface);

                            // register the built geometry surface with its layer index for the calling code
                            surfaceDictionary.Add(geometrySurface, layerIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a [top curves, bottom curves] pair for each classic layer in order, from the
        /// boundaries that layer names. Boundary numbers index the boundaries directly. Curve
        /// numbers on a boundary are 1-based and are looked up in classic2NewCurves after - 1. A
        /// curve without an entry there, such as one skipped for a water end, makes the lookup
        /// throw. Each list is also stored in aBoundaries under its boundary number.
        /// </summary>
        private List<List<List<GeometryCurve>>> GetSurfaces(ClassicGeometryFunctionDefinitions.GeometryLayers aClassicGeometryLayers,
            ClassicGeometryFunctionDefinitions.GeometryBoundaries aClassicGeometryBoundaries,
            Dictionary<long, GeometryCurve> aClassic2NewCurves,
            Dictionary<long, List<GeometryCurve>> aBoundaries,
            StabilityModel aMStabProject)
        {
            var output = new List<List<List<GeometryCurve>>>();
            // iterate all layers in the old stability model, create surfaces and put them in the SoilGeometryModel
            int boundaryIndex = 0;
            for (int layerIndex = 0; layerIndex < aClassicGeometryLayers.numberOfLayers; layerIndex++)
            {
                List<List<GeometryCurve>> curveLists = new List<List<GeometryCurve>>();

                #region TOP BOUNDARY

                // get the curves on the top boundary of this soil layer
                boundaryIndex = aClassicGeometryLayers.layers[layerIndex].boundaryTopLayer;
                int curveIndicesLength = aClassicGeometryBoundaries.boundaries[boundaryIndex].numberOfCurvesOnBoundary;

                // curvelist for top boundary
                var curveListTop = new List<GeometryCurve>();
                int newCurveIndex = 0;
                // Example: a boundary listing curves 3 and 4 takes the curves stored under keys 2
                // and 3.
                for (int curveCounter = 0; curveCounter < curveIndicesLength; curveCounter++)
                {
                    // take a curve on the top boundary of the soillayer
                    newCurveIndex = (aClassicGeometryBoundaries.boundaries[boundaryIndex].curvesIndices[curveCounter] - 1);

                    // add a topcurve to the list of curves creating the surface.
                    curveListTop.Add(aClassic2NewCurves[newCurveIndex]);
                }

                //Make sure that the order of lists are the same and reverse if needed
                if (aMStabProject.Geometry.Curves.Find(x => x == curveListTop[0]).HeadPoint.X >
                    aMStabProject.Geometry.Curves.Find(x => x == curveListTop[curveListTop.Count - 1]).EndPoint.X)
                {
                    // Top lists are made to run left to right, judged only by the first curve's
                    // HeadPoint X against the last curve's EndPoint X. Reversing changes the list
                    // order, not the direction of each curve.
                    curveListTop.Reverse();
                }

                aBoundaries[boundaryIndex] = curveListTop;

                curveLists.Add(curveListTop);

                #endregion

                #region BOTTOM BOUNDARY
                // curvelist for bottom boundary
                var curveListBottom = new List<GeometryCurve>();
                boundaryIndex = aClassicGeometryLayers.layers[layerIndex].boundaryBottomLayer;
                int curveIndicesLength2 = aClassicGeometryBoundaries.boundaries[boundaryIndex].numberOfCurvesOnBoundary;
                for (int curveCounter = 0; curveCounter < curveIndicesLength2; curveCounter++)
                {
                    newCurveIndex = (aClassicGeometryBoundaries.boundaries[boundaryIndex].curvesIndices[curveCounter] - 1);
                    curveListBottom.Add(aClassic2NewCurves[newCurveIndex]);
                }

                //Make sure that the order of lists are the same and reverse if needed
                if (aMStabProject.Geometry.Curves.Find(x => x == curveListBottom[0]).HeadPoint.X <
                    aMStabProject.Geometry.Curves.Find(x => x == curveListBottom[curveListBottom.Count - 1]).EndPoint.X)
                {
                    // Bottom lists are made to run right to left, so top followed by bottom goes
                    // around the layer in one direction. Example: bottom curves stored as (0 to
                    // 10) then (10 to 20) have 0 < 20, so they are reversed to start at the right.
                    curveListBottom.Reverse();
                }
                curveLists.Add(curveListBottom);
                // The bottom list is written after the top one. When the same boundary number is
                // written more than once, for instance as one layer's bottom and the next layer's
                // top, the last write is kept.
                aBoundaries[boundaryIndex] = curveListBottom;

                #endregion

                output.Add(curveLists);
            }
            return output;
        }

        /// <summary>
        /// Finds where top and bottom curves of the same layer cross, adds or reuses a model point
        /// at each crossing, and cuts each crossed curve into pieces between its ends and
        /// crossings. The returned map holds each cut original with its pieces; curves that cross
        /// nothing have no entry. The originals stay in the model until RegenerateCurveList removes
        /// them.
        /// </summary>
        private Dictionary<GeometryCurve, List<GeometryCurve>> CreateSplitCurves(List<List<List<GeometryCurve>>> aSurfaceList, ref StabilityModel aMStabProject)
        {
            var output = new Dictionary<GeometryCurve, List<GeometryCurve>>();
            var regCurveDictionary = new Dictionary<GeometryCurve, List<GeometryPoint>>();
            try
            {
                #region Register overlap points
                // Only pairs within one layer are tested: each top curve against each bottom curve
                // of that same layer.
                for (int i = 0; i < aSurfaceList.Count; i++)
                {
                    List<GeometryCurve> topCurveList = aSurfaceList[i][0];
                    List<GeometryCurve> bottomCurveList = aSurfaceList[i][1];

                    for (int curveTop = 0; curveTop < topCurveList.Count; curveTop++)
                    {
                        // get circular start and end point
                        GeometryPoint p1 = aMStabProject.Geometry.Curves.Find(x => x == topCurveList[curveTop]).HeadPoint;
                        GeometryPoint p2 = aMStabProject.Geometry.Curves.Find(x => x == topCurveList[curveTop]).EndPoint;
                        // The end points are sorted by X only for the intersection test. The
                        // curves themselves are not changed.
                        GeometryPoint pT = null;

                        // sort points so that p1 is always on the left side
                        if (p1.X > p2.X)
                        {
                            pT = p1;
                            p1 = p2;
                            p2 = pT;
                        }

                        for (int curveBottom = 0; curveBottom < bottomCurveList.Count; curveBottom++)
                        {
                            // get circular start and end point
                            GeometryPoint p3 = aMStabProject.Geometry.Curves.Find(x => x == bottomCurveList[curveBottom]).HeadPoint;
                            GeometryPoint p4 = aMStabProject.Geometry.Curves.Find(x => x == bottomCurveList[curveBottom]).EndPoint;

                            // sort points so that p1 is always on the left side
                            if (p3.X > p4.X)
                            {
                                pT = p3;
                                p3 = p4;
                                p4 = pT;
                            }

                            // calculate curve intersect
                            var intersectionPoint = new GeometryPoint();
                            // The bottom segment is passed as (p4, p3), its right end first. A
                            // false result leaves both curves uncut for this pair.
                            if (GeometryData.CheckIfIntersectStricktly(p1, p2, p4, p3, ref intersectionPoint))
                            {
                                GeometryPoint correctedPoint = null;
                                double dxEnd1 = System.Math.Abs(p1.X - intersectionPoint.X);
                                double dyEnd1 = System.Math.Abs(p1.Y - intersectionPoint.Y);
                                double dzEnd1 = System.Math.Abs(p1.Z - intersectionPoint.Z);
                                double dxEnd2 = System.Math.Abs(p2.X - intersectionPoint.X);
                                double dyEnd2 = System.Math.Abs(p2.Y - intersectionPoint.Y);
                                double dzEnd2 = System.Math.Abs(p2.Z - intersectionPoint.Z);

                                // distanceToFirstEnd and distanceToSecondEnd are Manhattan distances
                                // from the crossing to each end of the curve. A crossing within 0.0001
                                // of an end is not a split point, since the curve already ends there.
                                double distanceToFirstEnd = dxEnd1 + dyEnd1 + dzEnd1;
                                double distanceToSecondEnd = dxEnd2 + dyEnd2 + dzEnd2;


                                //check if we are within 1 mm of one of the ends of the topcurve
                                if (distanceToFirstEnd > 0.0001 && distanceToSecondEnd > 0.0001)
                                {
                                    // A model point within 0.0001 on each axis is reused instead.
                                    // Curves crossing at the same spot therefore share one point
                                    // object, which the later == comparisons depend on.
                                    correctedPoint = aMStabProject.Geometry.Points.Find(x => System.Math.Abs(x.X - intersectionPoint.X) < 0.0001 &&
                                                                                                 System.Math.Abs(x.Y - intersectionPoint.Y) < 0.0001 &&
                                                                                                 System.Math.Abs(x.Z - intersectionPoint.Z) < 0.0001);

                                    if (correctedPoint == null)
                                    {
                                        // A new crossing becomes a model point at once, so the
                                        // bottom-curve search below and later pairs can find it.
                                        aMStabProject.Geometry.Create(intersectionPoint);
                                    }
                                    else
                                    {
                                        intersectionPoint = correctedPoint;
                                    }

                                    if (regCurveDictionary.ContainsKey(topCurveList[curveTop]))
                                    {
                                        regCurveDictionary[topCurveList[curveTop]].Add(intersectionPoint);
                                    }
                                    else
                                    {
                                        var points = new List<GeometryPoint>();
                                        points.Add(intersectionPoint);
                                        regCurveDictionary.Add(topCurveList[curveTop], points);
                                    }
                                }

                                // The same test is repeated for the bottom curve. intersectionPoint
                                // may already have been replaced by the existing or newly created
                                // point above, and both curves register that same object.
                                dxEnd1 = System.Math.Abs(p3.X - intersectionPoint.X);
                                dyEnd1 = System.Math.Abs(p3.Y - intersectionPoint.Y);
                                dzEnd1 = System.Math.Abs(p3.Z - intersectionPoint.Z);
                                dxEnd2 = System.Math.Abs(p4.X - intersectionPoint.X);
                                dyEnd2 = System.Math.Abs(p4.Y - intersectionPoint.Y);
                                dzEnd2 = System.Math.Abs(p4.Z - intersectionPoint.Z);

                                distanceToFirstEnd = dxEnd1 + dyEnd1 + dzEnd1;
                                distanceToSecondEnd = dxEnd2 + dyEnd2 + dzEnd2;


                                //check if we are within 1 mm of one of the ends of the bottomcurve
                                if (distanceToFirstEnd > 0.0001 && distanceToSecondEnd > 0.0001)
                                {
                                    correctedPoint = aMStabProject.Geometry.Points.Find(x => System.Math.Abs(x.X - intersectionPoint.X) < 0.0001 &&
                                                                                           System.Math.Abs(x.Y - intersectionPoint.Y) < 0.0001 &&
                                                                                           System.Math.Abs(x.Z - intersectionPoint.Z) < 0.0001);

                                    if (correctedPoint == null)
                                    {
                                        aMStabProject.Geometry.Create(intersectionPoint);
                                    }
                                    else
                                    {
                                        intersectionPoint = correctedPoint;
                                    }

                                    if (regCurveDictionary.ContainsKey(bottomCurveList[curveBottom]))
                                    {
                                        regCurveDictionary[bottomCurveList[curveBottom]].Add(intersectionPoint);
                                    }
                                    else
                                    {
                                        var points = new List<GeometryPoint>();
                                        points.Add(intersectionPoint);
                                        regCurveDictionary.Add(bottomCurveList[curveBottom], points);
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Split the regularCurves
                foreach (KeyValuePair<GeometryCurve, List<GeometryPoint>> regCurve in regCurveDictionary)
                {
                    var newPointList = new List<GeometryPoint>();
                    // The key's ends are read from the model. The pieces start and end on these
                    // same point objects.
                    newPointList.Add(aMStabProject.Geometry.Curves.Find(x => x == regCurve.Key).HeadPoint);
                    newPointList.Add(aMStabProject.Geometry.Curves.Find(x => x == regCurve.Key).EndPoint);

                    for (int i = 0; i < regCurve.Value.Count; i++)
                    {
                        newPointList.Add(regCurve.Value[i]);
                    }

                    // Pieces follow ascending X, and ascending Z on a vertical curve. A curve running
                    // from right to left therefore gets its pieces listed left to right.
                    // RegenerateCurveList relies on this ordering and reverses the pieces for bottom
                    // lists.
                    newPointList.Sort((p1, p2) => p1.X != p2.X ? p1.X.CompareTo(p2.X) : p1.Z.CompareTo(p2.Z));

                    // Consecutive sorted points give the pieces. Example: a curve from X 0 to X 10
                    // crossed at X 4 and X 7 yields points 0, 4, 7 and 10, and pieces 0–4, 4–7 and
                    // 7–10.
                    for (int newCurve = 0; newCurve < newPointList.Count - 1; newCurve++)
                    {
                        // An existing model curve between the same two points, in either
                        // direction, is reused rather than duplicated. Originals cut at the same
                        // points therefore share their pieces.
                        GeometryCurve segment1 = aMStabProject.Geometry.Curves.Find(x => x.HeadPoint == newPointList[newCurve] && x.EndPoint == newPointList[newCurve + 1]);
                        GeometryCurve segment2 = aMStabProject.Geometry.Curves.Find(x => x.HeadPoint == newPointList[newCurve + 1] && x.EndPoint == newPointList[newCurve]);
                        GeometryCurve segment = null;

                        if (segment1 != null || segment2 != null)
                        {
                            if (segment1 != null)
                            {
                                segment = segment1;
                            }
                            else
                            {
                                segment = segment2;
                            }
                        }
                        else
                        {
                            // A new piece runs from the earlier sorted point to the later one and
                            // gets no name.
                            segment = new GeometryCurve();
                            segment.HeadPoint = newPointList[newCurve];
                            segment.EndPoint = newPointList[newCurve + 1];
                            aMStabProject.Geometry.Create(segment);
                        }

                        if (output.ContainsKey(regCurve.Key))
                        {
                            output[regCurve.Key].Add(segment);
                        }
                        else
                        {
                            output[regCurve.Key] = new List<GeometryCurve>();
                            output[regCurve.Key].Add(segment);
                        }
                    }
                }

                #endregion

                #region Regenerate Curve Dictionary

                // When a piece reused above is itself a cut original, it is replaced in place by
                // that original's own pieces. This uses the same RemoveAt and Insert pattern as
                // RegenerateCurveList.
                foreach (var item in output)
                {
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        if (output.ContainsKey(item.Value[i]))
                        {
                            GeometryCurve curve = item.Value[i];
                            output[item.Key].RemoveAt(i);
                            for (int newCurveIndex = 0; newCurveIndex < output[curve].Count; newCurveIndex++)
                            {
                                output[item.Key].Insert(i + newCurveIndex, output[curve][newCurveIndex]);
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception e)
            {
                // Any exception is reported through Trace.Assert, and the map built so far is
                // returned, so callers may receive only part of the cuts.
                Trace.Assert(false, e.ToString());
            }

            return output;
        }

        /// <summary>
        /// Turns one layer's top and bottom lists into one or more closed curve bodies. Curves in
        /// both lists are dropped first, and the result is empty when what remains traces a single
        /// line. Otherwise it walks the top curves left to right. Where a top curve's right end
        /// meets a bottom curve at a different slope, that top curve and the bottom curves from
        /// there on close a body of their own. Gaps at the left and right are bridged with new
        /// segments. On an exception it reports through Trace.Assert and returns null.
        /// </summary>
        private List<List<GeometryCurve>> DetectMultipleSurfaces(List<GeometryCurve> topList, List<GeometryCurve> bottomList, StabilityModel project)
        {
            try
            {
                var overBodyCurves = new List<GeometryCurve>();
                // Works on copies, so the caller's lists in surfaceLists stay as they are.
                var topCurves = new List<GeometryCurve>(topList);
                var bottomCurves = new List<GeometryCurve>(bottomList);

                // A curve listed both as top and as bottom of the layer is removed from both
                // copies and plays no part in any body.
                foreach (GeometryCurve curve in bottomCurves)
                {
                    if (topCurves.Contains(curve))
                    {
                        overBodyCurves.Add(curve);
                    }
                }

                foreach (GeometryCurve curve in overBodyCurves)
                {
                    topCurves.Remove(curve);
                    bottomCurves.Remove(curve);
                }

                var curveLists = new List<List<GeometryCurve>>();

                // Also returns empty when both copies became empty, because CurvesAreCoinciding
                // then finds no leftover points.
                if (CurvesAreCoinciding(topCurves, bottomCurves))
                {
                    return curveLists;
                }

                var bodyList = new List<GeometryCurve>();

                //link together non-linking surfaces
                if (!topCurves[0].AreConnected(bottomCurves[bottomCurves.Count - 1]))
                {
                    // Bridges the left side. Bottom lists end with their leftmost curve, so a
                    // segment runs from that curve's left end to the first top curve's left end.
                    // The segment is added straight to the model's curve list and starts the first
                    // body.
                    GeometryPoint head = topCurves[0].HeadPoint.X < topCurves[0].EndPoint.X ? topCurves[0].HeadPoint : topCurves[0].EndPoint;
                    GeometryPoint end = bottomCurves[bottomCurves.Count - 1].HeadPoint.X < bottomCurves[bottomCurves.Count - 1].EndPoint.X ?
                        bottomCurves[bottomCurves.Count - 1].HeadPoint : bottomCurves[bottomCurves.Count - 1].EndPoint;

                    var segment = new GeometryCurve(end, head);
                    bodyList.Add(segment);
                    project.Geometry.Curves.Add(segment);
                }
                for (int i = 0; i < topCurves.Count; i++)
                {
                    // get points in circular ascending order
                    GeometryPoint p1 = project.Geometry.Curves.Find(x => x == topCurves[i]).HeadPoint;
                    GeometryPoint p2 = project.Geometry.Curves.Find(x => x == topCurves[i]).EndPoint;
                    GeometryPoint pT;

                    if (p1.X > p2.X)
                    {
                        pT = p1;
                        p1 = p2;
                        p2 = pT;
                    }

                    // check all bottomcurves
                    bool bFound = false;
                    for (int j = 0; j < bottomCurves.Count; j++)
                    {
                        GeometryPoint p3 = project.Geometry.Curves.Find(x => x == bottomCurves[j]).HeadPoint;
                        GeometryPoint p4 = project.Geometry.Curves.Find(x => x == bottomCurves[j]).EndPoint;
                        // Bottom ends are sorted the other way, with p3 on the right and p4 on the
                        // left, matching the right-to-left run of the bottom list.
                        if (p3.X < p4.X)
                        {
                            pT = p3;
                            p3 = p4;
                            p4 = pT;
                        }

                        // if one of the points of the two curves touch each other
                        // check if they are parallel
                        if (p2 == p3 || p2 == p4)
                        {
                            // A shared end with different slopes means top and bottom part there
                            // and close a body. Equal slopes mean one curve continues the other in
                            // a straight line, so there is no branch. A vertical curve gives an
                            // infinite or NaN slope, and the division does not throw.
                            double dz1 = (p2.Z - p1.Z);
                            double dx1 = (p2.X - p1.X);
                            double dz2 = (p4.Z - p3.Z);
                            double dx2 = (p4.X - p3.X);
                            double slope1 = dz1 / dx1;
                            double slope2 = dz2 / dx2;

                            if (slope1 != slope2)
                            {
                                bFound = true;
                                bodyList.Add(topCurves[i]);

                                //retrieve the end of the list
                                int overBodyLength = bottomCurves.Count - j;
                                int shiftIndex = j;

                                // Example: top (0,0)–(10,5) has slope 0.5. Bottom curve j with
                                // ends (20,5) and (10,5) gives p3 (20,5), p4 (10,5) and slope 0.
                                // p2 equals p4 and 10 < 20, so curve j lies right of the meeting
                                // point and the body takes bottom curves from j + 1.
                                if (p2.X < p3.X)
                                {
                                    overBodyLength--;
                                    shiftIndex = j + 1;
                                }

                                for (int p = shiftIndex; p < bottomCurves.Count; p++)
                                {
                                    bodyList.Add(bottomCurves[p]);
                                }

                                // The tail appended to the body is cut off bottomCurves, so those
                                // curves belong only to the branch body and are not appended again
                                // at the end.
                                for (int removecnt = 0; removecnt < overBodyLength; removecnt++)
                                {
                                    bottomCurves.RemoveAt(bottomCurves.Count - 1);
                                }

                                curveLists.Add(bodyList);
                                // A fresh list starts the next body with the following top curves.
                                bodyList = new List<GeometryCurve>();
                                //found a branch
                                break;
                            }
                        }
                    }
                    // Top curves with no branching meeting are collected in the current body.
                    if (!bFound)
                    {
                        //add the curve to the bodyList
                        bodyList.Add(topCurves[i]);
                    }
                }

                if (bottomCurves.Count > 0)
                {
                    //link together non-linking surfaces
                    if (!topCurves[topCurves.Count - 1].AreConnected(bottomCurves[0]))
                    {
                        // Bridges the right side, mirroring the left bridge: a segment runs from
                        // the right end of the last top curve to the right end of the first
                        // remaining bottom curve.
                        GeometryPoint head = topCurves[topCurves.Count - 1].HeadPoint.X > topCurves[topCurves.Count - 1].EndPoint.X ?
                            topCurves[topCurves.Count - 1].HeadPoint : topCurves[topCurves.Count - 1].EndPoint;
                        GeometryPoint end = bottomCurves[0].HeadPoint.X > bottomCurves[0].EndPoint.X ? bottomCurves[0].HeadPoint : bottomCurves[0].EndPoint;

                        var segment = new GeometryCurve(head, end);
                        bodyList.Add(segment);
                        project.Geometry.Curves.Add(segment);
                    }
                }

                // The last body takes the remaining bottom curves. They still run right to left,
                // which closes the body back toward the left side.
                bodyList.AddRange(bottomCurves);
                curveLists.Add(bodyList);
                return curveLists;
            }
            catch (Exception e)
            {
                Trace.Assert(false, string.Format("Error found: {0}", e.ToString()));
            }

            return null;
        }

        /// <summary>
        /// Tells whether two curve lists trace the same path and so enclose nothing. It collects
        /// the distinct end points of each list and drops points that both lists contain. Each
        /// leftover point of one list must then lie within 1.0e-7 of some curve of the other.
        /// Example: top [A–B, B–C] and bottom [C–A] leave only B, and the result is true if B lies
        /// on C–A. Two empty lists give true.
        /// </summary>
        private bool CurvesAreCoinciding(List<GeometryCurve> topCurves, List<GeometryCurve> bottomCurves)
        {
            var list1 = new List<GeometryPoint>();
            var list2 = new List<GeometryPoint>();
            foreach (GeometryCurve curve in topCurves)
            {
                if (!list1.Contains(curve.HeadPoint))
                {
                    list1.Add(curve.HeadPoint);
                }

                if (!list1.Contains(curve.EndPoint))
                {
                    list1.Add(curve.EndPoint);
                }
            }

            foreach (GeometryCurve curve in bottomCurves)
            {
                if (!list2.Contains(curve.HeadPoint))
                {
                    list2.Add(curve.HeadPoint);
                }

                if (!list2.Contains(curve.EndPoint))
                {
                    list2.Add(curve.EndPoint);
                }
            }

            // ToArray iterates over a copy, because removing from list1 while enumerating it
            // directly would throw.
            foreach (GeometryPoint point in list1.ToArray())
            {
                if (list2.Contains(point))
                {
                    list1.Remove(point);
                    list2.Remove(point);
                }
            }

            if (list1.Count == 0 && list2.Count == 0)
            {
                return true;
            }

            foreach (GeometryPoint point in list1)
            {
                bool isOnCurve = false;
                foreach (GeometryCurve curve in bottomCurves)
                {
                    // The |= across all curves means the point only has to lie on one of them.
                    isOnCurve |= curve.ContainsPoint(point.GetPoint3D(), 1.0e-7);
                }
                if (!isOnCurve)
                {
                    return false;
                }
            }

            foreach (GeometryPoint point in list2)
            {
                bool isOnCurve = false;
                foreach (GeometryCurve curve in topCurves)
                {
                    isOnCurve |= curve.ContainsPoint(point.GetPoint3D(), 1.0e-7);
                }
                if (!isOnCurve)
                {
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Repeatedly removes any curve with an end that no other curve in the list matches, until
        /// a full pass removes nothing or the list is empty. Ends are matched on X alone, within
        /// Epsilon through Routines2D.AreEqual. Y and Z are ignored, so a curve whose end shares X
        /// with an unrelated curve is kept.
        /// </summary>
        private void RemoveOpenEndCurves(StabilityModel project, List<GeometryCurve> curves)
        {
            // remove open end curves from soillayer surface
            // open end curves are defined as curves in a surface 
            // that is only connected to one other curves (its a hole ...).
            bool stop = false;
            do
            {
                // find this curves head and end point for comparison with the other curves in this surface
                for (int i = 0; i < curves.Count; i++)
                {
                    // count is used to detect that the last curve of the list has been checked
                    int cnt = curves.Count;
                    // get this curve's head and endpoints for comparison later.
                    GeometryPoint p1 = project.Geometry.Curves.Find(x => x == curves[i]).HeadPoint;
                    GeometryPoint p2 = project.Geometry.Curves.Find(x => x == curves[i]).EndPoint;
                    int foundP1 = 0;
                    int foundP2 = 0;


                    for (int j = 0; j < curves.Count; j++)
                    {
                        // Curves are compared as objects, so another entry holding the same curve
                        // object does not count as a neighbour.
                        if (curves[j] != curves[i])
                        {
                            GeometryPoint headPoint = project.Geometry.Curves.Find(x => x == curves[j]).HeadPoint;
                            GeometryPoint endPoint = project.Geometry.Curves.Find(x => x == curves[j]).EndPoint;
                            if (Quarovan.Mathematics.Routines2D.AreEqual(p1.X, headPoint.X, Epsilon) ||
                                Quarovan.Mathematics.Routines2D.AreEqual(p1.X, endPoint.X, Epsilon))
                            {
                                foundP1++;
                            }

                            if (Quarovan.Mathematics.Routines2D.AreEqual(p2.X, headPoint.X, Epsilon) ||
                                Quarovan.Mathematics.Routines2D.AreEqual(p2.X, endPoint.X, Epsilon))
                            {
                                foundP2++;
                            }
                        }
                        
                    }

                    // Example: a curve from X 3 to X 5 with no other curve ending at X 3 within
                    // 0.005 gets foundP1 = 0 and is removed.
                    if (foundP1 == 0 || foundP2 == 0)
                    {
                        GeometryCurve deleteCurve = curves[i];
                        // RemoveAll drops every entry of that object. The break then restarts the
                        // scan from the first curve through the do-while, since a removal can
                        // leave a neighbour dangling.
                        curves.RemoveAll(x => x == deleteCurve);
                        break;
                    }
                    else
                    {
                        // Reaching the last index without a removal ends the outer loop. Here cnt
                        // always equals curves.Count, because a removal breaks out first.
                        if (i == cnt - 1)
                        {
                            stop = true;
                        }
                    }
                }
            } while (!stop && curves.Count != 0);
        }

        /// <summary>
        /// Chains a body's curves into a loop. It starts with the first curve and walks on from its
        /// right end. For each next curve, and finally for the first curve again to close the loop,
        /// it takes whichever end is nearer the current end in X and Z. If that end does not
        /// coincide exactly, a connecting segment is created and added to the model, the loop and
        /// curves, so the caller's list changes too.
        /// </summary>
        private GeometryLoop CreateGeometryLoop(StabilityModel project, List<GeometryCurve> curves)
        {
            // now that we have a closed surface we can loop through the 
            // curves that belongs to this surface and add them to a curve loop.
            var outerLoop = new GeometryLoop();
            // start with adding the first curve in the curve list to the outerloop
            GeometryCurve firstCurve = project.Geometry.Curves.Find(x => x == curves[0]);
            outerLoop.CurveList.Add(firstCurve);

            // now append the rest of the curves
            GeometryPoint head = project.Geometry.Curves.Find(x => x == curves[0]).HeadPoint;
            GeometryPoint end = project.Geometry.Curves.Find(x => x == curves[0]).EndPoint;
            // Orients the first curve so that end is the point with the larger X, or the larger Z
            // on a vertical curve. The walk continues from there.
            if (head.X > end.X)
            {
                GeometryPoint temp = head;
                head = end;
                end = temp;
            }
            else if (head.X == end.X && head.Z > end.Z)
            {
                GeometryPoint temp = head;
                head = end;
                end = temp;
            }

            // The bound reads curves.Count on every pass. An inserted segment therefore lengthens
            // the walk by one, and the same curve is met again at the next index with no gap. The
            // index one past the last curve wraps to curves[0] to close the loop.
            for (int curveIndex = 1; curveIndex < curves.Count + 1; curveIndex++)
            {
                GeometryPoint tempHead = null;
                GeometryPoint tempEnd = null;
                if (curveIndex < curves.Count)
                {
                    tempHead = project.Geometry.Curves.Find(x => x == curves[curveIndex]).HeadPoint;
                    tempEnd = project.Geometry.Curves.Find(x => x == curves[curveIndex]).EndPoint;
                }
                else
                {
                    // Check for the first curve
                    tempHead = project.Geometry.Curves.Find(x => x == curves[0]).HeadPoint;
                    tempEnd = project.Geometry.Curves.Find(x => x == curves[0]).EndPoint;
                }

                // Distances use X and Z only; Y is ignored. Example: an end at (10, 0) and a next
                // curve from (10, 0) to (15, 2) give distanceToHead = 0 and distanceToEnd =
                // sqrt(25 + 4) ≈ 5.39, so the curve is taken as it stands.
                double distanceToHead = System.Math.Sqrt(((end.X - tempHead.X) * (end.X - tempHead.X)) + ((end.Z - tempHead.Z) * (end.Z - tempHead.Z)));
                double distanceToEnd = System.Math.Sqrt(((end.X - tempEnd.X) * (end.X - tempEnd.X)) + ((end.Z - tempEnd.Z) * (end.Z - tempEnd.Z)));
                double gap = 0.0;

                // The nearer end is treated as the entry point. The swap lets the walk follow a
                // curve stored in the opposite direction.
                if (distanceToEnd < distanceToHead)
                {
                    GeometryPoint tempPoint = tempHead;
                    tempHead = tempEnd;
                    tempEnd = tempPoint;
                    gap = distanceToEnd;
                }
                else
                {
                    gap = distanceToHead;
                }

                // The test is exact, so any non-zero gap, however small, gets a segment. Example:
                // end at X 10, Z 0 and a next curve whose nearer end is at X 10, Z 0.2 give gap
                // 0.2 and a segment between those two points.
                if (gap != 0.0)
                {
                    var segmentBody = new GeometryCurve
                                          {
                                              HeadPoint = end,
                                              EndPoint = tempHead
                                          };
                    project.Geometry.Create(segmentBody);
                    outerLoop.CurveList.Add(segmentBody);
                    // The segment is inserted ahead of the curve it leads to, so curves stays in
                    // walk order and that curve is handled at the next index.
                    curves.Insert(curveIndex, segmentBody);
                    head = end;
                    end = tempHead;
                }
                else
                {
                    head = tempHead;
                    end = tempEnd;
                    // At the wrap index the first curve is already in the loop, so it is not added
                    // twice.
                    if (curveIndex < curves.Count)
                    {
                        GeometryCurve currentCurve = project.Geometry.Curves.Find(x => x == curves[curveIndex]);
                        outerLoop.CurveList.Add(currentCurve);
                    }
                }
            }

            return outerLoop;
        }
        #endregion
    }
}
