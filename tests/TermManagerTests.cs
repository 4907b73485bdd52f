/*
 * Compiles formulas with TermManager, the parser nested in MathChart3D, using variables X and Y.
 * It then checks their values, the Assimptote flag and which texts are refused.
 */
using System;
using RenreRix;
using Xunit;

namespace Charts.Tests
{
	/// <summary>
	/// The formula rules of MathChart3D's parser, which all three chart kinds rest on.
	/// </summary>
	public class TermManagerTests
	{
		private static MathChart3D.TermManager Compiled(string expression)
		{
			MathChart3D.TermManager manager = new MathChart3D.TermManager();
			// The variables are added in upper case while the formulas use x and y, and those
			// still compile. Evaluate takes its arguments in the order the variables were added.
			manager.AddVariable("X");
			manager.AddVariable("Y");
			manager.Expression = expression;
			Assert.True(manager.Compile(), expression);
			return manager;
		}

		[Fact]
		public void ProductsBindTighterAndSignsAndFunctionsApply()
		{
			string[] expressions = { "2+3*4", "2*3+4", "8/2/2", "(2+3)*4", "2-3-4", "x-2*y", "-(x+y)*2", "-x*3", "1,5+0.5", "2*sin(x)", "abs(-3)+log10(100)", "exp(0)*cos(y-x)", "sqrt(y)/x" };
			// Evaluate(1, 4) sets x = 1 and y = 4. For example, x-2*y is 1 - 8 = -7 and sqrt(y)/x
			// is 2.
			double[] expected = { 14, 10, 2, 20, -5, -7, -10, -3, 2, 2 * Math.Sin(1), 5, Math.Cos(3), 2 };
			for (int i = 0; i < expressions.Length; i++)
				Assert.Equal(expected[i], Compiled(expressions[i]).Evaluate(1, 4), 10);
		}

		[Fact]
		public void AssimptoteFlagMarksDivisionsAndPartialFunctions()
		{
			// Any division, even by a constant as in x/2, sets the flag, and so does each listed
			// function, atan included.
			foreach (string expression in new string[] { "1/x", "x/2", "x/(y+1)", "tan(x)", "sqrt(x)", "log(x)", "log10(x)", "asin(x)", "acos(x)", "atan(x)" })
				Assert.True(Compiled(expression).Assimptote, expression);
			foreach (string expression in new string[] { "x*y", "sin(x)+cos(y)", "exp(x)-abs(y)", "-(x+1)" })
				Assert.False(Compiled(expression).Assimptote, expression);
		}

		[Fact]
		public void SyntaxCheckRefusesMalformedText()
		{
			MathChart3D.TermManager manager = new MathChart3D.TermManager();
			manager.AddVariable("X");
			// Only X is added here, so z is an unknown variable. sin without brackets and x2 are
			// refused as well.
			foreach (string expression in new string[] { "", "(x", "x)", "+x", "x*", "x-", "x*-1", "2x", "x^2", "x;1", "x=1", "(*x)", "(x+)", "z", "sinx", "sin", "x2", "2*(sinn(x))", "(sinn(x))+1", "x- ", "x* -1" })
			{
				manager.Expression = expression;
				Assert.False(manager.Compile(), expression);
			}
		}
	}
}
