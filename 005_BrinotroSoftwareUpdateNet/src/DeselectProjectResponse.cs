/*
 * This response type carries only what the base ProtocolResponse reads and writes.
 */
namespace Brinotro.SoftwareUpdate.Net
{
	public class DeselectProjectResponse: ProtocolResponse
	{
		public DeselectProjectResponse(): base()
		{
		}
	}
}
