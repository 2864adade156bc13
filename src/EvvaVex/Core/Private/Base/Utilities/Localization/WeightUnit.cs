/*
 * Marks a unit as a weight, so Measurement.ConvertAs only converts it to other weight units.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.Localization
{
    public class WeightUnit : Unit
    {
        public WeightUnit(string unitNameId, string abbreviationLabelId, IConversionFunction conversionFunction)
            :base(unitNameId, abbreviationLabelId, conversionFunction) {}
    }
}
