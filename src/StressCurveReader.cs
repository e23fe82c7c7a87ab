/*
 * Parses a text file of sigma-tau stress curves into a list of StressCurve objects, in file order.
 * Lines are ignored until one contains the start marker. After it, each curve is a name line, then
 * a count line giving how many point lines follow and the number of tests, then the point lines
 * themselves. Each point line holds sigma and tau, and optionally characteristic and mean tau.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Quarovan.Geotechnics.Soils;
using Quarovan.Standard.EventPublisher;

namespace Quarovan.MStab.IO.Classic
{
    public class StressCurveReader
    {
        public StressCurveReader()
        {
        }
        
        #region Methods
        
        /// <summary>
        /// Read stress curve file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>List of stress curves</returns>
        public List<StressCurve> ReadStressCurves(string fileName)
        {
            // A missing file gives an empty list rather than an error. Malformed numbers make
            // Convert throw FormatException, which leaves this method.
            var stressCurves = new List<StressCurve>();
            // The parse runs as a delegate handed to
            // DataEventPublisher.InvokeWithoutPublishingEvents and fills the captured stressCurves
            // list.
            DataEventPublisher.InvokeWithoutPublishingEvents( () =>
            {
                    if (File.Exists(fileName))
                    {
                        var lines = File.ReadAllLines(fileName);
                        // The flags and the counter form a line state machine: name line, then
                        // count line, then that many point lines, then a name again.
                        bool lStartFlag = false;
                        bool lCurveNameFlag = false;
                        bool lNumberOfTestFlag = false;
                        int numberOfRemainingLines = 0;
                        StressCurve stressCurve = null;

                        for (int lCount = 0; lCount < lines.Length; lCount++)
                        {
                            string line = lines[lCount];
                            if (!lStartFlag)
                            {
                                // The marker may stand anywhere on the line, at its start too.
                                lStartFlag = line.IndexOf("BEGINNING OF DATA") >= 0;
                                // This is set on every line before the marker, so the first data
                                // line after the marker is always taken as a curve name.
                                lCurveNameFlag = true;
                            }
                            else
                            {
                                // Blank lines and lines starting with '#' are skipped in every
                                // state and do not count as point lines.
                                if (line.Trim().Equals("")) { continue; }
                                if (line.StartsWith("#")) { continue; }
                                // The end marker is skipped like a comment, wherever it stands on
                                // the line; reading just goes on with the next lines.
                                if (line.IndexOf("END OF FILE") >= 0) { continue; }
                                else
                                {
                                    if (lCurveNameFlag)
                                    {
                                        stressCurve = new StressCurve()
                                                              {
                                                                  Name = line.Trim(),
                                                                  Description = line.Trim()
                                                              };

                                        // The curve is added before its points are read, so a
                                        // curve cut off after its name still appears, with no
                                        // points.
                                        stressCurves.Add(stressCurve);
                                        lNumberOfTestFlag = true;
                                        lCurveNameFlag = false;
                                    }
                                    else if (lNumberOfTestFlag)
                                    {
                                        string[] TempStringArray = line.Split(new[] { ' ' },StringSplitOptions.RemoveEmptyEntries);
                                        // The first token is the number of point lines that follow
                                        // and the third the number of tests; the second token is
                                        // ignored. After a count of 0 the next line is a new name.
                                        numberOfRemainingLines = TempStringArray.Length > 0 ? Convert.ToInt32(TempStringArray[0]) : 0;
                                        stressCurve.NumberOfTest = TempStringArray.Length > 2 ? Convert.ToInt32(TempStringArray[2]) : 0;
                                        lNumberOfTestFlag = false;
                                        // For example, "3 0 5" expects three point lines and sets
                                        // NumberOfTest to 5, while "0" alone sets NumberOfTest to
                                        // 0 and returns to reading a name. A negative count
                                        // matches no branch below, so every later line is ignored.
                                        lCurveNameFlag = numberOfRemainingLines == 0;
                                    }
                                    else if (numberOfRemainingLines > 0)
                                    {
                                        // Numbers use a point as decimal mark, whatever the
                                        // current culture.
                                        string [] TempStringArray = line.Split(new[]{' '}, StringSplitOptions.RemoveEmptyEntries);
                                        var sigmaTau = new SigmaTau();
                                        sigmaTau.Sigma = TempStringArray.Length > 0 ? Convert.ToDouble(TempStringArray[0], CultureInfo.InvariantCulture) : 0;
                                        sigmaTau.Tau = TempStringArray.Length > 1 ? Convert.ToDouble(TempStringArray[1], CultureInfo.InvariantCulture) : 0;
                                        // A line such as "10 4.2" gives Sigma 10, and Tau,
                                        // TauCharacteristic and TauMean all 4.2.
                                        sigmaTau.TauCharacteristic = TempStringArray.Length > 2 ? Convert.ToDouble(TempStringArray[2], CultureInfo.InvariantCulture) : sigmaTau.Tau;
                                        sigmaTau.TauMean = TempStringArray.Length > 3 ? Convert.ToDouble(TempStringArray[3], CultureInfo.InvariantCulture) : sigmaTau.Tau;
                                        stressCurve.SigmaTaus.Add(sigmaTau);

                                        numberOfRemainingLines--;
                                        if (numberOfRemainingLines == 0) 
                                            lCurveNameFlag = true;
                                    }
                                }
                            }
                        }
                    }
                
            });
            return stressCurves;
        }
        #endregion
    }
}
