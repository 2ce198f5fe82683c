/*
 * Contract for any type that exposes a read-only WordProcessorSelection through Selection.
 */
namespace Brinotro.Windows.Forms
{
	public interface IWPSelectableControl
	{
		WordProcessorSelection Selection { get; }
	}
}
