using System.Collections.Generic;
using DBNativeParser;
using MSSQLFunc;
using Xunit;

public class ExprWordsTests
{
  [Fact]
  public void RegistersEveryWord()
  {
    Dictionary<string, TExprWord> words = ExprWords.GetExprWordList();
    Assert.Equal(958, words.Count);
    // Only VarArrayOf and EvaluateExpr are registered disabled; the three-argument form enables.
    Assert.False(words["VarArrayOf"].Enabled);
    Assert.True(words["MGKOR2D"].Enabled);
    Assert.Equal("204", words["MGKOR2D"].Group);
  }
}
