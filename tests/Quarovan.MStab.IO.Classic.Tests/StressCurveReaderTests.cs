/*
 * Tests StressCurveReader.ReadStressCurves, which reads named stress curves from a text file into
 * a list. Text before the begin marker is skipped, as are comments, blank lines and the end
 * marker; each curve is a name line, a header line and one line per sigma/tau point. A missing
 * file gives an empty list rather than an exception.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace Quarovan.MStab.IO.Classic.Tests
{
    /// <summary>Stress curves from a text file.</summary>
    public class StressCurveReaderTests
    {
        [Fact]
        public void ReadsCurvesAfterTheStartMarkerSkippingCommentsBlanksAndTheEndMarker()
        {
            // The header "2 0 3" gives 2 points and 3 tests; a point line with two numbers gives
            // sigma and tau, one with four adds the characteristic and mean tau.
            string path = ImportTests.WriteTemp("curves.txt",
                "Stress curve file\nignored\n--- BEGINNING OF DATA ---\n# comment\n\n" +
                "Peat curve\n2 0 3\n0 5\n10 8 7 6\n--- END OF FILE ---\nClay curve\n1 0\n  20   9  \n");

            var curves = new StressCurveReader().ReadStressCurves(path);

            // The end marker does not stop reading: the clay curve after it is still read.
            Assert.Equal(new[] { "Peat curve", "Clay curve" }, curves.Select(curve => curve.Name));
            Assert.Equal((3, 0), (curves[0].NumberOfTest, curves[1].NumberOfTest));
            Assert.Equal(new[] { 0.0, 10.0 }, curves[0].SigmaTaus.Select(point => point.Sigma));
            // With only two numbers on the point line, tau 5 is copied into the characteristic and
            // mean values.
            Assert.Equal((5.0, 5.0, 5.0), (curves[0].SigmaTaus[0].Tau, curves[0].SigmaTaus[0].TauCharacteristic, curves[0].SigmaTaus[0].TauMean));
            Assert.Equal((8.0, 7.0, 6.0), (curves[0].SigmaTaus[1].Tau, curves[0].SigmaTaus[1].TauCharacteristic, curves[0].SigmaTaus[1].TauMean));
            Assert.Equal(9.0, curves[1].SigmaTaus.Single().Tau);

            // The file's decimal point holds whatever the machine's culture uses.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // nl-NL uses a comma as decimal separator, yet "10.5" still reads as 10.5; the
                // begin marker here also has fewer dashes and no closing dashes.
                CultureInfo.CurrentCulture = new CultureInfo("nl-NL");
                curves = new StressCurveReader().ReadStressCurves(ImportTests.WriteTemp("curves.txt", "-- BEGINNING OF DATA\nA\n1 0\n10.5 2.25\n"));
            }
            finally
            {
                // Restoring the culture in finally keeps it from leaking into later tests.
                CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal((10.5, 2.25), (curves[0].SigmaTaus[0].Sigma, curves[0].SigmaTaus[0].Tau));
        }

        [Fact]
        public void MissingFileGivesAnEmptyList()
        {
            Assert.Empty(new StressCurveReader().ReadStressCurves(Path.Combine(Path.GetTempPath(), "no-such-curves.txt")));
        }
    }
}
