using System;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Localization
{
    /// <summary>
    /// The IConversionFunction defines the supported methods and properties that are available for the UnitConverter object
    /// </summary>

    public interface IConversionFunction
    {
        /// <summary>
        /// Converts a measurement to the given unit
        /// </summary>
        /// <param name="inputMeasurement">the measurement to be converted</param>
        /// <param name="conversionUnit">the unit to be converted to</param>
        Measurement Convert(Measurement inputMeasurement, Unit conversionUnit);
    }
}
