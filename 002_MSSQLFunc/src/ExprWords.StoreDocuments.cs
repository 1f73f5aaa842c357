/*
 * Static expression-word handlers that the parser calls with an expression and its current state.
 * Each handler casts the expression to TDBNativeExpression and does its real work only when the
 * state is psCalculate. Most handlers run one scalar SQL query on d.Handle through ParseSQL and
 * ValueToDBFLT8 and put the value in Expr.Result; the queries read store document rows and heads,
 * material stocks, services, measures and tax tables. Handlers that take arguments (_CoefM,
 * ValidateMaterialCode, MatchesRowContext) check argument types against
 * CommonProcs.CompatibileTypes in every other state. ValidateMaterialCode alone reads the form
 * context, chains several lookups and fills DataSets directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DBNativeParser;

namespace MSSQLFunc
{
    public partial class ExprWords
    {
        /// <summary>
        /// Returns the row's Quantity divided by the Numerator of the measure attached to the row's
        /// material stock. The document and row are given by the :PSDR5A placeholders, which go
        /// through ParseSQL. For example, Quantity 12 with Numerator 4 gives 3.
        /// </summary>
        public static void StoreRowBaseQuantity(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                double quantity = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT Quantity FROM StoreDocumentsRows WITH (NOLOCK)
                           WHERE (StoreDocId = :PSDR5AStoreDocId) AND (NumberRow = :PSDR5ANumberRow);"), Expr.ExprWord, true);
                int numerator = ValueDBINT(d.Handle, d.ParseSQL(
                    @"SELECT m.Numerator
                         FROM StoreDocumentsRows sdr WITH (NOLOCK)
                         INNER JOIN MaterialStocks ms WITH (NOLOCK)
                         ON sdr.Inventory = ms.IdNumber
                         INNER JOIN Measures m
                         ON m.Code = ms.Measure
                         WHERE StoredocId = :PSDR5AStoreDocId AND NumberRow = :PSDR5ANumberRow"), Expr.ExprWord, true);
                // Quantity is a double, so dividing by 0 would give Infinity or NaN instead of
                // throwing; a zero numerator gives 0 instead.
                if (numerator == 0)
                    Expr.Result = 0;
                else
                    Expr.Result = quantity / numerator;
            }
        }

        /// <summary>
        /// Same division as StoreRowBaseQuantity, but on SecondQuantity. The divisor is Numerator2,
        /// stored on the row itself, so Measures is not joined.
        /// </summary>
        public static void StoreRowSecondBaseQuantity(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                double quantity = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT SecondQuantity FROM StoreDocumentsRows WITH (NOLOCK)
                           WHERE (StoreDocId = :PSDR5AStoreDocId) AND (NumberRow = :PSDR5ANumberRow);"), Expr.ExprWord, true);
                // Zero is guarded below for the same reason: without the guard, double division
                // would give Infinity.
                int numerator = ValueDBINT(d.Handle, d.ParseSQL(
                    @"SELECT Numerator2 FROM StoreDocumentsRows WITH (NOLOCK)
                           WHERE (StoreDocId = :PSDR5AStoreDocId) AND (NumberRow = :PSDR5ANumberRow);"), Expr.ExprWord, true);
                if (numerator == 0)
                    Expr.Result = 0;
                else
                    Expr.Result = quantity / numerator;
            }
        }

        /// <summary>
        /// Rescales the row price from the row's numerator to the numerator of the stock's measure.
        /// For example, Price 10, row Numerator 2 and measure Numerator 4 give 10 * 2 / 4 = 5.
        /// Measures is outer-joined, so a stock with no matching measure makes m.Numerator NULL,
        /// and the whole SQL expression is then NULL.
        /// </summary>
        public static void _PriceSDR(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(@"
            SELECT sdr.Price * sdr.Numerator / m.Numerator
            FROM StoreDocumentsRows sdr WITH (NOLOCK)
            INNER JOIN MaterialStocks ms WITH (NOLOCK)
            ON ms.IdNumber = sdr.Inventory
            LEFT OUTER JOIN Measures m WITH (NOLOCK)
            ON m.Code = ms.Measure
            WHERE (StoreDocId = :PSDR5AStoreDocId) AND (NumberRow = :PSDR5ANumberRow);"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Same rescaling as _PriceSDR, applied to CurrencyPrice instead of Price.
        /// </summary>
        public static void _CPriceSDR(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(@"
            SELECT sdr.CurrencyPrice * sdr.Numerator / m.Numerator
            FROM StoreDocumentsRows sdr WITH (NOLOCK)
            INNER JOIN MaterialStocks ms WITH (NOLOCK)
            ON ms.IdNumber = sdr.Inventory
            LEFT OUTER JOIN Measures m WITH (NOLOCK)
            ON m.Code = ms.Measure
            WHERE (StoreDocId = :PSDR5AStoreDocId) AND (NumberRow = :PSDR5ANumberRow);"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Reads the row's MaterialSum as stored; nothing is rescaled.
        /// </summary>
        public static void _SumSDR(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT MaterialSum FROM StoreDocumentsRows WITH (NOLOCK)
                           WHERE (StoreDocId = :PSDR5AStoreDocId) AND (NumberRow = :PSDR5ANumberRow);"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Reads the row's CurrencySum as stored, keyed like the other row handlers.
        /// </summary>
        public static void _CSumSDR(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT CurrencySum FROM StoreDocumentsRows WITH (NOLOCK)
                           WHERE (StoreDocId = :PSDR5AStoreDocId) AND (NumberRow = :PSDR5ANumberRow);"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Head-level lookup. Heads are keyed by IdNumber through :PSDH5BIdNumber, not by the
        /// StoreDocId/NumberRow pair that the row handlers use.
        /// </summary>
        public static void StoreHeadExchangeRate(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT RateOfExchnge FROM StoreDocumentsHead WITH (NOLOCK)
                           WHERE IdNumber = :PSDH5BIdNumber;"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Reads the head's TotalSum for the head given by :PSDH5BIdNumber.
        /// </summary>
        public static void _SumSDH(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT TotalSum FROM StoreDocumentsHead WITH (NOLOCK)
                           WHERE IdNumber = :PSDH5BIdNumber;"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Reads the head's CurrencySum; the row-level CurrencySum comes from _CSumSDR.
        /// </summary>
        public static void _CSumSDH(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT CurrencySum FROM StoreDocumentsHead WITH (NOLOCK)
                           WHERE IdNumber = :PSDH5BIdNumber;"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// One handler serves a family of words; the column it reads comes from the word's own
        /// name. With the name trimmed and upper-cased, a 'D' at index 5 selects StoreDocNum, and
        /// any other character selects ElementOtherNom. Either way, the name's last character is
        /// appended. For example, "USERFD3" has 'D' at index 5 and reads StoreDocNum3. A name
        /// shorter than six characters throws at the index.
        /// </summary>
        public static void _UserFD(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                string wordName = Expr.ExprWord.Name.Trim().ToUpper();
                string template = "SELECT {0} FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = :STOREDOCUMENTSHEADCONTEXT";
                string column;
                if (wordName[5] == 'D')
                    column = "StoreDocNum" + wordName[wordName.Length - 1].ToString();
                else
                    column = "ElementOtherNom" + wordName[wordName.Length - 1].ToString();
                // The column name is spliced into the SQL text by string.Format. The
                // :STOREDOCUMENTSHEADCONTEXT placeholder is left for ParseSQL.
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(string.Format(template, column)), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Row-level counterpart of _UserFD, but it picks the suffix by fixed position, not from
        /// the last character. A "USERFD" prefix takes the character at index 6; any other name
        /// takes index 7. For example, "USERFD12" reads StoreDocNum1 here, where _UserFD would read
        /// StoreDocNum2. Substring throws on names shorter than the index it needs.
        /// </summary>
        public static void _UserFD_SDR(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                string wordName = Expr.ExprWord.Name.Trim().ToUpper();
                // Rows need both context placeholders, the head id and the row number, to pick one
                // row.
                string template = "SELECT {0} FROM StoreDocumentsRows WITH (NOLOCK) WHERE StoreDocId = :STOREDOCUMENTSHEADCONTEXT AND NumberRow = :STOREDOCUMENTSROWSCONTEXT";
                string column;
                if (wordName.Substring(0, 6) == "USERFD")
                    column = "StoreDocNum" + wordName.Substring(6, 1);
                else
                    column = "ElementOtherNom" + wordName.Substring(7, 1);
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(string.Format(template, column)), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// This handler and the ones below it read one MaterialStocks column each, for the stock
        /// given by :PMS5VIdNumber.
        /// </summary>
        public static void _Price1Inv(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT Price1 FROM MaterialStocks WITH (NOLOCK)
                           WHERE IdNumber = :PMS5VIdNumber;"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Reads Price2 of the stock given by :PMS5VIdNumber.
        /// </summary>
        public static void _Price2Inv(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT Price2 FROM MaterialStocks WITH (NOLOCK)
                           WHERE IdNumber = :PMS5VIdNumber;"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Reads Price3 of the stock given by :PMS5VIdNumber.
        /// </summary>
        public static void _Price3Inv(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT Price3 FROM MaterialStocks WITH (NOLOCK)
                           WHERE IdNumber = :PMS5VIdNumber;"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Reads the stock's Rabat column.
        /// </summary>
        public static void _RabatInv(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT Rabat FROM MaterialStocks WITH (NOLOCK)
                           WHERE IdNumber = :PMS5VIdNumber;"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Reads the stock's OverRate column.
        /// </summary>
        public static void _OvRtInv(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT OverRate FROM MaterialStocks WITH (NOLOCK)
                           WHERE IdNumber = :PMS5VIdNumber;"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Reads the stock's MaxOverRate column.
        /// </summary>
        public static void _MOvRtInv(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT MaxOverRate FROM MaterialStocks WITH (NOLOCK)
                           WHERE IdNumber = :PMS5VIdNumber;"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Looks up the VAT percent of the item's fiscal group through a subquery. The word name
        /// "SDDS", compared case-insensitively, reads the group from Services; every other name
        /// reads it from MaterialStocks. Both use the same :PMS5VIdNumber placeholder. If the
        /// subquery finds no row, it yields NULL and matches no fiscal group.
        /// </summary>
        public static void _VATInv(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                string query = @"SELECT PercentVAT FROM FiscalGroups WITH (NOLOCK)
                       WHERE Code = (SELECT FiscalGroup FROM ";
                if (Expr.ExprWord.Name.Equals("SDDS", StringComparison.OrdinalIgnoreCase))
                    query += "Services";
                else
                    query += "MaterialStocks";
                // The closing parenthesis here ends the subquery opened in the first part of the
                // string.
                query += " WITH (NOLOCK) WHERE IdNumber = :PMS5VIdNumber);";
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(query), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Same pattern as _VATInv, against Excises: the name "SAKP" reads the excise group from
        /// Services, and any other name reads it from MaterialStocks.
        /// </summary>
        public static void _PExcInv(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                string query = @"SELECT PercentExcises FROM Excises WITH (NOLOCK)
                       WHERE Code = (SELECT ExciseGroup FROM ";
                if (Expr.ExprWord.Name.Equals("SAKP", StringComparison.OrdinalIgnoreCase))
                    query += "Services";
                else
                    query += "MaterialStocks";
                query += " WITH (NOLOCK) WHERE IdNumber = :PMS5VIdNumber);";
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(query), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Same as _PExcInv, but returns the fixed SumExcises, and the Services switch is keyed on
        /// the name "SAKS".
        /// </summary>
        public static void _SExcInv(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                string query = @"SELECT SumExcises FROM Excises WITH (NOLOCK)
                       WHERE Code = (SELECT ExciseGroup FROM ";
                if (Expr.ExprWord.Name.Equals("SAKS", StringComparison.OrdinalIgnoreCase))
                    query += "Services";
                else
                    query += "MaterialStocks";
                query += " WITH (NOLOCK) WHERE IdNumber = :PMS5VIdNumber);";
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(query), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Duty percent lookup; the name "SMIT" reads DutyGroup from Services, and any other name
        /// reads it from MaterialStocks.
        /// </summary>
        public static void _DutyInv(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                string query = @"SELECT PercentDuty FROM Duties WITH (NOLOCK)
                       WHERE Code = (SELECT DutyGroup FROM ";
                if (Expr.ExprWord.Name.Equals("SMIT", StringComparison.OrdinalIgnoreCase))
                    query += "Services";
                else
                    query += "MaterialStocks";
                query += " WITH (NOLOCK) WHERE IdNumber = :PMS5VIdNumber);";
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(query), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Reads the stock's GrossWeight.
        /// </summary>
        public static void _GrWInv(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT GrossWeight FROM MaterialStocks WITH (NOLOCK)
                           WHERE IdNumber = :PMS5VIdNumber"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Reads the stock's NetWeight.
        /// </summary>
        public static void _NtWInv(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT NetWeight FROM MaterialStocks WITH (NOLOCK)
                           WHERE IdNumber = :PMS5VIdNumber;"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Reads the stock's Waste column.
        /// </summary>
        public static void _WstInv(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT Waste FROM MaterialStocks WITH (NOLOCK)
                           WHERE IdNumber = :PMS5VIdNumber;"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Reads the stock's Volume column.
        /// </summary>
        public static void _VolInv(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(
                    @"SELECT Volume FROM MaterialStocks WITH (NOLOCK)
                           WHERE IdNumber = :PMS5VIdNumber;"), Expr.ExprWord, true);
            }
        }

        /// <summary>
        /// Returns the Ratio of the measure whose code is passed as the word's single argument.
        /// </summary>
        public static void _CoefM(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                // The argument is converted to a number before it is formatted into the SQL.
                // Convert.ToInt64 rounds a fractional value to the nearest even integer, so 2.5
                // becomes 2.
                long measureCode = Convert.ToInt64(Expr.GetValues(0));
                Expr.Result = ValueToDBFLT8(d.Handle, d.ParseSQL(string.Format(
                    @"SELECT Ratio FROM Measures WITH (NOLOCK)
            WHERE Code = {0};", measureCode)), Expr.ExprWord, true);
            }
            else
                CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtInteger, Expr.GetExprValueTypes(0));
        }

        /// <summary>
        /// Checks a code string against a material's stored code. The first argument, contextKind
        /// from 1 to 4, selects where the material comes from. The second, from 901 to 1000, must
        /// equal the material's TypeOfMaterialStock. The third is the code itself. The chain runs:
        /// form context, then the inventory id from the document row, then the material's codes,
        /// then the nomenclature's KindCode and MaxCodeLength, and finally a case-insensitive
        /// prefix comparison.
        /// </summary>
        public static void ValidateMaterialCode(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            int contextKind;
            int nomenclature;
            int k;
            int kindCode;
            int maxLength;
            string sql;
            string code;
            string digitCode;
            string symbolCode;
            object context;
            List<string> outParams;
            char sepChar;
            DataTable dataTbl;
            SqlDataAdapter dataAdp;
            DataSet dataSet;
            DataRow dRow;
            if (ParserState == TParserState.psCalculate)
            {
                // Set first so that every early return below leaves the result false.
                Expr.Result = false;
                // The (int) casts unbox, so the argument must be boxed as an int; a boxed long or
                // double throws InvalidCastException.
                contextKind = (int)Expr.GetValues(0);
                nomenclature = (int)Expr.GetValues(1);
                code        = Convert.ToString(Expr.GetValues(2)).Trim();
                // The bounds are inclusive. Out-of-range values are reported with ARGA for the
                // first argument and ARGB for the second.
                if (contextKind < 1)
                    throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, contextKind, "ARGA", Expr.ExprWord.Name));
                if (contextKind > 4)
                    throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, contextKind, "ARGA", Expr.ExprWord.Name));
                if (nomenclature < 901)
                    throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, nomenclature, "ARGB", Expr.ExprWord.Name));
                if (nomenclature > 1000)
                    throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, nomenclature, "ARGB", Expr.ExprWord.Name));
                // A missing form context ends the check silently with false, not with an error.
                context     = GetFormContext2(d, true);
                if (context == null)
                    return;
                outParams   = new List<string>();
                sepChar     = ' ';
                // k receives the decoder's return value, which the next switch treats as the
                // number of values decoded into outParams.
                k           = __DecodeANPRxOutput(context, ref sepChar, ref outParams);
                // Kind 1 needs one value, the head id. Kinds 2 to 4 need two, a document id and a
                // row number, because the queries below index outParams[0] and outParams[1].
                switch (contextKind)
                {
                    case 1:
                        if (k < 1)
                            throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(d), "1", contextKind));
                        break;
                    case 2:
                        if (k < 2)
                            throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(d), "2", contextKind));
                        break;
                    case 3:
                        if (k < 2)
                            throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(d), "2", contextKind));
                        break;
                    case 4:
                        if (k < 2)
                            throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(d), "2", contextKind));
                        break;
                }
                // Because contextKind was already limited to 1 to 4, one of the cases below always
                // replaces this empty string.
                sql         = string.Empty;
                switch (contextKind)
                {
                    case 1:
                        // Convert.ToInt64 throws FormatException on decoded values that are not
                        // numeric. Only numbers reach the SQL text.
                        sql = string.Format("SELECT Product FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = {0}", Convert.ToInt64(outParams[0]));
                        break;
                    case 2:
                        sql = string.Format("SELECT Inventory FROM StoreDocumentsRows WITH (NOLOCK) WHERE StoreDocId = {0} AND NumberRow = {1}", Convert.ToInt64(outParams[0]), Convert.ToInt64(outParams[1]));
                        break;
                    case 3:
                        sql = string.Format("SELECT Inventory FROM ArticleVchRows WITH (NOLOCK) WHERE ArticleVoucherId = {0} AND RowNumber = {1}", Convert.ToInt64(outParams[0]), Convert.ToInt64(outParams[1]));
                        break;
                    case 4:
                        sql = string.Format("SELECT Inventory FROM InvoicesRows WITH (NOLOCK) WHERE InvoiceId = {0} AND RowNumber = {1}", Convert.ToInt64(outParams[0]), Convert.ToInt64(outParams[1]));
                        break;
                }
                // k is reused, now to hold the material's inventory id. If the word is flagged
                // null after this lookup, the method returns and the result stays false.
                k           = ValueDBINT(d.Handle, sql, Expr.ExprWord, false);
                if (Expr.ExprWord.IsNull)
                    return;
                // ISNULL and CAST turn missing codes into empty strings, so the string casts below
                // never meet DBNull. Only TypeOfMaterialStock is checked for DBNull.
                sql         = string.Format(@"SELECT TypeOfMaterialStock, ISNULL(CAST(DigitCode AS VARCHAR(30)), '') AS S1,
                               ISNULL(SymbolCode, '') AS S2 FROM MaterialStocks WITH (NOLOCk) WHERE IdNumber = {0}", k);
                dataAdp     = new SqlDataAdapter(sql, d.Handle);
                dataSet     = new DataSet();
                // Opening the connection explicitly keeps it open across both Fill calls. Fill
                // opens a closed connection only for its own duration.
                if (!(d.Handle.State == ConnectionState.Open))
                    d.Handle.Open();
                dataAdp.Fill(dataSet, "ResultTable");
                dataTbl     = dataSet.Tables[0];
                k           = 0;
                digitCode   = string.Empty;
                symbolCode  = string.Empty;
                if (dataTbl.Rows.Count > 0)
                {
                    dRow    = dataTbl.Rows[0];
                    if (dRow[0] is DBNull)
                        return;
                    // The unboxing casts require smallint for TypeOfMaterialStock; any other
                    // column type throws InvalidCastException.
                    k          = (short)dRow[0];
                    digitCode  = (string)dRow[1];
                    symbolCode = (string)dRow[2];
                }
                else
                    return;
                // The material's type must equal the requested nomenclature. For example,
                // nomenclature 905 against a stock of type 902 returns false.
                if (nomenclature != k)
                    return;
                // Reads how codes of this nomenclature are compared (KindCode) and their padded
                // width (MaxCodeLength). Both are unboxed as byte, so the columns must be tinyint.
                sql         = string.Format(@"SELECT KindCode, MaxCodeLength FROM ListOfNomenclatures WITH (NOLOCK)
                               WHERE Nomenclature = {0}", k);
                dataAdp     = new SqlDataAdapter(sql, d.Handle);
                dataSet     = new DataSet();
                dataAdp.Fill(dataSet, "ResultTable");
                dataTbl     = dataSet.Tables[0];
                kindCode    = 0;
                maxLength   = 0;
                if (dataTbl.Rows.Count > 0)
                {
                    dRow    = dataTbl.Rows[0];
                    if (dRow[0] is DBNull)
                        return;
                    kindCode = (byte)dRow[0];
                    if (dRow[1] is DBNull)
                        return;
                    maxLength = (byte)dRow[1];
                }
                else
                    return;
                // Kind 2 compares against the symbol code and kind 1 against the zero-padded digit
                // code. Any other kind leaves the result false.
                switch (kindCode)
                {
                    case 2:
                        k   = code.Length;
                        // A given code longer than the stored symbol code leaves the result false.
                        if (k <= symbolCode.Length && code.Equals(symbolCode.Substring(0, k), StringComparison.OrdinalIgnoreCase))
                            Expr.Result = true;
                        break;
                    case 1:
                        // Left-pads the digit code to the nomenclature's width. For example,
                        // DigitCode "123" with MaxCodeLength 6 becomes "000123". Then "0001"
                        // matches as a prefix, while "0002" and "0001234" do not.
                        digitCode = new string('0', maxLength - digitCode.Length) + digitCode;
                        k   = code.Length;
                        if (k <= digitCode.Length && code.Equals(digitCode.Substring(0, k), StringComparison.OrdinalIgnoreCase))
                            Expr.Result = true;
                        break;
                }
            }
            else
            {
                // Outside the calculate state, the arguments are only type-checked: integer,
                // integer, string.
                CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtInteger, Expr.GetExprValueTypes(0));
                CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtInteger, Expr.GetExprValueTypes(1));
                CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtString, Expr.GetExprValueTypes(2));
            }
        }

        // DAR(<Код документа>, <Код документооборота>, <Код состояния>)
        public static void MatchesRowContext(TExpression Expr, TParserState ParserState)
        {
            // Compares the word's three integer arguments with the first three entries of the form
            // context, in order. All three must match.
            TDBNativeExpression d = (TDBNativeExpression)Expr;
            object[] CurrContext;
            if (ParserState == TParserState.psCalculate)
            {
                // The form context is expected to hold at least three int values; no context
                // gives false, a shorter context throws here.
                CurrContext = (object[])GetFormContext2(d, true);
                // The && chain short-circuits, so a null context gives false before any entry is
                // indexed. For example, arguments (5, 2, 7) against context [5, 2, 8] give false.
                Expr.Result = CurrContext != null &&
                              ((int)Expr.GetValues(0) == (int)CurrContext[0]) &&
                              ((int)Expr.GetValues(1) == (int)CurrContext[1]) &&
                              ((int)Expr.GetValues(2) == (int)CurrContext[2]);
            }
            else
            {
                // Each of the three arguments must be type-compatible with integer, which the int
                // unboxing above depends on.
                CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtInteger, Expr.GetExprValueTypes(0));
                CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtInteger, Expr.GetExprValueTypes(1));
                CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtInteger, Expr.GetExprValueTypes(2));
            }
        }
    }
}
