/*
 * Pairs a numeric value with a Unit and converts it to another unit of the same kind through the
 * source unit's conversion function.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.Localization
{
    public class Measurement
    {
        private double measurementValue;
        private Unit unit;

        /// <summary>
        /// Description: Creates a new Measurement instance.
        /// </summary>
        /// <precondition>
        /// none
        /// </precondition>
        /// <postcondition>
        /// none
        /// </postcondition>
        public Measurement(double measurementValue, Unit unit)
        {
			// deliberate programming by contract
			if (unit == null)
            {
                // Rejecting a null unit here lets AbbrevationLabel and ConvertAs read Unit without
                // checks.
                throw new System.ArgumentNullException("Unit");
            }
			
			this.measurementValue = measurementValue;
            this.unit = unit;
        }

        public double MeasurementValue
        {
            get { return measurementValue; }
        }

        public Unit Unit
        {
            get { return unit; }
        }

        public string AbbrevationLabel
        {
            get { return unit.AbbrevationLabel; }
        }

        public Measurement ConvertAs(Unit conversionUnit)
        {
            Measurement convertedMeasurement = null;
            // Kinds are compared by runtime type, so a LengthUnit never converts to a WeightUnit;
            // in that case the result stays null.
            if (Unit.GetType() == conversionUnit.GetType())
            {
                IConversionFunction convFunc = Unit.ConversionFunction;
                // The source unit's function does the arithmetic and reads the target's slope and
                // constant term from conversionUnit.
                convertedMeasurement = convFunc.Convert(this, conversionUnit);
            }
            return convertedMeasurement;
        }

        public double GetValueAs(Unit conversionUnit)
        {
            Measurement convMeasurement = ConvertAs(conversionUnit);
            return convMeasurement.MeasurementValue;
        }
    }
}
