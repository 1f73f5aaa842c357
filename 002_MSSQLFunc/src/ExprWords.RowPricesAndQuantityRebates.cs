/*
 * Expression-word handlers for the parser that look up line-level prices, warehouse prices and
 * quantity rebates in SQL Server tables and store a single number in the expression's Result.
 * Every handler is called with a parser state. In psCalculate it reads identifiers from the form
 * context and its own arguments, builds a query, runs it through aExpr.Handle and sets Result. In
 * any other state it only checks argument types, and some handlers skip that step. The price
 * handlers share one pattern: a missing or zero context value yields 0 rather than an error,
 * malformed values throw with a ParseConstants message, and a non-zero price is scaled by
 * NUMERATOR divided by the measure's Numerator.
 */
using System;
using System.Collections.Generic;
using DBNativeParser;
using System.Data.SqlClient;
using System.Data;

namespace MSSQLFunc
{
    public partial class ExprWords
    {
        #region Цени (ниво на ред)
        /// <summary>
        /// Turns an argument into text that can sit inside a single-quoted SQL literal: it trims,
        /// strips outer quotes with ConceptTools_StripQuotes, then doubles any remaining single
        /// quote, so O'X becomes O''X.
        /// </summary>
        private static string SqlDateLiteralText(object value)
        {
            return ConceptTools_StripQuotes(value.ToString().Trim()).Replace("'", "''");
        }

        /// <summary>
        /// Returns column Price1 to Price10 of the BasePriceList row chosen by the form context,
        /// scaled by the NUMERATOR context value and by the Numerator of that row's measure.
        /// </summary>
        public static void _PriceBPL(TExpression Expr, TParserState ParserState)//Цена БПЦ - ниво на ред
        {
            TDBNativeExpression aExpr = (TDBNativeExpression)Expr;
            // Any state other than psCalculate only runs the type check in the else branch; no
            // database access happens there.
            if (ParserState == TParserState.psCalculate)
            {
                object datasetID = GetFormContext("BasePriceList", Expr, true);
                // A missing BasePriceList context, or a context value of "0", means no row is
                // selected, so the price is 0 rather than an error.
                if (datasetID == null)
                {
                    aExpr.Result = 0;
                    return;
                }
                string strDataSetID = datasetID.ToString().Trim();
                if (strDataSetID.Trim() == "0")
                {
                    aExpr.Result = 0;
                    return;
                }
                // When no NUMERATOR is in context, the multiplier defaults to 1, which leaves the
                // price unscaled.
                datasetID = GetFormContext0("NUMERATOR", Expr, true);
                if(datasetID == null)
                    datasetID = 1;
                string strNumber = datasetID.ToString().Trim();
                // A NUMERATOR of "0" short-circuits to 0 before the numeric check, so the
                // multiplication never runs with a zero factor.
                if (strNumber.Trim() == "0")
                {
                    aExpr.Result = 0;
                    return;
                }
                if (!ConceptTools_IsNumeric(strNumber))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, strNumber, "коефициент", "NUMERATOR"));
                int NUMERATOR = 0;
                // A value that passes the numeric check but that int.TryParse rejects falls back
                // to 1 instead of throwing.
                if (!int.TryParse(strNumber, out NUMERATOR))
                    NUMERATOR = 1;
                int ARGA = (int)aExpr.GetValues(0);
                // ARGA 0 is accepted and yields 0. The range check below applies only to non-zero
                // values.
                if (ARGA == 0)
                {
                    aExpr.Result = 0;
                    return;
                }
                // ARGA names the price column directly, so only 1 to 10 (Price1 through Price10)
                // are allowed. For example, 11 throws S_InvalidParamValue.
                if (ARGA < 1 || ARGA > 10)
                    throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, ARGA, "ARGA", aExpr.ExprWord.Name));
                // The serial number is validated only at this point, so an empty NUMERATOR context
                // or ARGA 0 returns 0 even when the serial number is not numeric.
                if (!ConceptTools_IsNumeric(strDataSetID))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, strDataSetID, "сериен номер", GetFormContextName("BasePriceList")));

                // The divisor is the Numerator of the measure whose Code matches the price row's
                // Measure column.
                string strSQL = "SELECT Numerator FROM Measures WITH (NOLOCK) WHERE Code IN (SELECT Measure FROM BasePriceList WITH (NOLOCK)  WHERE SerialNumber = " + strDataSetID + ")";
                int mDenominator = ValueDBINT(aExpr.Handle, strSQL, aExpr.ExprWord, false);
                // A zero or absent Numerator is treated as 1, so the division below never divides
                // by zero.
                if (mDenominator == 0)
                    mDenominator = 1;

                strSQL = "SELECT Price" + ARGA.ToString() + " FROM BasePriceList WITH (NOLOCK) WHERE SerialNumber = " + strDataSetID;
                double dResult = ValueToDBFLT8(aExpr.Handle, strSQL, aExpr.ExprWord, false);
                // dResult is a double, so the whole expression is evaluated in floating point. For
                // example, price 12.0 with NUMERATOR 3 and Numerator 4 gives 12.0*3/4 = 9.0.
                if (dResult != 0)
                    aExpr.Result = dResult * NUMERATOR / mDenominator;
                else
                    aExpr.Result = 0;

            }
            else
            {
                // In the checking phase, the single argument must be compatible with an integer.
                CommonProcs.CompatibileTypes(aExpr.ExprWord, TExprValueType.evtInteger, aExpr.GetExprValueTypes(0));
            }
        }

        /// <summary>
        /// Same as _PriceBPL, but the price comes from BasePriceListDates for a date given as the
        /// second argument. The first letter of the word name picks between the latest price on or
        /// before that date and an exact-date match.
        /// </summary>
        public static void _DPriceBPL(TExpression Expr, TParserState ParserState)//Цена БПЦ - ниво на ред към дата
        {
            TDBNativeExpression aExpr = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                object datasetID = GetFormContext("BasePriceList", Expr, true);
                if (datasetID == null)
                {
                    aExpr.Result = 0;
                    return;
                }
                string strDataSetID = datasetID.ToString().Trim();
                if (strDataSetID.Trim() == "0")
                {
                    aExpr.Result = 0;
                    return;
                }
                datasetID = GetFormContext0("NUMERATOR", Expr, true);
                if (datasetID == null)
                    datasetID = 1;
                string strNumber = datasetID.ToString().Trim();
                if (strNumber.Trim() == "0")
                {
                    aExpr.Result = 0;
                    return;
                }
                if (!ConceptTools_IsNumeric(strNumber))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, strNumber, "коефициент", "NUMERATOR"));
                int NUMERATOR = 0;
                if (!int.TryParse(strNumber, out NUMERATOR))
                    NUMERATOR = 1;
                int ARGA = (int)aExpr.GetValues(0);
                if (ARGA == 0)
                {
                    aExpr.Result = 0;
                    return;
                }
                if (ARGA < 1 || ARGA > 10)
                    throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, ARGA, "ARGA", aExpr.ExprWord.Name));
                if (!ConceptTools_IsNumeric(strDataSetID))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, strDataSetID, "сериен номер", GetFormContextName("BasePriceListDates")));

                // The measure, and with it the divisor, is still looked up through BasePriceList
                // using the same serial number.
                string strSQL = "SELECT Numerator FROM Measures WITH (NOLOCK) WHERE Code IN (SELECT Measure FROM BasePriceList WITH (NOLOCK)  WHERE SerialNumber = " + strDataSetID + ")";
                int mDenominator = ValueDBINT(aExpr.Handle, strSQL, aExpr.ExprWord, false);
                if (mDenominator == 0)
                    mDenominator = 1;

                // SET DATEFORMAT dmy runs in the same batch, so the quoted date text is read as
                // day-month-year.
                strSQL = "SET DATEFORMAT dmy ";
                strSQL = strSQL + " SELECT TOP 1 Price" + ARGA.ToString() + ", DatePriceList FROM BasePriceListDates WITH (NOLOCK) WHERE SerialNumber = " + strDataSetID;
                strSQL = strSQL + " AND DatePriceList";

                string wordName = ConceptTools_UpStr(aExpr.ExprWord.Name.Trim());
                // The branch is chosen by the first character of the upper-cased word name: a
                // leading D or F selects the date condition appended below.
                switch (Char.ToUpper(wordName[0]))
                {
                    case 'D':
                        // Case D restricts the rows to the greatest DatePriceList not after the
                        // given date. For example, with rows dated 01.03 and 01.06, an argument of
                        // 15.05 selects the 01.03 price. TOP 1 keeps a single row if several share
                        // that date.
                        strSQL = strSQL + string.Format(" in (select MAX(DatePriceList) from  BasePriceListDates where SerialNumber = {1} and DatePriceList <= '{0}')",
                            SqlDateLiteralText(aExpr.GetValues(1)), strDataSetID)
                            + "  ORDER BY DatePriceList DESC ";
                        break;
                    case 'F':
                        // Case F requires DatePriceList to equal the given date exactly. When no
                        // row has that date, the price stays whatever ValueToDBFLT8 returns for an
                        // empty read, and only a non-zero value is scaled.
                        strSQL = strSQL + " = '" + SqlDateLiteralText(aExpr.GetValues(1)) + "'   ORDER BY DatePriceList DESC ";
                        break;
                }
                double dResult = ValueToDBFLT8(aExpr.Handle, strSQL, aExpr.ExprWord, false);
                if (dResult != 0)
                    aExpr.Result = dResult * NUMERATOR / mDenominator;
                else
                    aExpr.Result = 0;
            }
            else
            {
                // The first argument must be integer-compatible (the price column), and the second
                // string-compatible (the date text).
                CommonProcs.CompatibileTypes(aExpr.ExprWord, TExprValueType.evtInteger, aExpr.GetExprValueTypes(0));
                CommonProcs.CompatibileTypes(aExpr.ExprWord, TExprValueType.evtString, aExpr.GetExprValueTypes(1));
            }
        }
        /// <summary>
        /// Price from PriceLists for the serial number in context, where ARGA is matched against
        /// KindPriceList rather than picking a column. Unlike _PriceBPL, there is no 1 to 10 range
        /// check.
        /// </summary>
        public static void _PricePL(TExpression Expr, TParserState ParserState)//Цена по ценова листа (ниво на ред)
        {
            TDBNativeExpression aExpr = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                object datasetID = GetFormContext("PriceLists", Expr, true);
                if (datasetID == null)
                {
                    aExpr.Result = 0;
                    return;
                }
                string strDataSetID = datasetID.ToString().Trim();
                if (strDataSetID.Trim() == "0")
                {
                    aExpr.Result = 0;
                    return;
                }
                datasetID = GetFormContext0("NUMERATOR", Expr, true);
                if (datasetID == null)
                    datasetID = 1;
                string strNumber = datasetID.ToString().Trim();
                if (strNumber.Trim() == "0")
                {
                    aExpr.Result = 0;
                    return;
                }
                if (!ConceptTools_IsNumeric(strNumber))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, strNumber, "коефициент", "NUMERATOR"));
                int NUMERATOR = 0;
                if (!int.TryParse(strNumber, out NUMERATOR))
                    NUMERATOR = 1;
                int ARGA = (int)aExpr.GetValues(0);
                if (ARGA == 0)
                {
                    aExpr.Result = 0;
                    return;
                }
                if (!ConceptTools_IsNumeric(strDataSetID))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, strDataSetID, "сериен номер", GetFormContextName("PriceLists")));

                // The measure lookup is filtered by both serial number and KindPriceList, so each
                // kind can have its own divisor.
                string strSQL = "SELECT Numerator FROM Measures WITH (NOLOCK) WHERE Code IN (SELECT Measure FROM PriceLists WITH (NOLOCK)  WHERE SerialNumber = " + strDataSetID + " AND KindPriceList = " + ARGA.ToString() + ")";
                int mDenominator = ValueDBINT(aExpr.Handle, strSQL, aExpr.ExprWord, false);
                if (mDenominator == 0)
                    mDenominator = 1;

                strSQL = "SELECT Price  FROM PriceLists WITH (NOLOCK) WHERE SerialNumber = " + strDataSetID + " AND KindPriceList = " + ARGA.ToString();
                double dResult = ValueToDBFLT8(aExpr.Handle, strSQL, aExpr.ExprWord, false);
                if (dResult != 0)
                    aExpr.Result = dResult * NUMERATOR / mDenominator;
                else
                    aExpr.Result = 0;

            }
            else
            {
                CommonProcs.CompatibileTypes(aExpr.ExprWord, TExprValueType.evtInteger, aExpr.GetExprValueTypes(0));
            }
        }

        /// <summary>
        /// The dated counterpart of _PricePL, reading PriceListsDates. The D and F branches work as
        /// in _DPriceBPL, with KindPriceList added to both filters.
        /// </summary>
        public static void _DPricePL(TExpression Expr, TParserState ParserState)//Цена по ценова листа (ниво на ред) - към дата
        {
            TDBNativeExpression aExpr = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                // ARGA is read before any context lookup, so a zero kind returns 0 without
                // touching the form context.
                int ARGA = (int)aExpr.GetValues(0);
                if (ARGA == 0)
                {
                    aExpr.Result = 0;
                    return;
                }
                object datasetID = GetFormContext("PriceListsDates", Expr, true);
                if (datasetID == null)
                {
                    aExpr.Result = 0;
                    return;
                }
                string strDataSetID = datasetID.ToString().Trim();
                if (strDataSetID.Trim() == "0")
                {
                    aExpr.Result = 0;
                    return;
                }
                datasetID = GetFormContext0("NUMERATOR", Expr, true);
                if (datasetID == null)
                    datasetID = 1;
                string strNumber = datasetID.ToString().Trim();
                if (strNumber.Trim() == "0")
                {
                    aExpr.Result = 0;
                    return;
                }
                if (!ConceptTools_IsNumeric(strNumber))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, strNumber, "коефициент", "NUMERATOR"));
                int NUMERATOR = 0;
                if (!int.TryParse(strNumber, out NUMERATOR))
                    NUMERATOR = 1;
                if (!ConceptTools_IsNumeric(strDataSetID))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, strDataSetID, "сериен номер", GetFormContextName("PriceListsDates")));

                string strSQL = "SELECT Numerator FROM Measures WITH (NOLOCK) WHERE Code IN (SELECT Measure FROM PriceLists WITH (NOLOCK)  WHERE SerialNumber = " + strDataSetID + " AND KindPriceList = " + ARGA.ToString() + ")";
                int mDenominator = ValueDBINT(aExpr.Handle, strSQL, aExpr.ExprWord, false);
                if (mDenominator == 0)
                    mDenominator = 1;

                strSQL = "SET DATEFORMAT dmy ";
                strSQL = strSQL + " SELECT TOP 1 Price, DatePriceList FROM PriceListsDates WITH (NOLOCK) WHERE SerialNumber = " + strDataSetID;
                strSQL = strSQL + " AND KindPriceList = " + ARGA.ToString() + " AND DatePriceList ";
                string wordName = ConceptTools_UpStr(aExpr.ExprWord.Name.Trim());
                switch (Char.ToUpper(wordName[0]))
                {
                    case 'D':
                        // The subquery applies the same KindPriceList and SerialNumber filter as
                        // the outer query, so the maximum date comes from the same kind and row
                        // set.
                        strSQL = strSQL + string.Format(" in ( select  max(DatePriceList) from PriceListsDates  where PriceListsDates.DatePriceList <= '{0}' and  PriceListsDates.KindPriceList = {1} and PriceListsDates.SerialNumber = {2} ) ",
                            SqlDateLiteralText(aExpr.GetValues(1)), ARGA.ToString(), strDataSetID)
                            + " ORDER BY DatePriceList DESC ";
                        break;
                    case 'F':
                        strSQL = strSQL + " = '" + SqlDateLiteralText(aExpr.GetValues(1)) + "'  ORDER BY DatePriceList DESC ";
                        break;
                }
                double dResult = ValueToDBFLT8(aExpr.Handle, strSQL, aExpr.ExprWord, false);
                if (dResult != 0)
                    aExpr.Result = dResult * NUMERATOR / mDenominator;
                else
                    aExpr.Result = 0;

            }
            else
            {
                CommonProcs.CompatibileTypes(aExpr.ExprWord, TExprValueType.evtInteger, aExpr.GetExprValueTypes(0));
                CommonProcs.CompatibileTypes(aExpr.ExprWord, TExprValueType.evtString, aExpr.GetExprValueTypes(1));
            }
        }

        /// <summary>
        /// Warehouse price lookup in which ARGA is the store. The inventory or material id comes
        /// from the SDCMCONTEXT context value. The word name selects both the table and the price
        /// column, and the result is returned without NUMERATOR scaling.
        /// </summary>
        public static void StockPrice(TExpression Expr, TParserState ParserState)//Цени в складове - аналог на SDC_
        {
            TDBNativeExpression aExpr = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                int ARGA = (int)aExpr.GetValues(0);
                // Store codes of zero or below yield 0.
                if (ARGA <= 0)
                {
                    aExpr.Result = 0;
                    return;
                }

                object foundObj = GetFormContext0("SDCMCONTEXT", Expr, true);
                if (foundObj == null)
                {
                    aExpr.Result = 0;
                    return;
                }
                // The context value must be an integer string before it is parsed, so the
                // int.Parse below does not see a non-integer value.
                if (!ConceptTools_IsInteger(foundObj.ToString().Trim()))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, foundObj, "Inventory", GetFormContext2Name(Expr)));
                int CommonID = int.Parse(foundObj.ToString().Trim());
                int priceColumn = 0;
                string strSQL = "";
                // SDCM reads Price1 to Price12 from WInvStatePrices. The column number is the
                // second argument, and 0 returns 0.
                if (ConceptTools_UpStr(aExpr.ExprWord.Name.Trim()) == "SDCM")//Цена по склад
                {
                    int priceColumnID = (int)aExpr.GetValues(1);
                    if (priceColumnID == 0)
                    {
                        aExpr.Result = 0;
                        return;
                    }
                    strSQL = string.Format("SELECT Price{0} FROM WInvStatePrices WITH(NOLOCK) WHERE Store = {1} AND Inventory = {2}", 
                        priceColumnID, ARGA, CommonID);
                }
                else//цена по материална наличност
                {
                    // The other words read MaterialsInStores: SMDC uses Price1, SMPCD uses Price2,
                    // and any other name falls through to Price3.
                    if (ConceptTools_UpStr(aExpr.ExprWord.Name.Trim()) == "SMDC")//покупна
                        priceColumn = 1;
                    else if (ConceptTools_UpStr(aExpr.ExprWord.Name.Trim()) == "SMPCD")//проц в стойнос
                        priceColumn = 2;
                    else//продажна
                        priceColumn = 3;
                    strSQL = string.Format("SELECT Price{0} FROM MaterialsInStores WITH(NOLOCK) WHERE Material = {1} AND Store = {2}",
                       priceColumn, CommonID, ARGA);
                }
                // The raw column value becomes the result, with no zero guard and no NUMERATOR
                // scaling, unlike the price handlers above.
                aExpr.Result = ValueToDBFLT8(aExpr.Handle, strSQL, aExpr.ExprWord, false);
            }
            else
            {
                CommonProcs.CompatibileTypes(aExpr.ExprWord, TExprValueType.evtInteger, aExpr.GetExprValueTypes(0));
                // The 1 to 12 column range for SDCM is enforced only in the checking phase, using
                // the value of the second argument available then.
                if (ConceptTools_UpStr(aExpr.ExprWord.Name.Trim()) == "SDCM")
                {
                    CommonProcs.CompatibileTypes(aExpr.ExprWord, TExprValueType.evtInteger, aExpr.GetExprValueTypes(1));
                    int ARGB = (int)aExpr.GetValues(1);
                    if (ARGB < 1 || ARGB > 12)
                        throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, ARGB, "ARGB", aExpr.ExprWord.Name));
                }
            }
        }
        #endregion
        #region Количествени отстъпки
        /// <summary>
        /// Returns the rebate for a quantity of a material stock. It finds the smallest threshold
        /// in QuantityRabatsRows that is at least the given quantity, within the rebate scheme
        /// linked to the stock. No checking-phase branch exists, so other states leave Result
        /// untouched.
        /// </summary>
        public static void QuantityRebate(TExpression Expr, TParserState ParserState)//Колко е отстъпката за определено количество от мат. запас
        {
            if (ParserState == TParserState.psCalculate)
            {
                TDBNativeExpression aExpr = (TDBNativeExpression)Expr;
                object foundObj = GetFormContext2(Expr, true);
                if (foundObj == null)
                {
                    aExpr.Result = 0;
                    return;
                }
                List<string> foundParams = new List<string>();
                char ARGSep = ' ';
                // The context value is split into foundParams. Element 0 is the stock IdNumber and
                // element 1 is the quantity, so at least two parts are required.
                int paramCount = __DecodeANPRxOutput(foundObj, ref ARGSep, ref foundParams);
                if (paramCount < 2)
                    throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Expr), 2, paramCount));
                if (!ConceptTools_IsInteger(foundParams[0].Trim()))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, foundParams[0], "IdNumber на материален запас", GetFormContext2Name(Expr)));
                if (!ConceptTools_IsNumeric(foundParams[1].Trim()))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, foundParams[1], "Количество", GetFormContext2Name(Expr)));

                // The zero-id short-circuit comes after validation, so a non-integer id throws
                // even when it would otherwise mean "none".
                if (foundParams[0].Trim() == "0")
                {
                    aExpr.Result = 0;
                    return;
                }
                // ORDER BY Quantity with TOP 1 picks the first threshold at or above the quantity.
                // For example, with thresholds 10, 50 and 100 and quantity 30, the Rabat of the 50
                // row is returned; a quantity above 100 matches no row.
                string strSQL = " SELECT TOP 1 Rabat FROM QuantityRabatsRows WITH (NOLOCK) WHERE (Quantity >= " + foundParams[1].Trim() +
                    ") AND (QuantityRabat IN (SELECT QuantityRabat FROM MaterialStocks WITH (NOLOCK) WHERE IdNumber = " +
                    foundParams[0].Trim() + ")) ORDER BY Quantity"; 
                
                aExpr.Result = ValueToDBFLT8(aExpr.Handle, strSQL, aExpr.ExprWord, false);
            }
        }

        /// <summary>
        /// Gross base price under a quantity rebate. A rebate row decides which BasePriceList price
        /// column to use, and the price is then scaled by NUMERATOR and the measure Numerator as in
        /// _PriceBPL.
        /// </summary>
        public static void _KOPL(TExpression Expr, TParserState ParserState)//Цена брутна с количествена отстъпка по номер (ниво на ред)
        {
            if (ParserState == TParserState.psCalculate)
            {
                TDBNativeExpression aExpr = (TDBNativeExpression)Expr;
                object foundObj = GetFormContext2(Expr, true);
                if (foundObj == null)
                {
                    aExpr.Result = 0;
                    return;
                }
                object datasetID = GetFormContext0("NUMERATOR", Expr, true);
                if (datasetID == null)
                    datasetID = 1;
                string strNumber = datasetID.ToString().Trim();
                if (strNumber.Trim() == "0")
                {
                    aExpr.Result = 0;
                    return;
                }
                if (!ConceptTools_IsNumeric(strNumber))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, strNumber, "коефициент", "NUMERATOR"));
                int NUMERATOR = 0;
                if (!int.TryParse(strNumber, out NUMERATOR))
                    NUMERATOR = 1;

                List<string> foundParams = new List<string>();
                char ARGSep = ' ';
                // The decoded context must give three parts: element 0 is the quantity, element 1
                // is the QuantityRabat number, and element 2 is the BasePriceList serial number.
                int paramCount = __DecodeANPRxOutput(foundObj, ref ARGSep, ref foundParams);
                if (paramCount < 3)
                    throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Expr), 3, paramCount));
                if (!ConceptTools_IsNumeric(foundParams[0].Trim()))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, foundParams[0], "Количество", GetFormContext2Name(Expr)));
                if (!ConceptTools_IsNumeric(foundParams[1].Trim()))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, foundParams[1], "Сериен номер", GetFormContext2Name(Expr)));

                // A rebate number of "0" means no rebate scheme, so the price is 0.
                if (foundParams[1].Trim() == "0")
                {
                    aExpr.Result = 0;
                    return;
                }
                // The divisor comes from the measure of the base price row named by element 2.
                string strSQL = "SELECT Numerator FROM Measures WITH (NOLOCK) WHERE Code IN (SELECT Measure FROM BasePriceList WITH (NOLOCK)  WHERE SerialNumber = " + foundParams[2].Trim() + ")";
                int mDenominator = ValueDBINT(aExpr.Handle, strSQL, aExpr.ExprWord, false);
                if (mDenominator == 0)
                    mDenominator = 1;

                // The rebate row is picked as in QuantityRebate. For example, with thresholds 10
                // (column 1) and 50 (column 3), quantity 30 selects ColumnInPriceList 3 and
                // therefore Price3.
                strSQL = " SELECT TOP 1 ColumnInPriceList FROM QuantityRabatsRows WITH (NOLOCK) WHERE QuantityRabat = " + foundParams[1] + " AND Quantity >= " + foundParams[0] + " ORDER BY Quantity";
                int mColumn = 0;
                // aExpr.Handle is passed to SqlDataAdapter as its SqlConnection.
                SqlDataAdapter da = new SqlDataAdapter(strSQL, aExpr.Handle);
                DataSet ds = new DataSet();
                // The connection is opened here when needed. Because it is opened before Fill,
                // Fill leaves it open afterwards.
                if (aExpr.Handle.State != ConnectionState.Open)
                    aExpr.Handle.Open();
                da.Fill(ds, "ResultTable");
                DataTable dt = ds.Tables[0];
                // Here a missing rebate row throws S_RecordNotFoundT, rather than yielding 0 as a
                // missing context does.
                if (dt.Rows.Count == 0)
                    throw new Exception(string.Format(ParseConstants.S_RecordNotFoundT, "Количествени отстъпки-редове", aExpr.ExprWord.Name));
                else
                {
                    object result = dt.Rows[0][0];
                    // A NULL ColumnInPriceList gives a price of 0. Otherwise the value is used as
                    // an int directly, or parsed from its text.
                    if (result is System.DBNull)
                        aExpr.Result = 0;
                    else
                    {
                        if (result is int)
                            mColumn = (int)result;
                        else
                            mColumn = int.Parse(result.ToString());
                        // The column number read from the rebate row becomes part of the column
                        // name, Price followed by that number.
                        strSQL = " SELECT Price" + mColumn.ToString() + " FROM BasePriceList WITH (NOLOCK) WHERE (SerialNumber= " + foundParams[2].Trim() + ")";
                        double dResult = ValueToDBFLT8(aExpr.Handle, strSQL, aExpr.ExprWord, false);
                        if (dResult != 0)
                            aExpr.Result = dResult * NUMERATOR / mDenominator;
                        else
                            aExpr.Result = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Reads a percentage field chosen by the word name. The first letter picks the source (K
        /// for Partners, O for PartnerObjects, C for ComercialNet). Letters two to four pick the
        /// field: OTS for PercentageReduction, NAD for PercentageOverRate or OverRate, RBP for
        /// PerRabatBasePrice.
        /// </summary>
        public static void _KOTS(TExpression Expr, TParserState ParserState)//% кол. отстъпка/% над ТС по код от партньори, партн.обекти, търг.умения
        {
            if (ParserState == TParserState.psCalculate)
            {
                TDBNativeExpression aExpr = (TDBNativeExpression)Expr;
                string qExprWord = aExpr.ExprWord.Name.ToUpper().Trim();
                char p = char.ToUpper(qExprWord[0]);
                // Substring(1, 3) needs a word name of at least four characters; a shorter name
                // throws.
                string q = ConceptTools_UpStr(qExprWord.Substring(1, 3));
                string qTable = string.Empty;
                switch (p)
                {
                    case 'K':
                        qTable = "Partners";
                        break;
                    case 'O':
                        qTable = "PartnerObjects";
                        break;
                    case 'C':
                        qTable = "ComercialNet";
                        break;
                    default:
                        break;
                }
                // K words read the PartnerObjects context, so that a partner plus an optional
                // object code is available. O and C use the context named after their own table.
                string qContext = p == 'K' ? "PartnerObjects" : qTable;
                object foundObj = GetFormContext(qContext, Expr, false);
                if (foundObj == null)
                {
                    aExpr.Result = 0;
                    return;
                }
                List<string> foundParams = new List<string>();
                char ARGSep = ' ';
                int paramCount = __DecodeANPRxOutput(foundObj, ref ARGSep, ref foundParams);
                // The PartnerObjects context must supply two parts (partner and object code). The
                // others need only the code in element 0.
                if (paramCount < 2 && qContext == "PartnerObjects")
                    throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContextName(qContext), 2, paramCount));
                if (paramCount < 1)
                    throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContextName(qContext), 1, paramCount));
                if (!ConceptTools_IsNumeric(foundParams[0].Trim()))
                    throw new Exception(string.Format(ParseConstants.S_InvalidVar, foundParams[0], "Код", GetFormContextName(qContext)));
                // Only O words demand an integer object code. K words accept a non-numeric second
                // part and then fall back to the partner-level row.
                if(qContext == "PartnerObjects")
                    if (p == 'O')
                        if (!ConceptTools_IsInteger(foundParams[1].Trim()))
                            throw new Exception(string.Format(ParseConstants.S_InvalidVar, foundParams[1], "Код на обект", GetFormContextName(qContext)));
                if (foundParams[0].Trim() == "0")
                {
                    aExpr.Result = 0;
                    return;
                }
                string strSQL = "";
                switch (q)
                {
                    case "OTS":
                        // For KOTS and KNAD, a numeric object code redirects the read from
                        // Partners to the PartnerObjects row. For example, parts 15 and 3 read
                        // PartnerObjects WHERE Partner = 15 AND ObjectCode = 3, while 15 alone
                        // reads Partners WHERE Partner = 15.
                        if ((qExprWord == "KOTS" && ConceptTools_IsNumeric(foundParams[1].Trim())) || p == 'O')
                            strSQL = "SELECT PercentageReduction FROM PartnerObjects WITH (NOLOCK) WHERE ";
                        else
                            strSQL = "SELECT PercentageReduction FROM " + qTable + " WITH (NOLOCK) WHERE ";
                        break;
                    case "NAD":
                        if ((qExprWord == "KNAD" && ConceptTools_IsNumeric(foundParams[1].Trim())) || p == 'O')
                            strSQL = "SELECT PercentageOverRate FROM PartnerObjects WITH (NOLOCK) WHERE ";
                        else
                            strSQL = "SELECT " + (qTable == "ComercialNet" ? "OverRate" : "PercentageOverRate") + " FROM " + qTable + " WITH (NOLOCK) WHERE ";
                        break;
                    case "RBP":
                        strSQL = "SELECT PerRabatBasePrice FROM " + qTable + " WITH (NOLOCK) WHERE ";
                        break;
                }
                // The WHERE clause mirrors the table choice above: partner and object for
                // PartnerObjects, partner only for Partners, and Code for ComercialNet.
                switch (p)
                {
                    case 'K':
                        if (ConceptTools_IsNumeric(foundParams[1].Trim()))
                            strSQL = strSQL + " Partner = " + foundParams[0] + " AND ObjectCode = " + foundParams[1];
                        else
                            strSQL = strSQL + " Partner = " + foundParams[0];
                        break;
                    case 'O':
                        strSQL = strSQL + " Partner = " + foundParams[0] + " AND ObjectCode = " + foundParams[1];
                        break;
                    case 'C':
                        strSQL = strSQL + "Code = " + foundParams[0];
                        break;
                }
                // The selected percentage is returned as read, without scaling.
                aExpr.Result = ValueToDBFLT8(aExpr.Handle, strSQL, aExpr.ExprWord, false);
            }
        }
        #endregion
    }
}
