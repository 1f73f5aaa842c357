/*
 * Tests two parsers. The plain TDBExprParser evaluates formulas whose bare names are looked up in
 * Params. TDBNativeExprParser lets a registered word reach parameters and substitute them into SQL
 * through its own expression node. The static CheckExprParser reports a formula's parse error as
 * text instead of throwing.
 */
using System;
using DBNativeParser;
using Xunit;

public class DBExprParserTests
{
  [Fact]
  public void ParamsAreNamesOfTheFormula()
  {
    TDBExprParser parser = new TDBExprParser();
    // The second add differs only in case and still replaces the first, so the names match
    // regardless of case. CNT * 2 then gives 4 * 2 = 8, not 6.
    parser.Params.AddNameValueParam("CNT", 3);
    parser.Params.AddNameValueParam("cnt", 4);
    parser.Expression = "CNT * 2";
    Assert.Equal(8, parser.Value);
    // CNT is now null, yet the IfThen below still yields 5. A null parameter on the branch that is
    // not taken does not make the formula fail.
    parser.Params.AddNameValueParam("CNT", null);
    parser.Expression = "IfThen(1 = 1, 5, CNT)";
    Assert.Equal(5, parser.Value);
    // Looking up an unknown name returns null, but using that name in a formula throws instead.
    Assert.Null(parser.Params.GetParamValue("OTHER"));
    parser.Expression = "OTHER + 1";
    Assert.Throws<EExpressionParser>(() => parser.Value);
  }

  [Fact]
  public void WordsReadContextsThroughTheirNode()
  {
    TDBNativeExprParser parser = new TDBNativeExprParser(null);
    string sql = null;
    object ids = null;
    parser.Add(new TStringFunction("Q", (Expr, State) =>
    {
      TDBNativeExpression node = (TDBNativeExpression)Expr;
      // The function body runs once per parser state, and only the calculate pass builds the SQL
      // and sets a result.
      if (State != TParserState.psCalculate)
        return;
      ids = node.Params.GetParamValue("IDS");
      // ParseSQL runs a second time on its own output and leaves it unchanged. The quoted ':N' and
      // the unknown :UNKNOWN stay literal, and already substituted values are not touched again.
      sql = node.ParseSQL(node.ParseSQL(
        "SELECT :N, :D, :T, ':N', :DT, :Z, :UNKNOWN FROM X WHERE Id IN (:IDS)"));
      Expr.Result = sql;
    }, 0));
    parser.Params.AddNameValueParam("N", 5);
    parser.Params.AddNameValueParam("D", 1.25m);
    parser.AddStringParam("T", "it's");
    parser.Params.AddNameValueParam("DT", new DateTime(2024, 1, 31));
    parser.Params.AddNameValueParam("Z", null);
    // Added as a string, the text "[1, 2]" reads back as the array {1, 2}, and in SQL it becomes
    // the list 1, 2.
    parser.AddStringParam("IDS", "[1, 2]");
    parser.Expression = "Q";
    Assert.Equal("SELECT 5, 1.25, 'it''s', ':N', '20240131 00:00:00.000', NULL, :UNKNOWN FROM X WHERE Id IN (1, 2)",
      parser.GetAsString);
    Assert.Equal(new object[] { 1, 2 }, ids);
    Assert.True(CommonProcs.IsVarArrayValue(ids));
    Assert.True(CommonProcs.IsVariantValue(null));
  }

  [Fact]
  public void CheckExprParserReturnsTheMessage()
  {
    TDBNativeExprParser bad = TDBNativeExprParser.GetDBNativeExprParser("1+", "");
    // A formula that does not parse yields the formatted message, and a valid one yields an empty
    // string.
    Assert.Equal(string.Format(ParseConstants.SInvalidArgumentCount, "+"), TDBNativeExprParser.CheckExprParser(bad));
    TDBNativeExprParser good = TDBNativeExprParser.GetDBNativeExprParser("Abs(-2) + 1", "");
    Assert.Equal(string.Empty, TDBNativeExprParser.CheckExprParser(good));
  }
}
