// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.InformationModels.Piim:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.InformationModels.Piim
{
    /// <summary>
    /// The key attributes of the PIIM hierarchy levels: the tags whose values identify a
    /// patient, study, examination or series (the same tags as the library's
    /// DAIDictionaryUtil key tags).
    /// </summary>
    public static class PIIMKeyAttributes
    {
        /// <summary>Patient ID (0010,0020), Patient's Name (0010,0010), Patient's Birth Date (0010,0030).</summary>
        public static readonly uint[] PatientKeyAttributeTags = new uint[] { 0x00100020u, 0x00100010u, 0x00100030u };

        /// <summary>Study Instance UID (0020,000D).</summary>
        public static readonly uint[] StudyKeyAttributeTags = new uint[] { 0x0020000Du };

        /// <summary>Examination identifier (2001,116C).</summary>
        public static readonly uint[] ExaminationKeyAttributeTags = new uint[] { 0x2001116Cu };

        /// <summary>Series Instance UID (0020,000E).</summary>
        public static readonly uint[] SeriesKeyAttributeTags = new uint[] { 0x0020000Eu };
    }
}
