/*
 * Licensing result codes counting up from one base value; Base and Success share 0x20000000, and
 * each error code adds one.
 */
namespace Brinotro.Core.Applications
{
    public enum BrinotroLicensingResult
    {
        Base = 0x20000000,
        Success = 0x20000000,
        InvalidData = 0x20000001,
        FinalDelimiter = 0x20000002,
        InitialDelimiter = 0x20000003,
        PrivateDelimiter = 0x20000004,
        BufferTooSmall = 0x20000005,
        NoEligibleProduct = 0x20000006,
        DataStore = 0x20000007,
        Argument= 0x20000008,
    }
}
