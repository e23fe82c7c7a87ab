/*
 * Water data of a model. The constructor makes one Waternet, makes it current and adds it to
 * Waternets, so a new instance starts with exactly one waternet, and that one is current. Create
 * sorts water objects by their type: waternets go into the list, and lines go onto whichever
 * waternet is current when Create is called.
 */
using System;
using System.Collections.Generic;

namespace Quarovan.Geotechnics
{
    /// <summary>
    /// This enum has no members, so ExceedingFrequency stays at 0 unless a value is cast into it.
    /// </summary>
    public enum ExeedingFrequency
    {
    }

    public enum Measurement
    {
        Metric,
        Imperial
    }

    /// <summary>
    /// The water data of a model: its waternets, of which one is current.
    /// </summary>
    public class GeotechnicsData
    {
        public GeotechnicsData()
        {
            // The Waternets initializer runs before this constructor body, so the list already
            // exists when the add below runs.
            CurrentWaternet = new Waternet();
            Waternets.Add(CurrentWaternet);
        }

        /// <summary>
        /// Assigning a different waternet here does not add it to Waternets. Later calls to Create
        /// then put their lines on the newly assigned waternet.
        /// </summary>
        public Waternet CurrentWaternet { get; set; }
        public List<Waternet> Waternets { get; } = new List<Waternet>();
        public string UseMSeepNetLocation { get; set; }
        public bool MakeNegativePressureZero { get; set; }
        public bool UseWaterData { get; set; }
        public double DecimateHeight { get; set; }
        public double DesignLevel { get; set; }
        public ExeedingFrequency ExceedingFrequency { get; set; }

        /// <summary>
        /// Puts a waternet in the list of waternets, and a phreatic line, head line or waternet
        /// line on the current waternet; returns the object.
        /// </summary>
        public object Create(object waterObject)
        {
            switch (waterObject)
            {
                // An added waternet goes into the list only; it does not become current.
                case Waternet waternet:
                    Waternets.Add(waternet);
                    break;
                case PhreaticLine phreaticLine:
                    // A new phreatic line replaces any earlier one on the current waternet,
                    // whereas head lines and waternet lines accumulate.
                    CurrentWaternet.PhreaticLine = phreaticLine;
                    break;
                case HeadLine headLine:
                    CurrentWaternet.HeadLineList.Add(headLine);
                    break;
                case WaternetLine waternetLine:
                    CurrentWaternet.WaternetLineList.Add(waternetLine);
                    break;
                // A null argument also ends up here, because no type pattern matches null.
                default:
                    throw new ArgumentException("Not a water object: " + waterObject);
            }
            // Create returns the object it was given, so a caller can create an object and keep it
            // in one expression.
            return waterObject;
        }
    }

    public class Geotextile
    {
        public string Name { get; set; }
        public double EffectiveTensileStrength { get; set; }
        public double ReductionArea { get; set; }
        public double StartX { get; set; }
        public double StartZ { get; set; }
        public double EndX { get; set; }
        public double EndZ { get; set; }
    }
}
