/*
 * Computes rebate percentages, turnover-band price columns and scaled sale prices for expression
 * words. Each method reads values from the form context, builds T-SQL text and runs it through
 * ValueToDBFLT8 or ValueDBINT on the expression's Handle. Every method is called in two phases:
 * with psCalculate it fetches context values, checks arguments and sets xExpr.Result; in any other
 * state it only checks that the argument types are compatible. Several expression words share one
 * method, and the upper-cased word name chooses the table, the date rule and the selected column.
 * Missing or "0" context values give a result of 0, while out-of-range arguments and malformed
 * context values raise exceptions.
 */
using System;
using System.Collections.Generic;
using DBNativeParser;

namespace MSSQLFunc
{
    public partial class ExprWords
    {
        // MOOTS = MatlOnMakedTurnOver
        // DMOOTS = DateMatlOnMakedTurnOver
        public static void _MOOTS(TExpression Expr, TParserState ParserState)
        {
            // The cast throws if Expr is not a TDBNativeExpression. The name is trimmed and
            // upper-cased once, so later comparisons with "MOOTS", "MODOTS" and "DMOOTS" are
            // exact.
            TDBNativeExpression xExpr = (TDBNativeExpression)Expr;

            string s = ConceptTools_UpStr(xExpr.ExprWord.Name.Trim());

            if (ParserState == TParserState.psCalculate)
            {
                // The customer code comes from context 2. A missing value, the text "0" or a
                // non-numeric value all give 0 without touching the database.
                object Value = GetFormContext2(Expr, true);

                if (Value == null)
                {
                    xExpr.Result = 0;
                    return;
                }

                string Customer = Value.ToString().Trim();

                if (Customer.Trim() == "0")
                {
                    xExpr.Result = 0;
                    return;
                }

                if (!ConceptTools_IsNumeric(Customer))
                {
                    xExpr.Result = 0;
                    return;
                }

                // Arguments 0–2 are cast straight to int, and the type phase below requires them
                // to be integer-compatible. ARGA and ARGB drive the period and must lie in -12..0
                // and 1..60. ARGC picks the VAT column and must be 0 or 1.
                int ARGA = (int)xExpr.GetValues(0);
                int ARGB = (int)xExpr.GetValues(1);
                int ARGC = (int)xExpr.GetValues(2);

                if ((ARGA < -12) || (ARGA > 0))
                    throw new Exception(String.Format(ParseConstants.S_InvalidParamValue,
                      ARGA, "ARGA", xExpr.ExprWord.Name));

                if ((ARGB < 1) || (ARGB > 60))
                    throw new Exception(String.Format(ParseConstants.S_InvalidParamValue,
                      ARGB, "ARGB", xExpr.ExprWord.Name));

                if ((ARGC < 0) || (ARGC > 1))
                    throw new Exception(String.Format(ParseConstants.S_InvalidParamValue,
                      ARGC, "ARGC", xExpr.ExprWord.Name));

                int FromYear = 0;
                int FromMonth = 0;
                int ToYear = 0;
                int ToMonth = 0;

                // __CalcARGAB fills the From/To year and month bounds from ARGA and ARGB, and the
                // turnover query below treats both bounds as inclusive.
                __CalcARGAB(ARGA, ARGB, ref FromYear,
                              ref FromMonth,
                              ref ToYear,
                              ref ToMonth);

                string ValueChoosedFrom = string.Empty;

                // Only MODOTS reads the document date, which picks the dated rate set in force on
                // that date; a missing date gives 0.
                if (s == "MODOTS")
                {
                    Value = GetFormContext0("DOCDATECONTEXT", Expr, true);

                    if (Value == null)
                    {
                        xExpr.Result = 0;
                        return;
                    }

                    ValueChoosedFrom = ConceptTools_StripQuotes(Value.ToString());
                }

                // Dots become dashes and single quotes are doubled so the date text stays inside
                // its quoted literal in the subquery. For the other names the string is empty and
                // never used.
                ValueChoosedFrom = ValueChoosedFrom.Replace(".", "-").Replace("'", "''");

                string SQL;

                // ARGC=1 sums the amounts with VAT and ARGC=0 the amounts without VAT, over the
                // StatisticInvoices rows of this customer.
                if (ARGC == 1)
                    SQL = "SELECT SUM(SumWithVATRb) AS STO FROM StatisticInvoices WITH (NOLOCK)" +
                      " WHERE Customer = " + Customer;
                else
                    SQL = "SELECT SUM(SumWithoutVATRb) AS STO FROM StatisticInvoices WITH (NOLOCK)" +
                      " WHERE Customer = " + Customer;

                // Within one year a single month range is enough. Across years the filter is split
                // into the tail of the first year, any whole years in between and the head of the
                // last year. For example FromYear=Y, FromMonth=11, ToYear=Y+2, ToMonth=3 matches
                // months 11–12 of Y, all of Y+1 and months 1–3 of Y+2. When the years differ by
                // exactly one, the middle clause is left out.
                if (FromYear == ToYear)
                {
                    SQL = SQL + " AND FromYear = " + FromYear.ToString() +
                                " AND FromMonth >= " + FromMonth.ToString() +
                                " AND FromMonth <= " + ToMonth.ToString();
                }
                else
                {
                    SQL = SQL + " AND ((FromYear = " + FromYear.ToString() + " AND (FromMonth >= " + FromMonth.ToString() + " AND FromMonth<=12)) ";
                    if (Math.Abs(ToYear - FromYear) > 1)
                        SQL = SQL + " OR (FromYear > " + FromYear.ToString() + " AND FromYear < " + ToYear.ToString() + ") ";
                    SQL = SQL + " OR (FromYear= " + ToYear.ToString() + " AND (FromMonth >= 1 AND FromMonth <= " + ToMonth.ToString() + ")))";
                }

                // The summed turnover is written into the next query with InvariantCulture, so its
                // decimal separator is always a point whatever the current culture is.
                double SumWithRbOrWithoutRb = ValueToDBFLT8(xExpr.Handle, SQL, xExpr.ExprWord, false);

                // SET DATEFORMAT dmy makes SQL Server read date strings in this batch as
                // day-month-year, which the date comparisons below rely on.
                SQL = "SET DATEFORMAT dmy ";

                // TOP 1 with ToValue >= turnover ORDER BY ToValue picks the lowest band threshold
                // not below the turnover. With bands 1000, 5000 and 10000 and a turnover of 3200,
                // the Rabat of the 5000 row is returned. A turnover above every threshold matches
                // no row.
                if (s == "MOOTS")
                    SQL = SQL + " SELECT TOP 1 Rabat FROM " +
                                  " RabatOnMakedTurnOver  WITH (NOLOCK)" +
                                  " WHERE ToValue >= " + SumWithRbOrWithoutRb.ToString(System.Globalization.CultureInfo.InvariantCulture).Trim() + " ORDER BY ToValue ";
                else
                    SQL = SQL + " SELECT TOP 1 Rabat FROM " +
                                  " RabatOMTurnoverDates  WITH (NOLOCK)" +
                                  " WHERE ToValue >= " + SumWithRbOrWithoutRb.ToString(System.Globalization.CultureInfo.InvariantCulture).Trim();


                // MODOTS keeps only rows whose AvailableFromDate equals the latest one on or
                // before the document date. DMOOTS instead uses the date from argument 3, passed
                // through ConceptTools_Qx and cast to DATETIME. Both append the ORDER BY ToValue
                // that the band choice needs, since it must end the statement.
                if (s == "MODOTS")
                {
                    SQL = SQL + " AND AvailableFromDate=(SELECT TOP 1" +
                                  " AvailableFromDate FROM" +
                                  " RabatOMTurnoverDates WITH (NOLOCK) " +
                                  " WHERE AvailableFromDate <= '" + ValueChoosedFrom + "' " +
                                  " ORDER BY AvailableFromDate DESC) ORDER BY ToValue ";
                }
                else

                  if (s == "DMOOTS")
                    SQL = SQL + " AND AvailableFromDate = CAST(" +
                          ConceptTools_Qx(xExpr.GetValues(3)) +
                          " AS DATETIME) ORDER BY ToValue ";

                // The Rabat of the chosen band becomes the result.
                xExpr.Result = ValueToDBFLT8(xExpr.Handle, SQL, xExpr.ExprWord, false);
            }
            else
            {
                // Outside calculation only the argument types are checked. The period and VAT
                // arguments must be integer-compatible, and DMOOTS also takes a string date as
                // argument 3.
                CommonProcs.CompatibileTypes(xExpr.ExprWord, TExprValueType.evtInteger, xExpr.GetExprValueTypes(0));
                CommonProcs.CompatibileTypes(xExpr.ExprWord, TExprValueType.evtInteger, xExpr.GetExprValueTypes(1));
                CommonProcs.CompatibileTypes(xExpr.ExprWord, TExprValueType.evtInteger, xExpr.GetExprValueTypes(2));

                if (s == "DMOOTS")
                    CommonProcs.CompatibileTypes(xExpr.ExprWord, TExprValueType.evtString, xExpr.GetExprValueTypes(3));
            }
        } // _MOOTS


        // SOPL = SalePriceOfMats
        // DSOPL = DateSalePriceOfMats
        public static void _SOPL(TExpression Expr, TParserState ParserState)
        {
            // Handles SOPL, SODPL and DSOPL. It finds the price-list column that the customer's
            // turnover band assigns, reads that column for the material, and scales the price by
            // the NUMERATOR context against the material's measure numerator.
            TDBNativeExpression xExpr = (TDBNativeExpression)Expr;

            string s = ConceptTools_UpStr(xExpr.ExprWord.Name.Trim());

            if (ParserState == TParserState.psCalculate)
            {
                // Context 2 must carry both the customer code and the material serial number; they
                // are split further below.
                object CustomerAndSerialNumber = GetFormContext2(Expr, true);

                if (CustomerAndSerialNumber == null)
                {
                    xExpr.Result = 0;
                    return;
                }

                // A missing NUMERATOR context defaults to 1. The text "0" gives a result of 0, and
                // a non-numeric value raises an error.
                object Value = GetFormContext0("NUMERATOR", Expr, true);

                if (Value == null)
                    Value = 1;

                string Numerator = Value.ToString().Trim();

                if (Numerator.Trim() == "0")
                {
                    xExpr.Result = 0;
                    return;
                }

                if (!ConceptTools_IsNumeric(Numerator))
                    throw new Exception(String.Format(ParseConstants.S_InvalidVar,
                      Numerator, "коефициент", "NUMERATOR"));

                // Text that passes the numeric check but fails Int32.TryParse falls back to 1
                // here.
                int intNumerator = 0;
                if (!Int32.TryParse(Numerator, out intNumerator))
                    intNumerator = 1;


                // Same ranges as in _MOOTS: ARGA -12..0, ARGB 1..60, ARGC 0 or 1.
                int ARGA = (int)xExpr.GetValues(0);
                int ARGB = (int)xExpr.GetValues(1);
                int ARGC = (int)xExpr.GetValues(2);

                if ((ARGA < -12) || (ARGA > 0))
                    throw new Exception(String.Format(ParseConstants.S_InvalidParamValue,
                      ARGA, "ARGA", xExpr.ExprWord.Name));

                if ((ARGB < 1) || (ARGB > 60))
                    throw new Exception(String.Format(ParseConstants.S_InvalidParamValue,
                      ARGB, "ARGB", xExpr.ExprWord.Name));

                if ((ARGC < 0) || (ARGC > 1))
                    throw new Exception(String.Format(ParseConstants.S_InvalidParamValue,
                      ARGC, "ARGC", xExpr.ExprWord.Name));


                char DelimeterChar = ' ';

                List<string> vars = new List<string>();
                // __DecodeANPRxOutput splits the context value into vars and returns the number of
                // parts. vars[0] is the customer code and vars[1] the serial number, and fewer
                // than two parts is an error. DelimeterChar is passed by reference and is not read
                // afterwards.
                int varsCount = __DecodeANPRxOutput(CustomerAndSerialNumber, ref DelimeterChar, ref vars);

                if (varsCount < 2)
                    throw new Exception(String.Format(ParseConstants.S_VarCountErr,
                      GetFormContext2Name(Expr), 2, varsCount));

                // Both parts must be numeric before the zero checks run, so a malformed part
                // throws even when the other part is "0".
                if (!ConceptTools_IsNumeric(vars[0].Trim()))
                    throw new Exception(String.Format(ParseConstants.S_InvalidVar,
                      vars[0], "Код на контрагент", GetFormContext2Name(Expr)));

                if (!ConceptTools_IsNumeric(vars[1].Trim()))
                    throw new Exception(String.Format(ParseConstants.S_InvalidVar,
                      vars[1], "Сериен номер", GetFormContext2Name(Expr)));

                if (vars[0].Trim() == "0")
                {
                    xExpr.Result = 0;
                    return;
                }

                if (vars[1].Trim() == "0")
                {
                    xExpr.Result = 0;
                    return;
                }

                // The material's numerator comes from Measures through the Measure code on its
                // BasePriceList row. A result of 0 is replaced by 1 so the final division never
                // divides by zero.
                string SQL = "SELECT Numerator FROM Measures WITH (NOLOCK)" +
                  " WHERE Code IN (SELECT Measure FROM BasePriceList WITH (NOLOCK) " +
                  " WHERE SerialNumber = " + vars[1] + ")";

                int MatlNumerator = ValueDBINT(xExpr.Handle, SQL, xExpr.ExprWord, false);
                if (MatlNumerator == 0)
                    MatlNumerator = 1;

                // The period and the turnover sum below follow the same rules as in _MOOTS, with
                // vars[0] as the customer.
                int FromYear = 0;
                int FromMonth = 0;
                int ToYear = 0;
                int ToMonth = 0;

                __CalcARGAB(ARGA, ARGB, ref FromYear,
                              ref FromMonth,
                              ref ToYear,
                              ref ToMonth);

                string ValueChoosedFrom = string.Empty;

                // Only SODPL reads the document date, which it uses for both the band table and
                // the dated price list.
                if (s == "SODPL")
                {
                    Value = GetFormContext0("DOCDATECONTEXT", Expr, true);

                    if (Value == null)
                    {
                        xExpr.Result = 0;
                        return;
                    }

                    ValueChoosedFrom = ConceptTools_StripQuotes(Value.ToString());
                }

                // Dots become dashes and quotes are doubled so the date fits inside the quoted
                // literals below.
                ValueChoosedFrom = ValueChoosedFrom.Replace(".", "-").Replace("'", "''");

                if (ARGC == 1)
                    SQL = "SELECT SUM(SumWithVATRb) AS STO FROM StatisticInvoices WITH (NOLOCK)" +
                      " WHERE Customer = " + vars[0].Trim();
                else
                    SQL = "SELECT SUM(SumWithoutVATRb) AS STO FROM StatisticInvoices WITH (NOLOCK)" +
                      " WHERE Customer = " + vars[0].Trim();

                if (FromYear == ToYear)
                {
                    SQL = SQL + " AND FromYear = " + FromYear.ToString() +
                                " AND FromMonth >= " + FromMonth.ToString() +
                                " AND FromMonth <= " + ToMonth.ToString();
                }
                else
                {
                    SQL = SQL + " AND ((FromYear = " + FromYear.ToString() + " AND (FromMonth >= " + FromMonth.ToString() + " AND FromMonth<=12)) ";
                    if (Math.Abs(ToYear - FromYear) > 1)
                        SQL = SQL + " OR (FromYear > " + FromYear.ToString() + " AND FromYear < " + ToYear.ToString() + ") ";
                    SQL = SQL + " OR (FromYear= " + ToYear.ToString() + " AND (FromMonth >= 1 AND FromMonth <= " + ToMonth.ToString() + ")))";
                }

                double SumWithRbOrWithoutRb = ValueToDBFLT8(xExpr.Handle, SQL, xExpr.ExprWord, false);

                // These queries select ColumnInPriceList instead of Rabat. The band row tells
                // which numbered price column applies to this turnover, chosen by the same
                // lowest-threshold rule.
                SQL = "SET DATEFORMAT dmy ";

                if (s == "SOPL")
                    SQL = SQL + " SELECT TOP 1 ColumnInPriceList FROM " +
                                  " RabatOnMakedTurnOver  WITH (NOLOCK)" +
                                  " WHERE ToValue >= " + SumWithRbOrWithoutRb.ToString(System.Globalization.CultureInfo.InvariantCulture).Trim() + " ORDER BY ToValue ";
                else
                    SQL = SQL + " SELECT TOP 1 ColumnInPriceList FROM " +
                                  " RabatOMTurnoverDates  WITH (NOLOCK)" +
                                  " WHERE ToValue >= " + SumWithRbOrWithoutRb.ToString(System.Globalization.CultureInfo.InvariantCulture).Trim();


                // SODPL takes the latest rate set on or before the document date, and DSOPL the
                // set whose date equals argument 3.
                if (s == "SODPL")
                {
                    SQL = SQL + " AND AvailableFromDate=(SELECT TOP 1" +
                                  " AvailableFromDate FROM" +
                                  " RabatOMTurnoverDates WITH (NOLOCK) " +
                                  " WHERE AvailableFromDate <= '" + ValueChoosedFrom + "' " +
                                  " ORDER BY AvailableFromDate DESC) ORDER BY ToValue ";
                }
                else

                  if (s == "DSOPL")
                    SQL = SQL + " AND AvailableFromDate = CAST(" +
                          ConceptTools_Qx(xExpr.GetValues(3)) +
                          " AS DATETIME) ORDER BY ToValue ";

                // NFP is the price column number. A result of 0 means there is no column and gives
                // 0 without a price query.
                int NFP = ValueDBINT(xExpr.Handle, SQL, xExpr.ExprWord, false);

                if (NFP == 0)
                {
                    xExpr.Result = 0;
                    return;
                }

                // The column name is "Price" followed by NFP, so NFP=3 reads Price3. SOPL reads
                // the undated BasePriceList. SODPL reads the BasePriceListDates row with the
                // latest DatePriceList on or before the document date for this serial number.
                // DSOPL reads the row whose DatePriceList equals argument 3.
                switch (s)
                {
                    case "SOPL": SQL = " SELECT Price" + NFP.ToString() +
                      " FROM BasePriceList WITH (NOLOCK) " +
                      " WHERE SerialNumber = " + vars[1].Trim(); break;

                    case "SODPL": SQL = " SELECT Price" + NFP.ToString() +
                      " FROM BasePriceListDates WITH (NOLOCK) " +
                      " WHERE SerialNumber = " + vars[1].Trim() + " AND" +
                      " DatePriceList = (SELECT TOP 1" +
                      " DatePriceList FROM BasePriceListDates WITH (NOLOCK) " +
                      " WHERE SerialNumber = " + vars[1].Trim() + " AND DatePriceList <= '" + ValueChoosedFrom + "' " +
                      " ORDER BY DatePriceList DESC) ";
                        break;

                    case "DSOPL": SQL = " SELECT Price" + NFP.ToString() +
                          " FROM BasePriceListDates WITH (NOLOCK) " +
                          " WHERE SerialNumber = " + vars[1].Trim() + " AND" +
                          " DatePriceList = " +
                          " CAST(" + ConceptTools_Qx(xExpr.GetValues(3)) + " AS DATETIME) "; break;
                }

                // The price is scaled by intNumerator/MatlNumerator in floating point, because
                // SalePriceOfMats is a double. A price of 12, NUMERATOR 5 and a measure numerator
                // of 10 give 6.
                double SalePriceOfMats = ValueToDBFLT8(xExpr.Handle, SQL, xExpr.ExprWord, false);

                if (SalePriceOfMats != 0)
                    xExpr.Result = (SalePriceOfMats * intNumerator) / MatlNumerator;
                else
                    xExpr.Result = 0;

            }
            else
            {
                // Type phase as in _MOOTS; only DSOPL has the string date as argument 3.
                CommonProcs.CompatibileTypes(xExpr.ExprWord, TExprValueType.evtInteger, xExpr.GetExprValueTypes(0));
                CommonProcs.CompatibileTypes(xExpr.ExprWord, TExprValueType.evtInteger, xExpr.GetExprValueTypes(1));
                CommonProcs.CompatibileTypes(xExpr.ExprWord, TExprValueType.evtInteger, xExpr.GetExprValueTypes(2));

                if (s == "DSOPL")
                    CommonProcs.CompatibileTypes(xExpr.ExprWord, TExprValueType.evtString, xExpr.GetExprValueTypes(3));
            }
        } // _SOPL


        // IOTS = InvoicesOfMakedTurnOver
        public static void _IOTS(TExpression Expr, TParserState ParserState)
        {
            // Returns the rebate of the turnover band reached by a single invoice, identified by
            // the IdNumber in context 2. A missing value or "0" gives 0.
            TDBNativeExpression xExpr = (TDBNativeExpression)Expr;

            if (ParserState == TParserState.psCalculate)
            {
                object Value = GetFormContext2(Expr, true);

                if (Value == null)
                {
                    xExpr.Result = 0;
                    return;
                }

                string IdNumber = Value.ToString().Trim();

                if (IdNumber.Trim() == "0")
                {
                    xExpr.Result = 0;
                    return;
                }

                // ARGA picks the amount: 0 uses SumWithoutVAT minus SumNetRabat, and 1 uses
                // SumWithVAT minus SumGrossRabat. It is range-checked before IdNumber is
                // validated, so a bad ARGA is reported first.
                int ARGA = (int)xExpr.GetValues(0);

                if ((ARGA < 0) || (ARGA > 1))
                    throw new Exception(String.Format(ParseConstants.S_InvalidParamValue,
                      ARGA, "ARGA", xExpr.ExprWord.Name));

                // IdNumber must be an integer because it is placed unquoted into the WHERE clause.
                if (!ConceptTools_IsInteger(IdNumber))
                    throw new Exception(String.Format(ParseConstants.S_InvalidVar,
                      IdNumber, "InvoicesHead.IdNumber", GetFormContext2Name(Expr)));

                // The invoice amount is computed in a subquery and compared with ToValue in the
                // same statement. The lowest threshold at or above it wins, as in _MOOTS.
                string SQL = " SELECT TOP 1 Rabat FROM" +
                               " RabatOnMakedTurnOver WITH (NOLOCK)" +
                               " WHERE ToValue >=" +
                               " (SELECT SUM( ";

                if (ARGA == 0)
                    SQL = SQL + "SumWithoutVAT - SumNetRabat) FROM InvoicesHead WITH (NOLOCK)" +
                      " WHERE IdNumber = " + IdNumber.Trim() + ") ORDER BY ToValue";
                else
                    SQL = SQL + "SumWithVAT - SumGrossRabat) FROM InvoicesHead WITH (NOLOCK)" +
                      " WHERE IdNumber = " + IdNumber.Trim() + ") ORDER BY ToValue";

                xExpr.Result = ValueToDBFLT8(xExpr.Handle, SQL, xExpr.ExprWord, false);
            }
            else
                CommonProcs.CompatibileTypes(xExpr.ExprWord, TExprValueType.evtInteger, xExpr.GetExprValueTypes(0));
        } // _IOTS


        // PTO = PartnerToOver
        public static void CalcGroupRebate(TExpression Expr, TParserState ParserState)
        {
            // Handles PTO, DPTO and KPTO, and STO, DSTO and KSTO. It looks up the rebate for one
            // article group and partner group pair.
            TDBNativeExpression xExpr = (TDBNativeExpression)Expr;

            string s = ConceptTools_UpStr(xExpr.ExprWord.Name.Trim());

            if (ParserState == TParserState.psCalculate)
            {
                string WhoIs = string.Empty;

                object Value;

                // The P names read XPTOCONTEXT and every other name reads XSTOCONTEXT. WhoIs keeps
                // that context name for the error messages.
                if ((s == "PTO") || (s == "DPTO") || (s == "KPTO"))
                {
                    WhoIs = "XPTOCONTEXT";
                    Value = GetFormContext0("XPTOCONTEXT", Expr, true);
                }
                else
                {
                    WhoIs = "XSTOCONTEXT";
                    Value = GetFormContext0("XSTOCONTEXT", Expr, true);
                }

                if (Value == null)
                {
                    xExpr.Result = 0;
                    return;
                }

                char DelimeterChar = ' ';

                List<string> vars = new List<string>();
                // The context value must split into at least two integers. vars[0] is matched
                // against ArticleGroup and vars[1] against PartnerGroup. Either part being "0"
                // gives 0.
                int varsCount = __DecodeANPRxOutput(Value, ref DelimeterChar, ref vars);

                if (varsCount < 2)
                    throw new Exception(String.Format(ParseConstants.S_VarCountErr,
                      WhoIs, 2, varsCount));

                if (!ConceptTools_IsInteger(vars[0].Trim()))
                    throw new Exception(String.Format(ParseConstants.S_InvalidVar,
                      vars[0], "RabatGroup", WhoIs));

                if (!ConceptTools_IsInteger(vars[1].Trim()))
                    throw new Exception(String.Format(ParseConstants.S_InvalidVar,
                      vars[1], "GroupReduction/ShopGroup", WhoIs));

                if ((vars[0].Trim() == "0") || (vars[1].Trim() == "0"))
                {
                    xExpr.Result = 0;
                    return;
                }

                string ValueChoosedFrom = string.Empty;

                // Only DPTO and DSTO read the document date; a missing date gives 0.
                if ((s == "DPTO") || (s == "DSTO"))
                {
                    Value = GetFormContext0("DOCDATECONTEXT", Expr, true);

                    if (Value == null)
                    {
                        xExpr.Result = 0;
                        return;
                    }

                    ValueChoosedFrom = ConceptTools_StripQuotes(Value.ToString());
                }

                ValueChoosedFrom = ValueChoosedFrom.Replace(".", "-").Replace("'", "''");

                string SQL = "SET DATEFORMAT dmy ";


                // PTO and STO read the undated RabatGroups table. Every other name reads
                // RabatGroupsDates and adds one of the date conditions below.
                string TableName = (s == "PTO") || (s == "STO") ? "RabatGroups" : "RabatGroupsDates";

                SQL = SQL + " SELECT Rabat FROM " +
                    TableName + " WITH (NOLOCK)" +
                    " WHERE PartnerGroup = " + vars[1].Trim() +
                    "  AND ArticleGroup = " + vars[0].Trim();

                // DPTO and DSTO take the latest AvailableFromDate on or before the document date.
                // KPTO and KSTO compare AvailableFromDate with argument 0 as returned by
                // ConceptTools_Qx, without a CAST.
                if ((s == "DPTO") || (s == "DSTO"))
                    SQL = SQL + "  AND AvailableFromDate=(SELECT TOP 1 " +
                                  "AvailableFromDate FROM RabatGroupsDates WITH (NOLOCK)  " +
                                  " WHERE AvailableFromDate <= '" + ValueChoosedFrom + "'  " +
                                  " ORDER BY AvailableFromDate DESC) ";
                else
                    if ((s == "KPTO") || (s == "KSTO"))
                        SQL = SQL + "  AND AvailableFromDate = " + ConceptTools_Qx(xExpr.GetValues(0));

                xExpr.Result = ValueToDBFLT8(xExpr.Handle, SQL, xExpr.ExprWord, false);
            }
            else
            {
                // Only the K names take an argument, and it must be string-compatible.
                if ((s == "KPTO") || (s == "KSTO"))
                    CommonProcs.CompatibileTypes(xExpr.ExprWord, TExprValueType.evtString, xExpr.GetExprValueTypes(0));
            }
        } // CalcGroupRebate

        // DMOTS = DateMatlOnTurnOver
        public static void _DMOTS(TExpression Expr, TParserState ParserState)
        {
            // The word name is decoded by position, so the name must have at least five characters
            // or the Substring below throws before either phase runs.
            TDBNativeExpression xExpr = (TDBNativeExpression)Expr;

            // s is upper-cased, so the character tests below match however the word was written.
            string s = ConceptTools_UpStr(xExpr.ExprWord.Name.ToUpper().Trim());

            // PrefixOne 'D' uses the rate set in force on a seek date. Any other first letter
            // casts argument 0 to DATETIME and matches that date exactly.
            char PrefixOne = s[0];

            string Table = string.Empty;
            string Filter = string.Empty;

            // s[1] picks the dated table and the id column: M gives MatlStRabatDates on Inventory,
            // S gives ServiceRabatDates on Service, K gives PartnerRabatDates on Partner, and C
            // gives ComNetRabatDates on Shop. O sets only PObjRabatDates, because its query
            // filters on Partner and ObjectCode instead. L and N leave both empty.
            switch (char.ToUpper(s[1]))
            {
                case 'M': Table = "MatlStRabatDates"; Filter = "Inventory"; break;
                case 'S': Table = "ServiceRabatDates"; Filter = "Service"; break;
                case 'K': Table = "PartnerRabatDates"; Filter = "Partner"; break;
                case 'C': Table = "ComNetRabatDates"; Filter = "Shop"; break;
                case 'O': Table = "PObjRabatDates"; break;
                case 'L': break;
                case 'N': break;
            };

            // PrefixOwner is characters 2–4 of the name. "OTS" selects the Rabat column and any
            // other value selects OverRate. For example DMOTS gives PrefixOne 'D',
            // MatlStRabatDates filtered on Inventory, and Rabat.
            string PrefixOwner = s.Substring(2, 3);

            if (ParserState == TParserState.psCalculate)
            {
                object Value = null;

                string ValueChoosedFrom = string.Empty;

                string xIDY = string.Empty;
                string xObjectCode = string.Empty;
                string xDateToSeekFor = string.Empty;

                // K names read PARTNEROBJECTSDATECONTEXT, which must be an object array of partner
                // id, optional object code and seek date; quotes in the date are doubled. A
                // non-numeric id or object code gives 0 rather than an error.
                if (char.ToUpper(s[1]) == 'K')
                {
                    Value = GetFormContext0("PARTNEROBJECTSDATECONTEXT", Expr, false);

                    if (Value == null)
                    {
                        xExpr.Result = 0;
                        return;
                    }

                    xIDY = Convert.ToString(((object[])Value)[0]);
                    xObjectCode = Convert.ToString(((object[])Value)[1]);
                    xDateToSeekFor = Convert.ToString(((object[])Value)[2]).Replace("'", "''");

                    if (!ConceptTools_IsNumeric(xIDY) || ((xObjectCode != string.Empty) && !ConceptTools_IsNumeric(xObjectCode)))
                    {
                        xExpr.Result = 0;
                        return;
                    }
                }
                else
                {
                    // Other names read the document date only when the prefix is D, then read the
                    // context looked up with the Table chosen by the switch.
                    if (char.ToUpper(PrefixOne) == 'D')
                    {
                        Value = GetFormContext0("DOCDATECONTEXT", Expr, true);

                        if (Value == null)
                        {
                            xExpr.Result = 0;
                            return;
                        }
                        ValueChoosedFrom = ConceptTools_StripQuotes(Value.ToString());
                        ValueChoosedFrom = ValueChoosedFrom.Replace(".", "-").Replace("'", "''");
                    }

                    Value = GetFormContext(Table, Expr, true);

                    if (Value == null)
                    {
                        xExpr.Result = 0;
                        return;
                    }
                }

                string SQL;

                // An empty object code selects the partner-level table and any other code the
                // object-level table, so the K path replaces the Table set by the switch.
                if (char.ToUpper(s[1]) == 'K')
                {
                    if (xObjectCode == string.Empty)
                        Table = "PartnerRabatDates";
                    else
                        Table = "PObjRabatDates";

                    SQL = "SET DATEFORMAT dmy ";

                    if (PrefixOwner == "OTS")
                        SQL = SQL + " SELECT Rabat FROM " + Table + " WITH (NOLOCK) " +
                          "WHERE AvailableFromDate = ";
                    else
                        SQL = SQL + " SELECT OverRate FROM " + Table + " WITH (NOLOCK) " +
                          "WHERE AvailableFromDate = ";

                    // The D prefix takes the latest AvailableFromDate on or before the seek date
                    // from the same table. Other prefixes cast argument 0 to DATETIME.
                    if (char.ToUpper(PrefixOne) == 'D')
                        SQL = SQL + " (SELECT TOP 1" +
                                      " AvailableFromDate FROM " +
                          Table + " WITH (NOLOCK)" +
                                      " WHERE AvailableFromDate <= '" + xDateToSeekFor + "' " +
                                      " ORDER BY AvailableFromDate DESC) ";
                    else
                        SQL = SQL + " CAST(" + ConceptTools_Qx(xExpr.GetValues(0)) + " AS DATETIME) ";

                    if (xObjectCode == string.Empty)
                        SQL = SQL + " AND Partner = " + xIDY;
                    else
                        SQL = SQL + " AND Partner = " + xIDY + " AND ObjectCode = " + xObjectCode;

                    // The K path runs its own query and returns here, skipping the shared query at
                    // the end.
                    xExpr.Result = ValueToDBFLT8(xExpr.Handle, SQL, xExpr.ExprWord, false);

                    return;
                }

                // O names expect a two-part context value: vars[0] is matched against Partner and
                // vars[1] against ObjectCode. Both must be integers, and either being "0" gives 0.
                if (char.ToUpper(s[1]) == 'O')
                {
                    char DelimeterChar = ' ';

                    List<string> vars = new List<string>();
                    int varsCount = __DecodeANPRxOutput(Value, ref DelimeterChar, ref vars);

                    if (varsCount < 2)
                        throw new Exception(String.Format(ParseConstants.S_VarCountErr,
                          GetFormContextName(Table), 2, varsCount));

                    if (!ConceptTools_IsInteger(vars[0].Trim()))
                        throw new Exception(String.Format(ParseConstants.S_InvalidVar,
                          vars[0], "Код на контрагент", GetFormContextName(Table)));

                    if (!ConceptTools_IsInteger(vars[1].Trim()))
                        throw new Exception(String.Format(ParseConstants.S_InvalidVar,
                          vars[1], "Код на обект", GetFormContextName(Table)));

                    if ((vars[0].Trim() == "0") || (vars[1].Trim() == "0"))
                    {
                        xExpr.Result = 0;
                        return;
                    }

                    // The date rule and the Rabat or OverRate choice are the same as on the K
                    // path, using the document date as the seek date.
                    SQL = "SET DATEFORMAT dmy ";

                    if (PrefixOwner == "OTS")
                        SQL = SQL + " SELECT Rabat FROM " + Table + " WITH (NOLOCK) " +
                          "WHERE AvailableFromDate = ";
                    else
                        SQL = SQL + " SELECT OverRate FROM " + Table + " WITH (NOLOCK) " +
                          "WHERE AvailableFromDate = ";

                    if (char.ToUpper(PrefixOne) == 'D')
                        SQL = SQL + " (SELECT TOP 1" +
                                      " AvailableFromDate FROM " +
                          Table + " WITH (NOLOCK)" +
                                      " WHERE AvailableFromDate <= '" + ValueChoosedFrom + "' " +
                                      " ORDER BY AvailableFromDate DESC) ";
                    else
                        SQL = SQL + " CAST(" + ConceptTools_Qx(xExpr.GetValues(0)) + " AS DATETIME) ";

                    SQL = SQL + " AND Partner = " + vars[0].Trim() + " AND ObjectCode = " + vars[1].Trim();
                }
                else
                {
                    // The remaining names take a single numeric id, matched against the Filter
                    // column chosen by s[1]. "0" gives 0 and a non-numeric id throws.
                    string IDY = Value.ToString().Trim();

                    if (IDY.Trim() == "0")
                    {
                        xExpr.Result = 0;
                        return;
                    }

                    if (!ConceptTools_IsNumeric(IDY))
                        throw new Exception(String.Format(ParseConstants.S_InvalidVar,
                          IDY, "Id", GetFormContextName(Table)));

                    SQL = "SET DATEFORMAT dmy ";

                    if (PrefixOwner == "OTS")
                        SQL = SQL + " SELECT Rabat FROM " + Table + " WITH (NOLOCK) " +
                          "WHERE AvailableFromDate = ";
                    else
                        SQL = SQL + " SELECT OverRate FROM " + Table + " WITH (NOLOCK) " +
                          "WHERE AvailableFromDate = ";

                    if (char.ToUpper(PrefixOne) == 'D')
                        SQL = SQL + " (SELECT TOP 1" +
                                      " AvailableFromDate FROM " +
                          Table + " WITH (NOLOCK)" +
                                      " WHERE AvailableFromDate <= '" + ValueChoosedFrom + "' " +
                                      " ORDER BY AvailableFromDate DESC) ";
                    else
                        SQL = SQL + " CAST(" + ConceptTools_Qx(xExpr.GetValues(0)) + " AS DATETIME)";

                    SQL = SQL + " AND " + Filter + " = " + IDY.Trim();
                }

                // The O and single-id paths share this final query.
                xExpr.Result = ValueToDBFLT8(xExpr.Handle, SQL, xExpr.ExprWord, false);

                return;
            }

            // Outside calculation only names starting with K declare argument 0, and it must be
            // string-compatible.
            if (PrefixOne == 'K')
                CommonProcs.CompatibileTypes(xExpr.ExprWord, TExprValueType.evtString, xExpr.GetExprValueTypes(0));
        } // _DMOTS
    }
}
