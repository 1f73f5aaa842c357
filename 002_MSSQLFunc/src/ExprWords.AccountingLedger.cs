// MSSQLFunc.cs
//
// MSSQL DBFunctions AddIn for DBNativeParser.dll
//
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;

using DBNativeParser;

namespace MSSQLFunc
{
  public partial class ExprWords
  {
    /// <summary>
    /// Each of these public words passes its own name to __GroupVG as the code string. __GroupVG
    /// reads the M prefix, the P/G letter and the suffix from that string, so the literal must
    /// match the word exactly.
    /// </summary>
    public static void _PKOR1C(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("PKOR1C", Expr, ParserState);
    }

    public static void _GKOR1C(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("GKOR1C", Expr, ParserState);
    }

    public static void _PKOR1D(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("PKOR1D", Expr, ParserState);
    }

    public static void _GKOR1D(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("GKOR1D", Expr, ParserState);
    }

    public static void _PKOR2C(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("PKOR2C", Expr, ParserState);
    }

    public static void _GKOR2C(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("GKOR2C", Expr, ParserState);
    }

    public static void _PKOR2D(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("PKOR2D", Expr, ParserState);
    }

    public static void _GKOR2D(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("GKOR2D", Expr, ParserState);
    }

    public static void _MPKOR(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("MPKOR", Expr, ParserState);
    }

    public static void _MGKOR(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("MGKOR", Expr, ParserState);
    }

    public static void _MPKOR1C(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("MPKOR1C", Expr, ParserState);
    }

    public static void _MGKOR1C(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("MGKOR1C", Expr, ParserState);
    }

    public static void _MPKOR1D(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("MPKOR1D", Expr, ParserState);
    }

    public static void _MGKOR1D(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("MGKOR1D", Expr, ParserState);
    }

    public static void _MPKOR2C(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("MPKOR2C", Expr, ParserState);
    }

    public static void _MGKOR2C(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("MGKOR2C", Expr, ParserState);
    }

    public static void _MPKOR2D(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("MPKOR2D", Expr, ParserState);
    }

    public static void _MGKOR2D(TExpression Expr, TParserState ParserState)
    {
      __GroupVG("MGKOR2D", Expr, ParserState);
    }

    // Correspondence turnover (groups 203, 204): the sum of one AccDocumentsRows column over the
    // rows that debit the first account and credit the second. The P forms read one accounting
    // month and the G forms months 1 through it. PKOR/GKOR use the current accounting month; the
    // M forms take the month as their first argument, before the two accounts. The suffix picks
    // the column: RowSum, or the debit or credit value of non-analytic sign 1 or 2.
    private static void __GroupVG(string code, TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      // first is the index of the debit account argument: 1 for the M forms, whose argument 0 is
      // the month, else 0. It also indexes the P/G letter. For example, "MGKOR2D" gives first = 1
      // and code[1] = 'G', while "PKOR1C" gives first = 0 and code[0] = 'P'.
      int first = code[0] == 'M' ? 1 : 0;
      // Outside calculation only the M forms check anything: their month argument must be
      // type-compatible with integer. The two account arguments are not checked in this state.
      if (ParserState == TParserState.psCalculate)
      {
        // The M forms cast argument 0 to int, so it must already hold an integer. The other forms
        // take the month from GetAccMonth on the same expression.
        int month = first == 1 ? (int)(MsSqlExpr.GetValues(0)) : GetAccMonth(MsSqlExpr);
        // Both lookups receive the full code with any M prefix, so each must recognise every code
        // of its own family.
        string field = first == 1 ? ConceptTools_RetFieldByConG(code) : ConceptTools_RetFieldByConV(code);
        // The column name from the lookup is formatted into the text. The two accounts and the
        // month are bound as parameters, each account after ConceptTools_UpX and
        // ConceptTools_StripQuotes.
        string SqlStr = String.Format(
          "SELECT SUM(r.{0}) AS ResVal FROM AccDocumentsRows r WITH (NOLOCK)" +
          " INNER JOIN AccDocumentsHead d WITH (NOLOCK) ON d.IdNumber = r.IdNumber" +
          " WHERE r.AccountDebit = @AccountDebit AND r.AccountCredit = @AccountCredit", field);
        // With month 3, a P code adds only AccMonth 3, while a G code adds AccMonth 1, 2 and 3.
        if (code[first] == 'P')
          SqlStr += " AND d.AccMonth = @AccMonth";
        else
          SqlStr += " AND d.AccMonth >= 1 AND d.AccMonth <= @AccMonth";
        // No matching row, or a NULL sum, gives 0.
        MsSqlExpr.Result = ValueToDBFLT8(MsSqlExpr.Handle, SqlStr, MsSqlExpr.ExprWord, false,
          new SqlParameter("@AccountDebit", ConceptTools_StripQuotes(ConceptTools_UpX(MsSqlExpr.GetValues(first)))),
          new SqlParameter("@AccountCredit", ConceptTools_StripQuotes(ConceptTools_UpX(MsSqlExpr.GetValues(first + 1)))),
          new SqlParameter("@AccMonth", month));
      }
      else
        if (first == 1)
          CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(0));
    }


    /// <summary>
    /// Argument 1 equal to "DT" after ConceptTools_UpX picks the debit side (ACCOUNTDEBIT, APD);
    /// any other text picks the credit side (ACCOUNTCREDIT, APC). Argument 0 is a 1-based position
    /// in the account's InOrder string.
    /// </summary>
    public static void AccountAnalysisValue(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        object Str = String.Empty;
        // ExprIndex is 1-based. A value above InOrder.Length gives a null result further down.
        int ExprIndex = (int)(MsSqlExpr.GetValues(0));

        string IdAcc;
        string InOrder;
        string v = ConceptTools_UpX(MsSqlExpr.GetValues(1));
        if (v == "DT")
        {
          IdAcc = Convert.ToString(GetFormContext0("ACCOUNTDEBIT", Expr, true)).Trim();
          Str = GetFormContext0("APD", Expr, false);
          // A blank account, or the text "NULL", ends with a null result before any InOrder lookup
          // or decoding.
          if (IdAcc == String.Empty || IdAcc == "NULL")
          {
            MsSqlExpr.Result = null;
            return;
          }
          // The string from GetInOrderForAcc is used one character per position. The character at
          // ExprIndex - 1 is turned by ConceptTools_Hex2Int into a 1-based index into the decoded
          // values.
          InOrder = GetInOrderForAcc(MsSqlExpr, IdAcc);
        }
        else
        {
          IdAcc = Convert.ToString(GetFormContext0("ACCOUNTCREDIT", Expr, true)).Trim();
          Str = GetFormContext0("APC", Expr, false);
          if (IdAcc == String.Empty || IdAcc == "NULL")
          {
            MsSqlExpr.Result = null;
            return;
          }
          InOrder = GetInOrderForAcc(MsSqlExpr, IdAcc);
        }

        char Divider = ' ';
        List<String> _Values = new List<String>();
        // __DecodeANPRxOutput splits the form-context text into _Values, which the index taken
        // from InOrder then addresses.
        __DecodeANPRxOutput(Str, ref Divider, ref _Values);

        if (ExprIndex > InOrder.Length)
          MsSqlExpr.Result = null;
        else
        {
          // Example: with InOrder "21" and ExprIndex 2, the character '1' is read, and if it maps
          // to 1, _Values[0] is the result. A mapped index outside 1.._Values.Count, or a stored
          // "NULL" item, gives null.
          int apIndex = ConceptTools_Hex2Int(InOrder[ExprIndex - 1]);
          if (apIndex < 1 || apIndex > _Values.Count)
            MsSqlExpr.Result = null;
          else
            if (_Values[apIndex - 1] == "NULL")
              MsSqlExpr.Result = null;
            else
              MsSqlExpr.Result = _Values[apIndex - 1];
        }
      }
      else
      {
        // The check state requires an integer position and a string side selector.
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtString, MsSqlExpr.GetExprValueTypes(1));
      }
    }

    /// <summary>
    /// Returns non-analytic attribute 1 or 2 of the debit side (argument 1 "DT", read from NPD) or
    /// the credit side (any other text, read from NPC). Unlike AccountAnalysisValue, a missing or
    /// "NULL" item gives 0, not null, and a found item is returned as its string.
    /// </summary>
    public static void NonAnalyticAttribute(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        object Str = String.Empty;

        int ItemValueIndex = (int)(MsSqlExpr.GetValues(0));
        // The index is validated only in the calculate state, so a constant 3 passes the check
        // state and fails at evaluation.
        if (ItemValueIndex < 1 || ItemValueIndex > 2)
          throw new Exception(
            String.Format(ParseConstants.S_InvalidParamValue, ItemValueIndex, "номер_на_неаналитичен_признак", MsSqlExpr.ExprWord.Name));

        string v = ConceptTools_UpX(MsSqlExpr.GetValues(1));
        if (v == "DT")
          Str = GetFormContext0("NPD", Expr, false);
        else
          Str = GetFormContext0("NPC", Expr, false);

        List<String> _Values = new List<String>();
        char Divider = ' ';
        __DecodeANPRxOutput(Str, ref Divider, ref _Values);
        // Example: if NPD decodes to a single item, index 2 gives 0 and index 1 gives that item.
        if (ItemValueIndex > _Values.Count)
          MsSqlExpr.Result = 0;
        else
          if (_Values[ItemValueIndex - 1] == "NULL")
            MsSqlExpr.Result = 0;
          else
            MsSqlExpr.Result = _Values[ItemValueIndex - 1];
      }
      else
      {
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtString, MsSqlExpr.GetExprValueTypes(1));
      }
    }

    /// <summary>
    /// Returns an exchange rate per unit. Argument 0 is the date, 1 the bank, 2 the currency kind
    /// and 3 the rate kind, which selects one of the columns CurrencyRate1 to CurrencyRate5.
    /// </summary>
    public static void ExchangeRateValue(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        // KindRate is formatted into the column name, so 3 gives CurrencyRate3. Its 1..5 range is
        // enforced in the check state.
        int KindRate = (int)(MsSqlExpr.GetValues(3));

        StringBuilder tmpStr = new StringBuilder(
                   String.Format("SELECT CurrencyRate{0}, ForQuantity FROM RatesOfExchange WITH (NOLOCK) WHERE ", KindRate));
        List<SqlParameter> sqlParams = new List<SqlParameter>();
        String _ArgValue = MsSqlExpr.GetValues(1).ToString().Trim();
        // Bank, currency kind and date share one rule: "NULL" in any case, blank text or "0"
        // matches a NULL column, and any other value is bound as a parameter.
        if ((ConceptTools_UpStr(_ArgValue) == "NULL") || (_ArgValue == string.Empty) || (_ArgValue == "0"))
          tmpStr.Append(" BANK IS NULL");
        else
        {
          tmpStr.Append(" BANK = @Bank");
          sqlParams.Add(new SqlParameter("@Bank", _ArgValue));
        }
        _ArgValue = Convert.ToString(MsSqlExpr.GetValues(2)).Trim();
        if (ConceptTools_UpStr(_ArgValue) == "NULL" || (_ArgValue == string.Empty) || (_ArgValue == "0"))
          tmpStr.Append(" AND KindCurrency IS NULL");
        else
        {
          tmpStr.Append(" AND KindCurrency = @KindCurrency");
          sqlParams.Add(new SqlParameter("@KindCurrency", _ArgValue));
        }
        object d = MsSqlExpr.GetValues(0);
        // Argument 0 is cast to string before unquoting, so a non-null date must arrive as text. A
        // null argument matches RateDate IS NULL.
        _ArgValue = (d == null ? null : ConceptTools_StripQuotes((string)d));
        if (_ArgValue == null || ConceptTools_UpStr(_ArgValue) == "NULL" || (_ArgValue == string.Empty) || (_ArgValue == "0"))
          tmpStr.Append(" AND RateDate IS NULL");
        else
        {
          tmpStr.Append(" AND RateDate = @RateDate");
          sqlParams.Add(new SqlParameter("@RateDate", _ArgValue));
        }

        SqlDataAdapter tbl = new SqlDataAdapter(tmpStr.ToString(), MsSqlExpr.Handle);
        tbl.SelectCommand.Parameters.AddRange(sqlParams.ToArray());
        DataSet ds = new DataSet();
        // The handle is opened only when it is not already open, and it stays open after the fill.
        if (MsSqlExpr.Handle.State != ConnectionState.Open)
          MsSqlExpr.Handle.Open();
        tbl.Fill(ds);

        DataTable kursTable = ds.Tables[0];
        // Only the first matching row is read. The casts require the CurrencyRateN column to come
        // back as a double and ForQuantity as an int. With no row the result is (float)0, a
        // different numeric type from the int 0 and the double returned in this branch.
        if (kursTable.Rows.Count > 0)
        {
          DataRow dr = kursTable.Rows[0];
          double rate = dr[0] is DBNull ? 0 : (double)dr[0];
          int ingroup = dr[1] is DBNull ? 0 : (int)dr[1];
          // The rate is quoted per ForQuantity units, so a rate of 250 for 100 units gives 2.5. A
          // rate whose magnitude is below cMinValForDevide, or a zero quantity, gives 0 instead of
          // dividing.
          if (Math.Abs(rate) < ParseConstants.cMinValForDevide || ingroup == 0)
            MsSqlExpr.Result = 0;
          else
            MsSqlExpr.Result = (rate / ingroup);
        }
        else
          MsSqlExpr.Result = (float)0;
      }
      else
      {
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtString, MsSqlExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(1));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(2));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(3));

        // The rate kind is read here as well, so argument 3 must be evaluable during the check. A
        // value outside 1..5 throws.
        int KindRate = (int)(MsSqlExpr.GetValues(3));
        if (KindRate < 1 || KindRate > 5)
          throw new Exception(
            String.Format(ParseConstants.S_InvalidParamValue, KindRate, "KindCourse", MsSqlExpr.ExprWord.Name));
      }
    }

    /// <summary>
    /// Returns ForQuantity from Currencies for the currency code in argument 0. The code is
    /// converted to int and formatted into the query, and a missing row or a NULL column gives 0.
    /// </summary>
    public static void CurrencyQuantity(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        {
          int CurrencyCode = Convert.ToInt32(MsSqlExpr.GetValues(0));
          string tmpStr = String.Format("SELECT ForQuantity FROM Currencies WITH (NOLOCK) WHERE Code = {0}", CurrencyCode);
          SqlDataAdapter tbl = new SqlDataAdapter(tmpStr, MsSqlExpr.Handle);
          DataSet ds = new DataSet();
          if (MsSqlExpr.Handle.State != ConnectionState.Open)
            MsSqlExpr.Handle.Open();
          tbl.Fill(ds, "ResultTable");
          DataTable kursTable = ds.Tables[0];
          if (kursTable.Rows.Count > 0)
          {
            DataRow dr = kursTable.Rows[0];

            MsSqlExpr.Result = (dr[0] is DBNull ? 0 : (int)dr[0]);
          }
          else
            MsSqlExpr.Result = 0;
        }
      }
      else
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(0));
    }

    /// <summary>
    /// Sums one AccDocumentsRows column over the rows of the document named by the DOCUMENTNUMBER
    /// parameter, limited to one accounting-scheme row. The check state performs no checks for this
    /// word.
    /// </summary>
    public static void _ASSUM(TExpression Expr, TParserState ParserState)
    {
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;

        // DOCUMENTNUMBER must be present and hold an integer, otherwise int.Parse throws.
        int DocumentNumber = int.Parse((MsSqlExpr.Params.GetParamValue("DOCUMENTNUMBER")).ToString().Trim());
        string AssField = MsSqlExpr.GetValues(1).ToString().Trim();

        // Argument 1 is the column name. QuoteIdentifier wraps it in brackets and doubles any
        // closing bracket, so the text names a single column.
        StringBuilder tmpStr = new
         StringBuilder(string.Format("SELECT SUM({0}) AS ResVal FROM AccDocumentsRows ",
           new SqlCommandBuilder().QuoteIdentifier(AssField)));
        tmpStr.Append(" WITH (NOLOCK) ");
        tmpStr.AppendFormat(" WHERE (IdNumber = {0}) ", DocumentNumber);

        String RowInSchemeValue = String.Empty;
        // Argument 0 chooses the scheme row. The word NULL selects rows whose RowInAccScheme is
        // NULL; any other value must pass ConceptTools_IsInteger and is compared directly.
        if (MsSqlExpr.GetArguments(0) != null)
          if (ConceptTools_UpStr(MsSqlExpr.GetArguments(0).ExprWord.Name.Trim()) == "NULL")
            RowInSchemeValue = "NULL";
          else
          {
            RowInSchemeValue = MsSqlExpr.GetValues(0).ToString().Trim();
            if (!ConceptTools_IsInteger(
              RowInSchemeValue))
              throw new Exception(
                String.Format(ParseConstants.S_InvalidParamValue, RowInSchemeValue, "ред_в_счетоводна_схема", MsSqlExpr.ExprWord.Name));
          }

        if (RowInSchemeValue == "NULL")
          tmpStr.Append("AND (RowInAccScheme IS NULL)");
        else
          tmpStr.AppendFormat("AND (RowInAccScheme = {0})", RowInSchemeValue);

        SqlDataAdapter tbl = new SqlDataAdapter(tmpStr.ToString(), MsSqlExpr.Handle);
        DataSet ds = new DataSet();
        if (MsSqlExpr.Handle.State != ConnectionState.Open)
          MsSqlExpr.Handle.Open();
        tbl.Fill(ds, "ResultTable");
        DataTable ResultTable = ds.Tables[0];
        if (ResultTable.Rows.Count > 0)
        {
          DataRow dr = ResultTable.Rows[0];
          object ResVal = dr[0];
          // SUM returns NULL when no row matches, and that yields 0. A sum that is not a double is
          // converted through its text.
          if (ResVal is DBNull)
            MsSqlExpr.Result = 0;
          else
          {
            if (ResVal is double)
              MsSqlExpr.Result = (double)ResVal;
            else
              MsSqlExpr.Result = (double.Parse(ResVal.ToString()));
          }
        }
        else
          MsSqlExpr.Result = 0;
      }
    }

    /// <summary>
    /// The check state requires an integer argument 0. Evaluation always yields 0 without reading
    /// the argument.
    /// </summary>
    public static void AnalyticNotEmpty(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCheck)
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(0));
      else
        MsSqlExpr.Result = 0;
    }

    /// <summary>
    /// Reads one final calculated report amount for the word BAL, OPR, OPP or OSK. Argument 0 is
    /// the year, 1 the month, 2 the kind, 3 the row id and, for OPP and OSK only, 4 the amount
    /// column.
    /// </summary>
    public static void _GenericGroupM(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;

      string[,] _KindNames;
      _KindNames = new string[4, 2];
      _KindNames[0, 0] = "BAL";
      _KindNames[0, 1] = "Balance";
      _KindNames[1, 0] = "OPR";
      _KindNames[1, 1] = "StIncExp";
      _KindNames[2, 0] = "OPP";
      _KindNames[2, 1] = "RepMonStream";
      _KindNames[3, 0] = "OSK";
      _KindNames[3, 1] = "RepOwnCap";
      string[,] _TableNames;
      _TableNames = new string[4, 2];
      _TableNames[0, 0] = "BAL";
      _TableNames[0, 1] = "CalcBalancesRows";
      _TableNames[1, 0] = "OPR";
      _TableNames[1, 1] = "CalcStIncExpRows";
      _TableNames[2, 0] = "OPP";
      _TableNames[2, 1] = "CalcRepMonStreamRows";
      _TableNames[3, 0] = "OSK";
      _TableNames[3, 1] = "CalcRepOwnCapRows";
      // j is the table row whose code equals the trimmed, upper-cased word name. A name that
      // matches none keeps j = 0, so it reads the balance tables.
      int j = 0;
      for (int i = 0; i < 4; i++)
        if (ConceptTools_UpStr(MsSqlExpr.ExprWord.Name).Trim() == _KindNames[i, 0])
          j = i;

      if (ParserState == TParserState.psCalculate)
      {
        int Column = 0;
        // Only OPP (j = 2) and OSK (j = 3) have numbered amount columns, limited to 1..3 and 1..9
        // respectively.
        if (j == 2 || j == 3)
        {
          Column = (int)(MsSqlExpr.GetValues(4));
          switch (j)
          {
            case 2:
              if (Column < 1 || Column > 3)
                throw new Exception(
                  String.Format(ParseConstants.S_InvalidParamValue, Column, "колона", MsSqlExpr.ExprWord.Name));
              break;
            case 3:
              if (Column < 1 || Column > 9)
                throw new Exception(
                  String.Format(ParseConstants.S_InvalidParamValue, Column, "колона", MsSqlExpr.ExprWord.Name));
              break;
          }
        }
        // Example: OSK with column 4 builds SELECT SUM(Amount4) ... FROM CalcRepOwnCapRows WHERE
        // Final = 1 AND YearRepOwnCap = year AND ForMonth = month AND KindRepOwnCap = kind AND
        // RowId = row. BAL uses SUM(Amount) from CalcBalancesRows with YearBalance and
        // KindBalance.
        string TableName = _TableNames[j, 1];
        string SqlStr = "SELECT SUM(Amount";
        if (j == 2 || j == 3)
          SqlStr += (Column);
        SqlStr += String.Format(") AS ResVal FROM {0} WITH (NOLOCK) ", TableName);
        SqlStr += " WHERE Final = 1";
        SqlStr += String.Format(" AND Year{0} = {1}", _KindNames[j, 1], (MsSqlExpr.GetValues(0)));
        SqlStr += String.Format(" AND ForMonth = {0}", (MsSqlExpr.GetValues(1)));
        SqlStr += String.Format(" AND Kind{0} = {1}", _KindNames[j, 1], (MsSqlExpr.GetValues(2)));
        SqlStr += String.Format(" AND RowId = {0}", (MsSqlExpr.GetValues(3)));
        MsSqlExpr.Result = ValueToDBFLT8(MsSqlExpr.Handle, SqlStr, MsSqlExpr.ExprWord, false);
        // Unlike most words here, a missing value is an error: if ExprWord.IsNull is set after the
        // query, S_RecordNotFound is thrown.
        if (MsSqlExpr.ExprWord.IsNull)
          throw new Exception(String.Format(ParseConstants.S_RecordNotFound, MsSqlExpr.ExprWord.Name));
      }
      else
      {
        // The check state types arguments 0 to 3 as integers, and also argument 4 for OPP and OSK.
        int endPar;
        endPar = 3;
        if (j > 1)
          endPar = 4;
        for (int i = 0; (i <= endPar); i++)
          CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(i));
      }
    }

    /// <summary>
    /// Sums Amount of final account-analysis rows for a year (argument 0), month (1) and analysis
    /// kind (2), narrowed by the optional FAN filters in arguments 3 to 8. All four filters are
    /// validated before any SQL is built, so a bad filter throws before a query runs.
    /// </summary>
    public static void _GenericGroupM_FAN(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        Check_FAN_Params('h', MsSqlExpr.GetValues(3), null);
        Check_FAN_Params('h', MsSqlExpr.GetValues(4), null);
        Check_FAN_Params('r', MsSqlExpr.GetValues(5), MsSqlExpr.GetValues(8));
        Check_FAN_Params('r', MsSqlExpr.GetValues(6), MsSqlExpr.GetValues(7));

        // Year, month and kind are formatted into the text, while only the filter values become
        // parameters.
        string SqlStr =
          String.Format(
            "SELECT SUM(Amount)\r\n" +
            "           FROM CalcAccAnalysesRows r\r\n" +
            "           WITH (NOLOCK)\r\n" +
            "           INNER JOIN CalcAccAnalysesHead h\r\n" +
            "           WITH (NOLOCK)\r\n" +
            "           ON h.IdNumber = r.HeadId AND h.GroupId = r.GroupId\r\n" +
            "           INNER JOIN CalcGroupAccAnalysis g\r\n" +
            "           WITH (NOLOCK)\r\n" +
            "           ON g.IdNumber = h.GroupId\r\n" +
            "           WHERE YEAR(TowardsDate) = {0}\r\n" +
            "             AND MONTH(TowardsDate) = {1}\r\n" +
            "             AND KindAccAnalysis = {2}\r\n" +
            "             AND g.Final = 1",
            MsSqlExpr.GetValues(0),
            MsSqlExpr.GetValues(1),
            MsSqlExpr.GetValues(2)
          );
        List<SqlParameter> sqlParams = new List<SqlParameter>();
        // Each call appends one AND clause or nothing. The kind and number give distinct parameter
        // prefixes (@h1, @h2, @r1, @r2), so names from the four calls never clash.
        AddCondition('h', '1', MsSqlExpr.GetValues(3), null, ref SqlStr, sqlParams);
        AddCondition('h', '2', MsSqlExpr.GetValues(4), null, ref SqlStr, sqlParams);
        AddCondition('r', '1', MsSqlExpr.GetValues(5), MsSqlExpr.GetValues(8), ref SqlStr, sqlParams);
        AddCondition('r', '2', MsSqlExpr.GetValues(6), MsSqlExpr.GetValues(7), ref SqlStr, sqlParams);

        MsSqlExpr.Result = ValueToDBFLT8(MsSqlExpr.Handle, SqlStr, MsSqlExpr.ExprWord, true, sqlParams.ToArray());
        // Here an empty match gives 0 rather than an error.
        if (MsSqlExpr.ExprWord.IsNull)
          MsSqlExpr.Result = 0;
      }
      else
      {
        // Only year, month and kind are type-checked in this state; the filter arguments are
        // validated when they are evaluated.
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(1));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(2));
      }
    }

    // FAN filters, after the coordinates of TCA: arguments 3 and 4 pick the group and the head
    // (CalcAccAnalysesHead h), arguments 5 and 6 the row and the column (CalcAccAnalysesRows r).
    // NULL or ALL leaves a coordinate free, a number picks one value and a list ([a, b]) any of
    // its values. A second number for the row (argument 8) or the column (argument 7) makes the
    // range from the first value to it.
    private static List<int> FAN_Values(char kind, object value)
    {
      // null or "ALL" returns null, which means no filter. The kind only selects the label used in
      // error messages.
      if (value == null || ConceptTools_UpX(value) == "ALL")
        return null;
      return IntegerValues(value, kind == 'h' ? "група/глава" : "ред/колона", "FAN");
    }

    private static void Check_FAN_Params(char kind, object value, object value2)
    {
      // Example: row 5 with end 8 passes. Row [5, 6] with end 8, a missing row with end 8, or an
      // end given as a list all throw. The h filters pass null as value2, so only their own values
      // are parsed.
      List<int> values = FAN_Values(kind, value);
      // A range end is one number and needs one start value.
      if (FAN_Values(kind, value2) != null && (values == null || values.Count != 1 || value2 is object[]))
        throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, ConceptTools_UpX(value2), "ред/колона", "FAN"));
    }

    private static void AddCondition(char kind, char n, object value, object value2, ref string sql, List<SqlParameter> sqlParams)
    {
      // A free coordinate adds nothing. The columns map as h1 to h.GroupId, h2 to h.IdNumber, r1
      // to r.RowId and r2 to r.ColumnId.
      List<int> values = FAN_Values(kind, value);
      if (values == null)
        return;
      string column = kind == 'h' ? (n == '1' ? "h.GroupId" : "h.IdNumber") : (n == '1' ? "r.RowId" : "r.ColumnId");
      string name = "@" + kind + n;
      List<int> values2 = FAN_Values(kind, value2);
      // A range uses only the first item of each list and relies on Check_FAN_Params having
      // rejected other shapes. Row 5 to 8 gives AND r.RowId BETWEEN @r1From AND @r1To with the
      // values 5 and 8, both ends inclusive.
      if (values2 != null)
      {
        sql += String.Format("\r\n             AND {0} BETWEEN {1}From AND {1}To", column, name);
        sqlParams.Add(new SqlParameter(name + "From", values[0]));
        sqlParams.Add(new SqlParameter(name + "To", values2[0]));
      }
      else
        sql += "\r\n             AND " + InCondition(column, name, values, sqlParams);
    }

    // Reads a filter argument as integers: a number or numeric text gives one value, a list
    // ([a, b]) or an ANEList result ("@#$5,8") its items. Anything else throws
    // S_InvalidParamValue with the given label.
    private static List<int> IntegerValues(object value, string label, string word)
    {
      // The ANEList form drops its prefix and splits on commas, skipping empty entries. So "@#$"
      // alone yields an empty list, which InCondition turns into a clause that matches nothing.
      object[] items;
      string text = value as string;
      if (value is object[])
        items = (object[])value;
      else if (text != null && text.StartsWith("@#$"))
        items = text.Substring(3).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
      else
        items = new object[] { value };
      List<int> values = new List<int>();
      foreach (object item in items)
      {
        // Each item is unquoted before the integer test. A null item is tested as the text NULL,
        // and the rejected text appears in the error.
        string s = item == null ? "NULL" : ConceptTools_StripQuotes(item.ToString());
        if (!ConceptTools_IsInteger(s))
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, s, label, word));
        values.Add(int.Parse(s));
      }
      return values;
    }

    // Gives "column IN (@name_0, @name_1, ...)" with one parameter per value. An empty list
    // matches no row.
    private static string InCondition(string column, string name, List<int> values, List<SqlParameter> sqlParams)
    {
      // Example: values 3 and 7 with name @r2 give r.ColumnId IN (@r2_0, @r2_1), bound to 3 and 7.
      if (values.Count == 0)
        return "1 = 0";
      string[] names = new string[values.Count];
      for (int i = 0; i < values.Count; i++)
      {
        names[i] = name + "_" + i;
        sqlParams.Add(new SqlParameter(names[i], values[i]));
      }
      return String.Format("{0} IN ({1})", column, String.Join(", ", names));
    }

    /// <summary>
    /// Reads one column of the final turnover register for an account (argument 0), year (1) and
    /// month (2), counting only rows without signs. Argument 3 picks the column, 1..10.
    /// </summary>
    public static void TurnoverRegisterValue(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        string wAccount = ConceptTools_UpX(MsSqlExpr.GetValues(0));
        wAccount = ConceptTools_StripQuotes(wAccount);

        int Column = (int)(MsSqlExpr.GetValues(3));
        if (Column < 1 || Column > 10)
          throw new Exception(
            String.Format(ParseConstants.S_InvalidParamValue, Column, "колона", MsSqlExpr.ExprWord.Name));

        // Column n maps to alias kn: 1 GND, 2 GNK, 3 GOD, 4 GOK, 5 PND, 6 PNK, 7 POD, 8 POK, 9
        // SLD, 10 SLK. For example, column 7 reads index 6, which is SUM(POD).
        string tmpStr = "SELECT SUM(GND) AS k1, SUM(GNK) AS k2, SUM(GOD) AS k3, SUM(GOK) AS k4,\r\n" +
                  "          SUM(PND) AS k5, SUM(PNK) AS k6, SUM(POD) AS k7, SUM(POK) AS k8,\r\n" +
                  "          SUM(SLD) AS k9, SUM(SLK) AS k10 FROM CalcTurnoverRegRows WITH (NOLOCK)\r\n" +
                  "          WHERE (Final=1)";
        tmpStr += " AND ForYear = @ForYear";
        tmpStr += " AND ForMonth = @ForMonth";
        tmpStr += " AND Account = @Account";
        tmpStr += " AND Signs IS NULL";

        SqlDataAdapter tbl = new SqlDataAdapter(tmpStr, MsSqlExpr.Handle);
        tbl.SelectCommand.Parameters.AddWithValue("@ForYear", MsSqlExpr.GetValues(1));
        tbl.SelectCommand.Parameters.AddWithValue("@ForMonth", MsSqlExpr.GetValues(2));
        tbl.SelectCommand.Parameters.AddWithValue("@Account", wAccount);
        DataSet ds = new DataSet();
        if (MsSqlExpr.Handle.State != ConnectionState.Open)
          MsSqlExpr.Handle.Open();
        tbl.Fill(ds, "ResultTable");
        DataTable ResultTable = ds.Tables[0];
        // An aggregate without GROUP BY always returns one row, so this branch runs. A NULL sum
        // gives 0, and a sum that is not a double is converted through its text.
        if (ResultTable.Rows.Count > 0)
        {
          object obj = ResultTable.Rows[0][Column - 1];
          if (obj is DBNull)
            MsSqlExpr.Result = 0;
          else
            if (obj is Double)
              MsSqlExpr.Result = (double)obj;
            else
              MsSqlExpr.Result = (double.Parse(obj.ToString()));
        }
      }
      else
      {
        // Year, month and column must be integers; the account argument is not type-checked.
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(1));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(2));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(3));
      }
    }

    /// <summary>
    /// Reads the GeneralLedger row for a year (argument 0), debit account (2) and credit account
    /// (3), and returns month values from it. The word PGLK returns the single month given in
    /// argument 1; any other word returns the running total from month 1 through that month.
    /// </summary>
    public static void LedgerMonthValue(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        string wordName = ConceptTools_UpStr(MsSqlExpr.ExprWord.Name.Trim());
        int _Year = (int)(MsSqlExpr.GetValues(0));
        int _Month = (int)(MsSqlExpr.GetValues(1));
        // Months run 1..13, matching the columns Value01 to Value13.
        if (_Month < 1 || _Month > 13)
          throw new Exception(
            String.Format(ParseConstants.S_InvalidParamValue, _Month, "месец", MsSqlExpr.ExprWord.Name));

        string tmpStr = "SELECT " +
                        " Value01, Value02, Value03, Value04, Value05, Value06, Value07, Value08, Value09, Value10, Value11, Value12, " +
                        " Value13 FROM GeneralLedger WITH (NOLOCK) WHERE ";

        tmpStr += String.Format("ForYear = {0}", _Year);
        List<SqlParameter> sqlParams = new List<SqlParameter>();
        String _Account = ConceptTools_StripQuotes(ConceptTools_UpX(
                  MsSqlExpr.GetValues(2)));

        // An empty or "NULL" account, or a null argument, matches a NULL account column. Otherwise
        // the upper-cased, unquoted account is bound as a parameter.
        if (_Account.Length < 1 || _Account == "NULL" || MsSqlExpr.GetValues(2) == null)
          tmpStr += " AND AccountDebit IS NULL";
        else
        {
          tmpStr += " AND AccountDebit = @AccountDebit";
          sqlParams.Add(new SqlParameter("@AccountDebit", _Account));
        }


        _Account = ConceptTools_StripQuotes(ConceptTools_UpX(MsSqlExpr.GetValues(3)));

        if (_Account.Length < 1 || _Account == "NULL" || MsSqlExpr.GetValues(3) == null)
          tmpStr += " AND AccountCredit IS NULL";
        else
        {
          tmpStr += " AND AccountCredit = @AccountCredit";
          sqlParams.Add(new SqlParameter("@AccountCredit", _Account));
        }

        SqlDataAdapter tbl = new SqlDataAdapter(tmpStr, MsSqlExpr.Handle);
        tbl.SelectCommand.Parameters.AddRange(sqlParams.ToArray());
        DataSet ds = new DataSet();
        if (MsSqlExpr.Handle.State != ConnectionState.Open)
          MsSqlExpr.Handle.Open();
        tbl.Fill(ds, "ResultTable");
        DataTable ResultTable = ds.Tables[0];
        // Only the first matching row is used, and no row gives 0.
        if (ResultTable.Rows.Count > 0)
        {
          double v;
          DataRow dr = ResultTable.Rows[0];
          // Example for month 3: PGLK reads Value03 alone, while any other word adds Value01,
          // Value02 and Value03. NULL cells count as 0 in both cases.
          if (wordName == "PGLK")
            if (dr[_Month - 1] is DBNull) v = 0.0;
            else if (dr[_Month - 1] is double) v = (double)dr[_Month - 1];
            else v = double.Parse(dr[_Month - 1].ToString());
          else
          {
            v = 0;
            for (int i = 0; i < _Month; i++)
            {
              object _dr = dr[i];
              double _v;
              if (_dr is DBNull) _v = 0.0;
              else
                if (_dr is double) _v = (double)_dr;
                else _v = double.Parse(_dr.ToString());
              v += _v;
            }
          }
          MsSqlExpr.Result = v;
        }
        else
          MsSqlExpr.Result = 0;
      }
      else
      {
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.evtInteger, MsSqlExpr.GetExprValueTypes(3));
      }

    }

  }
}
