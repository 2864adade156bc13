using System;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Localization
{
    /// <summary>
    /// Values are kept metric. This class converts to and from imperial only at the UI boundary,
    /// depending on UsesMetricSystem.
    /// </summary>
    public class UnitManager
    {
        /// <summary>
        /// An eventhandler to notify objects that the measurement system that should be used has changed.
        /// </summary>
        public event EventHandler MeasurementSystemChanged;

	    private bool usesMetricSystem = true;

        public UnitManager()
        {
            usesMetricSystem = true;
        }

        public UnitManager(bool usesMetricSystem)
        {
            this.usesMetricSystem = usesMetricSystem;
        }

        /// <summary>
        /// Gets or sets the usesMetricSytem attribute.
        /// When setting usesMetricSystem this class notifies the measurementSystemListeners.
        /// </summary>
        /// <precondition>
        /// none
        /// </precondition>
        /// <postcondition>
        /// none
        /// </postcondition>
        /// <value>
        /// Returns bool>
        /// </value>
        public bool UsesMetricSystem
        {
            get { return usesMetricSystem; }
            set
            {
                // The event is raised only on an actual change. Assigning the current value
                // notifies no one.
                if (usesMetricSystem != value)
                {
                    usesMetricSystem = value;

                    // notify event handlers
                    if (MeasurementSystemChanged != null)
                    {
                        // EventArgs is passed as null, so handlers must not read the second
                        // argument.
                        MeasurementSystemChanged(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// The measurement represented as a double has to be converted to a Measurement object (metric) as then
        /// the value can be modified (e.g. rounded) and stored in a metric manner
        /// </summary>
        public Measurement ReadUIMeasure(double measurementValue, Unit metricUnit)
        {
            // In imperial mode metricUnit must be in the equivalence table. Otherwise the
            // equivalent unit is null and the Measurement constructor throws
            // ArgumentNullException.
            Measurement metricMeasurement = null;
            if (UsesMetricSystem)
            {
                metricMeasurement = new Measurement(measurementValue, metricUnit);
            }
            else
            {
                Unit imperialUnit = Unit.GetEquivalentUnit(metricUnit);
                Measurement imperialMeasurement = new Measurement(measurementValue, imperialUnit);
                // For example, 3 entered with metricUnit Centimeter is read as 3 ft and returned
                // as 91.44 cm.
                metricMeasurement = imperialMeasurement.ConvertAs(metricUnit);
            }
            
            return metricMeasurement;
        }

        /// <summary>
        /// Based on the type of measurementsystem we are using (metric or imperial)
        /// we will perform a different kind of converson
        /// </summary>
        public Measurement WriteUIMeasure(Measurement metricMeasurement)
        {
            // In metric mode the same Measurement instance is returned, not a new one.
            Measurement resultMeasurement = null;
            if (UsesMetricSystem)
            {
                resultMeasurement = metricMeasurement;
            }
            else
            {
                Unit srcMeasurementUnit = metricMeasurement.Unit;
                Unit imperialUnit = Unit.GetEquivalentUnit(srcMeasurementUnit);
                // For example, 91.44 cm is written as 3 ft. A metric unit outside the table ends
                // in ArgumentNullException.
                resultMeasurement = metricMeasurement.ConvertAs(imperialUnit);
            }

            return resultMeasurement;
        }

    }
}
