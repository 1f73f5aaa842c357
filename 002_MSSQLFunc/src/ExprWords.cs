using System;
using System.Collections.Generic;
using System.Text;
using DBNativeParser;
using System.Data;
using System.Data.SqlClient;

namespace MSSQLFunc
{
  public partial class ExprWords
  {
    private const int RSTUCount = 127;
    private const int ORCount = 13;

    public static readonly Dictionary<string, TExprWord> ExprWordList;

    private static readonly string[,] LookupTable;

    private static readonly string[,] OfferRowTable;

    private static readonly string[] FieldNames;

    #region Процедури

    // Обработка на А-аналитика:
    public static void _ANPRD(TExpression Expr, TParserState ParserState)
    {
      // Формат: Пример: P4=ANPRD({AДИРАНЕПРАВО})
      if (ParserState != TParserState.psCalculate) return;

      TDBNativeExpression Expression = (TDBNativeExpression)Expr;

      // Проверяваме дали кода на пълния А-аналитика е образуван с кода на директивата
      // и името на признака
      CheckParams(Expression, 'А');
      Expression.Result = BuildPipeKey('D', Expression);
    }

    public static void _ANPRC(TExpression Expr, TParserState ParserState)
    {
      // Формат: Пример: P4=ANPRC({ACИН_ТРУД})
      if (ParserState != TParserState.psCalculate) return;

      TDBNativeExpression Expression = (TDBNativeExpression)Expr;

      // Проверяваме дали кода на пълния А-аналитика е образуван с кода на директивата
      // и името на признака
      CheckParams(Expression, 'А');
      Expression.Result = BuildPipeKey('C', Expression);
    }

    public static void EvaluateFormContext(TExpression Expr, TParserState ParserState)
    {
      // Процедура за определяне на стойност, като се използват контекстите на екранната форма
      if (ParserState != TParserState.psCalculate) return;

      TDBNativeExpression Expression = (TDBNativeExpression)Expr;
      // true is passed through to GetFormContext2 unchanged.
      Expression.Result = GetFormContext2(Expr, true);
    }

    public static void _ANEList(TExpression Expr, TParserState ParserState)
    {
      // Процедура за определяне списък от кодове на всички елементи за дадена номенклатура
      // Формат: P1=ANEList(<ARG1>, <NULL|ARG2>)
      // ARG1 = цяло число - номер на атрибута
      // ARG2 = NULL или цяло число - аналитичен номер на елемента
      TDBNativeExpression Expression = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        // Проверка на 1-вия параметър: Цяло число от 1 до 10
        int Num = (int)Expression.GetValues(0);
        // Num is formatted into the column name, so it is range-checked first; only
        // ElFrNomNumber1..10 can be produced.
        if (Num < 1 || Num > 10) throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, Num, "ARG1", Expression.ExprWord.Name));

        // The result always starts with "@#$". With rows 5 and 8 it is "@#$5,8". With no rows it
        // is just "@#$"; the last character is then '$', so nothing is trimmed.
        StringBuilder Sb = new StringBuilder("@#$");
        String SQL = "SELECT IdNumber FROM ANomElements WITH (NOLOCK) ";
        // NULL needs "IS NULL", because "= NULL" matches no row in SQL.
        bool HasValue = !IsSpecSymbol(Expression, 1, "NULL");
        if (HasValue)
          SQL += String.Format("WHERE ElFrNomNumber{0} = @Value", Num);
        else
          SQL += String.Format("WHERE ElFrNomNumber{0} IS NULL", Num);

        SqlDataAdapter SDA = new SqlDataAdapter(SQL, Expression.Handle);
        if (HasValue)
          SDA.SelectCommand.Parameters.AddWithValue("@Value", (object)Expression.GetValues(1) ?? DBNull.Value);
        DataSet DS = new DataSet();
        // The connection is opened on demand and left open for the expression's handle.
        if (Expression.Handle.State != ConnectionState.Open) Expression.Handle.Open();
        SDA.Fill(DS, "ResultTable");
        DataTable DT = DS.Tables[0];
        foreach (DataRow DR in DT.Rows)
          Sb.AppendFormat("{0},", DR[0]);
        // This drops the comma after the last code.
        if (Sb[Sb.Length - 1] == ',') Sb.Remove(Sb.Length - 1, 1);
        Expression.Result = Sb.ToString();
      }
      else
      {
        // At parse time only argument types are checked, and the second is skipped when it is the
        // NULL symbol.
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(0));
        if (!IsSpecSymbol(Expression, 1, "NULL"))
          CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(1)); // Може да бъде и NULL
      }
    }

    public static void _ANEListNom(TExpression Expr, TParserState ParserState)
    {
      // Процедура за определяне списък от кодове на всички елементи за дадена номенклатура
      // Формат: P1=ANEListNom(<ARG1>, <ARG2>, <ARG3>)
      // ARG1 = цяло число - номер на атрибута
      // ARG2 = NULL или цяло число - аналитичен номер на елемента
      // ARG3 = аналитичен номер на идентиф. номенклатура
      TDBNativeExpression Expression = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        // Проверка на 1-вия параметър: Цяло число от 1 до 10
        int Num = (int)Expression.GetValues(0);
        if (Num < 1 || Num > 10) throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, Num, "ARG1", Expression.ExprWord.Name));

        StringBuilder Sb = new StringBuilder("@#$");
        String SQL = "SELECT IdNumber FROM ANomElements WITH (NOLOCK) ";
        bool HasValue = !IsSpecSymbol(Expression, 1, "NULL");
        if (HasValue)
          SQL += String.Format("WHERE ElFrNomNumber{0} = @Value", Num);
        else
          SQL += String.Format("WHERE ElFrNomNumber{0} IS NULL", Num);
        // This is the same as ANEList, with the additional restriction to one analytic
        // nomenclature.
        SQL += " AND AnalNomenclature = @Nom";

        SqlDataAdapter SDA = new SqlDataAdapter(SQL, Expression.Handle);
        if (HasValue)
          SDA.SelectCommand.Parameters.AddWithValue("@Value", (object)Expression.GetValues(1) ?? DBNull.Value);
        SDA.SelectCommand.Parameters.AddWithValue("@Nom", (object)Expression.GetValues(2) ?? DBNull.Value);
        DataSet DS = new DataSet();
        if (Expression.Handle.State != ConnectionState.Open) Expression.Handle.Open();
        SDA.Fill(DS, "ResultTable");
        DataTable DT = DS.Tables[0];
        foreach (DataRow DR in DT.Rows)
          Sb.AppendFormat("{0},", DR[0]);
        if (Sb[Sb.Length - 1] == ',') Sb.Remove(Sb.Length - 1, 1);
        Expression.Result = Sb.ToString();
      }
      else
      {
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(0));
        // Може да бъде и NULL
        if (!IsSpecSymbol(Expression, 1, "NULL"))
          CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(1));
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(2));
      }
    }

    public static void _ANEField(TExpression Expr, TParserState ParserState)
    {
      // Процедура за определяне стойност на поле на елемент от дадена номенклатура
      // Формат: P1=ANEField(<ARG1>, <ARG2>, <ARG3>)
      // ARG1 = аналитична номенклатура
      // ARG2 = елемент
      // ARG3 = номер на полето (1 или 2)
      TDBNativeExpression Expression = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        int AnNomNom = (int)(Expression.GetValues(0));
        int ElementIdNum = (int)(Expression.GetValues(1));
        int Num = (int)(Expression.GetValues(2));
        // Проверка на 3-я параметър: Цяло число от 1 до 2
        if (Num < 1 || Num > 2) throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, Num, "ARG3", Expression.ExprWord.Name));

        // The three values are cast to int before they are formatted into the SQL. Num is limited
        // to Field1 or Field2.
        String SQL = String.Format("SELECT Field{0} AS S1 FROM ANomElements WITH (NOLOCK) WHERE AnalNomenclature = {1} AND Element = {2}", Num, AnNomNom, ElementIdNum);
        SqlDataAdapter SDA = new SqlDataAdapter(SQL, Expression.Handle);
        DataSet DS = new DataSet();
        if (Expression.Handle.State != ConnectionState.Open) Expression.Handle.Open();
        SDA.Fill(DS, "ResultTable");
        DataTable DT = DS.Tables[0];
        double Value;
        // A missing element or a NULL field yields 0.0. A non-NULL value must be stored as a
        // double, or the cast throws.
        if (DT.Rows.Count == 0)
          Value = 0.0;
        else
        {
          DataRow DR = DT.Rows[0];
          if (DR[0] is DBNull) Value = 0.0;
          else
            Value = (double)DR[0];
        }
        Expression.Result = Value;
      }
      else
      {
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(1));
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(2));
      }
    }

    public static void _ACCMONTH(TExpression Expr, TParserState ParserState)
    {
      // Процедура за определяне код на текущ месец на работa
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression Expression = (TDBNativeExpression)Expr;
        Expression.Result = GetAccMonth(Expression);
      }
    }

    public static void _ACCYEAR(TExpression Expr, TParserState ParserState)
    {
      // Процедура за определяне на текущата година на работa
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression Expression = (TDBNativeExpression)Expr;
        Expression.Result = GetCurYear(Expression);
      }
    }

    public static void AccountingFirstDate(TExpression Expr, TParserState ParserState)
    {
      // Процедура възвръща първия ден на текущия месец за работа
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression Expression = (TDBNativeExpression)Expr;
        int CurYear = GetCurYear(Expression);
        int CurAccMonth = GetAccMonth(Expression);
        // The first date is derived from the current accounting month and year, both read on each
        // call.
        Expression.Result = __FirstDate(CurAccMonth, CurYear);
      }
    }

    public static void _ACCLASTDATE(TExpression Expr, TParserState ParserState)
    {
      // Процедура възвръща последния ден на текущия месец за работа
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression Expression = (TDBNativeExpression)Expr;
        int CurYear = GetCurYear(Expression);
        int CurAccMonth = GetAccMonth(Expression);
        // The last date uses the same month and year source as AccountingFirstDate.
        Expression.Result = __LastDate(CurAccMonth, CurYear);
      }
    }

    public static void _AllWONull(TExpression Expr, TParserState ParserState)
    {
      // Процедура за определяне код на всички елементи за дадена номенклатура, без да има присвоен елемент
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression Expression = (TDBNativeExpression)Expr;
        Expression.Result = "!";
      }
    }

    public static void _AllWithNull(TExpression Expr, TParserState ParserState)
    {
      // Процедура за определяне код на всички елементи за дадена номенклатура, включително без присвоен елемент
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression Expression = (TDBNativeExpression)Expr;

        // "&" is the marker for all elements including unassigned ones, as opposed to "!" above.
        Expression.Result = "&";
      }
    }

    public static void _GroupANC(TExpression Expr, TParserState ParserState)
    {
      // Процедура за групово изчисляване на обороти и салда
      // Формат: P=GroupANC{ 'MGOD1' | MGOK1 | MPOD1 | MPOK1 | MSLS1 | MSLD1 | MSLK1 | MSND1 | MSNK1   |
      //                      MGOD2 | MGOK2 | MPOD2 | MPOK2 | MSLS2 | MSLD2 | MSLK2 | MSND2 | MSNK2   |
      //                      MGOD | MGOK | MPOD | MPOK | MSLS | MSLD | MSLK | MSND | MSNK   |
      //                      MT 'аналитична номенклатура1'(израз)[,'аналитична номенклатура n(израз)] }"
      // Номенклатурата е по редга всяка на своето място: Br1,...Br11
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression Expression = (TDBNativeExpression)Expr;
        // The parser is copied onto the expression before DescribeMT and ReallocateEvaluation use
        // it.
        Expression.Parser = (TDBExprParser)Expr.Parser;
        int I, J;

        String s = ConceptTools_UpStr(Expression.ExprWord.Name.Trim());
        int FirstValue = (int)(Expression.GetValues(0));
        // When the first value is zero, turnover names return 0 outright and balance names are
        // re-dispatched through the map below. Any other name leaves Result untouched.
        if (FirstValue == 0)
        {
          if (s == "MGOD" || s == "MGOK" ||
            s == "MPOD" || s == "MPOK" ||
            s == "MGOD1" || s == "MGOK1" ||
            s == "MPOD1" || s == "MPOK1" ||
            s == "MGOD2" || s == "MGOK2" ||
            s == "MPOD2" || s == "MPOK2") Expression.Result = 0;
          else
            if (s == "MSLS" || s == "MSLD" || s == "MSLK" ||
            s == "MSND" || s == "MSNK" ||
            s == "MSLS1" || s == "MSLD1" || s == "MSLK1" ||
            s == "MSND1" || s == "MSNK1" ||
            s == "MSLS2" || s == "MSLD2" || s == "MSLK2" ||
            s == "MSND2" || s == "MSNK2")
            {
              Expression.Result = 0;
              // Parameter 0 is not passed on; indices 1..Count-1 are. For Count = 4, AllPars = {1,
              // 2, 3}.
              byte[] AllPars = new byte[Expression.Count - 1];
              for (I = 1; I < Expression.Count; I++)
                AllPars[I - 1] = (byte)I;
              // The name is looked up in a comma-delimited "name=target" map, and the text between
              // "=" and the next comma becomes the expression to evaluate. For s = "MSLS", I = 0
              // and J = 9 (the comma after "GNS"). The substring then starts at 0 + 4 + 2 = 6 with
              // length 9 - 0 - 4 - 2 = 3, which gives "GNS". The leading and trailing commas make
              // every entry match as ",NAME=", so "MSLS" never matches inside "MSLS1".
              I = ",MSLS=GNS,MSLD=GND,MSLK=GNK,MSND=GNND,MSNK=GNNK,MSLS1=GNS1,MSLD1=GND1,MSLK1=GNK1,MSND1=GNND1,MSNK1=GNNK1,MSLS2=GNS2,MSLD2=GND2,MSLK2=GNK2,MSND2=GNND2,MSNK2=GNNK2,".IndexOf(String.Format(",{0}=", s));
              J = ",MSLS=GNS,MSLD=GND,MSLK=GNK,MSND=GNND,MSNK=GNNK,MSLS1=GNS1,MSLD1=GND1,MSLK1=GNK1,MSND1=GNND1,MSNK1=GNNK1,MSLS2=GNS2,MSLD2=GND2,MSLK2=GNK2,MSND2=GNND2,MSNK2=GNNK2,".IndexOf(',', I + 1);
              String RealExpr = ",MSLS=GNS,MSLD=GND,MSLK=GNK,MSND=GNND,MSNK=GNNK,MSLS1=GNS1,MSLD1=GND1,MSLK1=GNK1,MSND1=GNND1,MSNK1=GNNK1,MSLS2=GNS2,MSLD2=GND2,MSLK2=GNK2,MSND2=GNND2,MSNK2=GNNK2,".Substring(I + s.Length + 2, J - I - s.Length - 2);
              // If the target is found, the balance is re-evaluated under the mapped name with the
              // same parameters. Otherwise the result stays 0.
              if (!String.IsNullOrEmpty(RealExpr)) Expression.Result = ReallocateEvaluation(RealExpr, Expression, AllPars, new TEvaluateProc(_GroupANC));
            }
        }
        else
        {
          MT_Description D;
          DescribeMT(Expression, out D);
          // SET DATEFORMAT goes in the same batch, so it applies only to this query's date
          // literals.
          StringBuilder Sb = new StringBuilder("SET DATEFORMAT dmy \r\n SELECT ");
          String A_MT = D.MT.Substring(0, 2);
          String A_MT3 = D.MT.Substring(0, 3);
          // Names of only three characters fall back to the three-letter prefix, so Substring(0,
          // 4) never runs past the end. At least three characters are still required by the line
          // above.
          String A_MT4 = D.MT.Length >= 4 ? D.MT.Substring(0, 4) : A_MT3;
          String SUM = String.Empty;
          String sTemp = String.Empty;
          // These checks run in sequence and a later match overwrites SUM, so the order decides
          // the formula. "MSLS" fails the two-letter tests and is caught by "MSL". If no prefix
          // matches, SUM stays empty and the SELECT is malformed.
          if (A_MT == "GN" || A_MT == "PN") SUM = String.Format("SUM(asm.PND{0} - asm.PNK{0})", D.MT_C);
          if (A_MT == "SN" || A_MT == "SL" || A_MT3 == "MSN" || A_MT3 == "MSL") SUM = String.Format("SUM(asm.PND{0} - asm.PNK{0} + asm.MPOD{0} - asm.MPOK{0})", D.MT_C);
          if (A_MT3 == "GOD" || A_MT4 == "MGOD" || A_MT3 == "POD" || A_MT4 == "MPOD") SUM = String.Format("SUM(asm.MPOD{0})", D.MT_C);
          if (A_MT3 == "GOK" || A_MT4 == "MGOK" || A_MT3 == "POK" || A_MT4 == "MPOK") SUM = String.Format("SUM(asm.MPOK{0})", D.MT_C);
          Sb.AppendFormat("{0} AS S1", SUM);
          // Номенклатура
          if (D.NCGroupByCount > 0)
          {
            for (I = 0; I < 15; I++)
              if (D.NCGroupBy[I].Length > 0)
              {
                // "_X_." is a placeholder in the descriptor fragments; it becomes the
                // AccountingState alias as1 so the columns bind to the joined table.
                sTemp = D.NCGroupBy[I].Replace("_X_.", "as1.");
                Sb.AppendFormat(", {0}", sTemp);
              }
          }
          Sb.Append(" FROM AccountingStateMonth asm WITH (NOLOCK) \r\n                       LEFT OUTER JOIN AccountingState as1 WITH (NOLOCK) \r\n                         ON asm.IdNumber=as1.IdNumber ");
          // JOIN Clause
          for (I = 0; I < 7; I++)
            if (D.JoinClause[I].Length > 0)
            {
              sTemp = D.JoinClause[I].Replace("_X_.", "as1.");
              Sb.AppendFormat(" {0}", sTemp);
            }
          Sb.Append(" WHERE as1.Account = @Account");
          // A specified month reads only that month. Otherwise all months from 1 through AccMonth
          // are summed, which makes the figure cumulative.
          if (D.ForSpecifiedMonth)
            Sb.AppendFormat(" AND asm.AccMonth = {0}", D.AccMonth);
          else
            Sb.AppendFormat(" AND asm.AccMonth >= 1 AND asm.AccMonth <= {0}", D.AccMonth);
          // Филтриране
          for (I = 0; I < 15; I++)
            if (D.FilteringByPrs[I] && D.FilterX[I].Length > 0)
            {
              sTemp = D.FilterX[I].Replace("_X_.", "as1.");
              Sb.AppendFormat(" AND {0} ", sTemp);
            }
          // Номенклатура
          if (D.NCGroupByCount > 0)
          {
            Sb.Append(" GROUP BY ");
            for (I = 0; I < 15; I++)
              if (D.NCGroupBy[I].Length > 0)
              {
                sTemp = D.NCGroupBy[I].Replace("_X_.", "as1.");
                Sb.AppendFormat(" {0}, ", sTemp);
              }
            // This removes the trailing ", " left by the last GROUP BY column.
            Sb.Remove(Sb.Length - 2, 2);
            // HAVING keeps only groups on one side. Names with ND keep debit groups (sum > 0), all
            // others keep credit groups (sum < 0). Groups that net to zero are always dropped.
            Sb.AppendFormat(" HAVING {0}", SUM);
            if (D.MT == "GNND" || D.MT == "PNND" || D.MT == "GNND1" || D.MT == "PNND1"
              || D.MT == "GNND2" || D.MT == "PNND2"
              || D.MT == "SND" || D.MT == "SND1" || D.MT == "SND2"
              || D.MT == "MSND" || D.MT == "MSND1" || D.MT == "MSND2") Sb.Append(">0");
            else
              Sb.Append("<0");
          }

          SqlDataAdapter SDA = new SqlDataAdapter(Sb.ToString(), Expression.Handle);
          SDA.SelectCommand.Parameters.AddWithValue("@Account", D.Account);
          SDA.SelectCommand.Parameters.AddRange(D.Parameters.ToArray());
          DataSet DS = new DataSet();
          // Only a Closed connection is opened here, unlike the != Open checks elsewhere.
          if (Expression.Handle.State == ConnectionState.Closed) Expression.Handle.Open();
          SDA.Fill(DS, "ResultTable");
          DataTable DT = DS.Tables[0];
          double TotalSum = 0.0;
          object ob;
          // With IsNC set, the one-sided group sums are added together. Without it, only the first
          // row counts. NULL sums add nothing, and non-double values go through double.Parse with
          // the current culture.
          if (D.IsNC)
          {
            foreach (DataRow DR in DT.Rows)
            {
              ob = DR[0];
              if (ob is DBNull)
              { }
              else
                if (ob is double)
                  TotalSum += (double)ob;
                else
                  TotalSum += double.Parse(ob.ToString());
            }
          }
          else
            if (DT.Rows.Count > 0)
            {
              ob = DT.Rows[0][0];
              if (ob is DBNull)
              { }
              else
                if (ob is double)
                  TotalSum = (double)ob;
                else
                  TotalSum = double.Parse(ob.ToString());
            }
          // && binds tighter than ||, so AccountKind 1 takes the sum whatever its sign, while kind
          // 3 needs the matching sign. For example, kind 3 with TotalSum = -150 gives 0 in case 1,
          // 150 in case 2 and 150 in case 3. Any other KindResult leaves Result unset.
          switch (D.KindResult)
          {
            case 0: Expression.Result = TotalSum; break;
            case 1:
              if (D.AccountKind == 1 || D.AccountKind == 3 && TotalSum > 0) Expression.Result = TotalSum;
              else Expression.Result = 0;
              break;
            case 2:
              if (D.AccountKind == 2 || D.AccountKind == 3 && TotalSum < 0) Expression.Result = -TotalSum;
              else Expression.Result = 0;
              break;
            case 3:
              if (D.AccountKind == 1 || D.AccountKind == 3 && TotalSum > 0) Expression.Result = TotalSum;
              else Expression.Result = -TotalSum;
              break;
          }
        }
      }
    }

    // Describes a turnover or balance word of _GroupANC (groups 201, 202) for the query built
    // there. The G, P and S words take the account and then one argument per analytic position,
    // in the order of AnNomEl1..7 of AccountingState; the M words take the month before the
    // account. Fragments use "_X_." for the AccountingState alias and keep their values in
    // Parameters.
    private struct MT_Description
    {
      public string MT;                       // word name, upper case
      public string MT_C;                     // column suffix: "", "1" or "2"
      public string Account;
      public int AccountKind;                 // Accounts.Kind: 1 debit, 2 credit, 3 either side
      public int AccMonth;
      public bool ForSpecifiedMonth;          // false sums months 1 through AccMonth
      public int KindResult;                  // 0 as summed, 1 debit, 2 credit, 3 the account's side
      public bool IsNC;                       // ND/NK words: one-sided balances of the analytic rows
      public int NCGroupByCount;
      public string[] NCGroupBy;              // 15 slots
      public string[] JoinClause;             // 7 slots
      public bool[] FilteringByPrs;           // 15 slots
      public string[] FilterX;                // 15 slots
      public List<SqlParameter> Parameters;
    }

    private static void DescribeMT(TDBNativeExpression Expr, out MT_Description D)
    {
      D = new MT_Description();
      D.MT = ConceptTools_UpStr(Expr.ExprWord.Name.Trim());
      char last = D.MT[D.MT.Length - 1];
      D.MT_C = (last == '1' || last == '2') ? last.ToString() : String.Empty;
      int first = D.MT[0] == 'M' ? 1 : 0;
      // The name without M and suffix: GNS, GND, GNK, GNND, GNNK, GOD, GOK, the same with P, and
      // SLS, SLD, SLK, SND, SNK.
      string core = D.MT.Substring(first, D.MT.Length - first - D.MT_C.Length);
      // AccountingState has seven analytic columns.
      int count = Expr.Count - first - 1;
      if (count > 7)
        throw new Exception(String.Format(ParseConstants.S_TooManyArgs, Expr.ExprWord.Name));
      D.Account = ConceptTools_StripQuotes(ConceptTools_UpX(Expr.GetValues(first)));
      D.AccountKind = GetKindForAcc(Expr, D.Account);
      // GN* read the opening of the year (month 1) and GO* sum months 1 through the month; the
      // others read that month alone.
      D.AccMonth = core.StartsWith("GN") ? 1 : (first == 1 ? (int)(Expr.GetValues(0)) : GetAccMonth(Expr));
      D.ForSpecifiedMonth = !core.StartsWith("GO");
      // Turnovers are taken as summed. Balances go by their last letter: D debit, K credit, S the
      // side of the account.
      D.KindResult = (core.StartsWith("GO") || core.StartsWith("PO")) ? 0 : " DKS".IndexOf(core[core.Length - 1]);
      D.IsNC = core == "SND" || core == "SNK" || core.EndsWith("NND") || core.EndsWith("NNK");
      D.NCGroupBy = new string[15];
      D.JoinClause = new string[7];
      D.FilteringByPrs = new bool[15];
      D.FilterX = new string[15];
      D.Parameters = new List<SqlParameter>();
      for (int I = 0; I < 15; I++)
      {
        // The ND/NK words group by the seven analytic columns, so every analytic row counts with
        // its own balance.
        D.NCGroupBy[I] = (D.IsNC && I < 7) ? String.Format("_X_.AnNomEl{0}", I + 1) : String.Empty;
        D.FilterX[I] = String.Empty;
      }
      D.NCGroupByCount = D.IsNC ? 7 : 0;
      // The filters need no joins.
      for (int I = 0; I < 7; I++)
        D.JoinClause[I] = String.Empty;
      // An analytic argument of NULL means no element; ALL and AV any element, AVWN any assigned
      // element; a number, a list or an ANEList result those elements.
      for (int I = 0; I < count; I++)
      {
        object value = Expr.GetValues(first + 1 + I);
        string column = String.Format("_X_.AnNomEl{0}", I + 1);
        string text = value is string ? ConceptTools_UpStr((string)value) : null;
        if (text == "ALL" || text == "&")
          continue;
        if (value == null)
          D.FilterX[I] = column + " IS NULL";
        else if (text == "!")
          D.FilterX[I] = column + " IS NOT NULL";
        else
          D.FilterX[I] = InCondition(column, "@AnNomEl" + (I + 1),
            IntegerValues(value, String.Format("ARG{0}", first + 2 + I), Expr.ExprWord.Name), D.Parameters);
        D.FilteringByPrs[I] = true;
      }
    }

    public static void _GroupA1(TExpression Expr, TParserState ParserState)
    {
      // Процедура за групово изчисляване на обороти и салда
      // Формат: P=GroupA1{ 'GNSFN|GNS1FN|GNS2FN|GODFN|GOKFN|GOD1FN|GOK1FN|GOD2FN|GOK2FN|SLSFN|SLS1FN|SLS2FN'(номер на атрибут[1..10], аналитичен номер на елемент) }"
      // Номенклатурата е по редга всяка на своето място: Br1,...Br11
      TDBNativeExpression Expression = (TDBNativeExpression)Expr;
      String s = ConceptTools_UpStr(Expression.ExprWord.Name.Trim());
      if (ParserState == TParserState.psCalculate)
      {
        // Проверка на 1-вия параметър: Цяло число от 1 до 10
        int Num = (int)(Expression.GetValues(0));
        int Idnt = (int)(Expression.GetValues(1));
        if (Num < 1 || Num > 10) throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, Num, "ARG1", Expression.ExprWord.Name));
        int CurAccMonth = GetAccMonth(Expression);

        StringBuilder Sb = new StringBuilder(
          "SELECT SUM(asm.PND-asm.PNK) AS aSUM,\r\n" +
              "              SUM(asm.PND-asm.PNK+asm.MPOD-asm.MPOK) AS bSUM,\r\n" +
              "              SUM(asm.PND1-asm.PNK1) AS aSUM1,\r\n" +
              "              SUM(asm.PND1-asm.PNK1+asm.MPOD1-asm.MPOK1) AS bSUM1,\r\n" +
              "              SUM(asm.PND2-asm.PNK2) AS aSUM2,\r\n" +
              "              SUM(asm.PND2-asm.PNK2+asm.MPOD2-asm.MPOK2) AS bSUM2,\r\n" +
              "              SUM(asm.MPOD) AS sGOD,\r\n" +
              "              SUM(asm.MPOK) AS sGOK,\r\n" +
              "              SUM(asm.MPOD1) AS sGOD1,\r\n" +
              "              SUM(asm.MPOK1) AS sGOK1,\r\n" +
              "              SUM(asm.MPOD2) AS sGOD2,\r\n" +
              "              SUM(asm.MPOK2) AS sGOK2\r\n" +
              "            FROM AccountingStateMonth asm WITH (NOLOCK)\r\n" +
              "            LEFT OUTER JOIN AccountingState as1 WITH (NOLOCK)\r\n" +
              "              ON asm.IdNumber = as1.IdNumber");
        // All seven AnNomEl columns must belong to an element whose attribute Num equals Idnt. A
        // row with NULL in any of them fails IN and is excluded.
        Sb.AppendFormat(" WHERE as1.AnNomEl1 IN (SELECT IdNumber FROM ANomElements WITH (NOLOCK) WHERE ElFrNomNumber{0} = {1}) ", Num, Idnt);
        for (int I = 2; I <= 7; I++)
          Sb.AppendFormat(" AND as1.AnNomEl{0} IN (SELECT IdNumber FROM ANomElements WITH (NOLOCK) WHERE ElFrNomNumber{1} = {2}) ", I, Num, Idnt);
        // This needs a name of at least three characters. GNS reads month 1 only, GOD/GOK
        // accumulate months 1 through the current month, and everything else reads the current
        // month alone.
        String s0 = s.Substring(0, 3);
        if (s0 == "GNS") Sb.Append("  AND (asm.AccMonth=1)");
        else
          if (s0 == "GOD" || s0 == "GOK")
            Sb.AppendFormat("  AND (asm.AccMonth >= 1) AND (asm.AccMonth <= {0})", CurAccMonth);
          else
            Sb.AppendFormat("  AND (asm.AccMonth = {0})", CurAccMonth);
        SqlDataAdapter SDA = new SqlDataAdapter(Sb.ToString(), Expression.Handle);
        DataSet DS = new DataSet();
        if (Expression.Handle.State != ConnectionState.Open) Expression.Handle.Open();
        SDA.Fill(DS, "ResultTable");
        DataTable DT = DS.Tables[0];
        object TempObj;
        // The indices follow the SELECT column order, not months: 0 aSUM, 1 bSUM, 2 aSUM1, 3
        // bSUM1, 4 aSUM2, 5 bSUM2, 6..11 sGOD..sGOK2. Changing the SELECT order shifts every
        // mapping below.
        double[] ColumnSums = new double[12];
        if (DT.Rows.Count > 0)
        {
          DataRow DR = DT.Rows[0];
          // Num is reused as the column index once its range check is done.
          for (Num = 0; Num < 12; Num++)
          {
            TempObj = DR[Num];
            if (TempObj is DBNull) ColumnSums[Num] = 0.0;
            else
              if (TempObj is double) ColumnSums[Num] = (double)TempObj;
              else ColumnSums[Num] = double.Parse(TempObj.ToString());
          }
        }
        else
          for (Num = 0; Num < 12; Num++) ColumnSums[Num] = 0.0;
        // A name not listed leaves Result unset.
        if (s == "GNSFN") Expression.Result = ColumnSums[0];
        else if (s == "GNS1FN") Expression.Result = ColumnSums[2];
        else if (s == "GNS2FN") Expression.Result = ColumnSums[4];
        else if (s == "GODFN" || s == "PODFN") Expression.Result = ColumnSums[6];
        else if (s == "GOKFN" || s == "POKFN") Expression.Result = ColumnSums[7];
        else if (s == "GOD1FN" || s == "POD1FN") Expression.Result = ColumnSums[8];
        else if (s == "GOK1FN" || s == "POK1FN") Expression.Result = ColumnSums[9];
        else if (s == "GOD2FN" || s == "POD2FN") Expression.Result = ColumnSums[10];
        else if (s == "GOK2FN" || s == "POK2FN") Expression.Result = ColumnSums[11];
        else if (s == "SLSFN") Expression.Result = ColumnSums[1];
        else if (s == "SLS1FN") Expression.Result = ColumnSums[3];
        else if (s == "SLS2FN") Expression.Result = ColumnSums[5];
      }
      else
      {
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(1));
      }
    }

    public static void _GroupB1(TExpression Expr, TParserState ParserState)
    {
      // Процедура за групово изчисляване на обороти и салда
      // Формат: P=GroupB1{ 'MGOD1FN;MGOK1FN;MPOD1FN;MPOK1FN;MSLS1FN;MGODFN;MGOKFN;MPODFN;MPOKFN;
      //                      MSLSFN;MGOD2FN;MGOK2FN;MPOD2FN;MPOK2FN;MSLS2FN'
      //                      (месец[от 1 до 12], номер на атрибут[1..10], аналитичен номер на елемент) }
      // Номенклатурата е по редга всяка на своето място: Br1,...Br11
      TDBNativeExpression Expression = (TDBNativeExpression)Expr;
      String s = ConceptTools_UpStr(Expression.ExprWord.Name.Trim());
      if (ParserState == TParserState.psCalculate)
      {
        // Проверка на 1-вия параметър: Цяло число от 1 до 12
        int AccMonthNum = (int)Expression.GetValues(0);
        int NAtr = (int)Expression.GetValues(1);
        int IdVal = (int)Expression.GetValues(2);
        // The month parameter replaces the current accounting month, so these functions can query
        // any month from 1 to 12.
        if (AccMonthNum < 1 || AccMonthNum > 12) throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, AccMonthNum, "месец", Expression.ExprWord.Name));
        if (NAtr < 1 || NAtr > 10) throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, NAtr, "ARG2", Expression.ExprWord.Name));

        StringBuilder Sb = new StringBuilder(
          "SELECT SUM(asm.PND-asm.PNK) AS aSUM,\r\n" +
              "              SUM(asm.PND-asm.PNK+asm.MPOD-asm.MPOK) AS bSUM,\r\n" +
              "              SUM(asm.PND1-asm.PNK1) AS aSUM1,\r\n" +
              "              SUM(asm.PND1-asm.PNK1+asm.MPOD1-asm.MPOK1) AS bSUM1,\r\n" +
              "              SUM(asm.PND2-asm.PNK2) AS aSUM2,\r\n" +
              "              SUM(asm.PND2-asm.PNK2+asm.MPOD2-asm.MPOK2) AS bSUM2,\r\n" +
              "              SUM(asm.MPOD) AS sGOD,\r\n" +
              "              SUM(asm.MPOK) AS sGOK,\r\n" +
              "              SUM(asm.MPOD1) AS sGOD1,\r\n" +
              "              SUM(asm.MPOK1) AS sGOK1,\r\n" +
              "              SUM(asm.MPOD2) AS sGOD2,\r\n" +
              "              SUM(asm.MPOK2) AS sGOK2\r\n" +
              "            FROM AccountingStateMonth asm WITH (NOLOCK)\r\n" +
              "            LEFT OUTER JOIN AccountingState as1 WITH (NOLOCK)\r\n" +
              "              ON asm.IdNumber=as1.IdNumber");
        Sb.AppendFormat(" WHERE as1.AnNomEl1 IN (SELECT IdNumber FROM ANomElements WITH (NOLOCK) WHERE ElFrNomNumber{0} = {1}) ", NAtr, IdVal);
        for (int I = 2; I <= 7; I++)
          Sb.AppendFormat(" AND as1.AnNomEl{0} IN (SELECT IdNumber FROM ANomElements WITH (NOLOCK) WHERE ElFrNomNumber{1} = {2}) ", I, NAtr, IdVal);
        // This needs a name of at least four characters. MGOD/MGOK accumulate months 1 through the
        // given month; MPOD/MPOK and MSLS read that month only.
        String s0 = s.Substring(0, 4);
        if (s0 == "MGOD" || s0 == "MGOK")
          Sb.AppendFormat("  AND (asm.AccMonth >= 1) AND (asm.AccMonth <= {0})", AccMonthNum);
        else
          Sb.AppendFormat("  AND (asm.AccMonth = {0})", AccMonthNum);
        SqlDataAdapter SDA = new SqlDataAdapter(Sb.ToString(), Expression.Handle);
        DataSet DS = new DataSet();
        if (Expression.Handle.State != ConnectionState.Open) Expression.Handle.Open();
        SDA.Fill(DS, "ResultTable");
        DataTable DT = DS.Tables[0];
        object TempObj;
        double[] ColumnSums = new double[12];
        if (DT.Rows.Count > 0)
        {
          DataRow DR = DT.Rows[0];
          for (int I = 0; I < 12; I++)
          {
            TempObj = DR[I];
            if (TempObj is DBNull) ColumnSums[I] = 0.0;
            else
              if (TempObj is double) ColumnSums[I] = (double)TempObj;
              else ColumnSums[I] = double.Parse(TempObj.ToString());
          }
        }
        else
          for (int I = 0; I < 12; I++) ColumnSums[I] = 0.0;
        // The same column order applies as in GroupA1. Index 6 is sGOD and index 1 is bSUM.
        if (s == "MGODFN" || s == "MPODFN") Expression.Result = ColumnSums[6];
        else if (s == "MGOKFN" || s == "MPOKFN") Expression.Result = ColumnSums[7];
        else if (s == "MGOD1FN" || s == "MPOD1FN") Expression.Result = ColumnSums[8];
        else if (s == "MGOK1FN" || s == "MPOK1FN") Expression.Result = ColumnSums[9];
        else if (s == "MGOD2FN" || s == "MPOD2FN") Expression.Result = ColumnSums[10];
        else if (s == "MGOK2FN" || s == "MPOK2FN") Expression.Result = ColumnSums[11];
        else if (s == "MSLSFN") Expression.Result = ColumnSums[1];
        else if (s == "MSLS1FN") Expression.Result = ColumnSums[3];
        else if (s == "MSLS2FN") Expression.Result = ColumnSums[5];
      }
      else
      {
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(1));
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(2));
      }
    }

    public static void EvaluateMtName(TExpression Expr, TParserState ParserState)
    {
      // Процедура връща името на думата с главни букви
      TDBNativeExpression Expression = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        Expression.Result = ConceptTools_UpStr(Expression.ExprWord.Name.Trim());
      }
    }

    public static void _PKOR(TExpression Expr, TParserState ParserState)
    { __GroupVG("PKOR", Expr, ParserState); }

    public static void EvaluateGkor(TExpression Expr, TParserState ParserState)
    { __GroupVG("GKOR", Expr, ParserState); }

    #endregion

  }
}
