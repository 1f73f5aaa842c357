using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DBNativeParser
{
  /// <summary>Database parser whose nodes carry the connection that the words read through</summary>
  public class TDBNativeExprParser : TDBExprParser
  {
    private readonly SqlConnection FHandle;

    public TDBNativeExprParser(SqlConnection AHandle)
    {
      FHandle = AHandle;
    }

    public SqlConnection Handle { get { return FHandle; } }

    protected override TExpression CreateExpression()
    {
      TDBNativeExpression expr = new TDBNativeExpression(RootExpr, this);
      InitExpression(expr);
      expr.Handle = FHandle;
      return expr;
    }

    /// <summary>A text written as "[...]" becomes an array; any other text stays a string</summary>
    public void AddStringParam(string AName, string AValue)
    {
      object[] arr;
      if (AValue != null && AValue.TrimStart().StartsWith("[") &&
          CommonProcs.TryStrToConstantArray(AValue, out arr, "+", "-"))
        Params.AddNameValueParam(AName, arr);
      else
        Params.AddNameValueParam(AName, AValue);
    }

    /// <summary>A parser for checking a formula: it has no connection, since the check pass reads no database</summary>
    public static TDBNativeExprParser GetDBNativeExprParser(string Formula, string Groups)
    {
      TDBNativeExprParser parser = new TDBNativeExprParser(null);
      parser.GroupSeparator = ';';
      parser.Groups = Groups;
      parser.Expression = Formula;
      return parser;
    }

    public static void SetExprWordList(TDBNativeExprParser Parser, Dictionary<string, TExprWord> Words)
    {
      Parser.ExprWords = Words;
    }

    /// <summary>Checks the formula; returns the error text, or an empty one</summary>
    public static string CheckExprParser(TDBNativeExprParser Parser)
    {
      try
      {
        Parser.Check();
        return string.Empty;
      }
      catch (Exception e)
      {
        return e.Message;
      }
    }
  }
}
