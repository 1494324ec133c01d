namespace TrueSuite.Util
{
    /// <summary>
    /// Result codes of the native biometric layer (BioLayConvert). Errors start at 0x100;
    /// Enrollment maps further codes of this range by number.
    /// </summary>
    public enum TE_RESULT : uint
    {
        TE_RESULT_SUCCESS = 0,
        TE_RESULT_ERROR_ACCESS_DENIED = 270
    }
}
