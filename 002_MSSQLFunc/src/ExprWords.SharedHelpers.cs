/*
 * Computes values for parser expression words by reading a context from the expression's
 * parameters, building one SELECT per call and reading a single typed value back through a shared
 * family of readers. _InvGroup_K and _InvGroup_L take the context layout [header id, row number,
 * invoice flag], pick a table and column from the first argument, and return a number or a
 * dd.MM.yyyy string. Each ValueDB* reader opens the connection when needed, fills a DataSet and
 * returns the first column of the first row. Each reader also sets ExprWord.IsNull, so callers can
 * tell a missing or NULL value from a real zero or empty string. The rest are helpers: context
 * lookup, string and number normalising, account lookups, argument validation against an account's
 * InOrder codes, and re-running an evaluate proc on a new expression built from chosen arguments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using DBNativeParser;

namespace MSSQLFunc
{
    public partial class ExprWords
    {
        /// <summary>
        /// Acts only in psCalculate; in any other parser state Result is left untouched. The result
        /// is a double read through ValueToDBFLT8, or 0 when the chosen case builds no query.
        /// </summary>
        public static void _InvGroup_K(TExpression Expr, TParserState ParserState)
        {
            if (ParserState == TParserState.psCalculate)
            {
                TDBNativeExpression nexpr = (TDBNativeExpression)Expr;
                // The argument must be a boxed int, because unboxing any other type throws
                // InvalidCastException before the byte conversion.
                byte P1 = (byte)(int)nexpr.GetValues(0);  // 1=Фактура, 2=Пар.фактура, 3=Артикулна разп., 4=Оферта, 5=Договор, 6-10=ТипДок1-5, 11-15=ТипДок1-5, 16-17=Склад/Дирекция, 18=Поръчка, 19=Заявка, 20=%ДДС, 21=Начин на доставка
                // ctx[0] is the header IdNumber, ctx[1] the row number used by the row-level
                // cases, and ctx[2] equals 1 when the header is a SupplyInvoiceHead record and
                // anything else for a SupplyArtVchHead record.
                object[] ctx = (object[])GetFormContext0("SUPPINVDIGITSIGNCONTEXT", Expr, true);
                int id = (int)ctx[0];
                int rownumber = (int)ctx[1];
                bool IsInvoice = ((int)ctx[2] == 1);
                string sql = string.Empty;
                string fieldname = string.Empty;
                string whereclause = string.Empty;
                string tablename = string.Empty;
                switch (P1)
                {
                    case 1:   // Фактура
                    case 2:   // Пар.фактура
                        // An ArtVch header is first swapped for its linked invoice id, so the
                        // query below always reads SupplyInvoiceHead; RaiseExcept is true, so a
                        // missing ArtVch header throws S_RecordNotFound.
                        if (!IsInvoice)
                        {
                            sql = string.Format(@" SELECT TOP 1 InvoiceId FROM SupplyArtVchHead WITH (NOLOCK) WHERE IdNumber = {0}", id);   // за АРВ показваме номера на Фактурата
                            id = ValueDBINT(nexpr.Handle, sql, nexpr.ExprWord, true);
                        }
                        fieldname = (P1 == 1) ? "InvoiceNumber" : "ProformaInvNumber";
                        sql = string.Format("SELECT {0} FROM SupplyInvoiceHead WITH (NOLOCK) WHERE IdNumber = {1}", fieldname, id);
                        break;
                    // For an invoice no query is built, so sql stays empty and the result below
                    // becomes 0.
                    case 3:   // Артикулна разп.
                        if (!IsInvoice)
                            sql = string.Format("SELECT ArtVchNumber FROM SupplyArtVchHead WITH (NOLOCK) WHERE IdNumber = {0}", id);
                        break;
                    case 4:   // Оферта
                        tablename = (IsInvoice) ? "SupplyInvoiceHead" : "SupplyArtVchHead";
                        fieldname = (IsInvoice) ? "OfferId" : "SupplyOffersId";
                        sql = string.Format(@" SELECT {0} FROM {1} WITH (NOLOCK) WHERE IdNumber = {2} ", fieldname, tablename, id);
                        // RaiseExcept is false here, so a missing header or a NULL link yields 0,
                        // which leaves sql empty and the result 0 instead of an exception.
                        id = ValueDBINT(nexpr.Handle, sql, nexpr.ExprWord, false);
                        sql = (id == 0) ? "" : " SELECT OfferNumber FROM OfferHead WITH (NOLOCK) WHERE IdNumber = " + id.ToString();
                        break;
                    case 5:   // Договор
                    case 6:   // ТипДок1
                    case 7:   // ТипДок2
                    case 8:   // ТипДок3
                    case 9:   // ТипДок4
                    case 10:  // ТипДок5
                    case 11:  // ТипДок1
                    case 12:  // ТипДок2
                    case 13:  // ТипДок3
                    case 14:  // ТипДок4
                    case 15:  // ТипДок5
                    case 16:  // Склад
                    case 17:  // Дирекция
                        switch (P1)   // изчисляваме полето за извличане
                        {
                            case 5: fieldname = "ContractNumber"; break;   // Договор
                            case 16: fieldname = "Store"; break;   // Склад
                            case 17: fieldname = "DirStore"; break;    // Дирекция
                            // The suffix cycles 1 to 5 through (P1-1)%5+1, so both 6–10 and 11–15
                            // map to fields 1–5. For example, P1=7 gives (6%5)+1=2 and
                            // InvoiceUserI2, and P1=15 gives (14%5)+1=5; the table chosen below is
                            // what tells the two ranges apart.
                            default: fieldname = ((IsInvoice) ? "InvoiceUserI" : "ArtVchUserI") + (((P1 - 1) % 5) + 1).ToString(); break;   // TypeDoc1-5
                        }
                        // ISNULL makes a NULL column read as 0 rather than going through the
                        // DBNull branch of the reader.
                        fieldname = "ISNULL(" + fieldname + ", 0)";
                        // For an invoice, Store is always read from the rows table, even though
                        // the other header-level codes read the head table.
                        if ((IsInvoice) && (P1 == 16))   // Склад
                            tablename = "SupplyInvoiceRows";
                        else
                        {
                            tablename = (IsInvoice) ? "SupplyInvoice" : "SupplyArtVch";
                            // The Head or Rows suffix is chosen from the interval checks on P1.
                            // The resulting name then decides the WHERE clause below.
                            tablename += ( (IsValueInInterval(P1, 1, 10)) || (IsValueInInterval(P1, 16, 17)) ) ? "Head" : "Rows";
                        }
                        // Head tables are keyed by IdNumber alone, while Rows tables need the
                        // parent id plus RowNumber from ctx[1]. For example, an ArtVch context
                        // with P1=12 queries SupplyArtVchRows WHERE SupplyArtVchId = id AND
                        // RowNumber = rownumber.
                        if (tablename.ToUpper().IndexOf("HEAD") != -1)
                            whereclause = " WHERE IdNumber = " + id.ToString();
                        else
                            whereclause = string.Format(" WHERE {0} = {1} AND RowNumber = {2}", (IsInvoice) ? "SupplyInvoiceId" : "SupplyArtVchId", id, rownumber);
                        sql = string.Format("SELECT {0}  FROM {1} WITH (NOLOCK) {2} ", fieldname, tablename, whereclause);
                        break;
                    case 18:  // Поръчка
                        tablename = (IsInvoice) ? "SupplyInvoiceRows" : "SupplyArtVchRows";
                        fieldname = (IsInvoice) ? "SupplyInvoiceId" : "SupplyArtVchId";
                        sql = string.Format(" SELECT SupplyOrderId FROM {0} WITH (NOLOCK) WHERE {1} = {2} AND RowNumber = {3} ", tablename, fieldname, id, rownumber);
                        break;
                    case 19:  // Заявка
                        tablename = (IsInvoice) ? "SupplyInvoiceRows" : "SupplyArtVchRows";
                        fieldname = (IsInvoice) ? "SupplyInvoiceId" : "SupplyArtVchId";
                        sql = string.Format(" SELECT SupplyRequestsId FROM {0} WITH (NOLOCK) WHERE {1} = {2}  AND RowNumber = {3} ", tablename, fieldname, id, rownumber);
                        break;
                    case 20:  // %ДДС
                        tablename = (IsInvoice) ? "SupplyInvoiceRows" : "SupplyArtVchRows";
                        fieldname = (IsInvoice) ? "SupplyInvoiceId" : "SupplyArtVchId";
                        sql = string.Format(" SELECT PercentVAT FROM {0} WITH (NOLOCK) WHERE {1} = {2}  AND RowNumber = {3} ", tablename, fieldname, id, rownumber);
                        break;
                    case 21:  // Начин на доставка
                        tablename = (IsInvoice) ? "SupplyInvoiceRows" : "SupplyArtVchRows";
                        fieldname = (IsInvoice) ? "SupplyInvoiceId" : "SupplyArtVchId";
                        sql = string.Format(" SELECT VATDeliveryType FROM {0} WITH (NOLOCK) WHERE {1} = {2}  AND RowNumber = {3} ", tablename, fieldname, id, rownumber);
                        break;
                    default :  // other
                        // Any P1 outside 1–21, including 0, throws S_InvalidParamValue.
                        throw new System.Exception(string.Format(ParseConstants.S_InvalidParamValue, P1, "първи", "InvDigitSign"));
                }
                // Text columns such as InvoiceNumber go through double.Parse in ValueToDBFLT8, so
                // a non-numeric value throws FormatException. A missing row throws because
                // RaiseExcept is true.
                if (sql.Trim() == "")
                    nexpr.Result = 0;
                else
                    nexpr.Result = ValueToDBFLT8(nexpr.Handle, sql, nexpr.ExprWord, true);
            }
        }

        /// <summary>
        /// Has the same context and dispatch shape as _InvGroup_K, but every case reads a date
        /// column, and Result is set to a dd.MM.yyyy string or to "" when there is nothing to read.
        /// </summary>
        public static void _InvGroup_L(TExpression Expr, TParserState ParserState)
        {
            if (ParserState == TParserState.psCalculate)
            {
                TDBNativeExpression nexpr = (TDBNativeExpression)Expr;
                byte P1 = (byte)(int)nexpr.GetValues(0);  // 1=ДатаНаФактура, 2=ДатаНаПФ, 3=ДатаНаАРВ, 4=ДатаНаОфертата, 5=Маturity (+ 6-10=ДатаДок1-5/ArtVch)
                object[] ctx = (object[])GetFormContext0("SUPPINVDIGITSIGNCONTEXT", Expr, true);
                int id = (int)ctx[0];
                bool IsInvoice = ((int)ctx[2] == 1);
                string sql = string.Empty;
                string fieldname = string.Empty;
                string tablename = string.Empty;
                switch (P1)
                {
                    case 1:   // ДатаНаФактура
                    case 2:   // ДатаНаПФ
                        // As in _InvGroup_K, an ArtVch header is replaced by its linked invoice id
                        // so that the invoice's own date is read.
                        if (!IsInvoice)
                        {
                            sql = string.Format("SELECT TOP 1 InvoiceId FROM SupplyArtVchHead WITH (NOLOCK) WHERE IdNumber = {0}", id);   // за АРВ показваме ДатаНаФактурата
                            id = ValueDBINT(nexpr.Handle, sql, nexpr.ExprWord, true);
                        }
                        fieldname = (P1 == 1) ? "InvoiceDate" : "ProformaInvDate";
                        sql = string.Format("SELECT {0} FROM SupplyInvoiceHead WITH (NOLOCK) WHERE IdNumber = {1}", fieldname, id);
                        break;
                    case 3:   // ДатаНаАРВ
                        if (!IsInvoice)
                            sql = string.Format("SELECT ArtVchDate FROM SupplyArtVchHead WITH (NOLOCK) WHERE IdNumber = {0}", id);
                        break;
                    case 4:   // ДатаНаОфертата
                        tablename = (IsInvoice) ? "SupplyInvoiceHead" : "SupplyArtVchHead";
                        fieldname = (IsInvoice) ? "OfferId" : "SupplyOffersId";
                        sql = string.Format(@" SELECT {0} FROM {1} WITH (NOLOCK) WHERE IdNumber = {2} ", fieldname, tablename, id);
                        // A missing or NULL offer link gives id 0 without throwing, which leaves
                        // sql empty and the result "".
                        id = ValueDBINT(nexpr.Handle, sql, nexpr.ExprWord, false);
                        sql = (id == 0) ? "" : " SELECT OfferDate FROM OfferHead WITH (NOLOCK) WHERE IdNumber = " + id.ToString();
                        break;
                    case 5:   // Маturity
                    case 6:   // ТипДок1
                    case 7:   // ТипДок2
                    case 8:   // ТипДок3
                    case 9:   // ТипДок4
                    case 10:  // ТипДок5
                        // Code 5 reads Maturity; 6–10 map to user date fields 1–5 by the same
                        // modulo rule, for example P1=8 on ArtVch gives (7%5)+1=3 and
                        // ArtVchUserD3. All of these read the head table.
                        fieldname = (P1 == 5) ? "Maturity" : ((IsInvoice) ? "InvoiceUserD" : "ArtVchUserD") + (((P1 - 1) % 5) + 1).ToString();
                        tablename = (IsInvoice) ? "SupplyInvoiceHead" : "SupplyArtVchHead";
                        sql = string.Format("SELECT {0}  FROM {1} WITH (NOLOCK)  WHERE IdNumber = {2} ", fieldname, tablename, id);
                        break;
                    default :  // other
                        throw new System.Exception(string.Format(ParseConstants.S_InvalidParamValue, P1, "първи", "InvDigitSign"));
                }
                if (sql.Trim() == "")
                    nexpr.Result = "";
                else
                {
                    // ValueDBDate returns DateTime.MinValue for a NULL column, so it is formatted
                    // first and then replaced by an empty string when IsNull is set. This keeps a
                    // NULL date from showing as the minimum date.
                    nexpr.Result = ValueDBDate(nexpr.Handle, sql, nexpr.ExprWord, true).ToString("dd.MM.yyyy");
                    if (nexpr.ExprWord.IsNull) nexpr.Result = string.Empty;
                }
            }
        }

        /// <summary>
        /// Defines the contract shared by the ValueDB* readers. The SELECT runs on conn, only the
        /// first column of the first row is read, and ExprWord.IsNull is set on every return path.
        /// A missing row throws S_RecordNotFound when RaiseExcept is true; otherwise a missing row
        /// and a NULL value both return the type's default with IsNull true.
        /// </summary>
        private static bool ValueDBBIT(SqlConnection conn, string sql, TExprWord ExprWord, bool RaiseExcept)
        {
            SqlDataAdapter adapter = new SqlDataAdapter(sql, conn);
            DataSet dataSet = new DataSet();
            // The connection is opened only when it is not already open, and it is never closed
            // here, so the caller keeps ownership of it.
            if (conn.State != ConnectionState.Open)
                conn.Open();
            adapter.Fill(dataSet, "ResultTable");
            DataTable table = dataSet.Tables[0];
            if (table.Rows.Count == 0)
            {
                if (RaiseExcept)
                    throw new Exception(string.Format(ParseConstants.S_RecordNotFound, ExprWord.Name));
                ExprWord.IsNull = true;
                return false;
            }
            object value = table.Rows[0][0];
            if (value is DBNull)
            {
                ExprWord.IsNull = true;
                return false;
            }
            ExprWord.IsNull = false;
            // A non-bool value goes through bool.Parse of its text, so only "True" or "False" in
            // any letter case is accepted, and anything else throws FormatException.
            return (value is bool) ? (bool)value : bool.Parse(value.ToString());
        }

        private static DateTime ValueDBDate(SqlConnection conn, string sql, TExprWord ExprWord, bool RaiseExcept)
        {
            SqlDataAdapter adapter = new SqlDataAdapter(sql, conn);
            DataSet dataSet = new DataSet();
            if (conn.State != ConnectionState.Open)
                conn.Open();
            adapter.Fill(dataSet, "ResultTable");
            DataTable table = dataSet.Tables[0];
            if (table.Rows.Count == 0)
            {
                if (RaiseExcept)
                    throw new Exception(string.Format(ParseConstants.S_RecordNotFound, ExprWord.Name));
                ExprWord.IsNull = true;
                return DateTime.MinValue;
            }
            object value = table.Rows[0][0];
            if (value is DBNull)
            {
                ExprWord.IsNull = true;
                return DateTime.MinValue;
            }
            ExprWord.IsNull = false;
            // A direct unbox, so the column must be a date/time type; any other type throws
            // InvalidCastException.
            return (DateTime)value;
        }

        private static string ValuePDBCHAR(SqlConnection conn, string sql, TExprWord ExprWord, bool RaiseExcept)
        {
            SqlDataAdapter adapter = new SqlDataAdapter(sql, conn);
            DataSet dataSet = new DataSet();
            if (conn.State != ConnectionState.Open)
                conn.Open();
            adapter.Fill(dataSet, "ResultTable");
            DataTable table = dataSet.Tables[0];
            if (table.Rows.Count == 0)
            {
                if (RaiseExcept)
                    throw new Exception(string.Format(ParseConstants.S_RecordNotFound, ExprWord.Name));
                ExprWord.IsNull = true;
                return string.Empty;
            }
            object value = table.Rows[0][0];
            if (value is DBNull)
            {
                ExprWord.IsNull = true;
                return string.Empty;
            }
            ExprWord.IsNull = false;
            // Non-string values come back as ToString() text, for example a numeric column becomes
            // its current-culture text.
            return (value is string) ? (string)value : value.ToString();
        }

        private static int ValueDBINT(SqlConnection conn, string sql, TExprWord ExprWord, bool RaiseExcept)
        {
            SqlDataAdapter adapter = new SqlDataAdapter(sql, conn);
            DataSet dataSet = new DataSet();
            if (conn.State != ConnectionState.Open)
                conn.Open();
            adapter.Fill(dataSet, "ResultTable");
            DataTable table = dataSet.Tables[0];
            if (table.Rows.Count == 0)
            {
                if (RaiseExcept)
                    throw new Exception(string.Format(ParseConstants.S_RecordNotFound, ExprWord.Name));
                ExprWord.IsNull = true;
                return 0;
            }
            object value = table.Rows[0][0];
            if (value is DBNull)
            {
                ExprWord.IsNull = true;
                return 0;
            }
            ExprWord.IsNull = false;
            // A non-int value, such as a bigint or a numeric string, goes through int.Parse of its
            // text and throws on overflow or non-integer text.
            return (value is int) ? (int)value : int.Parse(value.ToString());
        }

        /// <summary>
        /// The only reader that takes SqlParameters; they are added to the SelectCommand before
        /// Fill so that the SQL can reference them.
        /// </summary>
        private static double ValueToDBFLT8(SqlConnection conn, string sql, TExprWord ExprWord, bool RaiseExcept, params SqlParameter[] Parameters)
        {
            SqlDataAdapter adapter = new SqlDataAdapter(sql, conn);
            adapter.SelectCommand.Parameters.AddRange(Parameters);
            DataSet dataSet = new DataSet();
            if (conn.State != ConnectionState.Open)
                conn.Open();
            adapter.Fill(dataSet, "ResultTable");
            DataTable table = dataSet.Tables[0];
            if (table.Rows.Count == 0)
            {
                if (RaiseExcept)
                    throw new Exception(string.Format(ParseConstants.S_RecordNotFound, ExprWord.Name));
                ExprWord.IsNull = true;
                return 0d;
            }
            object value = table.Rows[0][0];
            if (value is DBNull)
            {
                ExprWord.IsNull = true;
                return 0d;
            }
            ExprWord.IsNull = false;
            // Non-double values are formatted with ToString and parsed back with double.Parse,
            // both in the current culture. For example, a decimal column comes back through its
            // text form.
            return (value is double) ? (double)value : double.Parse(value.ToString());
        }

        /// <summary>
        /// Builds the parameter name from the expression word, for example a word named "abc" gives
        /// "ABCCONTEXT".
        /// </summary>
        private static string GetFormContext2Name(TExpression Expr)
        {
            return ConceptTools_UpStr(Expr.ExprWord.Name) + "CONTEXT";
        }

        /// <summary>
        /// Follows the same lookup rules as GetFormContext0, but takes the context name from the
        /// trimmed, upper-cased expression word name plus "CONTEXT".
        /// </summary>
        private static object GetFormContext2(TExpression Expr, bool NullIfAnyIsNull)
        {
            TDBNativeExpression nexpr = (TDBNativeExpression)Expr;
            string name = ConceptTools_UpStr(nexpr.ExprWord.Name.Trim());
            try
            {
                object value = nexpr.Params.GetParamValue(name + "CONTEXT");
                if (value == null)
                    return null;
                if (value is Array)
                {
                    object[] items = (object[])value;
                    if (NullIfAnyIsNull)
                    {
                        foreach (object item in items)
                            if (item == null)
                                return null;
                    }
                    if (items.GetLength(0) == 1)
                        return items[0];
                }
                else
                {
                    string text = value.ToString().Trim();
                    if (text.IndexOf("NULL", StringComparison.OrdinalIgnoreCase) > -1 || text.Length == 0)
                        return null;
                }
                return value;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ParseConstants.rErrInvContext, name + "CONTEXT", ex.Message));
            }
        }

        private static string GetFormContextName(string tablename)
        {
            return ConceptTools_UpStr(tablename.Trim()) + "CONTEXT";
        }

        /// <summary>
        /// Follows the same lookup rules as GetFormContext0, with the name built from the trimmed,
        /// upper-cased tablename plus "CONTEXT".
        /// </summary>
        private static object GetFormContext(string tablename, TExpression Expr, bool NullIfAnyIsNull)
        {
            string contextname = GetFormContextName(tablename);
            try
            {
                TDBNativeExpression nexpr = (TDBNativeExpression)Expr;
                object value = nexpr.Params.GetParamValue(contextname);
                if (value == null)
                    return null;
                if (value is Array)
                {
                    object[] items = (object[])value;
                    if (NullIfAnyIsNull)
                    {
                        foreach (object item in items)
                            if (item == null)
                                return null;
                    }
                    if (items.GetLength(0) == 1)
                        return items[0];
                }
                else
                {
                    string text = value.ToString().Trim();
                    if (text.IndexOf("NULL", StringComparison.OrdinalIgnoreCase) > -1 || text.Length == 0)
                        return null;
                }
                return value;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ParseConstants.rErrInvContext, contextname, ex.Message));
            }
        }

        /// <summary>
        /// A null parameter gives null. For an array, NullIfAnyIsNull turns any null element into a
        /// null result, a one-element array is unwrapped to its element, and a longer array is
        /// returned whole. For a scalar, blank text or text containing "NULL" anywhere in any case
        /// gives null, so "annulled" also gives null. Any exception is rethrown as rErrInvContext
        /// with the context name and the original message, without the inner exception.
        /// </summary>
        private static object GetFormContext0(string contextname, TExpression Expr, bool NullIfAnyIsNull)
        {
            try
            {
                TDBNativeExpression nexpr = (TDBNativeExpression)Expr;
                object value = nexpr.Params.GetParamValue(contextname);
                if (value == null)
                    return null;
                if (value is Array)
                {
                    // The cast needs an array of reference type; an int[] throws
                    // InvalidCastException here, which the catch rewraps.
                    object[] items = (object[])value;
                    if (NullIfAnyIsNull)
                    {
                        foreach (object item in items)
                            if (item == null)
                                return null;
                    }
                    if (items.GetLength(0) == 1)
                        return items[0];
                }
                else
                {
                    string text = value.ToString().Trim();
                    if (text.IndexOf("NULL", StringComparison.OrdinalIgnoreCase) > -1 || text.Length == 0)
                        return null;
                }
                return value;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ParseConstants.rErrInvContext, contextname, ex.Message));
            }
        }

        private static bool ConceptTools_IsInteger(string s)
        {
            int result;
            // Uses int.TryParse with current-culture integer rules, so "1.5" and "" both give
            // false.
            return int.TryParse(s, out result);
        }

        private static bool ConceptTools_IsNumeric(string s)
        {
            // Commas become dots before parsing, so "1,5" and "1.5" are both accepted in any
            // culture.
            string text = s.Trim().Replace(',', '.');
            double result;
            // Because commas are already dots, a thousands separator can only be a dot here.
            // "1,000" becomes "1.000" and parses as 1, while "1,000.5" becomes "1.000.5" and is
            // rejected.
            return double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result);
        }

        private static int ConceptTools_Hex2Int(char ch)
        {
            // Converts a single hex character to 0–15, for example 'B' gives 11; a non-hex
            // character throws FormatException.
            return int.Parse(ch.ToString(), NumberStyles.AllowHexSpecifier);
        }

        private static string ConceptTools_UpStr(string s)
        {
            // ToUpper uses the current culture.
            return s.ToUpper();
        }

        private static string ConceptTools_UpX(object obj)
        {
            if (obj == null)
                return string.Empty;
            // null gives an empty string; otherwise the text is trimmed and then upper-cased.
            return ConceptTools_UpStr(obj.ToString().Trim());
        }

        private static string ConceptTools_Date2Str(DateTime dt)
        {
            return dt.ToString(ParseConstants.CommonDateFormat);
        }

        /// <summary>
        /// Strips every leading and every trailing single or double quote, in any mix, while inner
        /// quotes stay. For example, "'a'b\"'" gives a'b, and a value made only of quotes gives "".
        /// </summary>
        private static string ConceptTools_StripQuotes(string s)
        {
            string text = s.Trim();
            if (text.Length == 0)
                return text;
            while (text.Length > 0 && (text[0] == '\'' || text[0] == '"'))
                text = text.Remove(0, 1);
            if (text.Length == 0)
                return text;
            while (text.Length > 0 && (text[text.Length - 1] == '\'' || text[text.Length - 1] == '"'))
                text = text.Remove(text.Length - 1);
            return text;
        }

        private static string ConceptTools_Qx(object obj)
        {
            // null becomes ''; otherwise any outer quotes are stripped before the text is wrapped
            // in single quotes once.
            string text = (obj == null) ? string.Empty : ConceptTools_StripQuotes(obj.ToString());
            return string.Format("'{0}'", text);
        }

        private static double ConceptTools_F2D(object obj)
        {
            if (obj == null)
                return 0d;
            // Unboxes directly, so obj must be a boxed double; a boxed int or decimal throws
            // InvalidCastException.
            return (double)obj;
        }

        /// <summary>
        /// Maps names case-insensitively to a column, with the P and G prefixes sharing each
        /// target. For example, "gkor1c" gives UnAnSign1ValueCredit, and any unknown name gives "".
        /// </summary>
        private static string ConceptTools_RetFieldByConV(string s)
        {
            s = s.ToUpper();
            switch (s)
            {
                case "PKOR":
                case "GKOR":
                    return "RowSum";
                case "PKOR1D":
                case "GKOR1D":
                    return "UnAnSign1ValueDebit";
                case "PKOR1C":
                case "GKOR1C":
                    return "UnAnSign1ValueCredit";
                case "GKOR2D":
                case "PKOR2D":
                    return "UnAnSign2ValueDebit";
                case "GKOR2C":
                case "PKOR2C":
                    return "UnAnSign2ValueCredit";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Works like ConceptTools_RetFieldByConV for names with the extra M prefix.
        /// </summary>
        private static string ConceptTools_RetFieldByConG(string s)
        {
            s = s.ToUpper();
            switch (s)
            {
                case "MPKOR":
                case "MGKOR":
                    return "RowSum";
                case "MPKOR1D":
                case "MGKOR1D":
                    return "UnAnSign1ValueDebit";
                case "MPKOR1C":
                case "MGKOR1C":
                    return "UnAnSign1ValueCredit";
                case "MPKOR2D":
                case "MGKOR2D":
                    return "UnAnSign2ValueDebit";
                case "MPKOR2C":
                case "MGKOR2C":
                    return "UnAnSign2ValueCredit";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Refills sl and returns its count. An array input becomes one trimmed entry per element,
        /// with null elements stored as "NULL", and acckind is left unchanged. A scalar stores its
        /// first character in acckind, so an empty string makes text[0] throw
        /// IndexOutOfRangeException.
        /// </summary>
        private static int __DecodeANPRxOutput(object _ss, ref char acckind, ref List<string> sl)
        {
            sl.Clear();
            if (_ss is Array)
            {
                foreach (object item in (object[])_ss)
                {
                    if (item == null)
                        sl.Add("NULL");
                    else
                        sl.Add(item.ToString().Trim());
                }
            }
            else
            {
                string text = _ss.ToString().Trim();
                acckind = text[0];
                char kind = char.ToUpper(acckind);
                // With a D or C prefix in either case, the rest is split on '|'. Numeric parts are
                // trimmed and other parts are kept as they are, for example "D12 | ab" gives "12"
                // and " ab".
                if (kind == 'D' || kind == 'C')
                {
                    text = text.Remove(0, 1);
                    foreach (string part in text.Split('|'))
                    {
                        if (ConceptTools_IsNumeric(part))
                            sl.Add(part.Trim());
                        else
                            sl.Add(part);
                    }
                }
                else
                    sl.Add(text);
            }
            return sl.Count;
        }

        private static string __FirstDate(int m, int y)
        {
            // Always produces dd-MM-yyyy with a two-digit month, independent of CommonDateFormat,
            // for example month 3 of year y gives "01-03-y".
            return string.Format("01-{0:d2}-{1}", m, y);
        }

        private static string __LastDate(int m, int y)
        {
            // DaysInMonth accounts for leap years, so February gets 29 days in a leap year; a
            // month outside 1–12 throws ArgumentOutOfRangeException.
            int lastDay = DateTime.DaysInMonth(y, m);
            DateTime date = new DateTime(y, m, lastDay);
            return date.ToString(ParseConstants.CommonDateFormat);
        }

        private static int GetCurYear(TDBNativeExpression NExpr)
        {
            string sql = "SELECT DB_NAME() AS S1";
            string dbName = ValuePDBCHAR(NExpr.Handle, sql, NExpr.ExprWord, true);
            // The year is taken as the four characters starting at index 16 of the current
            // database name. A shorter name makes Substring throw, and non-digit characters make
            // int.Parse throw.
            string year = dbName.Substring(16, 4);
            if (year.Length == 4)
                return int.Parse(year);
            return 0;
        }

        private static int GetAccMonth(TDBNativeExpression NExpr)
        {
            string sql = "SELECT Value FROM Parameters WITH (NOLOCK) WHERE InModule = 2 AND Number = 1";
            string value = ValuePDBCHAR(NExpr.Handle, sql, NExpr.ExprWord, true);
            // A NULL or empty value gives month 1, while a missing Parameters row throws because
            // RaiseExcept is true.
            if (string.IsNullOrEmpty(value))
                return 1;
            return int.Parse(value);
        }

        /// <summary>
        /// Unlike GetAccMonth, this reads the table without ValueDB* and without touching IsNull. A
        /// missing row throws with "ParamValue" as the name, NULL gives "", and a non-string column
        /// throws InvalidCastException on the cast.
        /// </summary>
        private static string ParamValue(SqlConnection conn, byte InModule, byte Number)
        {
            string sql = string.Format("SELECT Value FROM Parameters WITH (NOLOCK) WHERE InModule = {0} AND Number = {1}", InModule, Number);
            SqlDataAdapter adapter = new SqlDataAdapter(sql, conn);
            DataSet dataSet = new DataSet();
            if (conn.State != ConnectionState.Open)
                conn.Open();
            adapter.Fill(dataSet, "ResultTable");
            DataTable table = dataSet.Tables[0];
            if (table.Rows.Count == 0)
                throw new Exception(string.Format(ParseConstants.S_RecordNotFound, "ParamValue"));
            object value = table.Rows[0][0];
            if (value is DBNull)
                return string.Empty;
            return (string)value;
        }

        private static int GetKindForAcc(TDBNativeExpression NExpr, string account)
        {
            // Single quotes in the account are doubled for the SQL literal and null becomes an
            // empty account; an account with no row throws S_RecordNotFound.
            string sql = string.Format("SELECT Kind FROM Accounts WITH (NOLOCK) WHERE Account = '{0}'", (account ?? string.Empty).Replace("'", "''"));
            return ValueDBINT(NExpr.Handle, sql, NExpr.ExprWord, true);
        }

        private static string GetInOrderForAcc(TDBNativeExpression NExpr, string account)
        {
            string sql = string.Format("SELECT InOrder FROM Accounts WITH (NOLOCK) WHERE Account = '{0}'", (account ?? string.Empty).Replace("'", "''"));
            return ValuePDBCHAR(NExpr.Handle, sql, NExpr.ExprWord, true);
        }

        /// <summary>
        /// Builds the string form that __DecodeANPRxOutput splits: the upper-cased kind letter
        /// followed directly by the arguments joined with '|'. NULL and AN2 arguments contribute
        /// their word name and the others their value with quotes stripped, for example kind 'd'
        /// with '401' and NULL gives "D401|NULL". With no arguments, the final Remove drops the
        /// kind letter and returns "".
        /// </summary>
        private static string BuildPipeKey(char kind, TDBNativeExpression Expr)
        {
            string key = kind.ToString().ToUpper();
            for (int i = 0; i < Expr.Count; i++)
            {
                if (IsSpecSymbol(Expr, i, "NULL") || IsSpecSymbol(Expr, i, "AN2"))
                    key = key + Expr.GetArguments(i).ExprWord.Name + '|';
                else
                    key = key + ConceptTools_StripQuotes(Expr.GetValues(i).ToString()) + '|';
            }
            return key.Remove(key.Length - 1);
        }

        private static string RetrieveAPS(string mt, TDBNativeExpression NExpr)
        {
            object value = NExpr.Params.GetParamValue(mt);
            string text;
            // An array parameter contributes only its first element; the chosen text is trimmed.
            if (value is Array)
                text = ((object[])value)[0].ToString();
            else
                text = value.ToString();
            return text.Trim();
        }

        /// <summary>
        /// Compares the argument's word name to the symbol case-insensitively. An index past the
        /// last argument, or any exception while reading it, gives false.
        /// </summary>
        private static bool IsSpecSymbol(TExpression Expr, int argnum, string specsym)
        {
            string symbol = ConceptTools_UpStr(specsym).Trim();
            try
            {
                if (argnum < Expr.Count)
                {
                    string name = Expr.GetArguments(argnum).ExprWord.Name;
                    name = ConceptTools_UpStr(name).Trim();
                    return symbol.Equals(name, StringComparison.OrdinalIgnoreCase);
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the arguments against the account's InOrder string, where each character is a hex
        /// code for one argument position. For Cyrillic 'Б' the account is argument 1 and positions
        /// start after it; for Latin 'A' or Cyrillic 'А' it is argument 0. Any other kind leaves
        /// the account empty and the argument count at 0.
        /// </summary>
        private static void CheckParams(TDBNativeExpression Expr, char kind)
        {
            int argCount = 0;
            int offset = 0;
            string account = string.Empty;
            switch (kind)
            {
                case 'Б':
                    account = Expr.GetValues(1).ToString();
                    argCount = Expr.Count - 2;
                    offset = 1;
                    break;
                case 'A':
                case 'А':
                    account = Expr.GetValues(0).ToString();
                    argCount = Expr.Count - 1;
                    offset = 0;
                    break;
            }
            string inOrder = GetInOrderForAcc(Expr, account);
            // More arguments than InOrder characters throw S_TooManyArgs before any per-position
            // check.
            if (argCount > inOrder.Length)
                throw new Exception(string.Format(ParseConstants.S_TooManyArgs, Expr.ExprWord.Name));
            try
            {
                for (int i = 0; i < inOrder.Length; i++)
                {
                    // A non-hex character in InOrder stops validation with S_InvalidIno, naming
                    // its index and the account.
                    if (!Uri.IsHexDigit(inOrder[i]))
                        throw new Exception(string.Format(ParseConstants.S_InvalidIno, i, account, Expr.ExprWord.Name));
                    // InOrder position i checks argument i+1+offset. Arguments written as ALL,
                    // NULL, AN1 or AN2, and positions past the last argument, are skipped.
                    if (!IsSpecSymbol(Expr, i + 1 + offset, "ALL") && !IsSpecSymbol(Expr, i + 1 + offset, "NULL")
                        && !IsSpecSymbol(Expr, i + 1 + offset, "AN1") && !IsSpecSymbol(Expr, i + 1 + offset, "AN2")
                        && i + 1 + offset <= Expr.Count - 1)
                    {
                        int argIndex = i + 1 + offset;
                        object value = Expr.GetValues(argIndex);
                        // Code 1–7 needs numeric text or an integer-compatible type; 8 and 12–14
                        // need string compatibility; 9–11 and 15 need integer compatibility; code
                        // 0 is not checked. A null value with code 1–7 falls through to the later
                        // branches, which ignore it.
                        int code = int.Parse(inOrder[i].ToString(), NumberStyles.AllowHexSpecifier);
                        if (value != null && code >= 1 && code <= 7)
                        {
                            // Numeric text passes at once. Otherwise the argument's value type is
                            // checked against integer, and any exception from that check marks it
                            // incompatible.
                            bool incompatible = !ConceptTools_IsNumeric(value.ToString());
                            if (incompatible)
                            {
                                try
                                {
                                    incompatible = false;
                                    CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtInteger, Expr.GetExprValueTypes(argIndex));
                                }
                                catch (Exception)
                                {
                                    incompatible = true;
                                }
                            }
                            if (incompatible)
                                throw new Exception(ParseConstants.rErrIncompatible);
                        }
                        else if (code == 8)
                            CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtString, Expr.GetExprValueTypes(argIndex));
                        else if ((code >= 9 && code <= 11) || code == 15)
                            CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtInteger, Expr.GetExprValueTypes(argIndex));
                        else if (code >= 12 && code <= 14)
                            CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtString, Expr.GetExprValueTypes(argIndex));
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure above is rethrown with the account, InOrder and each checked
                // argument value appended, and the original exception is kept as the inner
                // exception.
                string message = string.Format(ex.Message + ".\r\n Сметка No {0}', InOrder = {1}", account, inOrder);
                // Arguments are labelled from 2 onward, so InOrder position 0 is reported as
                // Параметър2.
                for (int i = 0; i < inOrder.Length && i + 1 + offset < Expr.Count; i++)
                    message += string.Format(", Параметър{0} = {1}", i + 2, Expr.GetValues(i + 1 + offset));
                throw new Exception(message, ex);
            }
        }

        /// <summary>
        /// Builds a fresh expression on the same parser and connection handle, named
        /// NewExpressionName. Its arguments are copies of the chosen old arguments, each with a
        /// cloned word and the old evaluated value as its Result. It then runs NewEvaluateProc in
        /// psCalculate and returns the new Result.
        /// </summary>
        private static object ReallocateEvaluation(string NewExpressionName, TDBNativeExpression OldExpression, byte[] ParamNumbersToPass, TEvaluateProc NewEvaluateProc)
        {
            TDBNativeExpression newExpr = new TDBNativeExpression(null, OldExpression.Parser);
            newExpr.Handle = OldExpression.Handle;
            newExpr.ExprWord = new TExprWord(NewExpressionName);
            // The argument list is cleared so the new expression holds only the passed arguments.
            // Their order follows ParamNumbersToPass, for example {0, 2} makes old arguments 0 and
            // 2 the new arguments 0 and 1.
            newExpr.ClearArguments();
            foreach (byte paramNumber in ParamNumbersToPass)
            {
                TExpression argument = new TExpression(newExpr, OldExpression.Parser);
                TExpression oldArgument = OldExpression.GetArguments(paramNumber);
                argument.ExprWord = oldArgument.ExprWord.Clone();
                argument.Result = OldExpression.GetValues(paramNumber);
                newExpr.AddArgument(argument);
            }
            NewEvaluateProc(newExpr, TParserState.psCalculate);
            return newExpr.Result;
        }
    }
}
