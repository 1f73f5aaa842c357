using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DBNativeParser
{
  /// <summary>A named value of the parameter list</summary>
  public class TDBExprParam
  {
    public string Name;
    public object Value;

    public TDBExprParam(string AName, object AValue)
    {
      Name = AName;
      Value = AValue;
    }

    public TDBExprParam Clone()
    {
      return new TDBExprParam(Name, Value);
    }
  }

  /// <summary>Named values of a formula: its contexts, read by the words and put into their SQL</summary>
  public class TDBExprParams
  {
    private readonly List<TDBExprParam> FItems = new List<TDBExprParam>();

    // A quoted SQL literal is matched first and kept, so a ":NAME" is replaced only outside literals.
    private static readonly Regex FPlaceholder = new Regex(@"'(?:[^']|'')*'|:([A-Za-z_][A-Za-z0-9_]*)");

    public int Count { get { return FItems.Count; } }

    public TDBExprParam GetItem(int Index)
    {
      return FItems[Index];
    }

    public void Clear()
    {
      FItems.Clear();
    }

    public int AddParam(TDBExprParam Param)
    {
      FItems.Add(Param);
      return FItems.Count - 1;
    }

    /// <summary>Names match without regard to case; null for a name that isn't there</summary>
    public TDBExprParam FindParam(string AName)
    {
      return FItems.Find(p => string.Compare(p.Name, AName, StringComparison.OrdinalIgnoreCase) == 0);
    }

    /// <summary>Adds the value as it is, null included, or replaces the value of a name already there</summary>
    public void AddNameValueParam(string AName, object AValue)
    {
      TDBExprParam param = FindParam(AName);
      if (param != null)
        param.Value = AValue;
      else
        AddParam(new TDBExprParam(AName, AValue));
    }

    public object GetParamValue(string AName)
    {
      TDBExprParam param = FindParam(AName);
      return param == null ? null : param.Value;
    }

    /// <summary>
    /// Puts the value of each ":NAME" parameter into the SQL text as a literal. An unknown name is
    /// left as it is, so a text that passes through twice is not changed again.
    /// </summary>
    public string ParseSQL(string SQL)
    {
      return FPlaceholder.Replace(SQL, m =>
      {
        TDBExprParam param = m.Groups[1].Success ? FindParam(m.Groups[1].Value) : null;
        return param == null ? m.Value : SQLLiteral(param.Value);
      });
    }

    private static string SQLLiteral(object Value)
    {
      if (Value == null || Value is DBNull)
        return "NULL";
      if (Value is bool)
        return (bool)Value ? "1" : "0";
      if (Value is string || Value is char)
        return "'" + Value.ToString().Replace("'", "''") + "'";
      if (Value is DateTime)
        return "'" + ((DateTime)Value).ToString("yyyyMMdd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
      if (Value is object[])
        return string.Join(", ", Array.ConvertAll((object[])Value, SQLLiteral));
      return Convert.ToString(Value, CultureInfo.InvariantCulture);
    }
  }
}
