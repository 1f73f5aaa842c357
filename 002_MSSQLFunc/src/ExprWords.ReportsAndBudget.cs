/*
 * Implements formula functions for an expression parser, one static method per function word, each
 * taking the expression node and the parser state. In psCalculate a method computes and stores
 * Ne.Result; in any other state most methods only check the argument types with
 * CommonProcs.CompatibileTypes. Many functions read the form context with GetFormContext2 and turn
 * it into a list of strings with __DecodeANPRxOutput. They check those strings as integers or
 * numbers, then either compute a value from them or put them into SQL text whose single value
 * ValueToDBFLT8 reads over Ne.Handle. A missing context gives a result of 0 rather than an error,
 * while malformed context text or out-of-range arguments throw an Exception built from a
 * ParseConstants message. Other functions read a document month, a module parameter or today's
 * date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DBNativeParser;

namespace MSSQLFunc
{
  /// <summary>Имплементацията на функциите от ExpressionWords.
  /// </summary>
  public partial class ExprWords
  {
    /// <summary>Функция TCA - стойност по код на група и код на глава от контекста, код на ред и код на колона
    /// </summary>
    public static void AccAnalysisAmount(TExpression Expr, TParserState ParserState)
    {
      // The same cast opens every function here, because all of them read the connection handle,
      // argument values and result from TDBNativeExpression.
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        List<string> strings = new List<string>();
        // A null context means the function has nothing to look up, so the result is 0 and no
        // error is raised.
        object formContext = GetFormContext2(Ne, true);

        if (formContext == null)
        {
          Ne.Result = 0;
          return;
        }

        char delim = ' ';
        // __DecodeANPRxOutput fills strings from the context and returns a count, which is the
        // number the count check uses. delim starts as a space and is passed by ref, so the call
        // may change it.
        int cnt = __DecodeANPRxOutput(formContext, ref delim, ref strings);

        // Two values are needed, group then head. Any values after the second are ignored by this
        // function.
        if (cnt < 2)
          throw new Exception(String.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Ne), '2', cnt));

        if (!ConceptTools_IsInteger(strings[0]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[0], "група", GetFormContext2Name(Ne)));

        if (!ConceptTools_IsInteger(strings[1]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[1], "глава", GetFormContext2Name(Ne)));

        // Context supplies group and head codes, checked as integers above; formula arguments
        // supply row and column, typed as integers in psCheck. All four go into the SQL text, so
        // the integer checks are what keep the statement well formed.
        string sql = "SELECT Amount FROM CalcAccAnalysesRows WITH (NOLOCK) WHERE GroupId = {0} AND HeadId = {1} AND RowId = {2} AND ColumnId = {3}";

        string stmt = String.Format(sql, strings[0], strings[1], Ne.GetValues(0), Ne.GetValues(1));

        // ValueToDBFLT8 runs the statement on Ne.Handle and returns its value as the result. This
        // call passes false as its last argument, while BudgetElementAmount passes true.
        Ne.Result = ValueToDBFLT8(Ne.Handle, stmt, Ne.ExprWord, false);
      }
      else
      {
        // Outside psCalculate, both formula arguments, row and column, must be compatible with
        // integer. This is the type that the SQL text depends on.
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(1));
      }
    }

    /// <summary>Функция P_RSUM - сума на стойности на елементи с код от една до друга колона
    /// </summary>
    public static void _RSUM(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        List<string> strings = new List<string>();
        object formContext = GetFormContext2(Ne, true);

        if (formContext == null)
        {
          Ne.Result = 0;
          return;
        }

        char delim = ' ';
        // Here the context is a plain list of column values. The check below runs over
        // strings.Count, and its error message numbers the columns from 0, while the formula's
        // column arguments count from 1.
        int cnt = __DecodeANPRxOutput(formContext, ref delim, ref strings);

        for (int i = 0; i < strings.Count; i++)
          if (!ConceptTools_IsNumeric(strings[i]))
            throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[i], String.Format("колона #{0}", i), GetFormContext2Name(Ne)));

        // Columns are 1-based for the formula author, from 1 to the context count; the loop below
        // subtracts one to index the list. Example: context "10 20 30", RSUM(2,3) sums indexes
        // 1..2, giving 50.
        int colIni = (int)Ne.GetValues(0);
        // With an empty context strings.Count is 0, so every start column fails here.
        if (colIni < 1 || colIni > strings.Count)
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, colIni, "начална колона", Ne.ExprWord.Name));

        // Only the upper bound is checked for the end column. The lower bound follows from the
        // next check, because colIni is already at least 1 and colFin may not be below it.
        int colFin = (int)Ne.GetValues(1);
        if (colFin > strings.Count)
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, colFin, "крайна колона", Ne.ExprWord.Name));

        // A reversed range such as RSUM(3,2) is reported against the start column, not the end
        // column.
        if (colIni > colFin)
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, colIni, "начална колона", Ne.ExprWord.Name));

        // Both bounds move to 0-based list indexes. The loop includes bFin, so RSUM(2,2) sums the
        // single entry at index 1.
        int bIni = colIni - 1; int bFin = colFin - 1;
        double rsum = 0;
        for (int i = bIni; i <= bFin; i++)
        {
          // Every entry already passed ConceptTools_IsNumeric above, so double.Parse of the same
          // text (a comma read as a dot) is expected to succeed here.
          rsum += double.Parse(strings[i].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
        }

        Ne.Result = rsum;
      }
      else
      {
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(1));
      }
    }

    /// <summary>Функция DNOSEXCISE - числова стойност от контекста на формата
    /// </summary>
    public static void _DNOSEXCISE(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        // The result is the context object itself, not a parsed number, whenever its trimmed text
        // is numeric. The result's type is therefore whatever GetFormContext2 returned. This
        // function has no type-check branch.
        object formContext = GetFormContext2(Ne, true);

        if (formContext == null)
          Ne.Result = 0;
        else if (ConceptTools_IsNumeric(formContext.ToString().Trim()))
          Ne.Result = formContext;
        else throw new Exception(String.Format(ParseConstants.S_InvalidVar, formContext.ToString().Trim(), "стойност", GetFormContext2Name(Ne)));
      }
    }

    /// <summary>Функция P_TBAL - елемент по 4 кода от Баланса на дружеството и код на елемент
    /// </summary>
    public static void _TBAL(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        List<string> strings = new List<string>();
        object formContext = GetFormContext2(Ne, true);

        if (formContext == null)
        {
          Ne.Result = 0;
          return;
        }

        char delim = ' ';
        int cnt = __DecodeANPRxOutput(formContext, ref delim, ref strings);

        // The four context values are year, month, balance kind and IdNumber, in that order; each
        // must be an integer before it goes into the SQL.
        if (cnt < 4)
          throw new Exception(String.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Ne), '4', cnt));

        if (!ConceptTools_IsInteger(strings[0]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[0], "година", GetFormContext2Name(Ne)));

        if (!ConceptTools_IsInteger(strings[1]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[1], "месец", GetFormContext2Name(Ne)));

        if (!ConceptTools_IsInteger(strings[2]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[2], "вид Баланс", GetFormContext2Name(Ne)));

        if (!ConceptTools_IsInteger(strings[3]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[3], "IdNumber", GetFormContext2Name(Ne)));

        string sql = @"SELECT Amount FROM CalcBalancesRows WITH (NOLOCK)
          WHERE YearBalance = {0} AND ForMonth = {1}
           AND KindBalance = {2} AND IdNumber = {3}
           AND RowID = {4}";

        // The formula's single argument is the row code for RowID. It is checked as an integer
        // type outside psCalculate.
        string stmt = String.Format(sql, strings[0], strings[1], strings[2], strings[3], Ne.GetValues(0));


        Ne.Result = ValueToDBFLT8(Ne.Handle, stmt, Ne.ExprWord, false);
      }
      else CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(0));
    }

    /// <summary>Функция P_TOPR - елемент по 4 кода от ОПР и код на елемент
    /// </summary>
    public static void _TOPR(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        List<string> strings = new List<string>();
        // Expr is passed here where Ne is used elsewhere; they are the same object after the cast.
        object formContext = GetFormContext2(Expr, true);

        if (formContext == null)
        {
          Ne.Result = 0;
          return;
        }

        char delim = ' ';
        int cnt = __DecodeANPRxOutput(formContext, ref delim, ref strings);

        if (cnt < 4)
          throw new Exception(String.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Ne), '4', cnt));

        if (!ConceptTools_IsInteger(strings[0]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[0], "година", GetFormContext2Name(Ne)));

        if (!ConceptTools_IsInteger(strings[1]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[1], "месец", GetFormContext2Name(Ne)));

        if (!ConceptTools_IsInteger(strings[2]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[2], "KindStIncExp", GetFormContext2Name(Ne)));

        if (!ConceptTools_IsInteger(strings[3]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[3], "IdNumber", GetFormContext2Name(Ne)));

        string sql = @"SELECT Amount FROM CalcStIncExpRows WITH (NOLOCK)
          WHERE YearStIncExp = {0} AND ForMonth = {1}
           AND KindStIncExp = {2} AND IdNumber = {3}
           AND RowID = {4}";

        // The placeholder order is year, month, kind, IdNumber, then row, matching the four
        // context checks above.
        string stmt = String.Format(sql, strings[0], strings[1], strings[2], strings[3], Ne.GetValues(0));

        Ne.Result = ValueToDBFLT8(Ne.Handle, stmt, Ne.ExprWord, false);
      }
      else CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(0));
    }

    /// <summary>Функция P_TOPP - елемент по 4 кода от ОПП и код на елемент
    /// </summary>
    public static void _TOPP(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        // _TOPP reads and range-checks its arguments before looking at the context. An invalid
        // column therefore throws even when the context is null.
        int RowID = (int)Ne.GetValues(0);
        int FormID = (int)Ne.GetValues(1);

        if (FormID < 1 || FormID > 3)
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, FormID, "колона", Ne.ExprWord.Name));

        List<string> strings = new List<string>();
        object formContext = GetFormContext2(Expr, true);

        if (formContext == null)
        {
          Ne.Result = 0;
          return;
        }

        char delim = ' ';
        int cnt = __DecodeANPRxOutput(formContext, ref delim, ref strings);

        if (cnt < 4)
          throw new Exception(String.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Ne), '4', cnt));

        if (!ConceptTools_IsInteger(strings[0]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[0], "година", GetFormContext2Name(Ne)));

        if (!ConceptTools_IsInteger(strings[1]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[1], "месец", GetFormContext2Name(Ne)));

        if (!ConceptTools_IsInteger(strings[2]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[2], "KindRepMonStream", GetFormContext2Name(Ne)));

        if (!ConceptTools_IsInteger(strings[3]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[3], "IdNumber", GetFormContext2Name(Ne)));

        // {0} is the column number appended to the column name. FormID 2 selects Amount2, so the
        // 1..3 check limits which Amount columns can be named.
        string sql = @"SELECT Amount{0} FROM CalcRepMonStreamRows WITH (NOLOCK)
          WHERE YearRepMonStream = {1} AND ForMonth = {2}
           AND KindRepMonStream = {3} AND IdNumber = {4}
           AND RowID = {5}";

        string stmt = String.Format(sql, FormID, strings[0], strings[1], strings[2], strings[3], RowID);

        Ne.Result = ValueToDBFLT8(Ne.Handle, stmt, Ne.ExprWord, false);
      }
      else
      {
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(1));
      }
    }

    /// <summary>Функция P_TOSK - елемент по 4 кода от ОСК и код на елемент
    /// </summary>
    public static void _TOSK(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        int RowID = (int)Ne.GetValues(0);
        int FormID = (int)Ne.GetValues(1);

        // The same pattern as _TOPP, but the column number may run from 1 to 10, selecting Amount1
        // to Amount10 of CalcRepownCapRows.
        if (FormID < 1 || FormID > 10)
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, FormID, "колона", Ne.ExprWord.Name));

        List<string> strings = new List<string>();
        object formContext = GetFormContext2(Expr, true);

        if (formContext == null)
        {
          Ne.Result = 0;
          return;
        }

        char delim = ' ';
        int cnt = __DecodeANPRxOutput(formContext, ref delim, ref strings);

        if (cnt < 4)
          throw new Exception(String.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Ne), '4', cnt));

        if (!ConceptTools_IsInteger(strings[0]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[0], "година", GetFormContext2Name(Ne)));

        if (!ConceptTools_IsInteger(strings[1]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[1], "месец", GetFormContext2Name(Ne)));

        if (!ConceptTools_IsInteger(strings[2]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[2], "KindRepOwnCap", GetFormContext2Name(Ne)));

        if (!ConceptTools_IsInteger(strings[3]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[3], "IdNumber", GetFormContext2Name(Ne)));

        string sql = @"SELECT Amount{0} FROM CalcRepownCapRows WITH (NOLOCK)
          WHERE YearRepOwnCap = {1} AND ForMonth = {2}
           AND KindRepOwnCap = {3} AND IdNumber = {4}
           AND RowID = {5}";

        string stmt = String.Format(sql, FormID, strings[0], strings[1], strings[2], strings[3], RowID);

        Ne.Result = ValueToDBFLT8(Ne.Handle, stmt, Ne.ExprWord, false);
      }
      else
      {
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(1));
      }
    }

    /// <summary>Количество от дадена колона според източника, зададен в контекста
    /// </summary>
    public static void ColumnFromSource(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        // The result is set to 0 first. Both the early return on a null context and a failed
        // decimal parse at the end therefore leave 0.
        Ne.Result = 0;

        object val = GetFormContext2(Ne, true);

        if (val == null)
          return;

        List<string> strings = new List<string>();
        char delim = ' ';
        int cnt = __DecodeANPRxOutput(val, ref delim, ref strings);

        // strings[0] is the source code and is read before any count check. The count each source
        // needs is enforced only after the source is known.
        if (!ConceptTools_IsInteger(strings[0]))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[0], "източник", GetFormContext2Name(Ne)));

        int Src = int.Parse(strings[0]);

        // Only sources 0, 1 and 2 are accepted. They decide how many values the context must hold
        // and which columns may be read.
        if ((Src < 0) || (Src > 2))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[0], "източник", GetFormContext2Name(Ne)));

        switch (Src)
        {
          // Source 1 needs at least four values and source 0 at least eleven: the source code plus
          // its columns. Source 2 has no minimum count here.
          case 1: if (cnt < 4) throw new Exception(String.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Ne), "4", cnt)); break;
          case 0: if (cnt < 11) throw new Exception(String.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Ne), "11", cnt)); break;
        }

        switch (Src)
        {
          case 0:
            // For source 0, entries 1 to 10 must be numeric; entry 0 is the source code already
            // checked.
            for (int i = 1; i <= 10; i++)
              if (!ConceptTools_IsNumeric(strings[i]))
                throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[i], "колона #" + i.ToString(), GetFormContext2Name(Ne)));
            break;
          case 1:
            // For source 1, entries 1 to 3 must be numeric, although the column argument below may
            // only pick 1 or 2.
            for (int i = 1; i <= 3; i++)
              if (!ConceptTools_IsNumeric(strings[i]))
                throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[i], "колона #" + i.ToString(), GetFormContext2Name(Ne)));
            break;
          case 2:
            // For source 2, every entry after the source code must be numeric, however many there
            // are.
            for (int i = 1; i < strings.Count; i++)
              if (!ConceptTools_IsNumeric(strings[i]))
                throw new Exception(String.Format(ParseConstants.S_InvalidVar, strings[i], "колона #" + i.ToString(), GetFormContext2Name(Ne)));
            break;
        }
        // Col indexes strings directly, because entry 0 holds the source. Example: context "1 5 7
        // 9" with argument 2 reads strings[2], "7", giving 7.
        int Col = (int)Ne.GetValues(0);
        switch (Src)
        {
          case 0:
            // Source 0 allows columns 1 to 10 and source 1 allows 1 to 2.
            if ((Col < 1) || (Col > 10))
              throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, Col, "колона", Ne.ExprWord.Name));
            break;
          case 1:
            if ((Col < 1) || (Col > 2))
              throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, Col, "колона", Ne.ExprWord.Name));
            break;
        }
        decimal d;
        // A comma is read as a decimal point and parsed in the invariant culture. If parsing
        // fails, the 0 set at the start remains.
        if (decimal.TryParse(strings[Col].Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out d))
          Ne.Result = d;
      }
      else CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(0));
    }

    /// <summary>Функция FOLDERMONTH - месец на Папката, в която е документа
    /// </summary>
    public static void _FOLDERMONTH(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        // The document id comes from the context named ACCDOCCONTEXT. It is converted to int
        // before it is formatted into the SQL text.
        int docidnum = Convert.ToInt32(GetFormContext0("ACCDOCCONTEXT", Expr, true));

        string sql = String.Format(@"SELECT f.AccMonth
            FROM AccDocumentsHead d WITH (NOLOCK)
            INNER JOIN Folders f WITH (NOLOCK)
            ON f.AccountantFolder = d.Folder
            WHERE d.IdNumber = {0}", docidnum);

        // The adapter uses Ne.Handle, which is opened here if it is not already open. This method
        // does not close it.
        SqlDataAdapter da = new SqlDataAdapter(sql, Ne.Handle);
        DataSet ds = new DataSet();
        if (Ne.Handle.State != ConnectionState.Open) Ne.Handle.Open();
        da.Fill(ds, "ResultTable");
        // The adapter fills the ResultTable table in a new DataSet, so Tables[0] is that table.
        DataTable dt = ds.Tables[0];

        if (dt.Rows.Count > 0)
        {
          DataRow dr = dt.Rows[0];
          // If no row matches, or the month column is NULL, the result is 0.
          Ne.Result = (dr[0] is DBNull) ? 0 : Convert.ToInt32(dr[0]);
        }
        else
          Ne.Result = 0;
      }
    }

    /// <summary>Функция DOCMONTH - месец на документа
    /// </summary>
    public static void _DOCMONTH(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        int docidnum = Convert.ToInt32(GetFormContext0("ACCDOCCONTEXT", Expr, true));

        // Works like _FOLDERMONTH, but reads the month stored on the document head itself and has
        // no NOLOCK hint.
        string sql = string.Format("SELECT AccMonth FROM AccDocumentsHead WHERE IdNumber = {0}", docidnum);

        SqlDataAdapter da = new SqlDataAdapter(sql, Ne.Handle);
        DataSet ds = new DataSet();
        if (Ne.Handle.State != ConnectionState.Open) Ne.Handle.Open();
        da.Fill(ds, "ResultTable");
        DataTable dt = ds.Tables[0];

        if (dt.Rows.Count > 0)
        {
          DataRow dr = dt.Rows[0];
          Ne.Result = (dr[0] is DBNull) ? 0 : Convert.ToInt32(dr[0]);
        }
        else
          Ne.Result = 0;
      }
    }

    /// <summary>Функция GroupII - винаги връща 0
    /// </summary>
    public static void _GroupII(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      // The result is set only in psCalculate; the argument list is not checked in other states.
      if (ParserState == TParserState.psCalculate)
        Ne.Result = 0;
    }

    /// <summary>Функция OperII - винаги връща 0
    /// </summary>
    public static void _OperII(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
        Ne.Result = 0;
    }

    /// <summary>Функция MT_By_Context - движения по кореспонд. сметки спрямо контекста
    /// </summary>
    public static void _MT_By_Context(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        //Движения по кореспонд. сметки спрямо контекста
        object ctx = GetFormContext2(Ne, true);
        if (ctx == null)
        {
          Ne.Result = 0;
          return;
        }

        // The trimmed context text is the value itself, not a list to be decoded.
        string strColNum = ctx.ToString().Trim();

        // Only the exact text "0" takes this shortcut; text such as "0.0" goes through the numeric
        // check and parse below.
        if (strColNum == "0")
        {
          Ne.Result = 0;
          return;
        }

        if (!ConceptTools_IsNumeric(strColNum))
          throw new Exception(String.Format(ParseConstants.S_InvalidVar, strColNum, "стойност", GetFormContext2Name(Ne)));
        // An integer-typed function word parses the text with int.Parse. Any other word parses it
        // as float after a comma becomes a dot, in the invariant culture.
        if (Expr.ExprWord is TIntegerFunction)
          Ne.Result = int.Parse(strColNum);
        else
          Ne.Result = float.Parse(strColNum.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
      }
    }

    /// <summary>Функция SCElKol - бюджетни суми по FY,M,ED1,ED2,F3,F,M1
    /// </summary>
    public static void BudgetElementAmount(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      // m, f and m1 are read before the state check because both branches use them: psCheck
      // ranges them, and psCalculate builds the SQL from them.
      short m = (short)(int)Ne.GetValues(1);
      short f = (short)(int)Ne.GetValues(5);
      short m1 = (short)(int)Ne.GetValues(6);

      if (ParserState == TParserState.psCalculate)
      {
        //Бюджетни суми по M,FY,ED1,ED2,F,F1
        int fy = (int)Ne.GetValues(0);
        // ED1 and ED2 are converted to decimal, matching their extended type in the check branch.
        // The other codes are read as int.
        decimal ed1 = Convert.ToDecimal(Ne.GetValues(2));
        decimal ed2 = Convert.ToDecimal(Ne.GetValues(3));
        int f3 = (int)Ne.GetValues(4);

        // The column name is built from F and M1. Example: f = 1 and m1 = 3 give "Plan03", while f
        // = 2 and m1 = 3 give "PlanCorr03". Any f other than 1 selects a PlanCorr column.
        string fstr = (f == 1 ? "Plan" : "PlanCorr") + m1.ToString("D2");

        string sql = @"SELECT {0} FROM Budgets WITH (NOLOCK) WHERE ForYear = {1} AND ForMonth = {2} AND  CodeExpence = {3} AND ElementCode1 = {4} AND ElementCode2 = {5} ";

        // The placeholders take the column, then year, month, F3 as CodeExpence, ED1 and ED2, in
        // that order.
        string stmt = String.Format(sql, fstr, fy, m, f3, ed1, ed2);

        // Unlike the report functions above, this call passes true as the last argument of
        // ValueToDBFLT8.
        Ne.Result = ValueToDBFLT8(Ne.Handle, stmt, Ne.ExprWord, true);
      }
      else
      {
        // The arguments are FY, M, ED1, ED2, F3, F, M1 in that order. Only ED1 and ED2 must be
        // compatible with extended; the rest must be compatible with integer.
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(1));
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtExtended, Ne.GetExprValueTypes(2));
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtExtended, Ne.GetExprValueTypes(3));
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(4));
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(5));
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(6));

        // Range checks for M, F and M1 run only in psCheck; psCalculate trusts them because the
        // column name is built from m1 and f.
        if (!IsValueInInterval(m, 1, 13))
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, m, "M", "SCElKol"));
        // F allows only 1 or 2, which maps to the Plan or PlanCorr column prefix.
        if (!IsValueInInterval(f, 1, 2))
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, f, "F", "SCElKol"));
        // M1 allows 1 to 13; formatted as two digits, it is the suffix of the budget column name.
        if (!IsValueInInterval(m1, 1, 13))
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, m1, "M1", "SCElKol"));
      }
    }

    /// <summary>Функция BUDMONTH - индекс на месеца, от който започва бюджетната година
    /// </summary>
    public static void _BUDMONTH(TExpression Expr, TParserState ParserState)
    {
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression Ne = (TDBNativeExpression)Expr;

        // Without a connection handle no query runs, and the budget year is taken to start in
        // month 1.
        if (Ne.Handle == null)
        {
          Ne.Result = 1;
          return;
        }

        //Индекс на месеца, от който започва бюджетната година
        string sql = "SELECT Value FROM Parameters WITH (NOLOCK) WHERE InModule = 10 AND Number = 1";

        // The value is read from the Parameters row with InModule 10 and Number 1.
        string value = ValuePDBCHAR(Ne.Handle, sql, Ne.ExprWord, true);

        // A missing or empty value falls back to 1. Any other value goes through Int32.Parse, so
        // non-integer text throws.
        if (String.IsNullOrEmpty(value))
          Ne.Result = 1;
        else
          Ne.Result = Int32.Parse(value);
      }
    }

    /// <summary>Функция CURDATE - текущата дата
    /// </summary>
    public static void _CURDATE(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      // This runs in every parser state, not only psCalculate, so the result is set even during type
      // checking.
      Ne.Result = ConceptTools_Date2Str(DateTime.Today);
    }

    /// <summary>Функция _CURMONTH - сегашния месец
    /// </summary>
    public static void _CURMONTH(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      // Like _CURDATE, this runs in every parser state and gives today's month, from 1 to 12.
      Ne.Result = DateTime.Today.Month;
    }

    /// <summary>Функция _FIRSTDATE(Месец) - първата дата на даден месец от текущата година. Параметъра е незадължителен, а когато не е подаден е текущия.  FIRSTDATE(4)  – 01.04.20хх
    /// </summary>
    public static void _FIRSTDATE(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Ne = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        int month;
        // The month argument is optional: with no arguments the current month is used, and the
        // year is always the current one.
        if (Ne.Count == 0)
          month = DateTime.Today.Month;
        else
          month = (int)Ne.GetValues(0);
          
        // __FirstDate builds the date from the month and the current year. Example: FIRSTDATE(4)
        // gives the first of April of this year.
        Ne.Result = __FirstDate(month, DateTime.Today.Year);
      }
      else if (Ne.Count == 1)
        CommonProcs.CompatibileTypes(Ne.ExprWord, TExprValueType.evtInteger, Ne.GetExprValueTypes(0));
    }
  }
}
