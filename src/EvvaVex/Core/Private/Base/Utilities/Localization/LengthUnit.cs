/*
 * Marks a unit as a length, so Measurement.ConvertAs only converts it to other length units.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.Localization
{
    public class LengthUnit : Unit
    {
        public LengthUnit(string unitNameId, string abbreviationLabelId, IConversionFunction conversionFunction)
            :base(unitNameId, abbreviationLabelId, conversionFunction) {}
    }
}
