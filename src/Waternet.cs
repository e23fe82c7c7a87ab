/*
 * Converts the water data read through an integer handle into the waternets of a StabilityModel.
 * GetWaterNet reads water settings and external water levels, fills the current waternet, and then
 * creates one extra waternet for each external water level. Before each fill it makes that
 * waternet CurrentWaternet, because AssignWaternetLines and CorrectWaternetLines read and change
 * whichever waternet is current. AssignWaternetLines turns piezometric lines into phreatic and
 * head lines, then builds waternet lines along layer boundaries using the curve-comparison
 * helpers. CorrectWaternet sorts the finished lines by mean height through MeanZComparer and
 * separates lines that overlap.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Quarovan.Geometry;
using Quarovan.Geotechnics;
using Quarovan.Geotechnics.Soils;
using Quarovan.Stability;
using static Quarovan.MStab.IO.Classic.ClassicGeometryFunctionDefinitions;
using static Quarovan.MStab.IO.Classic.ClassicMStabFunctionDefinitions;
using GeometryPoint = Quarovan.Geometry.GeometryPoint;
using GeometryCurve = Quarovan.Geometry.GeometryCurve;
using ClassicGeometryPoint = Quarovan.MStab.IO.Classic.ClassicGeometryFunctionDefinitions.GeometryPoint;
using ClassicGeometryCurve = Quarovan.MStab.IO.Classic.ClassicGeometryFunctionDefinitions.GeometryCurve;

namespace Quarovan.MStab.IO.Classic
{
    /// <summary>
    /// Keeps no state of its own; everything flows through method parameters and the StabilityModel
    /// passed in.
    /// </summary>
    internal class Waternet
    {
        /// <summary>
        /// Fills the current waternet from the per-layer PL numbers, then adds one waternet per
        /// external water level using that level's own PL numbers and phreatic line. The original
        /// current waternet is restored as current at the end.
        /// </summary>
        public void GetWaterNet(int handle, StabilityModel stabilityModel, 
            Dictionary<GeometrySurface, int> aSurfaceDictionary, 
            Dictionary<long, List<GeometryCurve>> aBoundaryDictionary, 
            List<GeometryPoint> waternetGeometryPoints)
        {
            MStabUnitWeightWater unitWeightWater = null;
            MStabMSeepNet mSeepNet = null;
            MStabExternalWaterLevels externalWaterLevels = null;
            GeometryLayers layers = null;
            // All reads happen before any model field is set, so if one throws, the error is
            // traced and rethrown with stabilityModel still unchanged.
            try
            {
                GetClassicMStab.GetClassicUnitWeightWater(handle, ref unitWeightWater);
                GetClassicMStab.GetClassicMSeepNet(handle, ref mSeepNet);
                GetClassicMStab.GetClassicExternalWaterLevels(handle, ref externalWaterLevels);
                GetClassicGeometry.GetClassicGeometryLayers(handle, ref layers);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Could not get classic waterobjects" + e.ToString());
                throw;
            }

            stabilityModel.GeotechnicsData.CurrentWaternet.UnitWeight = unitWeightWater.gamWater;
            stabilityModel.GeotechnicsData.UseMSeepNetLocation = mSeepNet.mSeepFileName;
            stabilityModel.GeotechnicsData.MakeNegativePressureZero = mSeepNet.netMakeZero;
            // The reference is kept so that it can receive the external level and be restored as
            // current after the loop has switched CurrentWaternet to each created waternet.
            var originalWaternet = stabilityModel.GeotechnicsData.CurrentWaternet;
            originalWaternet.IsCurrentWaternet = true;
            stabilityModel.GeotechnicsData.CurrentWaternet = originalWaternet;

            // PL numbers per layer, indexed by layer: bottomIndex[i] belongs to the bottom
            // boundary of layer i and topIndex[i] to its top. The same arrays are overwritten for
            // each external water level.
            var bottomIndex = new int[layers.layers.Length];
            var topIndex = new int[layers.layers.Length];
            for (int i = 0; i < layers.layers.Length; i++)
            {
                bottomIndex[i] = layers.layers[i].p1AtBottom;
                topIndex[i] = layers.layers[i].p1AtTop;
            }
            int phreaticLineIndex = 1;

            // One dictionary is shared by every AssignWaternetLines and CorrectWaternet call in
            // this method, so entries for lines of earlier waternets stay in it.
            Dictionary<WaternetLine, bool> isBottomLine = new Dictionary<WaternetLine, bool>();
            AssignWaternetLines(handle, stabilityModel, aSurfaceDictionary, phreaticLineIndex, bottomIndex, topIndex, isBottomLine, waternetGeometryPoints);
            CorrectWaternet(stabilityModel.GeotechnicsData.CurrentWaternet, isBottomLine);

            stabilityModel.GeotechnicsData.UseWaterData = externalWaterLevels.waterDataUsed;
            stabilityModel.GeotechnicsData.DecimateHeight = externalWaterLevels.decimate;
            stabilityModel.GeotechnicsData.DesignLevel = externalWaterLevels.mHW;
            stabilityModel.GeotechnicsData.ExceedingFrequency = (ExeedingFrequency)externalWaterLevels.exceeding;
            // Only after the lines have been built does the base waternet get the design level
            // (mHW) as its external water level.
            originalWaternet.ExternalWaterLevel = externalWaterLevels.mHW;

            for (int i = 0; i < externalWaterLevels.numberOfItems; i++)
            {
                // Making the new waternet current has to come before AssignWaternetLines, which
                // adds its lines to CurrentWaternet and checks its line counts.
                var createdWaternet = stabilityModel.GeotechnicsData.Create(new Geotechnics.Waternet()) as Geotechnics.Waternet;
                stabilityModel.GeotechnicsData.CurrentWaternet = createdWaternet;
                createdWaternet.Name = externalWaterLevels.waterProperties[i].name;
                createdWaternet.ExternalWaterLevel = externalWaterLevels.waterProperties[i].level;
                for (int j = 0; j < layers.layers.Length; j++)
                {
                    // Replaces the base PL numbers with this level's numbers for every layer, so
                    // the arrays match this waternet only.
                    bottomIndex[j] = externalWaterLevels.waterProperties[i].pLs[j].pLBot;
                    topIndex[j] = externalWaterLevels.waterProperties[i].pLs[j].pLTop;
                }
                AssignWaternetLines(handle, stabilityModel, aSurfaceDictionary, externalWaterLevels.waterProperties[i].phreaLine, bottomIndex, topIndex, isBottomLine, waternetGeometryPoints);
                CorrectWaternet(createdWaternet, isBottomLine);
            }

            // Without this, the last created waternet would stay current.
            stabilityModel.GeotechnicsData.CurrentWaternet = originalWaternet;
        }


        /// <summary>
        /// Orders the lines by a sort key and then, for each pair where the later line shares a
        /// stretch with an earlier one, either trims the later line or raises it. The sort is done
        /// on a copy, so WaternetLineList keeps its own order.
        /// </summary>
        void CorrectWaternet(Geotechnics.Waternet waternet, Dictionary<WaternetLine, bool> isBottomLine)
        {
            List<WaternetLine> waterlines = new List<WaternetLine>();
            waterlines.AddRange(waternet.WaternetLineList);

            // Top lines use their mean Z as the key, and bottom lines use 100000 minus their mean
            // Z. With mean Z values of -5 and 2 for top lines and 3 and -4 for bottom lines, the
            // keys are -5, 2, 99997 and 100004. Top lines therefore come first, going up, and
            // bottom lines follow, going down. This holds as long as a top mean Z plus a bottom
            // mean Z stays below 100000.
            var meanZs = new Dictionary<WaternetLine, double>();
            foreach (var line in waterlines)
            {
                // Every line in the waternet must have an entry here, or the indexer throws.
                if (isBottomLine[line])
                {
                    meanZs[line] = 100000 - line.GetMeanZ();
                }
                else
                {
                    meanZs[line] = line.GetMeanZ();
                }
            }

            waterlines.Sort(new MeanZComparer(meanZs));

            // Corrections for the case where two waterline lies on top of each other.
            for (int i = 0; i < waterlines.Count; i++)
            {
                for (int j = i + 1; j < waterlines.Count; j++)
                {
                    // A single shared point counts as touching and is ignored; only a shared
                    // stretch of two or more points counts as an overlap.
                    List<GeometryPoint> commonPart = waterlines[j].GetCommonPart(waterlines[i]);
                    if (commonPart.Count > 1)
                    {
                        // There is a common part.
                        if (waterlines[j].HeadLine == waterlines[i].HeadLine)
                        {
                            // Same head lines
                            // Change j to extrude from bottom line at the leftside.
                            List<GeometryPoint> leftPart = waterlines[j].GetRange(double.NegativeInfinity, commonPart[0].X);
                            // The parts of line j before the start and after the end of the shared
                            // stretch. The shared stretch itself is dropped from j.
                            List<GeometryPoint> rightPart = waterlines[j].GetRange(commonPart[commonPart.Count - 1].X, double.PositiveInfinity);

                            // If both sides have at least two points, j keeps the left side and a
                            // new line with the same head line takes the right side. If neither
                            // side has two points, j stays as it is.
                            if (leftPart.Count > 1 && rightPart.Count > 1)
                            {
                                waterlines[j].Points.Clear();
                                waterlines[j].Points.AddRange(leftPart);

                                var extrudeWaterline = new WaternetLine();
                                extrudeWaterline.Points.AddRange(rightPart);
                                extrudeWaterline.HeadLine = waterlines[j].HeadLine;
                                // The new line is added to the waternet but not to the local
                                // sorted list, so this loop never compares it.
                                waternet.WaternetLineList.Add(extrudeWaterline);
                            }
                            else if (leftPart.Count > 1)
                            {
                                waterlines[j].Points.Clear();
                                waterlines[j].Points.AddRange(leftPart);
                            }
                            else if (rightPart.Count > 1)
                            {
                                waterlines[j].Points.Clear();
                                waterlines[j].Points.AddRange(rightPart);
                            }
                        }
                        else
                        {
                            // Different head lines
                            foreach (var point in waterlines[j].Points)
                            {
                                // With different head lines the later line in sort order is raised
                                // by 0.01. This is repeated for every earlier line it overlaps, so
                                // two overlaps raise it by 0.02.
                                point.Z += 0.01;
                            }
                        }
                    }
                }
            }       
        }

        #region Reading Waternets

        /// <summary>
        /// Creates a phreatic line and head lines from the piezometric lines. Unless only dry or
        /// phreatic references are present, it then creates waternet lines on layer boundaries
        /// where the PL reference changes. Finally, CorrectWaternetLines runs on the current
        /// waternet. Each created bottom or top line is recorded in isBottomLine.
        /// </summary>
        private void AssignWaternetLines(int handle, StabilityModel aMStabProject, Dictionary<GeometrySurface, int> aSurfaceDictionary,
            int phreaticLineIndex, int[] bottomIndex, int[] topIndex, Dictionary<WaternetLine, bool> isBottomLine, List<GeometryPoint> waternetGeometryPoints)
        {
            Dictionary<int, GeometryPointString> piezoLines = new Dictionary<int, GeometryPointString>();

            GeometryParam geometryConstants = null;
            List<ClassicGeometryCurve> classicGeometryCurves = null;
            List<ClassicGeometryPoint> classicGeometryPoints = null;
            GeometryPiezoLines classicGeometryPiezoLines = null;
            GeometryLayers classicGeometryLayers = null;
            GeometryBoundaries classicGeometryBoundaries = null;

            // Any read failure is traced and rethrown before the model is changed.
            try
            {
                GetClassicGeometry.GetClassicGeometryConstants(handle, ref geometryConstants);
                GetClassicGeometry.GetClassicGeometryPiezoLines(handle, ref classicGeometryPiezoLines);
                GetClassicGeometry.GetClassicGeometryCurves(handle, ref classicGeometryCurves);
                GetClassicGeometry.GetClassicGeometryPoints(handle, ref classicGeometryPoints);
                GetClassicGeometry.GetClassicGeometryLayers(handle, ref classicGeometryLayers);
                GetClassicGeometry.GetClassicGeometryBoundaries(handle, ref classicGeometryBoundaries);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Could not get classic waterobjects" + e.ToString());
                throw;
            }

            try
            {
                // Get bottom and top boundaries for each soil layer.
                Dictionary<SoilLayer2D, int> bottomBoundaries = new Dictionary<SoilLayer2D, int>();
                Dictionary<SoilLayer2D, int> topBoundaries = new Dictionary<SoilLayer2D, int>();
                for (int i = 0; i < aMStabProject.Geometry.Surfaces.Count; i++)
                {
                    GeometrySurface geometrySurface = aMStabProject.Geometry.Surfaces[i];
                    var surface = aMStabProject.SoilProfile.Surfaces.Find(delegate (SoilLayer2D aSoilSurface)
                    {
                        return aSoilSurface.GeometrySurface == geometrySurface;
                    });
                    int boundaryIndex;
                    if (aSurfaceDictionary.TryGetValue(aMStabProject.Geometry.Surfaces[i], out boundaryIndex))
                    {
                        bottomBoundaries[surface] = bottomIndex[boundaryIndex];
                        topBoundaries[surface] = topIndex[boundaryIndex];
                    }
                }

                // Piezometric line numbers are 1-based, and the dictionary keys use the same
                // numbers, so layer PL references can be looked up directly.
                for (int i = 1; i <= classicGeometryPiezoLines.numberOfLines; i++)
                {
                    GeometryPointString createdLine = null;
                    if (i == phreaticLineIndex)
                    {
                        createdLine = new PhreaticLine();
                        piezoLines[i] = createdLine;
                    }
                    else
                    {
                        createdLine = new HeadLine();
                        piezoLines[i] = createdLine;
                    }
                    // Offset 0 and extension to the model's Left and Right, so each phreatic or
                    // head line spans the whole model width.
                    FillLineWithPoints(aMStabProject, createdLine, classicGeometryPiezoLines.piezoLine[i - 1].curveIndices, classicGeometryPoints, classicGeometryCurves, waternetGeometryPoints, 0, true);
                    aMStabProject.GeotechnicsData.Create(createdLine);
                }

                // Becomes false as soon as one boundary refers to a PL number other than 0, 99 or
                // the phreatic line. If every reference is one of these, no waternet lines are
                // created for this waternet.
                bool dryLayerOnly = true;
                for(int i = 0; i < classicGeometryBoundaries.numberOfBoundaries; i++)
                {
                    if (bottomIndex[i] != 0 && bottomIndex[i] != 99 && bottomIndex[i] != phreaticLineIndex
                        || topIndex[i] != 0 && topIndex[i] != 99 && topIndex[i] != phreaticLineIndex)
                    {
                        dryLayerOnly = false;
                        break;
                    }
                }

                if (!dryLayerOnly)
                {
                    // PL number of the most recently created waternet line, or -1 if none has been
                    // created yet.
                    int lastCreatedLine = -1;
                    Dictionary<WaternetLine, bool> waterLinesWithOffset = new Dictionary<WaternetLine, bool>();
                    for (int i = 0; i < classicGeometryBoundaries.numberOfBoundaries; i++)
                    {
                        int bottomLine = bottomIndex[i];
                        int topLine = topIndex[i];

                        // 0 and 99 are treated as having no PL reference.
                        bool bottomHasPL = bottomLine != 0 && bottomLine != 99;
                        bool topHasPL = topLine != 0 && topLine != 99;

                        if (bottomHasPL)
                        {
                            // With every layer referring to PL 2, the next defined number is 2,
                            // which equals bottomLine. The previous-line test also fails, and
                            // boundary 0 has no lower boundary. So no line is created: lines
                            // appear only where the reference changes, or where boundaries share
                            // curves.
                            int nextDefinedWaterline = NextDefinedWaterline(bottomIndex, topIndex, i, true);
                            bool waterlineCanBeCreated = nextDefinedWaterline != -1 && nextDefinedWaterline != bottomLine;
                            bool waterlineHasBeenPreviouslyCreated = lastCreatedLine != -1 && lastCreatedLine != bottomLine;
                            bool hasCurvesInCommonWithLowerBoundary =HasCurvesInCommonWithLowerBoundary(i, classicGeometryBoundaries, classicGeometryCurves);
                            if (waterlineCanBeCreated || waterlineHasBeenPreviouslyCreated || hasCurvesInCommonWithLowerBoundary)
                            {
                                // The bottom of layer i is boundary i, so the line follows the
                                // curves of that boundary that no upper boundary uses. It is
                                // created 0.01 higher, a lift that CorrectWaternetLines undoes
                                // later.
                                WaternetLine createdBottomLine = CreateWaterline(aMStabProject, classicGeometryCurves, classicGeometryPoints, classicGeometryBoundaries, piezoLines, i, bottomLine, 0.01, false);
                                if (createdBottomLine != null)
                                {
                                    isBottomLine[createdBottomLine] = true;
                                    waterLinesWithOffset[createdBottomLine] = true;
                                    lastCreatedLine = bottomLine;
                                }
                            }
                        }
                        if (topHasPL)
                        {
                            int nextDefinedWaterline = NextDefinedWaterline(bottomIndex, topIndex, i, false);
                            bool waterlineCanBeCreated = nextDefinedWaterline != -1 && nextDefinedWaterline != topLine;
                            bool waterlineHasBeenPreviouslyCreated = lastCreatedLine != -1 && lastCreatedLine != topLine;
                            // The top of layer i is boundary i + 1.
                            bool hasCurvesInCommonWithLowerBoundary = HasCurvesInCommonWithLowerBoundary(i + 1, classicGeometryBoundaries, classicGeometryCurves);
                            if (waterlineCanBeCreated || waterlineHasBeenPreviouslyCreated || hasCurvesInCommonWithLowerBoundary)
                            {
                                // Uses the curves of boundary i + 1 that no lower boundary uses,
                                // with no lift.
                                WaternetLine createdTopLine = CreateWaterline(aMStabProject, classicGeometryCurves, classicGeometryPoints, classicGeometryBoundaries, piezoLines, i + 1, topLine, 0, true);
                                if (createdTopLine != null)
                                {
                                    isBottomLine[createdTopLine] = false;
                                    waterLinesWithOffset[createdTopLine] = false;
                                    lastCreatedLine = topLine;
                                }
                            }
                        }

                        // Checked after every boundary: while no waternet line exists but head
                        // lines do, a bottom line is created on boundary 0 with this boundary's
                        // bottom PL number.
                        if (aMStabProject.GeotechnicsData.CurrentWaternet.WaternetLineList.Count == 0 
                            && aMStabProject.GeotechnicsData.CurrentWaternet.HeadLineList.Count > 0)
                        {
                            WaternetLine createdBottomLine = CreateWaterline(aMStabProject, classicGeometryCurves, classicGeometryPoints, classicGeometryBoundaries, piezoLines, 0, bottomLine, 0.01, false);
                            if (createdBottomLine != null)
                            {
                                isBottomLine[createdBottomLine] = true;
                                waterLinesWithOffset[createdBottomLine] = true;
                            }                           
                        }
                    }

                    // If only one waternet line came out, a top line is added on the last boundary
                    // so the waternet has at least two.
                    if (aMStabProject.GeotechnicsData.CurrentWaternet.WaternetLineList.Count == 1
                        && aMStabProject.GeotechnicsData.CurrentWaternet.HeadLineList.Count > 0)
                    {
                        WaternetLine createdTopLine = CreateWaterline(aMStabProject, classicGeometryCurves, classicGeometryPoints, classicGeometryBoundaries, piezoLines, classicGeometryBoundaries.numberOfBoundaries - 1, bottomIndex[0], 0, true);
                        if (createdTopLine != null)
                        {
                            isBottomLine[createdTopLine] = false;
                            waterLinesWithOffset[createdTopLine] = false;
                        }
                    }

                    // The same 0.01 that lifted the bottom lines.
                    CorrectWaternetLines(aMStabProject, waterLinesWithOffset, 0.01);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Could not get headlines" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Runs three passes over the current waternet, in list order: it removes near-duplicates,
        /// lowers lifted lines back, then numbers the line names from 1.
        /// </summary>
        private void CorrectWaternetLines(StabilityModel project, Dictionary<WaternetLine, bool> hasOffset, double offset)
        {
            List<WaternetLine> duplicateLinesToRemove = new List<WaternetLine>();
            // A line is removed when it has the same head line as its predecessor and nearly the
            // same points. Each comparison is against the original predecessor, so in a run of
            // three such lines the second and third are both removed. Removal waits until after
            // the scan so the indices stay valid.
            for (int i = 1; i < project.GeotechnicsData.CurrentWaternet.WaternetLineList.Count; i++)
            {
                WaternetLine previousLine = project.GeotechnicsData.CurrentWaternet.WaternetLineList[i - 1];
                WaternetLine line = project.GeotechnicsData.CurrentWaternet.WaternetLineList[i];
                if (previousLine.HeadLine == line.HeadLine && AreAlmostEqual(previousLine, line, offset))
                {
                    duplicateLinesToRemove.Add(line);
                }
            }
            foreach (WaternetLine line in duplicateLinesToRemove)
            {
                project.GeotechnicsData.CurrentWaternet.WaternetLineList.Remove(line);
            }

            // Lines flagged in hasOffset are lowered by the offset back onto their boundary,
            // unless they nearly match the preceding line; then they keep the lift and stay 0.01
            // apart from it. Every remaining line must be a key in hasOffset.
            for (int i = 0; i < project.GeotechnicsData.CurrentWaternet.WaternetLineList.Count; i++)
            {
                WaternetLine previousLine = i > 0 ? project.GeotechnicsData.CurrentWaternet.WaternetLineList[i - 1] : null;
                WaternetLine line = project.GeotechnicsData.CurrentWaternet.WaternetLineList[i];
                if (hasOffset[line] && (previousLine == null || !AreAlmostEqual(previousLine, line, offset)))
                {
                    foreach (var point in line.Points)
                    {
                        point.Z -= offset;
                    }
                }
            }

            for (int i = 0; i < project.GeotechnicsData.CurrentWaternet.WaternetLineList.Count; i++)
            {
                project.GeotechnicsData.CurrentWaternet.WaternetLineList[i].Name = "Waternet line " + (i + 1).ToString();
            }
        }

        /// <summary>
        /// Points are compared pairwise by position in the list, so lines with different point
        /// counts are never almost equal, even if they have the same shape.
        /// </summary>
        private bool AreAlmostEqual(WaternetLine line1, WaternetLine line2, double offset)
        {
            if (line1.Points.Count == line2.Points.Count)
            {
                for (int i = 0; i < line1.Points.Count; i++)
                {
                    // X must match within 1e-7, while Z may differ by up to the offset plus 1e-7.
                    // A Z of 2.00 against 2.01 with offset 0.01 still counts as equal, so a lifted
                    // copy of a line is recognised.
                    if (!Mathematics.Routines2D.AreEqual(line1.Points[i].X, line2.Points[i].X, 1.0E-07)
                        || !Mathematics.Routines2D.AreEqual(line1.Points[i].Z, line2.Points[i].Z, offset + 1.0E-07))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds one waternet line from the curves of the given boundary that are not shared with
        /// the boundaries on the other side, lifted by offset. It is registered and returned only
        /// if it has at least two points; otherwise it returns null.
        /// </summary>
        private WaternetLine CreateWaterline(StabilityModel aMStabProject, List<ClassicGeometryCurve> classicGeometryCurves, List<ClassicGeometryPoint> classicGeometryPoints, GeometryBoundaries classicGeometryBoundaries, Dictionary<int, GeometryPointString> lines, int boundaryIndex, int headLineNumber, double offset, bool isAtTopOfLayer)
        {
            WaternetLine createdLine = new WaternetLine();
            // If headLineNumber is not a piezometric line number, such as 0 or 99, HeadLine keeps
            // the value a new WaternetLine starts with.
            if (lines.ContainsKey(headLineNumber))
            {
                createdLine.HeadLine = lines[headLineNumber];
            }

            int[] curves = null;
            // A top line takes curves not found in any lower boundary, and a bottom line takes
            // curves not found in any upper boundary.
            if (isAtTopOfLayer)
            {
                curves = GetBoundariesDifferentFromLowerBoundaries(boundaryIndex, classicGeometryBoundaries, classicGeometryCurves);
            }
            else
            {
                curves = GetBoundariesDifferentFromUpperBoundaries(boundaryIndex, classicGeometryBoundaries, classicGeometryCurves);
            }
            
            // No extension to the model edges; vertical end segments are trimmed instead.
            FillLineWithPoints(aMStabProject, createdLine, curves, classicGeometryPoints, classicGeometryCurves, aMStabProject.Geometry.Points, offset, false);
            if (createdLine.Points.Count > 1)
            {
                aMStabProject.GeotechnicsData.Create(createdLine);
                return createdLine;
            }

            return null;
        }

        /// <summary>
        /// Returns true as soon as one curve of the boundary has the same end points as a curve of
        /// the boundary directly below it. Boundary 0 has nothing below it, so it returns false.
        /// </summary>
        private bool HasCurvesInCommonWithLowerBoundary(int boundaryIndex, GeometryBoundaries boundaryCollection, List<ClassicGeometryCurve> curves)
        {
            if (boundaryIndex == 0)
            {
                return false;
            }

            int[] currentBoundaryCurves = boundaryCollection.boundaries[boundaryIndex].curvesIndices;
            int[] previousBoundaryCurves = boundaryCollection.boundaries[boundaryIndex - 1].curvesIndices;

            // Curve lists end at the first 0 entry, or at the array end if there is no 0.
            for (int i = 0; i < currentBoundaryCurves.Length && currentBoundaryCurves[i] != 0; i++)
            {
                for (int j = 0; j < previousBoundaryCurves.Length && previousBoundaryCurves[j] != 0; j++)
                {
                    // Curve numbers are 1-based, as in FillLineWithPoints. Numbers beyond the
                    // list length are skipped.
                    if (curves.Count >= currentBoundaryCurves[i] && curves.Count >= previousBoundaryCurves[j]
                        && AreCurvesEqual(curves[currentBoundaryCurves[i] - 1], curves[previousBoundaryCurves[j] - 1]))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps, in their original order, the curves of the boundary that match no curve of any
        /// boundary below it, not only the adjacent one. If boundary 2 lists [5, 6, 7, 0] and a
        /// lower boundary has a curve with the same end points as curve 6, the result is [5, 7].
        /// </summary>
        private int[] GetBoundariesDifferentFromLowerBoundaries(int boundaryIndex, GeometryBoundaries boundaryCollection, List<ClassicGeometryCurve> curves)
        {
            List<int> uniqueCurves = new List<int>();
            int[] currentBoundaryCurves = boundaryCollection.boundaries[boundaryIndex].curvesIndices;
            for (int i = 0; i < currentBoundaryCurves.Length && currentBoundaryCurves[i] != 0; i++)
            {
                bool foundMatching = false;
                for (int j = 0; j < boundaryIndex; j++)
                {
                    int[] nextBoundaryCurves = boundaryCollection.boundaries[j].curvesIndices;
                    for (int k = 0; k < nextBoundaryCurves.Length && nextBoundaryCurves[k] != 0; k++)
                    {
                        if (curves.Count >= currentBoundaryCurves[i] && curves.Count >= nextBoundaryCurves[k]
                            && AreCurvesEqual(curves[currentBoundaryCurves[i] - 1], curves[nextBoundaryCurves[k] - 1]))
                        {
                            foundMatching = true;
                            break;
                        }
                    }

                    if (foundMatching)
                    {
                        break;
                    }
                }

                if (!foundMatching)
                {
                    uniqueCurves.Add(currentBoundaryCurves[i]);
                }
            }
            // An empty array is possible when every curve is shared; CreateWaterline then produces
            // no points and returns null.
            return uniqueCurves.ToArray();
        }

        /// <summary>
        /// Works like the lower-boundary version, but compares against every boundary above the
        /// given one.
        /// </summary>
        private int[] GetBoundariesDifferentFromUpperBoundaries(int boundaryIndex, GeometryBoundaries boundaryCollection, List<ClassicGeometryCurve> curves)
        {
            List<int> uniqueCurves = new List<int>();
            int[] currentBoundaryCurves = boundaryCollection.boundaries[boundaryIndex].curvesIndices;
            for (int i = 0; i < currentBoundaryCurves.Length && currentBoundaryCurves[i] != 0; i++)
            {
                bool foundMatching = false;
                for (int j = boundaryIndex + 1; j < boundaryCollection.boundaries.Length; j++)
                {
                    int[] nextBoundaryCurves = boundaryCollection.boundaries[j].curvesIndices;
                    for (int k = 0; k < nextBoundaryCurves.Length && nextBoundaryCurves[k] != 0; k++)
                    {
                        if (curves.Count >= currentBoundaryCurves[i] && curves.Count >= nextBoundaryCurves[k]
                            && AreCurvesEqual(curves[currentBoundaryCurves[i] - 1], curves[nextBoundaryCurves[k] - 1]))
                        {
                            foundMatching = true;
                            break;
                        }
                    }

                    if (foundMatching)
                    {
                        break;
                    }
                }

                if (!foundMatching)
                {
                    uniqueCurves.Add(currentBoundaryCurves[i]);
                }
            }
            return uniqueCurves.ToArray();
        }


        /// <summary>
        /// Curves are equal when they join the same two point numbers in either direction. Point
        /// numbers are compared, not coordinates.
        /// </summary>
        private bool AreCurvesEqual(ClassicGeometryCurve curve1, ClassicGeometryCurve curve2)
        {
            return curve1.pointIndices[0] == curve2.pointIndices[0] && curve1.pointIndices[1] == curve2.pointIndices[1]
                || curve1.pointIndices[0] == curve2.pointIndices[1] && curve1.pointIndices[1] == curve2.pointIndices[0];
        }


        /// <summary>
        /// Returns the first PL number other than 0 or 99, searching layer by layer and checking
        /// the bottom before the top, or -1 if there is none. From a bottom start, the start
        /// layer's bottom is skipped but its top is checked. From a top start, the search begins at
        /// the next layer.
        /// </summary>
        private int NextDefinedWaterline(int[] bottomIndex, int[] topIndex, int startIndex, bool isBottomIndex)
        {
            if (isBottomIndex)
            {
                // With bottomIndex [3, 0, 4] and topIndex [0, 0, 5] from start 0: layer 0 checks
                // only its top (0), layer 1 has 0 and 0, and layer 2's bottom gives 4.
                for (int i = startIndex; i < bottomIndex.Length; i++)
                {
                    if (i != startIndex && bottomIndex[i] != 0 && bottomIndex[i] != 99)
                    {
                        return bottomIndex[i];
                    }
                    else if (topIndex[i] != 0 && topIndex[i] != 99)
                    {
                        return topIndex[i];
                    }
                }
            }
            else
            {
                for (int i = startIndex + 1; i < bottomIndex.Length; i++)
                {
                    if (bottomIndex[i] != 0 && bottomIndex[i] != 99)
                    {
                        return bottomIndex[i];
                    }
                    else if (topIndex[i] != 0 && topIndex[i] != 99)
                    {
                        return topIndex[i];
                    }
                }
            }

            // No later layer has a PL reference.
            return -1;
        }


        /// <summary>
        /// Appends the points of chained curves to the line. Each curve adds its first end point,
        /// and the last curve also adds its second, so n curves give n + 1 points. This relies on
        /// each curve starting where the previous one ends. The classic y value is raised by
        /// offset.
        /// </summary>
        private void FillLineWithPoints(StabilityModel aMStabProject, GeometryPointString line, int[] curves, List<ClassicGeometryPoint> classicGeometryPoints,
                                        List<ClassicGeometryCurve> classicGeometryCurves, IList<GeometryPoint> points, double offset, bool extendToGeometryBoundaries)
        {
            // Only curve numbers up to the first value of 0 or below are used.
            int numberOfCurves = 0;
            for (int j = 0; j < curves.Length; j++)
            {
                if (curves[j] <= 0)
                {
                    break;
                }
                numberOfCurves++;
            }

            for (int j = 0; j < numberOfCurves; j++)
            {
                int curveIndex = curves[j];
                // Curve and point numbers are 1-based, hence the - 1 when indexing the lists.
                var leftPoint = classicGeometryPoints[classicGeometryCurves[curveIndex - 1].pointIndices[0] - 1];
                var rightPoint = classicGeometryPoints[classicGeometryCurves[curveIndex-1].pointIndices[1] - 1];
                line.Points.Add(new GeometryPoint(leftPoint.x, leftPoint.z, leftPoint.y + offset));

                if (j == numberOfCurves - 1)
                {
                    line.Points.Add(new GeometryPoint(rightPoint.x, rightPoint.z, rightPoint.y + offset));
                }
            }

            // Extension moves the first and last points to the model's Left and Right X, which
            // needs at least one point.
            if (extendToGeometryBoundaries)
            {
                // Extend creasted lines to the boundaries of the model
                line.Points[0].X = aMStabProject.Geometry.Left;
                line.Points[line.Points.Count - 1].X = aMStabProject.Geometry.Right;
            }
            else
            {
            // Remove vertical lines at the beginning and the end
                while (line.Points.Count >= 2 && line.Points[0].X == line.Points[1].X)
                {
                    line.Points.RemoveAt(0);
                }

                while (line.Points.Count >= 2 && line.Points[line.Points.Count - 1].X == line.Points[line.Points.Count - 2].X)
                {
                    line.Points.RemoveAt(line.Points.Count - 1);
                }
            }
        }
        #endregion

    }

    /// <summary>
    /// Orders waternet lines by values computed once beforehand, so GetMeanZ is not called again
    /// during the sort.
    /// </summary>
    internal class MeanZComparer : IComparer<WaternetLine>
    {
        /// <summary>
        /// Sort key for each line; every line being sorted must be a key, or the lookup throws.
        /// </summary>
        private Dictionary<WaternetLine, double> meanZ;

        public MeanZComparer(Dictionary<WaternetLine, double> meanZ)
        {
            this.meanZ = meanZ;
        }

        /// <summary>
        /// Ascending order of the stored keys; lines with equal keys compare as equal.
        /// </summary>
        public int Compare(WaternetLine x, WaternetLine y)
        {
            return meanZ[x].CompareTo(meanZ[y]);
        }
    }
}
