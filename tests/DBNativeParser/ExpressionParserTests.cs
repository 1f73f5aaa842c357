/*
 * Checks TExpressionParser against literal formulas. Each Eval call builds a fresh parser, so no
 * expression or parameter carries over between asserts. The asserts pin results for operators,
 * functions and arrays, and the exact message of each parse or type error.
 */
using DBNativeParser;
using Xunit;

public class ExpressionParserTests
{
  static object Eval(string formula)
  {
    TExpressionParser parser = new TExpressionParser();
    parser.Expression = formula;
    return parser.Value;
  }

  [Fact]
  public void EvaluatesOperatorsAndFunctions()
  {
    // 3*4 binds first, so the result is 2+12 = 14 rather than 5*4 = 20.
    Assert.Equal(14, Eval("2+3*4"));
    Assert.Equal(-1, Eval("1-(3-1)"));
    Assert.Equal("a", new TExpressionParser { Expression = "IfThen(1<2, 'a', 'b')" }.GetAsString);
    // IfThen with a false condition and no third argument gives null.
    Assert.Null(Eval("IfThen(1 > 2, 5)"));
    Assert.Equal(true, Eval("'ab' <> 'cd'"));
    Assert.Equal(7.5, Eval("Max(1, 7.5, 3)"));
    // Round(2.5) gives 3: the half rounds up, not to the even 2.
    Assert.Equal(3, Eval("Round(2.5)"));
    // div truncates, so 7 div 2 is 3 and the whole formula is true.
    Assert.Equal(true, Eval("not (1 > 2) and (7 div 2 = 3)"));
    Assert.Equal("[1, 'xy']", new TExpressionParser { Expression = "VarArrayOf(1, 'xy')" }.GetAsString);
  }

  [Theory]
  [InlineData("(1+2", ParseConstants.SLeftRightRoundBracket)]
  [InlineData("1 +", "Invalid number of arguments of '+'")]
  public void RejectsBadFormulas(string formula, string message)
  {
    Assert.Equal(message, Assert.Throws<EExpressionParser>(() => Eval(formula)).Message);
  }

  [Fact]
  public void RejectsUnknownNameAndWrongTypes()
  {
    Assert.Equal(string.Format(ParseConstants.SInvalidOperator, "Foo"),
      Assert.Throws<EExpressionParser>(() => Eval("Foo + 1")).Message);
    Assert.Equal(string.Format(ParseConstants.SInCompatibileOperator, "*"),
      Assert.Throws<EExpressionParser>(() => Eval("'ab' * 2")).Message);
    Assert.Equal(string.Format(ParseConstants.SInCompatibileOperator, "div"),
      Assert.Throws<EExpressionParser>(() => Eval("Frac(2.75) div 2")).Message);
    Assert.Equal(string.Format(ParseConstants.SInvalidArgumentCount, "Abs"),
      Assert.Throws<EExpressionParser>(() => Eval("Abs(1, 2)")).Message);
  }
}
