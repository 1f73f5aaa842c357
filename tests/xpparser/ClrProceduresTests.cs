/*
 * Calls the CLR procedures directly. xp_evaluate goes through reflection in the static Evaluate
 * helper that the other test classes share. xp_exprcheck raises parser messages framed by "$$$",
 * and xp_exprword is read row by row through its FillRow method, as SQL Server would.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using DBNativeParser;
using xp_parser;
using Xunit;

public class ClrProceduresTests
{
  /// <summary>Calls xp_evaluate as SQL Server does, with the unused context pairs left null.</summary>
  public static string Evaluate(string dbName, string formula, string groups, params object[] contexts)
  {
    var method = typeof(CLR_Procedures).GetMethod("xp_evaluate");
    // The array is sized to every parameter of xp_evaluate.
    object[] args = new object[method.GetParameters().Length];
    args[0] = dbName;
    args[1] = formula;
    args[2] = groups;
    // Contexts go in as name and value pairs starting at index 4, because index 3 is the result
    // parameter.
    Array.Copy(contexts, 0, args, 4, contexts.Length);
    method.Invoke(null, args);
    // Invoke copies the result parameter back into args[3], which is where the value is read from.
    return (string)args[3];
  }

  [Fact]
  public void EvaluatesWithContexts()
  {
    // Traced: CNT 4 times 2.5 is 10, which beats 4.
    Assert.Equal("10", Evaluate("", "Max(4, CNT * 2.5)", "", "CNT", new SqlInt32(4)));
    Assert.Equal("yes", Evaluate("", "IfThen(Copy(CODE, 1, 2) = 'ab', 'yes', 'no')", "1;2",
      "CODE", new SqlString("abcd"), "EMPTY", DBNull.Value));
    // The trailing space of the first value is dropped, while "[1] <" comes back unchanged.
    Assert.Equal("[1, 2]", Evaluate("", "IDS", "", "IDS", new SqlString("[1, 2] ")));
    Assert.Equal("[1] <", Evaluate("", "IDS", "", "IDS", new SqlString("[1] <")));
  }

  [Fact]
  public void ExprCheckRaisesTheParserMessage()
  {
    // The parser message arrives as a plain Exception with "$$$" on both sides.
    Exception e = Assert.Throws<Exception>(() => CLR_Procedures.xp_exprcheck("1 +", ""));
    Assert.Equal("$$$" + string.Format(ParseConstants.SInvalidArgumentCount, "+") + "$$$", e.Message);
    Assert.Equal(0, CLR_Procedures.xp_exprcheck("Max(1, 2) + Length('ab')", "1;2"));
    // Length is accepted under "1;2" but refused under "1" alone.
    Assert.StartsWith("$$$" + string.Format(ParseConstants.SInvalidOperator, "Length"),
      Assert.Throws<Exception>(() => CLR_Procedures.xp_exprcheck("Length('ab')", "1")).Message);
  }

  [Fact]
  public void ExprWordListsTheEnabledWordsOfTheGroups()
  {
    var rows = new List<object[]>();
    foreach (object element in CLR_Procedures.xp_exprword("1;2", ';'))
    {
      string name, group, syntax;
      int type, valueType, tag;
      // FillRow splits one element into the six columns of a row.
      CLR_Procedures.xp_exprword_FillRow(element, out name, out group, out syntax, out type, out valueType, out tag);
      rows.Add(new object[] { name, group, syntax, type, valueType, tag });
    }
    // Every returned word belongs to one of the two requested groups.
    Assert.All(rows, r => Assert.Contains((string)r[1], new[] { "1", "2" }));
    // Disabled words are left out of the list.
    Assert.DoesNotContain(rows, r => (string)r[0] == "VarArrayOf");
    object[] copy = rows.Single(r => (string)r[0] == "Copy");
    // The expected row fixes the name, group, syntax, type, value type and tag of Copy.
    Assert.Equal(new object[] { "Copy", "2", "Copy(x1, x2, x3)", (int)TExprType.etFunction, (int)TExprValueType.evtString, 113 }, copy);
    Assert.Equal((int)TExprValueType.evtExtended, rows.Single(r => (string)r[0] == "Frac")[4]);
  }
}
