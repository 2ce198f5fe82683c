/*
 * Two border edge styles, None or Solid; None is zero, the default.
 */
namespace Brinotro.DocumentModel
{
	public enum BorderEdgeStyle : int
	{
		None,
		Solid
	}
}
