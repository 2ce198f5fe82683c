using System;
using Brinotro.Core.Expressions;

namespace Evaluate
{
	/// <summary>
	/// Evaluates the expression given as the first argument with the fields given as name=value:
	/// Evaluate.exe "%A% * 2" A=21
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.Error.WriteLine("usage: Evaluate.exe \"expression\" [name=value ...]");
				return 2;
			}

			FieldCollection fields = new FieldCollection();
			for (int i = 1; i < args.Length; i++)
			{
				string[] pair = args[i].Split(new[] { '=' }, 2);
				double number;
				Field field = double.TryParse(pair[1], out number) ? (Field)new NumberField(pair[0]) : new TextField(pair[0]);
				field.SetValue(pair[1]);
				fields.Add(field);
			}

			try
			{
				Console.WriteLine(new ExpressionEvaluator().Evaluate(args[0], fields).AsString());
				return 0;
			}
			catch (ExpressionException e)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}
		}
	}
}
