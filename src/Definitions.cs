/*
 * Builds the definition objects of a StabilityModel from a classic source read through a handle.
 * The objects covered are the slip circle, forbidden lines, the cu reference level line, the
 * Spencer slip planes, the horizontal balance, the Uplift-Van slip plane, and the safety zone
 * areas. GetDefinitions stores the model in a field that every private step then uses. It checks
 * that the model and its geometry exist and then runs the steps in a fixed order. Each step reads
 * its classic records and passes new objects to the model's Create method. DefinitionException is
 * caught at two levels, which decides whether a failed step stops the steps that follow it.
 */
using System;
using System.Collections.Generic;
using Quarovan.Geometry;
using Quarovan.Geotechnics.Consolidation;
using Quarovan.Geotechnics.Soils;
using Quarovan.Stability;

#pragma warning disable 169

namespace Quarovan.MStab.IO.Classic
{
    internal class Definitions
    {
        /// <summary>
        /// Set at the start of GetDefinitions and read by all the private steps. They are only
        /// called from that method, so the field is always set before they run.
        /// </summary>
        private StabilityModel mStabProject;

        public void GetDefinitions(int handle, StabilityModel stabilityModel, Dictionary<GeometrySurface, int> aSurfaceDictionary)
        {
            mStabProject = stabilityModel;

            try
            {
                // A missing model or geometry throws, and the outer catch swallows the exception,
                // so nothing is added and no step runs.
                if (mStabProject == null)
                    throw new DefinitionException("Stability not instantiated");

                if (mStabProject.Geometry == null)
                    throw new DefinitionException("Geometry not instantiated");
              
                // SlipCircle, ForbiddenLines and ReferenceLevelForRatioCuCp each catch
                // DefinitionException themselves, so a failure in one of them still lets the later
                // steps run. The last four steps have no catch of their own, so an exception in
                // one of them skips every step after it.
                SlipCircle(handle);

                ForbiddenLines (handle);
   
                // The reference level line is built from points already in the model geometry, so
                // the geometry must hold those points before this step runs.
                ReferenceLevelForRatioCuCp(handle,aSurfaceDictionary);

                SlipPlanes(handle);
                HorizontalBalance(handle);
                SlipPlaneUpliftVan(handle);
                ZoneAreas(handle);
            }
            catch (DefinitionException)
            {
            }
        }

        /// <summary>
        /// Builds one Uplift-Van slip plane with a left and a right grid and a tangent line. The
        /// classic Y values become Z values in the model.
        /// </summary>
        private void SlipPlaneUpliftVan(int handle)
        {
            ClassicMStabFunctionDefinitions.MStabLiftSlipData mStabLiftSlipData = null;
            GetClassicMStab.GetClassicSlipLiftData(handle, ref mStabLiftSlipData);

            // The left and right grids share one construction pattern. Only the record fields that
            // feed them differ.
            var lift = new SlipPlaneUpliftVan {Name = "UpliftVan SlipPlane"};

            var mLeftGrid = new SlipCircleGrid
                                {
                                    GridZTop = mStabLiftSlipData.leftGridYtop,
                                    GridXLeft = mStabLiftSlipData.leftGridXleft,
                                    GridXNumber = mStabLiftSlipData.leftGridNX,
                                    GridXRight = mStabLiftSlipData.leftGridXright,
                                    GridZBottom = mStabLiftSlipData.leftGridYbottom,
                                    GridZNumber = mStabLiftSlipData.leftGridNY
                                };

            var mRightGrid = new SlipCircleGrid
            {
                GridZTop = mStabLiftSlipData.rightGridYtop,
                GridXLeft = mStabLiftSlipData.rightGridXleft,
                GridXNumber = mStabLiftSlipData.rightGridNX,
                GridXRight = mStabLiftSlipData.rightGridXright,
                GridZBottom = mStabLiftSlipData.rightGridYbottom,
                GridZNumber = mStabLiftSlipData.rightGridNY
            };

            var mTangent = new SlipCircleTangentLine
                               {
                                   TangentLineNumber = mStabLiftSlipData.numberTangentLines,
                                   TangentLineZBottom = mStabLiftSlipData.bottomTangentLine,
                                   TangentLineZTop = mStabLiftSlipData.topTangentLine,
                                   AutomaticAtBoundaries = mStabLiftSlipData.isAutomaticTangentUplift
                               };

            lift.SlipPlaneLeftGrid = mLeftGrid;
            lift.SlipPlaneRightGrid = mRightGrid;
            lift.SlipPlaneTangentLine = mTangent;

            mStabProject.Create(lift);
        }

        /// <summary>
        /// Reads two Spencer slip plane records and turns each into a slip plane. A plane is
        /// created only if it has at least two points, so a record with zero or one coordinate adds
        /// nothing.
        /// </summary>
        private void SlipPlanes(int handle)
        {
            ClassicMStabFunctionDefinitions.MStabSlipSpencer mStabSlipspencer1 = null;
            ClassicMStabFunctionDefinitions.MStabSlipSpencer mStabSlipspencer2 = null;
            GetClassicMStab.GetClassicSpencer1(handle, ref mStabSlipspencer1);
            GetClassicMStab.GetClassicSpencer2(handle, ref mStabSlipspencer2);

            ClassicMStabFunctionDefinitions.MStabSlipInterval mStabSlipInterval = null;
            GetClassicMStab.GetClassicSlipInterval(handle, ref mStabSlipInterval);

            var mSlip = new SlipPlane {Name = "Slip Plane 1"};

            // The slip interval is the same value for both planes; it is assigned here and again
            // before the second plane.
            mStabProject.SlipInterval = mStabSlipInterval.slipInterval;

            for (var i = 0; i < mStabSlipspencer1.nCoordinates; i++)
            {
                // The classic y coordinate maps to model Z, and Y is always 0.
                var point = new GeometryPoint {X = mStabSlipspencer1.points[i].x, Z = mStabSlipspencer1.points[i].y, Y = 0};

                mSlip.Points.Add(point);
            }

            if (mSlip.Points.Count > 1)
            {
                mStabProject.Create(mSlip);
            }

            // The second plane follows the same rules as the first: points are read from the
            // second record, and at least two are needed.
            var mSlip2 = new SlipPlane {Name = "Slip Plane 2"};

            mStabProject.SlipInterval = mStabSlipInterval.slipInterval;

            for (var i = 0; i < mStabSlipspencer2.nCoordinates; i++)
            {
                var point = new GeometryPoint {X = mStabSlipspencer2.points[i].x, Z = mStabSlipspencer2.points[i].y, Y = 0};

                mSlip2.Points.Add(point);
            }

            if (mSlip2.Points.Count > 1)
            {
                mStabProject.Create(mSlip2);
            }
        }

        /// <summary>
        /// Copies the classic horizontal balance area into one HorizontalBalance object. The
        /// classic y bounds and y interval count become the Z bounds and the NZInterval.
        /// </summary>
        private void HorizontalBalance(int handle)
        {
            ClassicMStabFunctionDefinitions.MStabHorizontalBalance mStabHorizontalBalance = null;
            GetClassicMStab.GetClassicHorizontalBalance(handle, ref mStabHorizontalBalance);

            var balance = new HorizontalBalance {Name = "Horizontal Balance"};

            balance.NZInterval = mStabHorizontalBalance.nYInterval;
            balance.XLeft = mStabHorizontalBalance.xLeft;
            balance.XRight = mStabHorizontalBalance.xRight;
            balance.ZBottom = mStabHorizontalBalance.yBottom;
            balance.ZTop = mStabHorizontalBalance.yTop;

            mStabProject.Create(balance);
        }

        /// <summary>
        /// Builds the single slip circle from the classic circle record, with its fixed point, its
        /// centre grid and its tangent line. It also sets the requested slice count from the circle
        /// record.
        /// </summary>
        private void SlipCircle(int handle)
        {
            try
            {
                ClassicMStabFunctionDefinitions.MStabCircles mStabCircles = null;
                GetClassicMStab.GetClassicCircles(handle, ref mStabCircles);
                ClassicMStabFunctionDefinitions.MStabRequestedCircleSlices mStabRequestedCircles = null;
                GetClassicMStab.GetClassicRequestedCircleSlices(handle, ref mStabRequestedCircles);

                var mSlipCircle = new SlipCircle {Name = "SlipCircle"};

                mSlipCircle.SlipCircleFixedPoint.UseFixedPoint = mStabCircles.bUseFixPoint;
                mSlipCircle.SlipCircleFixedPoint.XFixed = mStabCircles.xFixed;
                mSlipCircle.SlipCircleFixedPoint.ZFixed = mStabCircles.yFixed;

                var mCircleGrid = new SlipCircleGrid {Name = "SlipCircleGrid"};
                mCircleGrid.GridXLeft = mStabCircles.gridXleft;
                mCircleGrid.GridXRight = mStabCircles.gridXRight;
                mCircleGrid.GridXNumber = mStabCircles.gridNX;
                mCircleGrid.GridZBottom = mStabCircles.gridYBottom;
                mCircleGrid.GridZTop = mStabCircles.gridYTop;
                mCircleGrid.GridZNumber = mStabCircles.gridNY;

                mSlipCircle.SlipCircleGrid = mCircleGrid;

                var mCircleTangent = new SlipCircleTangentLine {Name = "Tangentline"};
                mCircleTangent.TangentLineNumber = mStabCircles.nTan;
                mCircleTangent.TangentLineZTop = mStabCircles.tanYtop;
                mCircleTangent.TangentLineZBottom = mStabCircles.tanYBottom;

                mSlipCircle.SlipCircleTangentLine = mCircleTangent;

                // The requested slice count is overwritten with the circle slice count here,
                // whatever the current model option is.
                mStabProject.RequestedNumberOfSlices = mStabRequestedCircles.StriveCircle;
                mStabProject.Create(mSlipCircle);
            }
            catch (DefinitionException)
            {
            }
        }

        /// <summary>
        /// Creates one ForbiddenLines object per classic line, named after its item name. The
        /// classic y ends become the Z ends, and a count of zero creates none.
        /// </summary>
        private void ForbiddenLines(int handle)
        {
            try
            {
                ClassicMStabFunctionDefinitions.MStabForbiddenLines mStabForbiddenlines = null;
                GetClassicMStab.GetClassicForbiddenLines(handle, ref mStabForbiddenlines);

                for (var i = 0; i < mStabForbiddenlines.numberLines; i++)
                {
                    var mLines = new ForbiddenLines {Name = mStabForbiddenlines.lines[i].itemName};

                    mLines.StartX = mStabForbiddenlines.lines[i].x1;
                    mLines.StartZ = mStabForbiddenlines.lines[i].y1;
                    mLines.EndX = mStabForbiddenlines.lines[i].x2;
                    mLines.EndZ = mStabForbiddenlines.lines[i].y2;

                    mStabProject.Create(mLines);
                }
            }
            catch (DefinitionException)
            {
            }
        }

        /// <summary>
        /// Builds the reference level line for the cu ratio from the top boundary of a chosen
        /// layer. It uses the classic layer, boundary, curve and point tables. Then it refreshes
        /// the model geometry bounds.
        /// </summary>
        private void ReferenceLevelForRatioCuCp(int handle, Dictionary<GeometrySurface, int> aSurfaceDictionary)
        {
            try
            {
                ClassicMStabFunctionDefinitions.MStabReferenceLevelCU mStabReferenceCU = null;
                GetClassicMStab.GetClassicReferenceCu(handle, ref mStabReferenceCU);

                ClassicGeometryFunctionDefinitions.GeometryBoundaries mDllBoundaries = null;
                GetClassicGeometry.GetClassicGeometryBoundaries(handle, ref mDllBoundaries);

                List<ClassicGeometryFunctionDefinitions.GeometryCurve> mDllCurves = null;
                GetClassicGeometry.GetClassicGeometryCurves(handle, ref mDllCurves);

                ClassicGeometryFunctionDefinitions.GeometryLayers mDllLayers = null;
                GetClassicGeometry.GetClassicGeometryLayers(handle, ref mDllLayers);

                List<ClassicGeometryFunctionDefinitions.GeometryPoint> mDllPoints = null;
                GetClassicGeometry.GetClassicGeometryPoints(handle, ref mDllPoints);

                // cuReferenceLevel is 1-based, hence the minus one. The boundary number that
                // results is then used as an index without any adjustment.
                var mTopBoundaryNumber = mDllLayers.layers[mStabReferenceCU.cuReferenceLevel - 1].boundaryTopLayer;

                var mNumberCurvesOnBoundary = mDllBoundaries.boundaries[mTopBoundaryNumber].numberOfCurvesOnBoundary;

                GeometryPoint mPoint = null;
                var mPointString = new ReferenceLevelLine();

                for (var i = 0; i < mNumberCurvesOnBoundary; i++)
                {
                    // Curve indices stored on a boundary are 1-based, so 1 is subtracted before
                    // indexing the curve list. The same applies to each curve's point indices
                    // below.
                    var curveIndex = mDllBoundaries.boundaries[mTopBoundaryNumber].curvesIndices[i] - 1;

                    // Only the first curve adds its start point. After that, each curve adds just
                    // its end point. A boundary with three curves therefore gives four points in
                    // order.
                    if (i == 0)
                    {
                        // A geometry point matches when all three coordinates differ by less than
                        // 0.001. The classic y is compared with model Z and the classic z with
                        // model Y, matching the axis swap used elsewhere.
                        mPoint = mStabProject.Geometry.Points.Find(x => (Math.Abs(x.X - mDllPoints[mDllCurves[curveIndex].pointIndices[0] - 1].x) < 0.001) && (Math.Abs(x.Y - mDllPoints[mDllCurves[curveIndex].pointIndices[0] - 1].z) < 0.001) && (Math.Abs(x.Z - mDllPoints[mDllCurves[curveIndex].pointIndices[0] - 1].y) < 0.001));

                        mPoint = new GeometryPoint(mPoint); // make a copy
                        mPointString.Points.Add(mPoint);
                    }

                    mPoint = mStabProject.Geometry.Points.Find(x => (Math.Abs(x.X - mDllPoints[mDllCurves[curveIndex].pointIndices[1] - 1].x) < 0.001) && (Math.Abs(x.Y - mDllPoints[mDllCurves[curveIndex].pointIndices[1] - 1].z) < 0.001) && (Math.Abs(x.Z - mDllPoints[mDllCurves[curveIndex].pointIndices[1] - 1].y) < 0.001));
                    mPoint = new GeometryPoint(mPoint); // make a copy
                    mPointString.Points.Add(mPoint);
                }

                // The line is created first and the geometry bounds are updated afterwards.
                mStabProject.Create(mPointString);
                mStabProject.UpdateGeometryBounds();
            }
            catch (DefinitionException)
            {
            }
        }

        /// <summary>
        /// Copies the safety zone settings from the classic zone plot record into the model's
        /// SafetyZoneAreas.
        /// </summary>
        private void ZoneAreas(int handle)
        {
            ClassicMStabFunctionDefinitions.MStabNewZonePlotData mStabNewZonePlotData = null;

            GetClassicMStab.GetClassicPlotData(handle, ref mStabNewZonePlotData);

            mStabProject.SafetyZoneAreas.DikeTableHeight = mStabNewZonePlotData.dikeTableHeight;
            mStabProject.SafetyZoneAreas.SafetyZone1a = mStabNewZonePlotData.safetyZone1a;
            mStabProject.SafetyZoneAreas.SafetyZone1b = mStabNewZonePlotData.safetyZone1b;
            mStabProject.SafetyZoneAreas.SafetyZone2a = mStabNewZonePlotData.safetyZone2a;
            mStabProject.SafetyZoneAreas.SafetyZone2b = mStabNewZonePlotData.safetyZone2b;
            mStabProject.SafetyZoneAreas.SafetyZone3a = mStabNewZonePlotData.safetyZone3a;
            mStabProject.SafetyZoneAreas.SafetyZone3b = mStabNewZonePlotData.safetyZone3b;

            // The side is cast straight from the stored integer, so the classic numbering must
            // match StabilityCalculationSide.
            mStabProject.SafetyZoneAreas.Calculationside = (StabilityCalculationSide)mStabNewZonePlotData.stabilitySide;

            mStabProject.SafetyZoneAreas.LeftSideMinimalRoad = mStabNewZonePlotData.xRoadLeft;
            mStabProject.SafetyZoneAreas.RightSideMinimalRoad = mStabNewZonePlotData.xRoadRight;

            mStabProject.SafetyZoneAreas.RestProfileStartX = mStabNewZonePlotData.xStart;
            mStabProject.SafetyZoneAreas.DesignLevelInfluenceX = mStabNewZonePlotData.xMHWInfluence;
            mStabProject.SafetyZoneAreas.DesignLevelInfluenceY = mStabNewZonePlotData.yMHWInfluence;

            // True maps to Standard overtopping and false to NoOvertopping.
            mStabProject.SafetyZoneAreas.StandardOvertopping = (mStabNewZonePlotData.standardOvertopping ? ZoneOvertoppingType.Standard : ZoneOvertoppingType.NoOvertopping);
        }
    }
}
