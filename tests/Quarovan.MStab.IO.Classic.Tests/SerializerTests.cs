/*
 * Tests use the handle based serializer API: an MStabSerializerDefinitions session creates a
 * handle, loads a .sti file into it and later destroys it, while the static ClassicGet/ClassicSet
 * functions read and replace records by that handle. Changes made through the handle are written
 * with ClassicWriteMStabFile and checked by converting the written file again, and a loaded
 * session can be compared with another file. Handle counts are shared by all sessions in the
 * process, so counts are measured relative to a value read first.
 */
using System.IO;
using Xunit;
using static Quarovan.MStab.IO.Classic.ClassicMStabFunctionDefinitions;

namespace Quarovan.MStab.IO.Classic.Tests
{
    /// <summary>
    /// A serializer session, record calls behind a handle followed by writing, and comparing with
    /// another input file.
    /// </summary>
    public class SerializerTests
    {
        [Fact]
        public void SessionCreatesCountsLoadsAndDescribesHandles()
        {
            var first = new MStabSerializerDefinitions();
            var second = new MStabSerializerDefinitions();
            // Read before creating so the check holds whatever handles other sessions still hold.
            int before = first.ClassicGetHandleCount();

            Assert.True(first.ClassicCreateHandle());
            Assert.True(second.ClassicCreateHandle());
            Assert.Equal(before + 2, first.ClassicGetHandleCount());
            Assert.NotEqual(first.ClassicGetHandle, second.ClassicGetHandle);
            Assert.True(first.ClassicLoadMStabFile(ImportTests.Full));
            // A missing file throws rather than returning false.
            Assert.Throws<FileNotFoundException>(() => second.ClassicLoadMStabFile(Path.Combine(Path.GetTempPath(), "missing.sti")));

            var version = new MStabSerializerDefinitions.Version();
            first.ClassicGetVersion(ref version);
            Assert.False(string.IsNullOrEmpty(version.productName));
            string description = null;
            first.ClassicDescription(ref description);
            Assert.False(string.IsNullOrEmpty(description));

            first.ClassicDestroyHandle();
            second.ClassicDestroyHandle();
            Assert.Equal(before, first.ClassicGetHandleCount());
            // Destroying a handle frees it from the shared count and resets the session's handle
            // to 0.
            Assert.Equal(0, first.ClassicGetHandle);
        }

        [Fact]
        public void ChangedRecordsAndSoilsAreWrittenAndConvertAgain()
        {
            var session = new MStabSerializerDefinitions();
            session.ClassicCreateHandle();
            int handle = session.ClassicGetHandle;
            Assert.True(session.ClassicLoadMStabFile(ImportTests.Full));

            MStabLineLoads lineLoads = null;
            Assert.True(ClassicGetLineLoads(handle, ref lineLoads));
            Assert.Equal("Traffic", lineLoads.lineLoad[0].itemName);
            lineLoads.lineLoad[0].magnitude = 26;
            // Records come back as objects; a change only reaches the session when the whole
            // record is set back.
            Assert.True(ClassicSetLineLoads(handle, lineLoads));

            var layers = new ClassicGeometryFunctionDefinitions.GeometryLayers();
            Assert.True(ClassicGeometryFunctionDefinitions.ClassicGetGeoLayers(handle, ref layers));
            Assert.Equal("Sand", layers.layers[1].materialOfLayer);

            var names = new ClassicSoilFunctionDefinitions.SoilNameList();
            Assert.True(ClassicSoilFunctionDefinitions.ClassicGetSoilNameList(handle, ref names));
            Assert.Equal((2, "Clay"), (names.numberOfItems, names.soilName[0]));
            Assert.True(ClassicSoilFunctionDefinitions.ClassicSetSoilItemByName(handle, "Clay", "SoilCohesion", 7.5));
            double cohesion = 0;
            Assert.True(ClassicSoilFunctionDefinitions.ClassicGetSoilItemByName(handle, "Clay", "SoilCohesion", ref cohesion));
            Assert.Equal(7.5, cohesion);
            // An unknown soil name makes both get and set return false instead of throwing.
            Assert.False(ClassicSoilFunctionDefinitions.ClassicGetSoilItemByName(handle, "Peat", "SoilCohesion", ref cohesion));
            Assert.False(ClassicSoilFunctionDefinitions.ClassicSetSoilItemByName(handle, "Peat", "SoilCohesion", 1));

            // Only the folder of WriteTemp's file is used, giving a fresh place for the written
            // copy.
            string written = Path.Combine(Path.GetDirectoryName(ImportTests.WriteTemp("x", "")), "written.sti");
            Assert.True(session.ClassicWriteMStabFile(written));
            session.ClassicDestroyHandle();
            MStabIdentificationTitles titles = null;
            // Once destroyed, the handle number is no longer valid, and reading through it throws
            // ClassicMStabException.
            Assert.Throws<ClassicMStabException>(() => GetClassicMStab.GetClassicIdentificationTitles(handle, ref titles));

            // Converting the written file shows that the new magnitude and cohesion were stored,
            // and that untouched records such as the geometry were written too.
            var model = ImportTests.Convert(written);
            Assert.Equal(26, model.LineLoads[0].Magnitude);
            Assert.Equal(7.5, model.SoilModel.Soils[0].Cohesion);
            Assert.Equal(2, model.Geometry.Surfaces.Count);
        }

        [Fact]
        public void ComparesWithAnotherInputFile()
        {
            var session = new MStabSerializerDefinitions();
            session.ClassicCreateHandle();
            session.ClassicLoadMStabFile(ImportTests.Full);
            string text = File.ReadAllText(ImportTests.Full);

            Assert.True(session.ClassicCompairWithOtherInputFile(ImportTests.WriteTemp("copy.sti", text)));
            // Changing a single soil value is enough to make the comparison fail.
            Assert.False(session.ClassicCompairWithOtherInputFile(ImportTests.WriteTemp("changed.sti", text.Replace("SoilPhi = 22", "SoilPhi = 23"))));
            session.ClassicDestroyHandle();
        }
    }
}
