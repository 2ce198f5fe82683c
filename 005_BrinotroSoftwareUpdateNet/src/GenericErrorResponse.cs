/*
 * An error-only response with no attributes; the one-argument constructor uses an empty message.
 */
namespace Brinotro.SoftwareUpdate.Net
{
	public class GenericErrorResponse: ProtocolResponse
	{
		public GenericErrorResponse (ProtocolError error): this (error, "")
		{
		}
		
		public GenericErrorResponse (ProtocolError error, string errorMessage)
		{
			Error = error;
			ErrorMessage = errorMessage;
		}
	}
}
