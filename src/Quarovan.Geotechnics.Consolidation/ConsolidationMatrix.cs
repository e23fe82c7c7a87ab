using System.Collections.Generic;

namespace Quarovan.Geotechnics.Consolidation
{
    /// <summary>
    /// The degree of consolidation of a layer under a loader.
    /// </summary>
    public class ConsolidationValue
    {
        public double Value { get; set; }
    }

    /// <summary>
    /// The load whose consolidation degrees are set per layer.
    /// </summary>
    public class ConsolidationLoad
    {
    }

    /// <summary>
    /// Consolidation degrees per pair of a loader (a soil layer, an earthquake or a load) and a
    /// consolidated layer.
    /// </summary>
    public class ConsolidationMatrix
    {
        private readonly Dictionary<(object, object), ConsolidationValue> values = new Dictionary<(object, object), ConsolidationValue>();

        public bool UseUnderOverPressureabovephreaticLine { get; set; }

        /// <summary>
        /// The value of the pair, made on first asking and the same one after.
        /// </summary>
        public ConsolidationValue GetConsolidationValue(object loader, object consolidatedLayer)
        {
            if (!values.TryGetValue((loader, consolidatedLayer), out ConsolidationValue value))
            {
                value = new ConsolidationValue();
                values[(loader, consolidatedLayer)] = value;
            }
            return value;
        }
    }
}
