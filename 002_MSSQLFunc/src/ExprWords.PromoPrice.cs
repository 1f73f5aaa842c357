/*
 * Two expression-word handlers fill a parsed expression's Result from values decoded out of a form
 * context. In the psCalculate state each one reads the context, splits it into a list of
 * variables, validates them and stores a number. In any other state each one only checks that
 * argument 0 has a compatible type. _PromoPrice uses a serial number and a customer to find a
 * promo price list kind through SQL on the expression's connection, then reads the price for that
 * serial number and kind. _BPLCOL returns one of ten numeric values, chosen by position.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using System.Globalization;

using DBNativeParser;

using Microsoft.SqlServer.Server;

namespace MSSQLFunc
{
    public partial class ExprWords
    {

        #region Функции

        /// <summary>
        /// Argument 0 supplies the date that selects the price lists valid on that day. The context
        /// supplies the serial number and the customer. Outside psCalculate it only checks that
        /// argument 0 is compatible with a string type.
        /// </summary>
        public static void _PromoPrice(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression DBExpr = (TDBNativeExpression)Expr;

            if (ParserState == TParserState.psCalculate)
            {

                object WordContext;

                if ((WordContext = GetFormContext2(Expr, true)) != null)
                {
                    char Dividers = ' ';
                    List<string> Variables = new List<string>();

                    // The call fills Dividers and Variables through ref and returns how many
                    // variables it decoded. At least two are required: index 0 is the serial
                    // number and index 1 is the customer.
                    int count = __DecodeANPRxOutput(WordContext, ref Dividers, ref Variables);


                    if (count < 2)
                    {
                        throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Expr), 2, count));
                    }

                    if (!ConceptTools_IsNumeric(Variables[0].Trim()))
                    {
                        throw new Exception(string.Format(ParseConstants.S_InvalidVar,Variables[0] , "сериен номер", GetFormContext2Name(Expr)));
                    }
                    if (!ConceptTools_IsNumeric(Variables[1].Trim()))
                    {
                        throw new Exception(string.Format(ParseConstants.S_InvalidVar, Variables[1], "контрагент", GetFormContext2Name(Expr)));
                    }


                    // If either key is 0 or the text NULL, the price is 0 and no query is run.
                    if ((Variables[0].Trim() == "0" || Variables[1].Trim() == "0") ||
                        (Variables[0].Trim().ToUpper() == "NULL" || Variables[1].Trim().ToUpper() == "NULL"))
                    {
                        DBExpr.Result = 0;
                        return;
                    }

                    decimal serialNumberValue;
                    decimal customerValue;
                    // Parsing into a decimal and printing it back with the invariant culture
                    // normalizes the text placed into the SQL. For example, " 00123 " becomes
                    // "123".
                    if (!decimal.TryParse(Variables[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out serialNumberValue))
                    {
                        throw new Exception(string.Format(ParseConstants.S_InvalidVar, Variables[0], "сериен номер", GetFormContext2Name(Expr)));
                    }
                    if (!decimal.TryParse(Variables[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out customerValue))
                    {
                        throw new Exception(string.Format(ParseConstants.S_InvalidVar, Variables[1], "контрагент", GetFormContext2Name(Expr)));
                    }
                    string serialNumber = serialNumberValue.ToString(CultureInfo.InvariantCulture);
                    string customer = customerValue.ToString(CultureInfo.InvariantCulture);


                    //Promo Price
                    {
                        // The first lookup looks for price list kinds assigned to this customer.
                        // Each kind must be valid on the argument-0 date, have ForAllPartners = 0
                        // and have at least one row for this serial number. SET DATEFORMAT dmy
                        // makes CAST read the date text as day-month-year.
                        string sql = "SET DATEFORMAT dmy " +
                        " SELECT KindPromoPriceList, Customer FROM PartnersKindPPL WITH (NOLOCK) " +
                        "WHERE Customer= " + customer + " " +
                        "AND KindPromoPriceList IN " +
                        "(SELECT Code FROM KindPromoPriceLists WITH (NOLOCK) " +
                        "  WHERE FromDate <= CAST(" + ConceptTools_Qx(DBExpr.GetValues(0)) + " AS DATETIME) AND " +
                        "    ToDate >= CAST(" + ConceptTools_Qx(DBExpr.GetValues(0)) + " AS DATETIME) AND ForAllPartners = 0) " +
                        " AND KindPromoPriceList IN " +
                        "(SELECT DISTINCT KindPromoPriceList FROM " +
                        "  PromoPriceLists WITH (NOLOCK) WHERE SerialNumber = " + serialNumber + ")";

                        SqlDataAdapter dataAdapter = new SqlDataAdapter(sql, DBExpr.Handle);
                        DataSet dataSet = new DataSet();

                        // The adapter runs on DBExpr.Handle, so the connection is opened here if
                        // it is not already open.
                        if (DBExpr.Handle.State != ConnectionState.Open) DBExpr.Handle.Open();

                        dataAdapter.Fill(dataSet, "ResultTable");

                        DataTable table = dataSet.Tables[0];

                        // The variable count now holds the chosen price list kind, taken from the
                        // first row only. A DBNull gives kind 0, and a value that is not an int is
                        // parsed from its text.
                        if (table.Rows.Count > 0)
                        {
                            DataRow row = table.Rows[0];
                            object oValue = row[0];
                            if (oValue is System.DBNull)
                                count = 0;
                            else
                            {
                                if (oValue is int)
                                    count = (int)oValue;
                                else
                                    count = int.Parse(oValue.ToString());
                            }
                        }
                        else
                        {
                            // When the customer has no matching kind, the fallback uses kinds
                            // marked ForAllPartners = 1 that are valid on the same date and have
                            // this serial number. ValueDBINT supplies the kind.
                            sql = "SET DATEFORMAT dmy " +
                            " SELECT Code FROM KindPromoPriceLists WITH (NOLOCK) " +
                            "WHERE FromDate <= CAST( " + ConceptTools_Qx(DBExpr.GetValues(0)) + " AS DATETIME) AND " +
                            "ToDate >= CAST( " + ConceptTools_Qx(DBExpr.GetValues(0)) + " AS DATETIME) " +
                            " AND ForAllPartners = 1 " +
                            " AND Code IN " +
                            "(SELECT DISTINCT KindPromoPriceList FROM " +
                            "PromoPriceLists WITH (NOLOCK) WHERE SerialNumber = " + serialNumber + ")";

                            count = ValueDBINT(DBExpr.Handle, sql, DBExpr.ExprWord, false);
                        }
                        // The last query reads Price for the serial number and the chosen kind.
                        // Its value, returned through ValueToDBFLT8, becomes the word's result.
                        sql = string.Format(" SELECT Price FROM PromoPriceLists WITH (NOLOCK) WHERE SerialNumber = {0} AND KindPromoPriceList = {1}", serialNumber, count);
                        DBExpr.Result = ValueToDBFLT8(DBExpr.Handle, sql, DBExpr.ExprWord, false);
                    }

               

                }
                else
                {
                    // When there is no context, the price is 0.
                    DBExpr.Result = 0;
                }


                

            }
            else
                CommonProcs.CompatibileTypes(DBExpr.ExprWord, TExprValueType.evtString, DBExpr.GetExprValueTypes(0));

          

        }

        #endregion


        #region BPLCOL

        /// <summary>
        /// Argument 0 is a 1-based position among ten values decoded from the context. Outside
        /// psCalculate it only checks argument 0 against the integer type.
        /// </summary>
        public static void _BPLCOL(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression DBExpr = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {

                // The position is checked before the context is read, so a position out of range
                // throws even when no context exists.
                int int_poz = (int)(DBExpr.GetValues(0));

                // The accepted range is 1 to 10 inclusive. Position n reads Variables[n - 1].
                if (int_poz < 1 || int_poz > 10)
                {
                    throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, int_poz, "ARGA", DBExpr.ExprWord.Name));
                }
               

                object WordContext;

                if ((WordContext = GetFormContext2(Expr, true)) != null)
                {
                    char Dividers = ' ';
                    List<string> Variables = new List<string>();

                    int count = __DecodeANPRxOutput(WordContext, ref Dividers, ref Variables);


                    // All ten values must be present and each must pass the numeric check, even
                    // though only one is returned. The loop's error message numbers values from 0,
                    // while the later parse error uses the 1-based position.
                    if (count < 10)
                    {
                        throw new Exception(string.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Expr), 10, count));
                    }

                    //Обхождаме елементите в блок оферта
                    for (int i = 0; i < 10; i++)
                    {
                        if (!ConceptTools_IsNumeric(Variables[i].Trim()))
                        {
                            string text = " стойност номер "+i.ToString();
                            throw new Exception(string.Format(ParseConstants.S_InvalidVar, Variables[i],text, GetFormContext2Name(Expr)));
                        }
                    
                    }

                    // For example, int_poz 3 reads Variables[2], and the text "12,5" becomes
                    // "12.5", which gives 12.5.
                    string varValue = Variables[int_poz - 1].Trim();
                    // A decimal comma is turned into a dot before parsing. The parse uses the
                    // invariant culture.
                    varValue = varValue.Replace(",", ".");

                    double value = 0;
                    if (!double.TryParse(varValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        string text = " стойност номер " + int_poz;
                        throw new Exception(string.Format(ParseConstants.S_InvalidVar, Variables[int_poz - 1], text, GetFormContext2Name(Expr)));
                    }

    
                    // The parsed double is stored as it is, with no rounding to an integer.
                    DBExpr.Result = value;
                   
                }
                else
                {
                    // When there is no context, the result is 0.
                    DBExpr.Result = 0;
                }
              

            }
            else
                CommonProcs.CompatibileTypes(DBExpr.ExprWord, TExprValueType.evtInteger, DBExpr.GetExprValueTypes(0));
        }

        #endregion


        #region Value checks

        /// <summary>
        /// This is a linear search that returns true as soon as v equals an element of va. An empty
        /// array gives false.
        /// </summary>
        private static bool CheckValue(int v, int[] va)
        {
            for (int i = 0; i < va.Length; i++)
            {
                if (v == va[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both ends are inclusive: (5, 1, 5) gives true and (6, 1, 5) gives false. When startValue
        /// is greater than endValue, no value matches.
        /// </summary>
        private static bool IsValueInInterval(int value, int startValue, int endValue)
        {
            return value >= startValue && value <= endValue;
        }
        #endregion

    }
}
