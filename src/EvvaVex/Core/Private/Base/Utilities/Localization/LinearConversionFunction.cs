/*
 * Converts a measurement between two units that both use a linear function. It maps the value to a
 * shared base with this unit's slope and constant term, then back out through the target unit's
 * terms.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.Localization
{
    public class LinearConversionFunction : IConversionFunction
    {
        private double slope;
        private double constantTerm;

        /// <summary>
        /// The constant term stays at zero, so the unit is a plain multiple of the base.
        /// </summary>
        public LinearConversionFunction(double slope)
        {
            this.slope = slope;
        }

        public LinearConversionFunction(double slope, double constantTerm)
        {
            this.slope = slope;
            this.constantTerm = constantTerm;
        }

        public double Slope
        {
            get { return slope; }
        }

        public double ConstantTerm
        {
            get { return constantTerm; }
        }

        public Measurement Convert(Measurement inputMeasurement, Unit conversionUnit)
        {
            double inputMeasurementValue = inputMeasurement.MeasurementValue;
            double inputMeasurementSlope = slope;
            LinearConversionFunction convFunc = conversionUnit.ConversionFunction as LinearConversionFunction;
            if (convFunc != null)
            {
                double conversionSlope = convFunc.Slope;
                // Example: 2 miles to kilometers gives (2*1609.344 + 0 - 0)/1000 = 3.218688.
                double convertedMeasurementValue = (inputMeasurementValue*inputMeasurementSlope + constantTerm - convFunc.ConstantTerm)/conversionSlope;
                return new Measurement(convertedMeasurementValue, conversionUnit);
            }
            // When the target unit's function is not linear, the input comes back unchanged and
            // still in its own unit.
            return inputMeasurement;
        }
    }
}
