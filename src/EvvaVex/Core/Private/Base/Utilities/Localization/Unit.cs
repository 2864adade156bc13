/*
 * Defines a unit as localized name and abbreviation keys plus a conversion function, along with
 * the fixed set of SI and imperial length and weight units. Display text is looked up on every
 * read through one text manager, which the broker supplies when the class is first used. A lazily
 * built two-column table pairs each imperial unit with an SI counterpart, so GetEquivalentUnit can
 * swap between systems. Each predefined slope gives the unit's size in meters or kilograms, the
 * common base that the linear conversion works through.
 */
using System;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Interfaces.Viewing.ResourceManager;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Localization
{
    public class Unit
    {
        /// <summary>
        /// For each unit in this list there exists a corresponding unit in the 
        /// metric system. For each imperial unit the metric unit is found at the 
        /// next index.
        /// Index 0 => Imperial, Index 1 => Metric etc.
        /// </summary>
        private string unitNameId;
        /// <summary>
        /// These are text keys, not display text; Name and AbbrevationLabel resolve them on each
        /// read.
        /// </summary>
        private string abbreviationLabelId;
        /// <summary>
        /// Measurement.ConvertAs calls this on the source unit, and LinearConversionFunction reads
        /// it from the target unit.
        /// </summary>
        private IConversionFunction conversionFunction;

        /// <summary>
        /// Shared by all units and set once by the static constructor.
        /// </summary>
        private static ITextManager textManager;
        /// <summary>
        /// Stays null until the first read of SIImperialEquivalent fills it.
        /// </summary>
        private static Unit[,] siImperialEquivalent;

        /// <summary>
        /// Description: A list holding the si units and it's imperial equivalents.
        /// </summary>
        /// <precondition>
        /// none
        /// </precondition>
        /// <postcondition>
        /// none
        /// </postcondition>
        /// <value>
        /// Returns Unit[,]>
        /// </value>
        private static Unit[,] SIImperialEquivalent
        {
            get
            {
                if (siImperialEquivalent == null)
                {
                    // Eight rows, with the imperial unit in column 0 and its SI partner in column
                    // 1; a unit missing from this table has no equivalent.
                    siImperialEquivalent = new Unit[8,2]
					                            {
						                            {ImperialLength.Mile, SILength.Kilometer},
						                            {ImperialLength.Yard, SILength.Meter},
						                            {ImperialLength.Foot, SILength.Centimeter},
						                            {ImperialLength.Inch, SILength.Millimeter},
						                            {ImperialWeight.Grain, SIWeight.Milligram},
						                            {ImperialWeight.Ounce, SIWeight.Gram},
						                            {ImperialWeight.Pound, SIWeight.Kilogram},
						                            {ImperialWeight.Ton, SIWeight.Ton}
					                            };
                }
                return siImperialEquivalent;
            }
        }

        /// <summary>
        /// Gets the decoded string from the text file or a predefined default.
        /// </summary>
        public string Name
        {
            // Nothing is cached here; every read goes to the text manager.
            get { return textManager.GetText(unitNameId); }
        }

        public string AbbrevationLabel
        {
            get { return textManager.GetText(abbreviationLabelId); }
        }

        public IConversionFunction ConversionFunction
        {
            get { return conversionFunction; }
        }

        /// <summary>
        /// Runs before any Unit is constructed, including the predefined ones, so the broker must
        /// already be able to supply a TextManager from its cache.
        /// </summary>
        static Unit()
        {
            IBroker broker = Broker.GetBroker(null);
            textManager = (ITextManager) broker.CreateInstanceFromCache("TextManager");
        }

        public Unit(string unitNameId, string abbreviationLabelId, IConversionFunction conversionFunction)
        {
            this.unitNameId = unitNameId;
            this.abbreviationLabelId = abbreviationLabelId;
            this.conversionFunction = conversionFunction;
        }

        /// <summary>
        /// Matches by reference, so only the predefined instances are found; any other unit, or
        /// null, gives null. Example: SILength.Meter is found at [1,1], j is odd, so Yard at [1,0]
        /// is returned.
        /// </summary>
        public static Unit GetEquivalentUnit(Unit sourceUnit)
        {
            Unit equivalentUnit = null;
            for (int i = 0; i < SIImperialEquivalent.GetLength(0); i++)
            {
                for (int j = 0; j < SIImperialEquivalent.GetLength(1); j++)
                {
                    if (sourceUnit == SIImperialEquivalent[i, j])
                    {
                        // With two columns, an even j means column 0 (imperial) and the partner is
                        // to the right; an odd j means column 1 and the partner is to the left.
                        if (j%2 == 0)
                        {
                            equivalentUnit = SIImperialEquivalent[i, j + 1];
                        }
                        else
                        {
                            equivalentUnit = SIImperialEquivalent[i, j - 1];
                        }
                        // This leaves only the inner loop. The outer loop keeps scanning, which
                        // cannot change the result because each instance sits in just one cell.
                        break;
                    }
                }
            }

            return equivalentUnit;
        }

        /// <summary>
        /// Slopes are sizes in meters, with Meter at 1; the slope 0.01 makes Centimeter one
        /// hundredth of a meter.
        /// </summary>
        public class SILength
        {
            public static readonly LengthUnit Kilometer = new LengthUnit(
                "string.unit.si.kilometer.long",
                "string.unit.si.kilometer.short",
                new LinearConversionFunction(1000));

            public static readonly LengthUnit Meter = new LengthUnit(
                "string.unit.si.meter.long",
                "string.unit.si.meter.short",
                new LinearConversionFunction(1));

            public static readonly LengthUnit Centimeter = new LengthUnit(
                "string.unit.si.centimeter.long",
                "string.unit.si.centimeter.short",
                new LinearConversionFunction(0.01));

            public static readonly LengthUnit Millimeter = new LengthUnit(
                "string.unit.si.millimeter.long",
                "string.unit.si.millimeter.short",
                new LinearConversionFunction(0.001));
        }

        /// <summary>
        /// Slopes are sizes in kilograms, with Kilogram at 1; this Ton is 1000 kilograms and is a
        /// separate instance from ImperialWeight.Ton.
        /// </summary>
        public class SIWeight
        {
            public static readonly WeightUnit Milligram = new WeightUnit(
                "string.unit.si.milligram.long",
                "string.unit.si.milligram.short",
                new LinearConversionFunction(0.000001));

            public static readonly WeightUnit Gram = new WeightUnit(
                "string.unit.si.gram.long",
                "string.unit.si.gram.short",
                new LinearConversionFunction(0.001));

            public static readonly WeightUnit Kilogram = new WeightUnit(
                "string.unit.si.kilogram.long",
                "string.unit.si.kilogram.short",
                new LinearConversionFunction(1));

            public static readonly WeightUnit Ton = new WeightUnit(
                "string.unit.si.ton.long",
                "string.unit.si.ton.short",
                new LinearConversionFunction(1000));
        }

        /// <summary>
        /// These slopes share the meter base of SILength, so 1 foot to centimeters gives
        /// 0.3048/0.01 = 30.48.
        /// </summary>
        public class ImperialLength
        {
            public static readonly LengthUnit Foot = new LengthUnit(
                "string.unit.imperial.foot.long",
                "string.unit.imperial.foot.short",
                new LinearConversionFunction(0.3048));

            public static readonly LengthUnit Inch = new LengthUnit(
                "string.unit.imperial.inch.long",
                "string.unit.imperial.inch.short",
                new LinearConversionFunction(0.0254));

            public static readonly LengthUnit Yard = new LengthUnit(
                "string.unit.imperial.yard.long",
                "string.unit.imperial.yard.short",
                new LinearConversionFunction(0.9144));

            public static readonly LengthUnit Mile = new LengthUnit(
                "string.unit.imperial.mile.long",
                "string.unit.imperial.mile.short",
                new LinearConversionFunction(1609.344));
        }

        /// <summary>
        /// These slopes share the kilogram base of SIWeight, so 1 pound to grams gives
        /// 0.4535924/0.001 = 453.5924.
        /// </summary>
        public class ImperialWeight
        {
            public static readonly WeightUnit Grain = new WeightUnit(
                "string.unit.imperial.grain.long",
                "string.unit.imperial.grain.short",
                new LinearConversionFunction(0.00006479891));

            public static readonly WeightUnit Ounce = new WeightUnit(
                "string.unit.imperial.ounce.long",
                "string.unit.imperial.ounce.short",
                new LinearConversionFunction(0.02834952));

            public static readonly WeightUnit Pound = new WeightUnit(
                "string.unit.imperial.pound.long",
                "string.unit.imperial.pound.short",
                new LinearConversionFunction(0.4535924));

            public static readonly WeightUnit Ton = new WeightUnit(
                "string.unit.imperial.ton.long",
                "string.unit.imperial.ton.short",
                new LinearConversionFunction(1016.047));
        }
    }
}
