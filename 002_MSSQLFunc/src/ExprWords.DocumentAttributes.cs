/*
 * Reads invoice, article voucher and offer attributes from a SQL Server database for expression
 * words: prices, discounts, quantities, document numbers and dates. Each method does its work in
 * the calculate parser state; _KODPL also type-checks its argument in the other state. Each method
 * first reads a form context value. Most split that value into text parts with
 * __DecodeANPRxOutput, while _KRow, _InvGroup_D1 and _InvGroup_E1 take it as an object array. The
 * parts are validated and spliced into a SELECT, which the ValueDB helpers run against the
 * expression's Handle. Bad or short input throws an exception formatted from ParseConstants, while
 * a missing context or a zero id usually gives a neutral result such as 0, an empty string or
 * null.
 */
using System;
using System.Collections.Generic;
using DBNativeParser;
using System.Data.SqlClient;

namespace MSSQLFunc
{
    public partial class ExprWords
    {
        /// <summary>
        /// Finds which Price column of BasePriceList applies through QntRabatDatesRows, reads that
        /// price and scales it by the NUMERATOR coefficient over the measure's Numerator. Outside
        /// the calculate state it only checks, for the DKOPL word, that the first argument is
        /// compatible with a string.
        /// </summary>
        public static void _KODPL(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression Exp = (TDBNativeExpression)Expr;
            string RName = ConceptTools_UpStr(Expr.ExprWord.Name.Trim());
            if (ParserState == TParserState.psCalculate)
            {
                object Num = GetFormContext2(Expr, true);
                // A missing context gives 0 instead of an error.
                if (Num == null)
                {
                    Expr.Result = (0); return;
                }
                object Coef = GetFormContext0("NUMERATOR", Expr, true);
                // A missing NUMERATOR context counts as 1, and a text of exactly "0" returns 0 at
                // once.
                if (Coef == null) Coef = 1;
                string Coef_str = Coef.ToString().Trim();
                if (Coef_str.Trim() == "0") { Expr.Result = (0); return; }
                if (!ConceptTools_IsNumeric(Coef_str)) throw new Exception(string.Format(ParseConstants.S_InvalidVar, Coef_str, "коефициент", "NUMERATOR"));
                int Coefficient = 0;
                // A numeric text that is not an Int32, such as "2.5", passes IsNumeric, but
                // TryParse fails, so the coefficient becomes 1.
                if (!Int32.TryParse(Coef_str, out Coefficient)) Coefficient = 1;
                List<string> Parts = new List<string>(); char Delimiter = ' ';
                // The parts are read as quantity, discount quantity and price-list serial number,
                // in that order, as the error labels below show.
                int ParCount = __DecodeANPRxOutput(Num, ref Delimiter, ref Parts);

                if (ParCount < 3) throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Expr), 3, ParCount));
                if (!ConceptTools_IsNumeric(Parts[0].Trim())) throw new Exception(string.Format(ParseConstants.S_InvalidVar, Parts[0], "Invoices.Quantity", GetFormContext2Name(Expr)));
                if (!ConceptTools_IsNumeric(Parts[1].Trim())) throw new Exception(string.Format(ParseConstants.S_InvalidVar, Parts[1], "MaterialStocks.QuantityRabat", GetFormContext2Name(Expr)));
                if (!ConceptTools_IsNumeric(Parts[2].Trim())) throw new Exception(string.Format(ParseConstants.S_InvalidVar, Parts[2], "PriceLists.SerialNumber", GetFormContext2Name(Expr)));
                // A serial number of "0" returns 0 before any query runs.
                if (Parts[2].Trim() == "0") { Expr.Result = (0); return; }

                string OurSrchDat = string.Empty;
                // Only KODPL reads a document date from DOCDATECONTEXT. Other names use the first
                // argument instead, so OurSrchDat stays empty for them.
                if (RName == "KODPL")
                {
                    Num = GetFormContext0("DOCDATECONTEXT", Expr, true);
                    if (Num == null) { Expr.Result = (0); return; }
                    OurSrchDat = ConceptTools_StripQuotes(Num.ToString());
                }
                // Dots become dashes, so dd.mm.yyyy turns into dd-mm-yyyy, which SET DATEFORMAT
                // dmy reads day first. Doubled single quotes keep the text inside its quoted
                // literal.
                OurSrchDat = OurSrchDat.Replace(".", "-").Replace("'", "''");

                string sql = "SELECT Numerator FROM Measures WITH (NOLOCK) WHERE Code IN (SELECT Measure FROM BasePriceList WITH (NOLOCK)  WHERE SerialNumber = " + Parts[2].Trim() + ")";
                // A Numerator of 0 is replaced by 1, which keeps the final division from dividing
                // by zero.
                int Numerator = ValueDBINT(Exp.Handle, sql, Expr.ExprWord, false); if (Numerator == 0) Numerator = 1;

                sql = "SET DATEFORMAT dmy ";
                sql = sql + " SELECT TOP 1 ColumnInPriceList FROM QntRabatDatesRows WITH (NOLOCK) WHERE Quantity= " + Parts[0].Trim() + " AND QuantityRabat = " + Parts[1].Trim();
                // KODPL takes the latest AvailableFromDate on or before the document date for this
                // quantity pair. Other names need an AvailableFromDate exactly equal to the first
                // argument.
                if (RName == "KODPL")
                    sql = sql + " AND AvailableFromDate=(SELECT TOP 1 AvailableFromDate FROM QntRabatDatesRows WITH (NOLOCK) WHERE Quantity = " + Parts[0].Trim() + " AND QuantityRabat = " + Parts[1].Trim() + " AND AvailableFromDate <= '" + OurSrchDat + "'  ORDER BY AvailableFromDate DESC) ";
                else sql = sql + " AND AvailableFromDate=CAST(" + ConceptTools_Qx(Exp.GetValues(0)) + " AS DATETIME)";

                int IndFind = ValueDBINT(Exp.Handle, sql, Expr.ExprWord, false);
                // An index of 0 means no matching column, so there is no price to read.
                if (IndFind == 0) { Expr.Result = (0); return; }

                // IndFind names the column, so an index of 3 reads Price3.
                sql = string.Format(" SELECT Price{0} FROM BasePriceList WITH (NOLOCK) WHERE SerialNumber = {1}", IndFind, Parts[2]);
                double CPrice = ValueToDBFLT8(Exp.Handle, sql, Expr.ExprWord, false);
                // Example: price 12, coefficient 2 and Numerator 4 give 12 * 2 / 4 = 6. CPrice is
                // a double, so the division is not integer.
                if (CPrice != 0)
                    Expr.Result = CPrice * Coefficient / Numerator;
                else Expr.Result = (0);

            }
            else
                if (RName == "DKOPL")
                CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtString, Expr.GetExprValueTypes(0));
        }

        /// <summary>
        /// Reads one column of a document record through the LookupTable row whose column 0 equals
        /// the word name. Column 1 is both the form context name and the table name, column 2 is
        /// the selected column, and column 3 is the part count: "1" for an id alone, "2" for an id
        /// plus a row number.
        /// </summary>
        public static void _RSTU(TExpression Expr, TParserState ParserState)
        {
            if (ParserState == TParserState.psCalculate)
            {
                TDBNativeExpression Exp = (TDBNativeExpression)Expr;
                string RName = ConceptTools_UpStr(Expr.ExprWord.Name.Trim());
                short Entry = 0;
                // A name that is not in the table leaves Entry at 0, so the first entry is used.
                for (short i = 0; i < RSTUCount; i++)
                {
                    if (RName.Equals(LookupTable[i, 0]))
                    { Entry = i; break; }
                }
                object Num = GetFormContext(LookupTable[Entry, 1], Expr, true);
                if (Num == null) { Expr.Result = (0); return; }

                List<string> Parts = new List<string>(); char Delimiter = ' ';
                int ParCount = __DecodeANPRxOutput(Num, ref Delimiter, ref Parts);

                // If the context splits into fewer parts than column 3 requires, the error reports
                // both counts.
                if (ParCount < int.Parse(LookupTable[Entry, 3])) throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContextName(LookupTable[Entry, 1]), LookupTable[Entry, 3], ParCount));
                if (!ConceptTools_IsInteger(Parts[0].Trim()))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, Parts[0], "IdNumber", GetFormContextName(LookupTable[Entry, 1])));
                // An id of "0" returns 0 without querying.
                if (Parts[0].Trim() == "0") { Expr.Result = (0); return; }

                // Only two-part entries validate the row number.
                if (LookupTable[Entry, 3].Equals("2"))
                    if (!ConceptTools_IsInteger(Parts[1].Trim()))
                        throw new Exception(string.Format(ParseConstants.S_InvalidVar, Parts[1], "RowNumber", GetFormContextName(LookupTable[Entry, 1])));

                string sql = string.Format(" SELECT {0} FROM {1} WITH (NOLOCK) ", LookupTable[Entry, 2], LookupTable[Entry, 1]);
                // One-part entries filter by IdNumber alone.
                if (LookupTable[Entry, 3].Equals("1")) sql = sql + " WHERE IdNumber = " + Parts[0].Trim();
                else
                {
                    switch (RName[0])
                    {
                        case 'A': sql = sql + " WHERE ArticleVoucherId = " + Parts[0].Trim(); break;
                        case 'I': sql = sql + " WHERE InvoiceId = " + Parts[0].Trim(); break;
                    }
                    sql = sql + " AND RowNumber = " + Parts[1].Trim();
                }

                // IHCASHINV reads a bit value; every other word reads a float.
                if (RName == "IHCASHINV")
                    Expr.Result = ValueDBBIT(Exp.Handle, sql, Expr.ExprWord, false);
                else Expr.Result = ValueToDBFLT8(Exp.Handle, sql, Expr.ExprWord, false);
            }
        }

        /// <summary>
        /// Returns the KindInvoice integer of the invoice whose IdNumber is the first part of the
        /// INVOICESHEAD context. A missing context or an id of "0" gives 0.
        /// </summary>
        public static void InvoiceKind(TExpression Expr, TParserState ParserState)
        {
            if (ParserState == TParserState.psCalculate)
            {
                TDBNativeExpression Exp = (TDBNativeExpression)Expr;
                object InvoiceHead = GetFormContext("INVOICESHEAD", Expr, true);
                if (InvoiceHead == null) { Expr.Result = (0); return; }

                List<string> Parts = new List<string>(); char Delimiter = ' ';
                int ParCount = __DecodeANPRxOutput(InvoiceHead, ref Delimiter, ref Parts);
                // There is no part-count check here; the first part is taken as the id directly.
                if (!ConceptTools_IsInteger(Parts[0].Trim()))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, Parts[0], "IdNumber", GetFormContextName("INVOICESHEAD")));
                if (Parts[0].Trim() == "0") { Expr.Result = (0); return; }

                string sql = string.Format("SELECT KindInvoice FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {0}", Parts[0]);
                Expr.Result = ValueDBINT(Exp.Handle, sql, Expr.ExprWord, false);
            }
        }

        /// <summary>
        /// Reports whether the current document row has a value in Inventory, ServiceCode or
        /// NCACode, chosen by argument 1, 2 or 3. The result is true when the lookup is not null.
        /// </summary>
        public static void _KRow(TExpression Expr, TParserState ParserState)
        {
            if (ParserState == TParserState.psCalculate)
            {
                TDBNativeExpression Exp = (TDBNativeExpression)Expr;
                // Starts as false, so a missing KINDDOC or a missing or non-array KROW context
                // returns false.
                Expr.Result = false;

                object KindDoc = GetFormContext("KINDDOC", Expr, true);
                if (KindDoc == null) return;
                // KINDDOC 0 selects invoice rows, and any other value selects article voucher
                // rows. The text must parse as an integer, or int.Parse throws.
                int DocKind = int.Parse(KindDoc.ToString());
                byte Kind = (byte)(int)Expr.GetValues(0);

                string sql = string.Empty;
                // The argument is validated before KROW is read, so a value outside 1 to 3 throws
                // even when KROW is absent.
                if (DocKind == 0)
                {
                    switch (Kind)
                    {
                        case 1: sql = "SELECT Inventory FROM InvoicesRows WITH (NOLOCK) WHERE InvoiceId = {0} AND RowNumber = {1}"; break;
                        case 2: sql = "SELECT ServiceCode FROM InvoicesRows WITH (NOLOCK) WHERE InvoiceId = {0} AND RowNumber = {1}"; break;
                        // NCACode comes from BasePriceList, joined through the row's SerialNumber.
                        case 3: sql = "SELECT NCACode FROM BasePriceList WITH (NOLOCK) INNER JOIN InvoicesRows WITH (NOLOCK) ON BasePriceList.SerialNumber = InvoicesRows.SerialNumber WHERE InvoiceId = {0} AND RowNumber = {1}";
                            break;
                        default:
                            throw new Exception("KRow : expects parameter between 1 and 3");
                    }
                }
                else // skladovatelno
                {
                    switch (Kind)
                    {
                        case 1: sql = "SELECT Inventory FROM ArticleVchRows WITH (NOLOCK) WHERE ArticleVoucherId = {0} AND RowNumber = {1}"; break;
                        case 2: sql = "SELECT ServiceCode FROM ArticleVchRows WITH (NOLOCK) WHERE ArticleVoucherId = {0} AND RowNumber = {1}"; break;
                        case 3: sql = "SELECT NCACode FROM BasePriceList WITH (NOLOCK) INNER JOIN ArticleVchRows WITH (NOLOCK) ON BasePriceList.SerialNumber = ArticleVchRows.SerialNumber WHERE ArticleVoucherId = {0} AND RowNumber = {1}";
                            break;
                        default:
                            throw new Exception("KRow : expects parameter between 1 and 3");
                    }
                }

                object Par = GetFormContext("KROW", Expr, true);
                if ((Par == null) || (!(Par is Array))) return;
                // KROW holds the document id at index 0 and the row number at index 1, both as
                // boxed ints.
                object[] Row = (object[])Par;
                int IdNumer = (int)Row[0];
                int RowNumber = (int)Row[1];

                sql = string.Format(sql, IdNumer, RowNumber);
                // IsNull is cleared first so that a flag left by an earlier evaluation does not
                // decide this result. The fetched value itself is discarded; only the null flag is
                // used.
                Expr.ExprWord.IsNull = false;
                ValueDBINT(Exp.Handle, sql, Expr.ExprWord, true);
                Expr.Result = !Expr.ExprWord.IsNull;
            }
        }

        /// <summary>
        /// Returns a row quantity divided by its numerator from invoice rows or article voucher
        /// rows. When the row id is 0, it returns the quantity from the context instead.
        /// </summary>
        public static void _InvGroup_V1G1(TExpression Expr, TParserState ParserState)
        {
            if (ParserState == TParserState.psCalculate)
            {
                TDBNativeExpression Exp = (TDBNativeExpression)Expr;
                string FieldName = ConceptTools_UpStr(Expr.ExprWord.Name.Trim());
                string TabName = string.Empty;
                // A leading F drops one character and uses invoice rows; any other name drops two
                // characters and uses article voucher rows. For example, FQNTSDR leaves QNTSDR.
                if (char.ToUpper(FieldName[0]) == 'F')
                {
                    FieldName = FieldName.Substring(1, FieldName.Length - 1);
                    TabName = "INVOICESROWS";
                }
                else
                {
                    FieldName = FieldName.Substring(2, FieldName.Length - 2);
                    TabName = "ARTICLEVCHROWS";
                }

                string ValueField = string.Empty, NumeratorField = string.Empty;
                // QNTSDR reads Quantity over Numerator; any other remainder reads
                // QuantitySecMeasure over Numerator2.
                if (FieldName.ToUpper() == "QNTSDR")
                {
                    ValueField = "Quantity"; NumeratorField = "Numerator";
                }
                else
                {
                    ValueField = "QuantitySecMeasure"; NumeratorField = "Numerator2";
                }

                object Num = GetFormContext0("QUANTITYCONTEXT", Expr, true);
                // A missing context gives null here, not 0.
                if (Num == null) { Expr.Result = null; return; }
                List<string> Parts = new List<string>(); char Delimiter = ' ';
                int ParCount = __DecodeANPRxOutput(Num, ref Delimiter, ref Parts);
                // The context must split into exactly four parts: id, row number, first-measure
                // quantity and second-measure quantity.
                if (ParCount != 4) throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContextName(TabName), 4, ParCount));
                if (!ConceptTools_IsInteger(Parts[0].Trim()))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, Parts[0], "IdNumber", GetFormContextName(TabName)));
                if (!ConceptTools_IsInteger(Parts[1].Trim()))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, Parts[1], "RowNumber", GetFormContextName(TabName)));

                // With id "0", no database row is read, and part 2 or part 3 is returned as
                // parsed. Those parts are therefore checked only on this path.
                if (Parts[0].Trim() == "0")
                {
                    if (!ConceptTools_IsNumeric(Parts[2].Trim())) throw new Exception(string.Format(ParseConstants.S_InvalidVar, Parts[2], "Quantity/Numerator", GetFormContextName(TabName)));
                    if (!ConceptTools_IsNumeric(Parts[3].Trim())) throw new Exception(string.Format(ParseConstants.S_InvalidVar, Parts[3], "QuantitySecMeasure/Numerator2", GetFormContextName(TabName)));
                    if (FieldName.ToUpper() == "QNTSDR")
                        Expr.Result = (float.Parse(Parts[2].Trim()));
                    else Expr.Result = (float.Parse(Parts[3].Trim()));

                    return;
                }

                // ISNULL makes a null numerator act as 1, so a Quantity of 10 with a null
                // Numerator returns 10.
                String SQL = string.Format(" SELECT {0}/ISNULL({1},1) FROM {2} WITH (NOLOCK) WHERE ", ValueField, NumeratorField, TabName);
                if (TabName == "INVOICESROWS")  SQL = SQL + " InvoiceId = " + Parts[0] + " AND RowNumber = " + Parts[1];
                else SQL = SQL + " ArticleVoucherId = " + Parts[0] + " AND RowNumber = " + Parts[1];
                Expr.Result = ValueToDBFLT8(Exp.Handle, SQL, Expr.ExprWord, false);
            }
        }

        /// <summary>
        /// Returns a numeric attribute of an invoice or article voucher chosen by the first
        /// argument, 1 to 19. The INVDIGITSIGNCONTEXT array supplies the document id, the row
        /// number and a flag that is 1 for invoices.
        /// </summary>
        public static void _InvGroup_D1(TExpression Expr, TParserState ParserState)
        {
            if (ParserState == TParserState.psCalculate)
            {
                TDBNativeExpression Exp = (TDBNativeExpression)Expr;
                byte Numer = (byte)(int)Expr.GetValues(0);
                object[] ThreeVals = (object[])GetFormContext0("INVDIGITSIGNCONTEXT", Expr, true);
                // A null context passes the cast and then gives 0 here.
                if (ThreeVals == null) { Expr.Result = (0); return; }

                int DocIdNumber = (int)ThreeVals[0];
                int DocRowNumber = (int)ThreeVals[1];
                bool IfInvF = (int)ThreeVals[2] == 1;

                string sql = string.Empty, ParWhere = string.Empty;
                string FieldName = string.Empty, TabName = string.Empty;

                switch (Numer)
                {

                    case 1:
                    case 2:
                        // Cases 1 and 2 read from InvoicesHead, so for a voucher the id is first
                        // replaced with the InvoiceIdNumber of its head.
                        if (!IfInvF)
                        {
                            sql = string.Format(" SELECT TOP 1 InvoiceIdNumber FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {0}", DocIdNumber);
                            DocIdNumber = ValueDBINT(Exp.Handle, sql, Expr.ExprWord, true);
                        }

                        FieldName = (Numer == 1 ? "InvoiceNumber" : "ProformaInvNumber");
                        sql = string.Format("SELECT {0} FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {1}", FieldName, DocIdNumber); break;
                    case 3:
                        // For invoices, number 3 leaves sql empty, so the result is 0.
                        if (!IfInvF) sql = string.Format(" SELECT DocumentNumber FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {0}", DocIdNumber);
                        break;
                    case 4:
                        // Number 4 follows the document's offer link to OfferHead. An offer id of
                        // 0 leaves sql empty, which gives 0.
                        TabName = (IfInvF ? "InvoicesHead" : "ArticleVchHead"); FieldName = (IfInvF ? "OfferId" : "OfferIdNumber");
                        sql = string.Format(" SELECT {0} FROM {1} WITH (NOLOCK) WHERE IdNumber = {2} ", FieldName, TabName, DocIdNumber);
                        DocIdNumber = ValueDBINT(Exp.Handle, sql, Expr.ExprWord, true);
                        sql = (DocIdNumber == 0) ? "" : " SELECT OfferNumber FROM OfferHead WITH (NOLOCK) WHERE IdNumber = " + DocIdNumber.ToString();
                        break;
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                        switch (Numer)
                        {
                            case 5: FieldName = "ContractNumber"; break;
                            case 16: FieldName = "Store"; break;
                            case 17: FieldName = "DirStore"; break;
                            case 18: FieldName = "PercentVAT"; break;
                            case 19: FieldName = "VATDeliveryType"; break;
                            // Numbers 6 to 15 map to user fields with suffix ((Numer - 1) % 5) +
                            // 1. Both 7 and 12 give suffix 2, such as InvoiceUserI2 for invoices.
                            default: FieldName = (IfInvF ? "InvoiceUserI" : "ArtVchUserI") + (((Numer - 1) % 5) + 1).ToString(); break;
                        }
                        // ISNULL turns a null field into 0 before it reaches the double result.
                        FieldName = "ISNULL(" + FieldName + ", 0)";
                        bool UseRows = true;
                        // For invoices, 16, 18 and 19 go to InvoicesRows. Other numbers choose
                        // Head or Rows by the IsValueInInterval tests below.
                        if (IfInvF) UseRows = !((Numer == 16) || (Numer == 18) || (Numer == 19));
                        if (!UseRows) TabName = "InvoicesRows";
                        else
                        {
                            TabName = (IfInvF ? "Invoices" : "ArticleVch");
                            TabName += ((IsValueInInterval(Numer, 1, 10)) || (IsValueInInterval(Numer, 16, 17)) ? "Head" : "Rows");
                        }
                        // Head tables are keyed by IdNumber alone; Rows tables are keyed by the
                        // document id column plus RowNumber.
                        if (TabName.ToUpper().IndexOf("HEAD") != -1) ParWhere = " WHERE IdNumber = " + DocIdNumber.ToString();
                        else ParWhere = string.Format(" WHERE {0} = {1} AND RowNumber = {2}", (IfInvF ? "InvoiceId" : "ArticleVoucherId"), DocIdNumber, DocRowNumber);
                        sql = string.Format("SELECT {0}  FROM {1} WITH (NOLOCK) {2} ", FieldName, TabName, ParWhere);
                        break;
                    default: throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, Numer, "първи", "InvDigitSign"));
                }

                // Cases that leave sql empty give 0.
                if (sql.Trim() == "") Expr.Result = (0);
                else Expr.Result = ValueToDBFLT8(Exp.Handle, sql, Expr.ExprWord, false);
            }
        }

        /// <summary>
        /// Date counterpart of _InvGroup_D1: numbers 1 to 10 pick a document date, using the
        /// INVDATESIGNCONTEXT pair of document id and invoice flag. The date is returned as
        /// dd.MM.yyyy text.
        /// </summary>
        public static void _InvGroup_E1(TExpression Expr, TParserState ParserState)
        {
            if (ParserState == TParserState.psCalculate)
            {
                TDBNativeExpression Exp = (TDBNativeExpression)Expr;
                byte Numer = (byte)(int)Expr.GetValues(0);
                object[] ThreeVals = (object[])GetFormContext0("INVDATESIGNCONTEXT", Expr, true);
                // A missing context gives an empty string.
                if (ThreeVals == null) { Expr.Result = (""); return; }

                int DocIdNumber = (int)ThreeVals[0];
                bool IfInvF = (int)ThreeVals[1] == 1;

                string sql = string.Empty, FieldName = string.Empty; string TabName = string.Empty;
                switch (Numer)
                {
                    case 1:
                    case 2:
                        // Invoice and proforma dates live in InvoicesHead, so a voucher id is
                        // first replaced with its linked invoice id.
                        if (!IfInvF)
                        {
                            sql = string.Format(" SELECT TOP 1 InvoiceIdNumber FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {0}", DocIdNumber);
                            DocIdNumber = ValueDBINT(Exp.Handle, sql, Expr.ExprWord, true);
                        }

                        FieldName = (Numer == 1 ? "InvoiceDate" : "ProformaInvDate");
                        sql = string.Format("SELECT {0} FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {1}", FieldName, DocIdNumber); break;
                    case 3:
                        // For invoices, number 3 leaves sql empty, so the result is an empty
                        // string.
                        if (!IfInvF) sql = string.Format(" SELECT DocumentDate FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {0}", DocIdNumber);
                        break;
                    case 4:
                        TabName = (IfInvF ? "InvoicesHead" : "ArticleVchHead"); FieldName = (IfInvF ? "OfferId" : "OfferIdNumber");
                        sql = string.Format(" SELECT {0} FROM {1} WITH (NOLOCK) WHERE IdNumber = {2} ", FieldName, TabName, DocIdNumber);
                        DocIdNumber = ValueDBINT(Exp.Handle, sql, Expr.ExprWord, true);
                        // An offer id of 0 leaves sql empty, which gives an empty string.
                        sql = (DocIdNumber == 0) ? "" : " SELECT OfferDate FROM OfferHead WITH (NOLOCK) WHERE IdNumber = " + DocIdNumber.ToString();
                        break;
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        if (Numer == 5) { FieldName = "ContractDate"; }
                        else FieldName = (IfInvF ? "InvoiceUserD" : "ArtVchUserD") + (((Numer - 1) % 5) + 1).ToString();
                        TabName = (IfInvF ? "Invoices" : "ArticleVch");
                        // Numer is at most 10 in this branch, so the table is always the Head
                        // table keyed by IdNumber.
                        TabName = TabName + (Numer < 11 ? "Head" : "Rows");
                        sql = string.Format("SELECT {0}  FROM {1} WITH (NOLOCK)  WHERE IdNumber = {2} ", FieldName, TabName, DocIdNumber);
                        break;
                    default: throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, Numer, "първи", "InvDateSign"));
                }

                if (sql.Trim() == "") Expr.Result = ("");
                else
                {
                    Expr.Result = ValueDBDate(Exp.Handle, sql, Expr.ExprWord, true).ToString("dd.MM.yyyy");
                    // IsNull is checked after formatting and, when set, replaces the text with an
                    // empty string.
                    if (Expr.ExprWord.IsNull) Expr.Result = String.Empty;
                }
            }
        }

        /// <summary>
        /// Returns one of the three discount values held in the PTO or STO context. STO values are
        /// scaled by NUMERATOR over ROWNUMERATOR.
        /// </summary>
        public static void RowRabatValue(TExpression Expr, TParserState ParserState)
        {
            if (ParserState == TParserState.psCalculate)
            {
                TDBNativeExpression Exp = (TDBNativeExpression)Expr; int Coefficient = 0, RowCoefficient = 0;
                string RName = ConceptTools_UpStr(Expr.ExprWord.Name.Trim());

                string ContextName = string.Empty;
                // A leading P returns the discount as stored. Any other name is scaled, so it
                // reads both coefficients first.
                if (char.ToUpper(RName[0]) == 'P') ContextName = "PTO"; //процент отстъпка
                else
                {
                    ContextName = "STO"; //сума отстъпка
                    object Num = GetFormContext0("NUMERATOR", Expr, true);
                    if (Num == null) Num = 1;
                    string Coef_str = Num.ToString().Trim();
                    // A coefficient of "0" returns 0, a missing one counts as 1, and a numeric
                    // non-integer text also becomes 1 through TryParse.
                    if (Coef_str.Trim() == "0") { Expr.Result = (0); return; }
                    if (!ConceptTools_IsNumeric(Coef_str)) throw new Exception(string.Format(ParseConstants.S_InvalidVar, Coef_str, "коефициент", "NUMERATOR"));
                    if (!Int32.TryParse(Coef_str, out Coefficient)) Coefficient = 1;

                    Num = GetFormContext0("ROWNUMERATOR", Expr, true);
                    if (Num == null) Num = 1;
                    string Num1 = Num.ToString().Trim();
                    // The same rules apply to the row coefficient, which is the divisor below, so
                    // "0" never reaches the division.
                    if (Num1.Trim() == "0") { Expr.Result = (0); return; }
                    if (!ConceptTools_IsNumeric(Num1)) throw new Exception(string.Format(ParseConstants.S_InvalidVar, Num1, "коефициент", "ROWNUMERATOR"));
                    if (!Int32.TryParse(Num1, out RowCoefficient)) RowCoefficient = 1;
                }

                object Num2 = GetFormContext(ContextName, Expr, true);
                if (Num2 == null) { Expr.Result = (0); return; }

                List<string> Parts = new List<string>(); char Delimiter = ' ';
                int PartNo = __DecodeANPRxOutput(Num2, ref Delimiter, ref Parts);
                if (PartNo < 3) throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContextName(ContextName), 3, PartNo));
                // Only the first three parts are validated, even when more are present.
                for (short j = 0; j < 3; j++)
                    if (!ConceptTools_IsNumeric(Parts[j].Trim()))
                    {
                        RName = char.ToUpper(RName[0]) == 'P' ? "RowPercentRabat" + (j + 1).ToString() : "TradeRabat" + (j + 1).ToString();
                        throw new Exception(string.Format(ParseConstants.S_InvalidVar, Parts[j], RName, GetFormContextName(ContextName)));
                    }

                // The fourth character of the word name must be a digit, and it chooses the part:
                // '2' picks Parts[1].
                PartNo = int.Parse(RName[3].ToString());
                double Discount = double.Parse(Parts[PartNo - 1]);
                // Example: discount 10, coefficient 3 and row coefficient 2 give 10 * 3 / 2 = 15.
                // The double discount keeps the division fractional.
                if (char.ToUpper(RName[0]) == 'P') Expr.Result = Discount;
                else Expr.Result = Discount * Coefficient / RowCoefficient;
            }
        }

        /// <summary>
        /// Reads one float column of an offer row. The column comes from the OfferRowTable entry
        /// whose column 0 equals the word name, and an unmatched name keeps entry 0.
        /// </summary>
        public static void _Inv_Ch(TExpression Expr, TParserState ParserState)
        {
            if (ParserState == TParserState.psCalculate)
            {
                TDBNativeExpression Exp = (TDBNativeExpression)Expr;
                string RName = ConceptTools_UpStr(Expr.ExprWord.Name.Trim());
                object Num = GetFormContext("OfferRows", Expr, true);
                if (Num == null) { Expr.Result = (0); return; }

                List<string> Parts = new List<string>(); char Delimiter = ' ';
                int ParCount = __DecodeANPRxOutput(Num, ref Delimiter, ref Parts);
                short Entry = 0;
                for (short i = 0; i < ORCount; i++)
                    if (RName.Equals(OfferRowTable[i, 0])) { Entry = i; break; }

                // The context must give at least an offer id and a row number.
                if (ParCount < 2) throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContextName("OfferRows"), 2, ParCount));
                if (!ConceptTools_IsInteger(Parts[0].Trim()))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, Parts[0], "OfferId", GetFormContextName("OfferRows")));
                if (!ConceptTools_IsInteger(Parts[1].Trim()))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, Parts[1], "RowNumber", GetFormContextName("OfferRows")));
                // Either value "0" returns 0 without a query.
                if ((Parts[0].Trim() == "0") || (Parts[1].Trim() == "0")) { Expr.Result = (0); return; }

                string SearSQL = string.Format("SELECT {0} FROM OfferRows WITH (NOLOCK) WHERE OfferId = {1} AND RowNumber= {2} ",
                        OfferRowTable[Entry, 1], Parts[0].Trim(), Parts[1].Trim());
                Expr.Result = ValueToDBFLT8(Exp.Handle, SearSQL, Expr.ExprWord, false);
            }
        }
    }
}
