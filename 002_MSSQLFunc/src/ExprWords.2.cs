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


    public static void AccountAnalysisValue(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psExecuting)
      {
        object Str = String.Empty;
        int ExprIndex = (int)(MsSqlExpr.GetValues(0));

        string IdAcc;
        string ReqdInOrderParser;
        string v = ConceptTools_UpX(MsSqlExpr.GetValues(1));
        if (v == "DT")
        {
          IdAcc = GetFormContext0("ACCOUNTDEBIT", Expr, true).ToString().Trim();
          Str = GetFormContext0("APD", Expr, false);
          if (IdAcc == String.Empty || IdAcc == "NULL")
          {
            MsSqlExpr.Result = null;
            return;
          }
          ReqdInOrderParser = GetInOrderForAcc(MsSqlExpr, IdAcc);
        }
        else
        {
          IdAcc = GetFormContext0("ACCOUNTCREDIT", Expr, true).ToString().Trim();
          Str = GetFormContext0("APC", Expr, false);
          if (IdAcc == String.Empty || IdAcc == "NULL")
          {
            MsSqlExpr.Result = null;
            return;
          }
          ReqdInOrderParser = GetInOrderForAcc(MsSqlExpr, IdAcc);
        }

        char Divider = ' ';
        List<String> _Values = new List<String>();
        __DecodeANPRxOutput(Str, ref Divider, ref _Values);

        if (ExprIndex > ReqdInOrderParser.Length)
          MsSqlExpr.Result = null;
        else
        {
          int apIndex = ConceptTools_Hexen2Int(ReqdInOrderParser[ExprIndex - 1]);
          if (apIndex < 1)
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
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtString, MsSqlExpr.GetExprValueTypes(1));
      }
    }

    public static void NonAnalyticAttribute(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psExecuting)
      {
        object Str = String.Empty;

        int ItemValueIndex = (int)(MsSqlExpr.GetValues(0));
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
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtString, MsSqlExpr.GetExprValueTypes(1));
      }
    }

    public static void ExchangeRateValue(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psExecuting)
      {
        int KindRate = (int)(MsSqlExpr.GetValues(3));

        StringBuilder tmpStr = new StringBuilder(
                   String.Format("SELECT CurrencyRate{0}, ForQuantity FROM RatesOfExchange WITH (NOLOCK) WHERE ", KindRate));
        List<SqlParameter> sqlParams = new List<SqlParameter>();
        String _BankCode = MsSqlExpr.GetValues(1).ToString().Trim();
        if ((ConceptTools_UpStr(_BankCode) == "NULL") || (_BankCode == string.Empty) || (_BankCode == "0"))
          tmpStr.Append(" BANK IS NULL");
        else
        {
          tmpStr.Append(" BANK = @Bank");
          sqlParams.Add(new SqlParameter("@Bank", _BankCode));
        }
        object kc = MsSqlExpr.GetValues(2);
        _BankCode = Convert.ToString(kc).Trim();
        if (ConceptTools_UpStr(_BankCode) == "NULL" || (_BankCode == string.Empty) || (_BankCode == "0"))
          tmpStr.Append(" AND KindCurrency IS NULL");
        else
        {
          tmpStr.Append(" AND KindCurrency = @KindCurrency");
          sqlParams.Add(new SqlParameter("@KindCurrency", _BankCode));
        }
        object d = MsSqlExpr.GetValues(0);
        _BankCode = (d == null ? null : ConceptTools_StripQuotes((string)d));
        if (_BankCode == null || ConceptTools_UpStr(_BankCode) == "NULL" || (_BankCode == string.Empty) || (_BankCode == "0"))
          tmpStr.Append(" AND RateDate IS NULL");
        else
        {
          tmpStr.Append(" AND RateDate = @RateDate");
          sqlParams.Add(new SqlParameter("@RateDate", _BankCode));
        }

        SqlDataAdapter tbl = new SqlDataAdapter(tmpStr.ToString(), MsSqlExpr.Handle);
        tbl.SelectCommand.Parameters.AddRange(sqlParams.ToArray());
        DataSet ds = new DataSet();
        if (MsSqlExpr.Handle.State != ConnectionState.Open)
          MsSqlExpr.Handle.Open();
        tbl.Fill(ds);

        DataTable kursTable = ds.Tables[0];
        if (kursTable.Rows.Count > 0)
        {
          DataRow dr = kursTable.Rows[0];
          double rate = dr[0] is DBNull ? 0 : (double)dr[0];
          int ingroup = dr[1] is DBNull ? 0 : (int)dr[1];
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
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtString, MsSqlExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(1));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(2));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(3));

        int KindRate = (int)(MsSqlExpr.GetValues(3));
        if (KindRate < 1 || KindRate > 5)
          throw new Exception(
            String.Format(ParseConstants.S_InvalidParamValue, KindRate, "KindCourse", MsSqlExpr.ExprWord.Name));
      }
    }

    public static void CurrencyQuantity(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psExecuting)
      {
        {
          int _BankCode = Convert.ToInt32(MsSqlExpr.GetValues(0));
          string tmpStr = String.Format("SELECT ForQuantity FROM Currencies WITH (NOLOCK) WHERE Code = {0}", _BankCode);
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
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(0));
    }

    public static void _ASSUM(TExpression Expr, TParserState ParserState)
    {
      if (ParserState == TParserState.psExecuting)
      {
        TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;

        int DocumentNumber = int.Parse((MsSqlExpr.Params.GetParamValue("DOCUMENTNUMBER")).ToString().Trim());
        string AssField = MsSqlExpr.GetValues(1).ToString().Trim();

        StringBuilder tmpStr = new
         StringBuilder(string.Format("SELECT SUM({0}) AS ResVal FROM AccDocumentsRows ",
           new SqlCommandBuilder().QuoteIdentifier(AssField)));
        tmpStr.Append(" WITH (NOLOCK) ");
        tmpStr.AppendFormat(" WHERE (IdNumber = {0}) ", DocumentNumber);

        String RowInSchemeValue = String.Empty;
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

    public static void AnalyticNotEmpty(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psDeclaring)
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(0));
      else
        MsSqlExpr.Result = 0;
    }

    public static void _GenericGroupM(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;

      string[,] _Params;
      _Params = new string[4, 2];
      _Params[0, 0] = "BAL";
      _Params[0, 1] = "Balance";
      _Params[1, 0] = "OPR";
      _Params[1, 1] = "StIncExp";
      _Params[2, 0] = "OPP";
      _Params[2, 1] = "RepMonStream";
      _Params[3, 0] = "OSK";
      _Params[3, 1] = "RepOwnCap";
      string[,] _Params1;
      _Params1 = new string[4, 2];
      _Params1[0, 0] = "BAL";
      _Params1[0, 1] = "CalcBalancesRows";
      _Params1[1, 0] = "OPR";
      _Params1[1, 1] = "CalcStIncExpRows";
      _Params1[2, 0] = "OPP";
      _Params1[2, 1] = "CalcRepMonStreamRows";
      _Params1[3, 0] = "OSK";
      _Params1[3, 1] = "CalcRepOwnCapRows";
      int j = 0;
      for (int i = 0; i < 4; i++)
        if (ConceptTools_UpStr(MsSqlExpr.ExprWord.Name).Trim() == _Params[i, 0])
          j = i;

      if (ParserState == TParserState.psExecuting)
      {
        int In01 = 0;
        if (j == 2 || j == 3)
        {
          In01 = (int)(MsSqlExpr.GetValues(4));
          switch (j)
          {
            case 2:
              if (In01 < 1 || In01 > 3)
                throw new Exception(
                  String.Format(ParseConstants.S_InvalidParamValue, In01, "колона", MsSqlExpr.ExprWord.Name));
              break;
            case 3:
              if (In01 < 1 || In01 > 9)
                throw new Exception(
                  String.Format(ParseConstants.S_InvalidParamValue, In01, "колона", MsSqlExpr.ExprWord.Name));
              break;
          }
        }
        string TableName = _Params1[j, 1];
        string SqlStr = "SELECT SUM(Amount";
        if (j == 2 || j == 3)
          SqlStr += (In01);
        SqlStr += String.Format(") AS ResVal FROM {0} WITH (NOLOCK) ", TableName);
        SqlStr += " WHERE Final = 1";
        SqlStr += String.Format(" AND Year{0} = {1}", _Params[j, 1], (MsSqlExpr.GetValues(0)));
        SqlStr += String.Format(" AND ForMonth = {0}", (MsSqlExpr.GetValues(1)));
        SqlStr += String.Format(" AND Kind{0} = {1}", _Params[j, 1], (MsSqlExpr.GetValues(2)));
        SqlStr += String.Format(" AND RowId = {0}", (MsSqlExpr.GetValues(3)));
        MsSqlExpr.Result = ValueToDBFLT8(MsSqlExpr.Handle, SqlStr, MsSqlExpr.ExprWord, false);
        if (MsSqlExpr.ExprWord.IsNull)
          throw new Exception(String.Format(ParseConstants.S_RecordNotFound, MsSqlExpr.ExprWord.Name));
      }
      else
      {
        int endPar;
        endPar = 3;
        if (j > 1)
          endPar = 4;
        for (int i = 0; (i <= endPar); i++)
          CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(i));
      }
    }

    public static void _GenericGroupM_FAN(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psExecuting)
      {
        Check_FAN_Params('h', MsSqlExpr.GetValues(3), null);
        Check_FAN_Params('h', MsSqlExpr.GetValues(4), null);
        Check_FAN_Params('r', MsSqlExpr.GetValues(5), MsSqlExpr.GetValues(8));
        Check_FAN_Params('r', MsSqlExpr.GetValues(6), MsSqlExpr.GetValues(7));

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
        AddCondition('h', '1', MsSqlExpr.GetValues(3), null, ref SqlStr);
        AddCondition('h', '2', MsSqlExpr.GetValues(4), null, ref SqlStr);
        AddCondition('r', '1', MsSqlExpr.GetValues(5), MsSqlExpr.GetValues(8), ref SqlStr);
        AddCondition('r', '2', MsSqlExpr.GetValues(6), MsSqlExpr.GetValues(7), ref SqlStr);

        MsSqlExpr.Result = ValueToDBFLT8(MsSqlExpr.Handle, SqlStr, MsSqlExpr.ExprWord, true);
        if (MsSqlExpr.ExprWord.IsNull)
          MsSqlExpr.Result = 0;
      }
      else
      {
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(1));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(2));
      }
    }

    public static void TurnoverRegisterValue(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psExecuting)
      {
        string wAccount = ConceptTools_UpX(MsSqlExpr.GetValues(0));
        wAccount = ConceptTools_StripQuotes(wAccount);

        int In01 = (int)(MsSqlExpr.GetValues(3));
        if (In01 < 1 || In01 > 10)
          throw new Exception(
            String.Format(ParseConstants.S_InvalidParamValue, In01, "колона", MsSqlExpr.ExprWord.Name));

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
        if (ResultTable.Rows.Count > 0)
        {
          object obj = ResultTable.Rows[0][In01 - 1];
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
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(1));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(2));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(3));
      }
    }

    public static void LedgerMonthValue(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MsSqlExpr = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psExecuting)
      {
        string wordName = ConceptTools_UpStr(MsSqlExpr.ExprWord.Name.Trim());
        int _Year = (int)(MsSqlExpr.GetValues(0));
        int _Month = (int)(MsSqlExpr.GetValues(1));
        if (_Month < 1 || _Month > ORCount)
          throw new Exception(
            String.Format(ParseConstants.S_InvalidParamValue, _Month, "месец", MsSqlExpr.ExprWord.Name));

        string tmpStr = "SELECT " +
                        " Value01, Value02, Value03, Value04, Value05, Value06, Value07, Value08, Value09, Value10, Value11, Value12, " +
                        " Value13 FROM GeneralLedger WITH (NOLOCK) WHERE ";

        tmpStr += String.Format("ForYear = {0}", _Year);
        List<SqlParameter> sqlParams = new List<SqlParameter>();
        String _AccDebit = ConceptTools_StripQuotes(ConceptTools_UpX(
                  MsSqlExpr.GetValues(2)));

        if (_AccDebit.Length < 1 || _AccDebit == "NULL" || MsSqlExpr.GetValues(2) == null)
          tmpStr += " AND AccountDebit IS NULL";
        else
        {
          tmpStr += " AND AccountDebit = @AccountDebit";
          sqlParams.Add(new SqlParameter("@AccountDebit", _AccDebit));
        }


        _AccDebit = ConceptTools_StripQuotes(ConceptTools_UpX(MsSqlExpr.GetValues(3)));

        if (_AccDebit.Length < 1 || _AccDebit == "NULL" || MsSqlExpr.GetValues(3) == null)
          tmpStr += " AND AccountCredit IS NULL";
        else
        {
          tmpStr += " AND AccountCredit = @AccountCredit";
          sqlParams.Add(new SqlParameter("@AccountCredit", _AccDebit));
        }

        SqlDataAdapter tbl = new SqlDataAdapter(tmpStr, MsSqlExpr.Handle);
        tbl.SelectCommand.Parameters.AddRange(sqlParams.ToArray());
        DataSet ds = new DataSet();
        if (MsSqlExpr.Handle.State != ConnectionState.Open)
          MsSqlExpr.Handle.Open();
        tbl.Fill(ds, "ResultTable");
        DataTable ResultTable = ds.Tables[0];
        if (ResultTable.Rows.Count > 0)
        {
          double v;
          DataRow dr = ResultTable.Rows[0];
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
          MsSqlExpr.Result = (int)0;
      }
      else
      {
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(MsSqlExpr.ExprWord, TExprValueType.vtInteger, MsSqlExpr.GetExprValueTypes(3));
      }

    }

  }
}
