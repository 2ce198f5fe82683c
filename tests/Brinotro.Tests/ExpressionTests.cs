using Brinotro.Core.Expressions;
using Xunit;

namespace Brinotro.Tests
{
	public class ExpressionTests
	{
		[Fact]
		public void FieldExpressionIsEvaluated()
		{
			FieldCollection fields = new FieldCollection();
			NumberField a = new NumberField("A");
			a.SetValue(21);
			fields.Add(a);
			Assert.Equal("42", new ExpressionEvaluator().Evaluate("%A% * 2", fields).AsString());
		}
	}
}
