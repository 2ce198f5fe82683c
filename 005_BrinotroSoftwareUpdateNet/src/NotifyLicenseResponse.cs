/*
 * Exposes the first attribute as the verification code; the constructor requires at least one
 * attribute.
 */
namespace Brinotro.SoftwareUpdate.Net
{
	public class NotifyLicenseResponse: ProtocolResponse
	{
		public NotifyLicenseResponse(): base()
		{
			SetMinAttributeCount(1);
		}

		public string VerificationCode
		{
			get { return Attributes[0]; }
			set { Attributes[0] = value; }
		}
	}
}
