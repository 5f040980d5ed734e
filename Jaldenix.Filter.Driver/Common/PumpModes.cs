namespace Jaldenix.Filter.Common
{
    /// <summary>
    /// Operating states of the pump. The pump reports its state as single bits of a short; each
    /// state has several names in the code, joined here as aliases of one value.
    /// </summary>
    public enum PumpModes : short
    {
        /// <summary>
        /// Zero: the pump reports no mode.
        /// </summary>
        PM_UNAVAILABLE = 0x0000,

        PM_NORMAL = 0x0001,
        FILTERSTANDARD = PM_NORMAL,
        CONSTANT = PM_NORMAL,
        ConstantFlow = PM_NORMAL,

        PM_NACHT = 0x0002,
        FILTERBIO = PM_NACHT,
        BIO = PM_NACHT,
        Bio = PM_NACHT,
        BioMode = PM_NACHT,

        PM_PULS = 0x0004,
        FILTERIMPULS = PM_PULS,
        PULSE = PM_PULS,
        Pulse = PM_PULS,
        PulsMode = PM_PULS,

        PM_REGLOFF = 0x0008,
        FILTERMANUELL = PM_REGLOFF,
        MANUAL = PM_REGLOFF,
        Manual = PM_REGLOFF,
        LowLevel = PM_REGLOFF,

        FILTEREXTENDED = 0x0010,
        FILTERROTORERROR = 0x0020,
        FILTERLUFTERROR = 0x0040,
        FILTERTEMPERROR = 0x0080,
        FILTERCALIB128L = 0x0100,
        FILTERCALIB256L = 0x0200,
        FILTERGENERELLERROR = 0x0400,
        FILTERRENNT = 0x0800,
        FILTERANLAUF = 0x1000,
        FILTERZWEIPUNKTREGELUNG = 0x2000,

        /// <summary>
        /// The high bits 0x4000 and 0x8000 are flags, not states of their own: these states are
        /// reported with them, and a report of a flag alone decodes to PM_UNDEFINED.
        /// </summary>
        FILTERNACHTMODUS = 0x4000 | 0x0002,
        FILTERWARTUNG = unchecked((short)0xC000),
        FILTERSPEZIALERROR = unchecked((short)0x8400),

        /// <summary>
        /// All bits: no real report holds all of them, so it matches nothing when decoding.
        /// </summary>
        PM_UNDEFINED = -1,
        UNDEFINED = PM_UNDEFINED,
        NotDefined = PM_UNDEFINED
    }
}
