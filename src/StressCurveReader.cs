using System;
using System.Collections.Generic;
using System.IO;
using Quarovan.Geotechnics.Soils;
using Quarovan.Standard.EventPublisher;

namespace Quarovan.MStab.IO.Classic
{
    /// <summary>
    /// Reads stress curves from a plain text file into a list of StressCurve objects. Everything
    /// before a line holding the start marker is skipped, then curves follow one after another.
    /// </summary>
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
            var stressCurves = new List<StressCurve>();
            // The parse runs with event publishing suppressed, so building the curves raises no
            // change notifications.
            DataEventPublisher.InvokeWithoutPublishingEvents( () =>
            {
                    // A missing file is not an error: the method then returns an empty list.
                    if (File.Exists(fileName))
                    {
                        var lines = File.ReadAllLines(fileName);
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
                                // IndexOf must be greater than zero, so the marker is only found
                                // when it does not start the line; a line beginning with the
                                // marker keeps the reader waiting.
                                lStartFlag = line.IndexOf("BEGINNING OF DATA") > 0;
                                // Set on every skipped line so that the first data line after the
                                // marker is always read as a curve name.
                                lCurveNameFlag = true;
                            }
                            else
                            {
                                if (line.Trim().Equals("")) { continue; }
                                if (line.StartsWith("#")) { continue; }
                                // The end marker is skipped like a comment, also only when it does
                                // not start the line; reading just goes on with the next lines.
                                if (line.IndexOf("END OF FILE") > 0) { continue; }
                                else
                                {
                                    // State machine: a name line, then a count line, then that
                                    // many point lines, then back to a name line.
                                    if (lCurveNameFlag)
                                    {
                                        stressCurve = new StressCurve()
                                                              {
                                                                  Name = line.Trim(),
                                                                  Description = line.Trim()
                                                              };

                                        // The curve is added to the list before its points are
                                        // read, so a file that ends early still yields the partial
                                        // curve.
                                        stressCurves.Add(stressCurve);
                                        lNumberOfTestFlag = true;
                                        lCurveNameFlag = false;
                                    }
                                    else if (lNumberOfTestFlag)
                                    {
                                        string[] TempStringArray = line.Split(new[] { ' ' },StringSplitOptions.RemoveEmptyEntries);
                                        // The first token is the number of point lines that follow
                                        // and the third the number of tests; the second token is
                                        // ignored. A count of 0 leaves both flags false, so every
                                        // later line is dropped.
                                        numberOfRemainingLines = TempStringArray.Length > 0 ? Convert.ToInt32(TempStringArray[0]) : 0;
                                        stressCurve.NumberOfTest = TempStringArray.Length > 2 ? Convert.ToInt32(TempStringArray[2]) : 0;
                                        lNumberOfTestFlag = false;
                                    }
                                    else if (numberOfRemainingLines > 0)
                                    {
                                        // Convert uses the current culture, so the decimal
                                        // separator in the file must match it or a FormatException
                                        // escapes.
                                        string [] TempStringArray = line.Split(new[]{' '}, StringSplitOptions.RemoveEmptyEntries);
                                        var sigmaTau = new SigmaTau();
                                        sigmaTau.Sigma = TempStringArray.Length > 0 ? Convert.ToDouble(TempStringArray[0]) : 0;
                                        sigmaTau.Tau = TempStringArray.Length > 1 ? Convert.ToDouble(TempStringArray[1]) : 0;
                                        // When the characteristic or mean column is absent, it
                                        // falls back to Tau. For example "10 5" gives Sigma 10 and
                                        // Tau, TauCharacteristic and TauMean all 5.
                                        sigmaTau.TauCharacteristic = TempStringArray.Length > 2 ? Convert.ToDouble(TempStringArray[2]) : sigmaTau.Tau;
                                        sigmaTau.TauMean = TempStringArray.Length > 3 ? Convert.ToDouble(TempStringArray[3]) : sigmaTau.Tau;
                                        stressCurve.SigmaTaus.Add(sigmaTau);

                                        numberOfRemainingLines--;
                                        // After the last point line the next non-blank line starts
                                        // a new curve.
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
