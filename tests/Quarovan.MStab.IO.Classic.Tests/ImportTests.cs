/*
 * Tests drive the classic converter end to end: ConvertProject turns a .sti file into a
 * StabilityModel, or null when the file is rejected, and Converter.ImportGeoDataFromClassicGeoFile
 * adds only the geometry of a .geo file to a model the caller made. Input is the bundled
 * Data/full.sti or text written by WriteTemp, often the full file edited with Replace or cut at
 * section headers so that one part changes while the rest stays valid. Assert.Same checks that
 * objects read once are shared by reference across the model rather than copied. The attribute
 * below makes xUnit run every test in this assembly one after another.
 */
using System;
using System.IO;
using System.Linq;
using Quarovan.Geotechnics.Soils;
using Quarovan.Probabilistic;
using Quarovan.Stability;
using Xunit;

// The serializer stand-in counts its handles process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quarovan.MStab.IO.Classic.Tests
{
    /// <summary>
    /// ConvertProject of a .sti file, and the geometry of a .geo file into a given model.
    /// </summary>
    public class ImportTests
    {
        /// <summary>
        /// Resolved against the test output folder, so Data/full.sti must be copied to the build
        /// output; SerializerTests also reads this path.
        /// </summary>
        internal static readonly string Full = Path.Combine(AppContext.BaseDirectory, "Data", "full.sti");

        internal static string WriteTemp(string name, string text)
        {
            // A fresh folder per call lets tests reuse names such as dike.sti or curves.txt
            // without overwriting each other's files, and keeps the file name, including its
            // extension, exactly as given.
            string folder = Path.Combine(Path.GetTempPath(), "classic-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// ConvertProject is typed loosely, so the result is cast; a null result stays null through
        /// the cast, which the rejection tests rely on.
        /// </summary>
        internal static StabilityModel Convert(string path)
        {
            return (StabilityModel)new ClassicMstabConvertor().ConvertProject(path);
        }

        /// <summary>The geometry sections of the full file, as a classic .geo file holds them.</summary>
        private static string GeometrySections()
        {
            string text = File.ReadAllText(Full);
            // The slice runs from the [GeometryPoint] header up to but not including the
            // [UnitWeightWater] header, so the geometry sections are taken to lie together between
            // them in the full file.
            int start = text.IndexOf("[GeometryPoint]");
            return text.Substring(start, text.IndexOf("[UnitWeightWater]") - start);
        }

        [Fact]
        public void ConvertProjectRunsEveryReader()
        {
            // Each group of asserts below covers one part of the file, so a failure points at the
            // reader for that part.
            StabilityModel model = Convert(Full);

            Assert.Equal("Third title", model.ProjectInfo.Title3);
            Assert.Equal(new[] { "Clay", "Sand" }, model.SoilModel.Soils.Select(soil => soil.Name));
            Assert.Equal(5, model.SoilModel.Soils[0].Cohesion);
            // Same, not Equal: the clay soil must reference the one stress curve held in the soil
            // model's list.
            Assert.Same(model.SoilModel.StressCurves.Single(), model.SoilModel.Soils[0].StressTable);
            Assert.Equal(2, model.SoilModel.BondStressCurves.Single().BondStresses.Count);
            Assert.Same(model.SoilModel.BondStressCurves[0], model.SoilModel.Soils[1].BondStressTable);
            Assert.Equal(NailShearStress.Combined, model.NailShearStress);

            Assert.Equal(2, model.Geometry.Surfaces.Count);
            // Soil profile layers pair with geometry surfaces by index, and each layer's soil is
            // resolved by name to a Soil object.
            Assert.Equal(new[] { "Clay", "Sand" }, model.SoilProfile.Surfaces.Select(layer => layer.Soil.Name));
            Assert.Same(model.Geometry.Surfaces[1], model.SoilProfile.Surfaces[1].GeometrySurface);
            Assert.Equal((0.0, 50.0, -10.0), (model.Geometry.Left, model.Geometry.Right, model.Geometry.Bottom));
            // Of the geometry loops, only the one named "Geometry boundary loop" is checked; it
            // has 7 points for this file.
            Assert.Equal(7, model.Geometry.Loops.Single(loop => loop.Name == "Geometry boundary loop").Points.Count);

            Quarovan.Geotechnics.Waternet waternet = model.GeotechnicsData.CurrentWaternet;
            Assert.Equal(9.81, waternet.UnitWeight);
            Assert.Equal("net.mse", model.GeotechnicsData.UseMSeepNetLocation);
            Assert.Equal(new[] { 0.0, 50.0 }, waternet.PhreaticLine.Points.Select(point => point.X));
            Assert.Equal(new[] { 1.0, 1.0 }, waternet.HeadLineList.Single().Points.Select(point => point.Z));
            Assert.Equal(2, waternet.WaternetLineList.Count);
            // Waternet lines point at their head lines by reference: one line at z = -10 uses the
            // first head line, the other at z = -3 uses the phreatic line.
            Assert.Contains(waternet.WaternetLineList, line => line.HeadLine == waternet.HeadLineList[0] && line.Points.All(point => point.Z == -10));
            Assert.Contains(waternet.WaternetLineList, line => line.HeadLine == waternet.PhreaticLine && line.Points.All(point => point.Z == -3));

            Assert.True(model.ConsolidationMatrix.UseUnderOverPressureabovephreaticLine);
            Assert.Equal(0.08, model.SoilModel.ModelFactor.StandardDeviation);

            Assert.Equal(("Traffic", 13.0, 2.0), (model.LineLoads.Single().Name, model.LineLoads[0].Magnitude, model.LineLoads[0].Z));
            Assert.Equal(6, model.DefaultNail.Length);
            Assert.True(model.DefaultNail.UseFacing);
            Assert.Equal(-120, model.Nails.Single().Direction);
            Assert.Equal(2, model.Nails[0].ShearStressCurve.ShearStresses.Count);
            Assert.Equal(15, model.UniformLoads.Single().XEnd);
            Assert.Equal(0.1, model.Earthquake.HorQuakeFact);
            Assert.Equal(3, model.TreesOnSlope.Single().WindForce);
            // Consolidation values are looked up per (load, layer) pair, here the earthquake and
            // the consolidation load each against the second layer: 60 and 80.
            Assert.Equal(60, model.ConsolidationMatrix.GetConsolidationValue(model.Earthquake, model.SoilProfile.Surfaces[1]).Value);
            Assert.Equal(80, model.ConsolidationMatrix.GetConsolidationValue(model.ConsolidationLoad, model.SoilProfile.Surfaces[1]).Value);

            Assert.Equal(6, model.SlipCircles.Single().SlipCircleGrid.GridZNumber);
            Assert.Equal("Cable", model.ForbiddenLines.Single().Name);
            Assert.Equal(new[] { 0.0, 25.0, 50.0 }, model.ReferenceLevelLines.Single().Points.Select(point => point.X));
            Assert.Equal(new[] { 3, 2 }, model.SlipPlanes.Select(plane => plane.Points.Count));
            Assert.Equal(3, model.SlipInterval);
            Assert.Equal(7, model.HorizontalBalance.NZInterval);
            Assert.Equal(6, model.SlipPlaneUpliftVan.SlipPlaneTangentLine.TangentLineNumber);
            Assert.Equal(2.5, model.SafetyZoneAreas.DikeTableHeight);

            Assert.Equal(100, model.Geotextiles.Single().EffectiveTensileStrength);

            Assert.Equal(ModelOptions.Spencer, model.ModelOption);
            Assert.Equal(50, model.RequestedNumberOfSlices);
            Assert.Equal(1.5, model.SlipPlaneConstraints.SlipPlaneMinDepth);
            Assert.Equal(60, model.GeneticAlgorithmOptions.PopulationCount);
            Assert.Equal(0.9, model.ZoneAreas.RemoldingFactor);

            Assert.Equal(1.05, model.ProbabilisticDefaults.LimitValueVanStochast.Mean);
            Assert.Equal(DistributionType.ldLogNormal, model.ProbabilisticDefaults.CohesionStochast.DistributionType);

            // Without geometry the default limits are set and every later reader still runs.
            string text = File.ReadAllText(Full);
            // The file is rebuilt without everything from [GeometryPoint] up to [UnitWeightWater],
            // so only the geometry sections are missing.
            string start = text.Substring(0, text.IndexOf("[GeometryPoint]"));
            model = Convert(WriteTemp("nogeo.sti", start + text.Substring(text.IndexOf("[UnitWeightWater]"))));
            // Even with no geometry read, the limits come out as 0, 50 and -10, and a section read
            // near the end (zone areas) still arrives.
            Assert.Equal((0.0, 50.0, -10.0), (model.Geometry.Left, model.Geometry.Right, model.Geometry.Bottom));
            Assert.Equal(0.9, model.ZoneAreas.RemoldingFactor);
        }

        [Fact]
        public void ImportGeoDataAddsTheGeometryToTheGivenModel()
        {
            var model = new StabilityModel();
            // The .GEO extension in upper case is accepted; the same text under a .sti name gives
            // no geometry, as the rejection test shows.
            new Converter().ImportGeoDataFromClassicGeoFile(model, WriteTemp("dike.GEO", GeometrySections()));

            Assert.Equal(2, model.Geometry.Surfaces.Count);
            Assert.Equal(2, model.SoilProfile.Surfaces.Count);
            Assert.Equal((0.0, 50.0, -10.0), (model.Geometry.Left, model.Geometry.Right, model.Geometry.Bottom));
            // Only geometry and soil profile layers are added; no soils are created for the
            // layers' material names.
            Assert.Empty(model.SoilModel.Soils);
        }

        [Fact]
        public void WrongNamesAndRejectedFilesGiveNoResult()
        {
            // The content is the valid full file, so the .txt extension alone makes ConvertProject
            // return null.
            Assert.Null(Convert(WriteTemp("dike.txt", File.ReadAllText(Full))));
            Assert.Null(Convert(WriteTemp("dike.sti", "[Model]\nunknownField = 1\n")));
            // A reader that fails part way (an unknown soil type code, a piezometric line without
            // curves) gives no model rather than a partly filled one.
            string text = File.ReadAllText(Full);
            // Each Replace changes a single value in an otherwise valid file, so a null result
            // comes from that value alone.
            Assert.Null(Convert(WriteTemp("dike.sti", text.Replace("SoilSoilType = 1", "SoilSoilType = 7"))));
            // The trailing newline is part of the search text so the whole line goes and the next
            // key still starts on its own line.
            Assert.Null(Convert(WriteTemp("dike.sti", text.Replace("piezoLine[1].curveIndices = 6\n", ""))));

            var model = new StabilityModel();
            new Converter().ImportGeoDataFromClassicGeoFile(model, WriteTemp("dike.sti", GeometrySections()));
            // Rejection here leaves the given model untouched rather than throwing.
            Assert.Empty(model.Geometry.Points);
            Assert.Empty(model.Geometry.Surfaces);
        }

        [Fact]
        public void CrossingLayerBoundariesAreSplitIntoTwoBodies()
        {
            // Boundary 0 runs from (0, -2) to (50, 2) and boundary 1 from (0, 0) to (50, 0); the
            // sloping line z = -2 + 4x/50 reaches 0 at x = 25, so they cross at (25, 0).
            string geo = "[GeometryPoint]\n1 = 0 -2 0 1\n2 = 50 2 0 1\n3 = 0 0 0 1\n4 = 50 0 0 1\n" +
                         "[GeometryCurve]\n1 = 1 2\n2 = 3 4\n" +
                         "[GeometryBoundaries]\nnumberOfBoundaries = 2\nboundaries[0].numberOfCurvesOnBoundary = 1\n" +
                         "boundaries[0].curvesIndices = 1\nboundaries[1].numberOfCurvesOnBoundary = 1\nboundaries[1].curvesIndices = 2\n" +
                         "[GeometryLayers]\nnumberOfLayers = 1\nlayers[0].materialOfLayer = Clay\nlayers[0].boundaryTopLayer = 1\n";
            var model = new StabilityModel();
            new Converter().ImportGeoDataFromClassicGeoFile(model, WriteTemp("cross.geo", geo));

            // The one layer between the crossing boundaries becomes two triangles, one each side
            // of x = 25, each with 3 curves, and the crossing point is added to the geometry.
            Assert.Equal(2, model.Geometry.Surfaces.Count);
            Assert.Contains(model.Geometry.Points, point => Math.Abs(point.X - 25) < 1e-9 && Math.Abs(point.Z) < 1e-9);
            Assert.All(model.Geometry.Surfaces, surface => Assert.Equal(3, surface.OuterLoop.CurveList.Count));
            // Bottom is the lowest point of the input, -2, not zero.
            Assert.Equal((0.0, 50.0, -2.0), (model.Geometry.Left, model.Geometry.Right, model.Geometry.Bottom));
        }

        [Fact]
        public void EachExternalWaterLevelGetsItsOwnWaternet()
        {
            StabilityModel model = Convert(Full);

            var waternets = model.GeotechnicsData.Waternets;
            // The first waternet has no name and is the current one; each external water level
            // adds one named waternet after it, in file order.
            Assert.Equal(new[] { null, "High water", "Low water" }, waternets.Select(waternet => waternet.Name));
            Assert.Same(waternets[0], model.GeotechnicsData.CurrentWaternet);
            Assert.Equal((4.5, -2.0), (waternets[1].ExternalWaterLevel, waternets[2].ExternalWaterLevel));
            // Level 1 takes piezometric line 2 as its phreatic line; level 2 has only dry layers.
            Assert.Equal(1.0, waternets[1].PhreaticLine.Points[0].Z);
            Assert.Contains(waternets[1].WaternetLineList, line => line.HeadLine == waternets[1].PhreaticLine);
            Assert.Equal(2, waternets[1].WaternetLineList.Count);
            Assert.Equal(-1.0, waternets[2].PhreaticLine.Points[0].Z);
            Assert.Empty(waternets[2].WaternetLineList);
        }

        [Fact]
        public void OverlappingWaternetLinesOfOneHeadLineKeepOnlyTheirOwnPart()
        {
            // Boundary 1 comes down onto boundary 0 at x = 25; both layers put head line 2 on it.
            // The two boundaries share curve 6, the highest curve number.
            string sti = "[GeometryPoint]\n1 = 0 -10 0 1\n2 = 25 -10 0 1\n3 = 50 -10 0 1\n4 = 0 -3 0 1\n5 = 0 0 0 1\n" +
                         "6 = 50 0 0 1\n7 = 0 -1 0 2\n8 = 50 -1 0 2\n9 = 0 1 0 2\n10 = 50 1 0 2\n" +
                         "[GeometryCurve]\n1 = 1 2\n2 = 4 2\n3 = 5 6\n4 = 7 8\n5 = 9 10\n6 = 2 3\n" +
                         "[GeometryBoundaries]\nnumberOfBoundaries = 3\nboundaries[0].numberOfCurvesOnBoundary = 2\n" +
                         "boundaries[0].curvesIndices = 1 6\nboundaries[1].numberOfCurvesOnBoundary = 2\nboundaries[1].curvesIndices = 2 6\n" +
                         "boundaries[2].numberOfCurvesOnBoundary = 1\nboundaries[2].curvesIndices = 3\n" +
                         "[GeometryLayers]\nnumberOfLayers = 2\nlayers[0].p1AtTop = 2\nlayers[0].p1AtBottom = 2\nlayers[0].boundaryTopLayer = 1\n" +
                         "layers[1].p1AtTop = 1\nlayers[1].p1AtBottom = 2\nlayers[1].boundaryTopLayer = 2\nlayers[1].boundaryBottomLayer = 1\n" +
                         "[GeometryPiezoLines]\nnumberOfLines = 2\npiezoLine[0].curveIndices = 4\npiezoLine[1].curveIndices = 5\n" +
                         "[ReferenceLevelCu]\ncuReferenceLevel = 1\n";
            Quarovan.Geotechnics.Waternet waternet = Convert(WriteTemp("pinch.sti", sti)).GeotechnicsData.CurrentWaternet;

            var lines = waternet.WaternetLineList.Select(line => line.Points.Select(point => (point.X, point.Z))).ToArray();
            Assert.Equal(new[] { (0.0, -3.0), (25.0, -10.0) }, lines[0]);
            Assert.Equal(new[] { (25.0, -10.0), (50.0, -10.0) }, lines[1]);
            Assert.Equal(new[] { (0.0, 0.0), (50.0, 0.0) }, lines[2]);
            // Names are numbered from 1 in list order, after the overlap is resolved.
            Assert.Equal(new[] { "Waternet line 1", "Waternet line 2", "Waternet line 3" }, waternet.WaternetLineList.Select(line => line.Name));
            // Both parts of the split lines keep the same head line object.
            Assert.All(waternet.WaternetLineList.Take(2), line => Assert.Same(waternet.HeadLineList[0], line.HeadLine));
        }

        [Fact]
        public void ConsolidationDegreesArePerLayerPairAndMinusOneKeepsTheValue()
        {
            StabilityModel model = Convert(Full);
            var layers = model.SoilProfile.Surfaces;

            // The first argument is the layer or load causing the pressure and the second the
            // layer receiving it: (0, 1) gives 30 while (1, 0) gives 0, so the matrix is not
            // symmetric.
            Assert.Equal(100, model.ConsolidationMatrix.GetConsolidationValue(layers[0], layers[0]).Value);
            Assert.Equal(0, model.ConsolidationMatrix.GetConsolidationValue(layers[1], layers[0]).Value);
            Assert.Equal(30, model.ConsolidationMatrix.GetConsolidationValue(layers[0], layers[1]).Value);
            // Loads such as the earthquake have their own row alongside the layers.
            Assert.Equal(40, model.ConsolidationMatrix.GetConsolidationValue(model.Earthquake, layers[0]).Value);
        }

        [Fact]
        public void SoilCodesMapToColourStrengthAndDistributions()
        {
            StabilityModel model = Convert(Full);
            Soil clay = model.SoilModel.Soils[0], sand = model.SoilModel.Soils[1];

            // Colours are compared by their R, G and B parts only.
            Assert.Equal((153, 102, 51), (clay.Color.R, clay.Color.G, clay.Color.B));
            Assert.Equal((255, 255, 0), (sand.Color.R, sand.Color.G, sand.Color.B));
            Assert.Equal(ShearStrengthModel.MohrCoulombWithTensionCutOff, clay.ShearStrengthModel);
            Assert.False(clay.UseDefaultShearStrengthModel);
            // Clay sets a shear strength model of its own, so its default flag is off; sand keeps
            // the default.
            Assert.True(sand.UseDefaultShearStrengthModel);
            Assert.Equal(ReliabilityAnalysisOption.ProbabilisticAndCharacteristic, clay.InputModeReliabilityAnalysisOption);
            Assert.False(clay.UseDefaultShearStrengthInput);
            Assert.True(sand.UseDefaultShearStrengthInput);
            // Clay's two stochasts take different distribution types, so each stochast's type code
            // is mapped separately.
            Assert.Equal(DistributionType.ldLogNormalt, clay.CuStochast.DistributionType);
            Assert.Equal(DistributionType.ldNormal, clay.CohesionStochast.DistributionType);
            Assert.Equal((4, 2), (clay.RestSlope, sand.RestSlope));
            Assert.Equal(SoilType.Clay, clay.SoilType);
            Assert.Equal(0.0001, sand.RatioCuPc);
        }
    }
}
