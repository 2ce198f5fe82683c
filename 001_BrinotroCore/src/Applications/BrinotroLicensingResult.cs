namespace Brinotro.Core.Applications
{
    public enum BrinotroLicensingResult
    {
        /// <summary>
        /// Base and Success share one value, so a switch cannot have separate cases for both.
        /// Failures count up from it.
        /// </summary>
        Base = unchecked((int)0x20000000),
        Success = unchecked((int)0x20000000),
        InvalidData = unchecked((int)0x20000001),
        FinalDelimiter = unchecked((int)0x20000002),
        InitialDelimiter = unchecked((int)0x20000003),
        PrivateDelimiter = unchecked((int)0x20000004),
        BufferTooSmall = unchecked((int)0x20000005),
        NoEligibleProduct = unchecked((int)0x20000006),
        DataStore = unchecked((int)0x20000007),
        Argument= unchecked((int)0x20000008),
    }
}
