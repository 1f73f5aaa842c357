/*
 * Evaluates the rabat expression words and, outside the calculate state, checks their argument
 * types. In the calculate state it first reads the partner from the form context and rewrites the
 * word into a canonical D-prefixed name. It then validates the integer arguments by range and
 * builds one or two aggregate queries over invoice or invoice-line statistics, limited to a month
 * range and a customer filter. The aggregate, or a difference, percentage change or coverage
 * percentage derived from it, selects the first rabat row whose Quantity exceeds it, and that
 * row's Rabat becomes D.Result. A leading D or F selects the dated rows table and adds a trailing
 * date argument, compared with <= or = respectively; the plain form uses the undated table.
 */
using System;

using DBNativeParser;

namespace MSSQLFunc
{
    /// <summary>
    /// Summary description for ExprWords.
    /// </summary>

    using static DBNativeParser.CommonProcs;
    using static DBNativeParser.ParseConstants;

    public partial class ExprWords
    {
        /// <summary>
        /// Single entry point for all seven words in their plain, D and F forms; ParserState
        /// decides between computing a value and only checking argument types. Argument 0 is always
        /// the rabat id matched against QuantityRabat. The positions of the other arguments differ
        /// per word, as the validation switch lays out, and the date argument, when present, is
        /// always the last one.
        /// </summary>
        public static void EvaluateRabatExpression(DBNativeParser.TExpression Expr, TParserState ParserState)
        {
            // The cast throws InvalidCastException if some other TExpression subtype is passed in,
            // so callers must hand over a TDBNativeExpression.
            TDBNativeExpression D = (TDBNativeExpression)Expr;

            // The trimmed, converted name drives all later dispatch. The first character is always
            // tested through Char.ToUpper, and the calculate branch compares full names through
            // ToUpper, so those tests do not depend on the case ConceptTools_UpStr returns.
            string exprWord = D.ExprWord.Name.Trim();
            exprWord = ConceptTools_UpStr(exprWord);

            // hasArgF marks the D and F forms, which carry one extra string argument holding a
            // date. It is captured before exprWord is rewritten below, because after that rewrite
            // every name starts with D and the form could no longer be told apart.
            bool hasArgF = false;
            if ((Char.ToUpper(exprWord[0]) == 'D') || (Char.ToUpper(exprWord[0]) == 'F'))
                hasArgF = true;

            // Any other parser state falls to the else branch, which only checks argument types
            // and never sets D.Result.
            if (ParserState == TParserState.psCalculate)
            {
                // The form context value is the partner whose statistics are aggregated; when it
                // is missing, the result is 0 and no query is run.
                object FormContextRabatRows = GetFormContext("QUANTITYRABATROWS", Expr, true);
                if (FormContextRabatRows == null)
                {
                    D.Result = 0;
                    return;
                }

                string sPartner = FormContextRabatRows.ToString().Trim();

                // A partner of "0" likewise gives a result of 0 without any database access.
                if (sPartner.Trim() == "0")
                {
                    D.Result = 0;
                    return;
                }

                long partnerId;
                // Text that is not a plain integer, such as "12a", raises S_InvalidParamValue
                // naming QUANTITYRABATROWS and the word, before any SQL is built.
                if (!long.TryParse(sPartner, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out partnerId))
                    throw new Exception(String.Format(S_InvalidParamValue, sPartner, "QUANTITYRABATROWS", D.ExprWord.Name));
                // Re-formatting the parsed number means the text spliced into every customer
                // filter below is exactly the integer's invariant digits; for example, " +0042"
                // becomes "42".
                sPartner = partnerId.ToString(System.Globalization.CultureInfo.InvariantCulture);

                string nameTable;

                // The D and F forms read QntRabatDatesRows, whose rows carry AvailableFromDate.
                // The plain form reads QuantityRabatsRows and is given a D prefix, so that the
                // normalisation below strips that added prefix instead of the word's own first
                // letter.
                if ((Char.ToUpper(exprWord[0]) == 'D') || (Char.ToUpper(exprWord[0]) == 'F'))
                    nameTable = "QntRabatDatesRows";
                else
                {
                    nameTable = "QuantityRabatsRows";
                    exprWord = 'D' + exprWord;
                }

                // Decided before the first letter is replaced. The D form, and the plain form
                // after its added prefix, get <=, which matches rows whose AvailableFromDate is on
                // or before the date argument. The F form gets =, which matches rows of exactly
                // that date. The plain form never uses it in a date test, because it has no date
                // argument and bases 2 and 4 are refused for it.
                string PredicateDate;
                if (Char.ToUpper(exprWord[0]) == 'D')
                    PredicateDate = "<=";
                else
                    PredicateDate = "=";

                // Replacing the first letter with D maps every form onto one name; for example,
                // FQNTRAB becomes DQNTRAB and plain QNTRAB, already prefixed to DQNTRAB, comes
                // back as DQNTRAB. One set of cases therefore serves all three forms.
                exprWord = exprWord.Remove(0, 1);
                exprWord = 'D' + exprWord;
                // ArgA is a scratch holder reused for each argument being checked or read; its
                // value carries no meaning from one step to the next.
                int ArgA = 0;
                // Every argument is range-checked before any query is built, so a bad value fails
                // with S_InvalidParamValue naming the argument label and no SQL runs. A name
                // matching no case passes here and matches none of the later blocks either, so
                // D.Result is left as it was.
                switch (exprWord.ToUpper())
                {
                    // Argument 1 picks the summed column (1 to 4). Argument 2, labelled the start
                    // month, lies in -12 to 0. Argument 3, the number of months in the interval,
                    // lies in 1 to 60. Argument 4, the code origin, lies in 0 to 11 and chooses
                    // the customer filter used below.
                    case "DSUMRAB":
                        ArgA = (int)D.GetValues(1);
                        if ((ArgA < 1) || (ArgA > 4))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"произход\" (ARGB)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(2);
                        if ((ArgA < -12) || (ArgA > 0))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"начален месец\" (ARGC)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(3);
                        if ((ArgA < 1) || (ArgA > 60))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"брой месеци назад в интервала\" (ARGD)", D.ExprWord.Name));
                        ArgA = (int)D.GetValues(4);
                        {
                            if ((ArgA < 0) || (ArgA > 11))
                                throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"произход на кода\" (ARGE)", D.ExprWord.Name));
                        }
                        break;

                    // Same argument layout and ranges as DSUMRAB; here argument 1 selects a
                    // quantity, weight or volume column instead of an amount column.
                    case "DQNTRAB":
                        ArgA = (int)D.GetValues(1);
                        if ((ArgA < 1) || (ArgA > 4))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"произход\" (ARGB)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(2);
                        if ((ArgA < -12) || (ArgA > 0))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"начален месец\" (ARGC)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(3);
                        if ((ArgA < 1) || (ArgA > 60))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"брой месеци назад в интервала\" (ARGD)", D.ExprWord.Name));
                        ArgA = (int)D.GetValues(4);
                        {
                            if ((ArgA < 0) || (ArgA > 11))
                                throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"произход на кода\" (ARGE)", D.ExprWord.Name));
                        }
                        break;

                    // The increase and percentage words add argument 4 as the start of the
                    // comparison period (-24 to 0) and move the code origin to argument 5. The
                    // comparison period reuses argument 3 as its length.
                    case "DSUMINCRAB":
                        ArgA = (int)D.GetValues(1);
                        if ((ArgA < 1) || (ArgA > 4))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"произход\" (ARGB)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(2);
                        if ((ArgA < -12) || (ArgA > 0))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"начален месец\" (ARGC)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(3);
                        if ((ArgA < 1) || (ArgA > 60))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"брой месеци назад в интервала\" (ARGD)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(4);
                        if ((ArgA < -24) || (ArgA > 0))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"начален месец на сравнение\" (ARGE)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(5);
                        {
                            if ((ArgA < 0) || (ArgA > 11))
                                throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"произход на кода\" (ARGF)", D.ExprWord.Name));
                        }
                        break;

                    // Quantity counterpart of DSUMINCRAB, with the same five checked arguments and
                    // ranges.
                    case "DQNTINCRAB":
                        ArgA = (int)D.GetValues(1);
                        if ((ArgA < 1) || (ArgA > 4))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"произход\" (ARGB)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(2);
                        if ((ArgA < -12) || (ArgA > 0))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"начален месец\" (ARGC)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(3);
                        if ((ArgA < 1) || (ArgA > 60))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"брой месеци назад в интервала\" (ARGD)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(4);
                        if ((ArgA < -24) || (ArgA > 0))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"начален месец на сравнение\" (ARGE)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(5);
                        {
                            if ((ArgA < 0) || (ArgA > 11))
                                throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"произход на кода\" (ARGF)", D.ExprWord.Name));
                        }
                        break;

                    // Percentage-change word for amounts; its arguments and ranges are identical
                    // to DSUMINCRAB, and only the final combination of the two aggregates differs.
                    case "DSUMPERRAB":
                        ArgA = (int)D.GetValues(1);
                        if ((ArgA < 1) || (ArgA > 4))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"произход\" (ARGB)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(2);
                        if ((ArgA < -12) || (ArgA > 0))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"начален месец\" (ARGC)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(3);
                        if ((ArgA < 1) || (ArgA > 60))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"брой месеци назад в интервала\" (ARGD)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(4);
                        if ((ArgA < -24) || (ArgA > 0))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"начален месец на сравнение\" (ARGE)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(5);
                        {
                            if ((ArgA < 0) || (ArgA > 11))
                                throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"произход на кода\" (ARGF)", D.ExprWord.Name));
                        }
                        break;


                    // Quantity counterpart of DSUMPERRAB, with the same checked arguments.
                    case "DQNTPERRAB":
                        ArgA = (int)D.GetValues(1);
                        if ((ArgA < 1) || (ArgA > 4))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"произход\" (ARGB)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(2);
                        if ((ArgA < -12) || (ArgA > 0))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"начален месец\" (ARGC)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(3);
                        if ((ArgA < 1) || (ArgA > 60))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"брой месеци назад в интервала\" (ARGD)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(4);
                        if ((ArgA < -24) || (ArgA > 0))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"начален месец на сравнение\" (ARGE)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(5);
                        {
                            if ((ArgA < 0) || (ArgA > 11))
                                throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"произход на кода\" (ARGF)", D.ExprWord.Name));
                        }
                        break;

                    // DCNTOBJRAB has no column choice, so every argument shifts down by one: start
                    // month in 1, month count in 2 and code origin in 3.
                    case "DCNTOBJRAB":
                        ArgA = (int)D.GetValues(1);
                        if ((ArgA < -12) || (ArgA > 0))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"начален месец\" (ARGB)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(2);
                        if ((ArgA < 1) || (ArgA > 60))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"брой месеци назад в интервала\" (ARGC)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(3);
                        {
                            if ((ArgA < 0) || (ArgA > 11))
                                throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"произход на кода\" (ARGD)", D.ExprWord.Name));
                        }
                        break;


                    // DASSORTRAB keeps the start month in 1 and the month count in 2, adds the
                    // comparison base in argument 3 (1 to 4), and moves the code origin to
                    // argument 4.
                    case "DASSORTRAB":
                        ArgA = (int)D.GetValues(1);
                        if ((ArgA < -12) || (ArgA > 0))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"начален месец\" (ARGB)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(2);
                        if ((ArgA < 1) || (ArgA > 60))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"брой месеци назад в интервала\" (ARGC)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(3);
                        // Bases 2 and 4 compare with price lists of a date, which only the D and F forms take.
                        if ((ArgA < 1) || (ArgA > 4) || (!hasArgF && (ArgA == 2 || ArgA == 4)))
                            throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"база за сравнение\" (ARGD)", D.ExprWord.Name));

                        ArgA = (int)D.GetValues(4);
                        {
                            if ((ArgA < 0) || (ArgA > 11))
                                throw new Exception(String.Format(S_InvalidParamValue, ArgA, "\"произход на кода\" (ARGЕ)", D.ExprWord.Name));
                        }
                        break;
                }

                // Filled by __CalcARGAB from a start-month argument and a month count, then
                // spliced into the period filter of each statistic query. The increase and
                // percentage words refill them for their comparison period.
                int yearFrom = 0;
                int monthFrom = 0;
                int yearTo = 0;
                int monthTo = 0;

                string sqlStr = string.Empty;



                // valueCalc holds the current-period aggregate or the coverage percentage.
                // valueCalc3 holds the comparison-period aggregate, and valueCalc2 the difference
                // or percentage change derived from the two.
                double valueCalc = 0;
                double valueCalc2 = 0;
                double valueCalc3 = 0;
                // sumAll and numAll hold the integer counts used by DASSORTRAB and DCNTOBJRAB.
                int sumAll;
                int numAll;

                if ((exprWord.ToUpper() == "DSUMRAB") || (exprWord.ToUpper() == "DQNTRAB"))
                {
                    // Argument 2 gives the start month and argument 3 the month count of the
                    // single period these two words aggregate.
                    __CalcARGAB((int)D.GetValues(2), (int)D.GetValues(3), ref yearFrom, ref monthFrom, ref yearTo, ref monthTo);
                    if (exprWord.ToUpper() == "DSUMRAB")
                    {
                        // Amounts come from StatisticInvoices. The column switch needs no default,
                        // because argument 1 was already limited to 1..4 above.
                        sqlStr = "SELECT SUM(";
                        ArgA = (int)D.GetValues(1);
                        {
                            switch (ArgA)
                            {
                                case 1: sqlStr = sqlStr + "SumWithoutVAT"; break;   // без ДДС
                                case 2: sqlStr = sqlStr + "SumWithoutVATRb"; break; // без ДДС с осчетоводени бонуси
                                case 3: sqlStr = sqlStr + "SumWithVAT"; break;      // ДДС
                                case 4: sqlStr = sqlStr + "SumWithVATRb"; break;     // ДДС с осчетоводени бонуси
                            }
                        }
                        sqlStr = sqlStr + ") AS STO FROM StatisticInvoices WITH (NOLOCK) WHERE ";
                        ArgA = (int)D.GetValues(4);

                        // Argument 4 ties invoices to the partner. A value of 0 matches the
                        // customer directly. Values 1 to 10 take every partner whose ElFrNomNumber
                        // column with that suffix equals the partner id; for example, 3 tests
                        // ElFrNomNumber3. A value of 11 matches CustomerHeadOffice against the
                        // PrimaryInvoiceOffice values listed for the partner in
                        // WPartnersCodeLevels.
                        switch (ArgA)
                        {
                            case 0:
                                sqlStr = sqlStr + " Customer = " + sPartner;
                                break;
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                            case 8:
                            case 9:
                            case 10:
                                sqlStr = sqlStr + " Customer IN (SELECT Partner FROM Partners WITH (NOLOCK) WHERE ElFrNomNumber" + ArgA + " = " + sPartner + ") ";
                                break;
                            case 11:
                                sqlStr = sqlStr + " CustomerHeadOffice IN (SELECT PrimaryInvoiceOffice FROM WPartnersCodeLevels WITH (NOLOCK) WHERE WPartner= " + sPartner + " ) ";
                                break;
                        }

                        // A range inside one year becomes a single month interval. Across years it
                        // becomes months monthFrom..12 of the first year, any whole years strictly
                        // between, and months 1..monthTo of the last year. For example, year Y
                        // month 11 to year Y+2 month 2 gives (Y, months 11-12) OR (year Y+1) OR
                        // (Y+2, months 1-2); for adjacent years the middle clause is left out.
                        if (yearFrom == yearTo)
                            sqlStr = sqlStr + " AND FromYear = " + yearFrom + " AND FromMonth >= " + monthFrom + " AND FromMonth <= " + monthTo;
                        else
                        {
                            sqlStr = sqlStr + " AND ((FromYear = " + yearFrom + " AND (FromMonth >= " + monthFrom + " AND FromMonth<=12)) ";
                            if (System.Math.Abs(yearTo - yearFrom) > 1)
                                sqlStr = sqlStr + " OR (FromYear > " + yearFrom + " AND FromYear < " + yearTo + ") ";

                            sqlStr = sqlStr + " OR (FromYear= " + yearTo + " AND (FromMonth >= 1 AND FromMonth <= " + monthTo + ")))";
                        }

                        // ValueToDBFLT8 runs the finished text on D.Handle and reads the STO
                        // column as a double.
                        valueCalc = ValueToDBFLT8(D.Handle, sqlStr, D.ExprWord, false);
                    }
                    else
                    {
                        // Quantities come from StatisticInvServ, whose period columns are ForYear
                        // and ForMonth rather than the FromYear and FromMonth used for invoices.
                        sqlStr = "SELECT SUM(";
                        ArgA = (int)D.GetValues(1);
                        {
                            switch (ArgA)
                            {
                                case 1: sqlStr = sqlStr + "CalcQuantity"; break;
                                case 2: sqlStr = sqlStr + "GrossWeight"; break;
                                case 3: sqlStr = sqlStr + "NetWeight"; break;
                                case 4: sqlStr = sqlStr + "Volume"; break;
                            }
                        }
                        sqlStr = sqlStr + ") AS STO FROM StatisticInvServ WITH (NOLOCK) WHERE ";

                        // The same code-origin filter as the amount branch, also driven by
                        // argument 4.
                        ArgA = (int)D.GetValues(4);
                        switch (ArgA)
                        {
                            case 0:
                                sqlStr = sqlStr + " Customer = " + sPartner;
                                break;
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                            case 8:
                            case 9:
                            case 10:
                                sqlStr = sqlStr + " Customer IN (SELECT Partner FROM Partners WITH (NOLOCK) WHERE ElFrNomNumber" + ArgA + " = " + sPartner + ") ";
                                break;
                            case 11:
                                sqlStr = sqlStr + " CustomerHeadOffice IN (SELECT PrimaryInvoiceOffice FROM WPartnersCodeLevels WITH (NOLOCK) WHERE WPartner= " + sPartner + " ) ";
                                break;
                        }

                        if (yearFrom == yearTo)
                            sqlStr = sqlStr + " AND ForYear = " + yearFrom + " AND ForMonth >= " + monthFrom + " AND ForMonth <= " + monthTo;
                        else
                        {
                            sqlStr = sqlStr + " AND ((ForYear = " + yearFrom + " AND (ForMonth >= " + monthFrom + " AND ForMonth<=12)) ";
                            if (System.Math.Abs(yearTo - yearFrom) > 1)
                                sqlStr = sqlStr + " OR (ForYear > " + yearFrom + " AND ForYear < " + yearTo + ") ";

                            sqlStr = sqlStr + " OR (ForYear= " + yearTo + " AND (ForMonth >= 1 AND ForMonth <= " + monthTo + ")))";
                        }
                        valueCalc = ValueToDBFLT8(D.Handle, sqlStr, D.ExprWord, false);
                    }

                    // SET DATEFORMAT dmy makes the server read the quoted date argument as
                    // day-month-year. The query returns the Rabat of the lowest Quantity bracket
                    // of rabat argument 0 that lies strictly above the aggregate. For example,
                    // brackets 1000, 5000 and 10000 with an aggregate of 3200 return the 5000 row,
                    // and an aggregate of exactly 5000 returns the 10000 row.
                    sqlStr = "SET DATEFORMAT dmy ";
                    // Argument 0 enters the SQL as its trimmed text; the argument-type check in
                    // the else branch expects it to be an integer.
                    sqlStr = sqlStr + " SELECT TOP 1 Rabat FROM " + nameTable + " WITH (NOLOCK) WHERE QuantityRabat = " + D.GetValues(0).ToString().Trim();
                    // Only the dated table has AvailableFromDate. The date argument, here at index
                    // 5, has its quotes stripped before being wrapped in quotes.
                    if (nameTable == "QntRabatDatesRows")
                        sqlStr = sqlStr + " AND AvailableFromDate " + PredicateDate + "'" + ConceptTools_StripQuotes(D.GetValues(5).ToString().Trim()) + "'";

                    // Invariant formatting writes the aggregate with a decimal point, e.g. 3200.5,
                    // whatever the thread culture is, so the SQL numeric literal stays valid.
                    sqlStr = sqlStr + " AND QUANTITY > " + valueCalc.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ORDER BY Quantity";
                    D.Result = ValueToDBFLT8(D.Handle, sqlStr, D.ExprWord, false);
                }

                // Each of these words aggregates two periods of the same length and compares them
                // before the bracket lookup.
                if ((exprWord.ToUpper() == "DSUMINCRAB") || (exprWord.ToUpper() == "DQNTINCRAB") || (exprWord.ToUpper() == "DSUMPERRAB") || (exprWord.ToUpper() == "DQNTPERRAB"))
                {
                    // First pass: the current period, from start month argument 2 and month count
                    // argument 3.
                    __CalcARGAB((int)D.GetValues(2), (int)D.GetValues(3), ref yearFrom, ref monthFrom, ref yearTo, ref monthTo);
                    if ((exprWord.ToUpper() == "DSUMINCRAB") || (exprWord.ToUpper() == "DSUMPERRAB"))
                    {
                        sqlStr = "SELECT SUM(";
                        ArgA = (int)D.GetValues(1);
                        {
                            switch (ArgA)
                            {
                                case 1: sqlStr = sqlStr + "SumWithoutVAT"; break;   // без ДДС
                                case 2: sqlStr = sqlStr + "SumWithoutVATRb"; break; // без ДДС с осчетоводени бонуси
                                case 3: sqlStr = sqlStr + "SumWithVAT"; break;      // ДДС
                                case 4: sqlStr = sqlStr + "SumWithVATRb"; break; // ДДС с осчетоводени бонуси
                            }
                        }
                        sqlStr = sqlStr + ") AS STO FROM StatisticInvoices WITH (NOLOCK)  WHERE ";
                        // For these words the code origin is argument 5, because argument 4 holds
                        // the comparison start.
                        ArgA = (int)D.GetValues(5);
                        switch (ArgA)
                        {
                            case 0:
                                sqlStr = sqlStr + " Customer = " + sPartner;
                                break;
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                            case 8:
                            case 9:
                            case 10:
                                sqlStr = sqlStr + " Customer IN (SELECT Partner FROM Partners WITH (NOLOCK) WHERE ElFrNomNumber" + ArgA + " = " + sPartner + ") ";
                                break;
                            case 11:
                                sqlStr = sqlStr + " CustomerHeadOffice IN (SELECT PrimaryInvoiceOffice FROM WPartnersCodeLevels WITH (NOLOCK) WHERE WPartner= " + sPartner + " ) ";
                                break;
                        }

                        if (yearFrom == yearTo)
                            sqlStr = sqlStr + " AND FromYear = " + yearFrom + " AND FromMonth >= " + monthFrom + " AND FromMonth <= " + monthTo;
                        else
                        {
                            sqlStr = sqlStr + " AND ((FromYear = " + yearFrom + " AND (FromMonth >= " + monthFrom + " AND FromMonth<=12)) ";
                            if (System.Math.Abs(yearTo - yearFrom) > 1)
                                sqlStr = sqlStr + " OR (FromYear > " + yearFrom + " AND FromYear < " + yearTo + ") ";

                            sqlStr = sqlStr + " OR (FromYear= " + yearTo + " AND (FromMonth >= 1 AND FromMonth <= " + monthTo + ")))";
                        }

                        valueCalc = ValueToDBFLT8(D.Handle, sqlStr, D.ExprWord, false);
                    }
                    else
                    {
                        // Quantity branch for DQNTINCRAB and DQNTPERRAB, reading the
                        // StatisticInvServ columns with the ForYear and ForMonth period.
                        sqlStr = "SELECT SUM(";
                        ArgA = (int)D.GetValues(1);
                        {
                            switch (ArgA)
                            {
                                case 1: sqlStr = sqlStr + "CalcQuantity"; break;
                                case 2: sqlStr = sqlStr + "GrossWeight"; break;
                                case 3: sqlStr = sqlStr + "NetWeight"; break;
                                case 4: sqlStr = sqlStr + "Volume"; break;
                            }
                        }
                        sqlStr = sqlStr + ") AS STO FROM StatisticInvServ WITH (NOLOCK) WHERE ";

                        ArgA = (int)D.GetValues(5);
                        switch (ArgA)
                        {
                            case 0:
                                sqlStr = sqlStr + " Customer = " + sPartner;
                                break;
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                            case 8:
                            case 9:
                            case 10:
                                sqlStr = sqlStr + " Customer IN (SELECT Partner FROM Partners WITH (NOLOCK) WHERE ElFrNomNumber" + ArgA + " = " + sPartner + ") ";
                                break;
                            case 11:
                                sqlStr = sqlStr + " CustomerHeadOffice IN (SELECT PrimaryInvoiceOffice FROM WPartnersCodeLevels WITH (NOLOCK) WHERE WPartner= " + sPartner + " ) ";
                                break;
                        }

                        if (yearFrom == yearTo)
                            sqlStr = sqlStr + " AND ForYear = " + yearFrom + " AND ForMonth >= " + monthFrom + " AND ForMonth <= " + monthTo;
                        else
                        {
                            sqlStr = sqlStr + " AND ((ForYear = " + yearFrom + " AND (ForMonth >= " + monthFrom + " AND ForMonth<=12)) ";
                            if (System.Math.Abs(yearTo - yearFrom) > 1)
                                sqlStr = sqlStr + " OR (ForYear > " + yearFrom + " AND ForYear < " + yearTo + ") ";

                            sqlStr = sqlStr + " OR (ForYear= " + yearTo + " AND (ForMonth >= 1 AND ForMonth <= " + monthTo + ")))";
                        }

                        valueCalc = ValueToDBFLT8(D.Handle, sqlStr, D.ExprWord, false);
                    }

                    // Second pass: the comparison period starts at argument 4 but takes its month
                    // count from argument 3 again, so both aggregates span the same number of
                    // months. The four range variables are overwritten here, so the current-period
                    // values must already be stored in valueCalc.
                    __CalcARGAB((int)D.GetValues(4), (int)D.GetValues(3), ref yearFrom, ref monthFrom, ref yearTo, ref monthTo);
                    if ((exprWord.ToUpper() == "DSUMINCRAB") || (exprWord.ToUpper() == "DSUMPERRAB"))
                    {
                        sqlStr = "SELECT SUM(";
                        ArgA = (int)D.GetValues(1);
                        {
                            switch (ArgA)
                            {
                                case 1: sqlStr = sqlStr + "SumWithoutVAT"; break;
                                // без ДДС
                                case 2: sqlStr = sqlStr + "SumWithoutVATRb"; break; // без ДДС с отчетоводени бонуси
                                case 3: sqlStr = sqlStr + "SumWithVAT"; break;      // ДДС
                                case 4: sqlStr = sqlStr + "SumWithVATRb"; break; // ДДС с отчетоводени бонуси
                            }
                        }
                        // Same invoice query as the first pass; only the period filter differs,
                        // and the result goes to valueCalc3.
                        sqlStr = sqlStr + ") AS STO FROM StatisticInvoices WITH (NOLOCK)  WHERE ";
                        ArgA = (int)D.GetValues(5);
                        switch (ArgA)
                        {
                            case 0:
                                sqlStr = sqlStr + " Customer = " + sPartner;
                                break;
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                            case 8:
                            case 9:
                            case 10:
                                sqlStr = sqlStr + " Customer IN (SELECT Partner FROM Partners WITH (NOLOCK) WHERE ElFrNomNumber" + ArgA + " = " + sPartner + ") ";
                                break;
                            case 11:
                                sqlStr = sqlStr + " CustomerHeadOffice IN (SELECT PrimaryInvoiceOffice FROM WPartnersCodeLevels WITH (NOLOCK) WHERE WPartner= " + sPartner + " ) ";
                                break;
                        }

                        if (yearFrom == yearTo)
                            sqlStr = sqlStr + " AND FromYear = " + yearFrom + " AND FromMonth >= " + monthFrom + " AND FromMonth <= " + monthTo;
                        else
                        {
                            sqlStr = sqlStr + " AND ((FromYear = " + yearFrom + " AND (FromMonth >= " + monthFrom + " AND FromMonth<=12)) ";
                            if (System.Math.Abs(yearTo - yearFrom) > 1)
                                sqlStr = sqlStr + " OR (FromYear > " + yearFrom + " AND FromYear < " + yearTo + ") ";

                            sqlStr = sqlStr + " OR (FromYear= " + yearTo + " AND (FromMonth >= 1 AND FromMonth <= " + monthTo + ")))";
                        }

                        valueCalc3 = ValueToDBFLT8(D.Handle, sqlStr, D.ExprWord, false);
                    }
                    else
                    {
                        // Same quantity query as the first pass, evaluated over the comparison
                        // period.
                        sqlStr = "SELECT SUM(";
                        ArgA = (int)D.GetValues(1);
                        {
                            switch (ArgA)
                            {
                                case 1: sqlStr = sqlStr + "CalcQuantity"; break;
                                case 2: sqlStr = sqlStr + "GrossWeight"; break;
                                case 3: sqlStr = sqlStr + "NetWeight"; break;
                                case 4: sqlStr = sqlStr + "Volume"; break;
                            }
                        }
                        sqlStr = sqlStr + ") AS STO FROM StatisticInvServ WITH (NOLOCK) WHERE ";

                        ArgA = (int)D.GetValues(5);
                        switch (ArgA)
                        {
                            case 0:
                                sqlStr = sqlStr + " Customer = " + sPartner;
                                break;
                            case 1:
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                            case 8:
                            case 9:
                            case 10:
                                sqlStr = sqlStr + " Customer IN (SELECT Partner FROM Partners WITH (NOLOCK) WHERE ElFrNomNumber" + ArgA + " = " + sPartner + ") ";
                                break;
                            case 11:
                                sqlStr = sqlStr + " CustomerHeadOffice IN (SELECT PrimaryInvoiceOffice FROM WPartnersCodeLevels WITH (NOLOCK) WHERE WPartner= " + sPartner + " ) ";
                                break;
                        }

                        if (yearFrom == yearTo)
                            sqlStr = sqlStr + " AND ForYear = " + yearFrom + " AND ForMonth >= " + monthFrom + " AND ForMonth <= " + monthTo;
                        else
                        {
                            sqlStr = sqlStr + " AND ((ForYear = " + yearFrom + " AND (ForMonth >= " + monthFrom + " AND ForMonth<=12)) ";
                            if (System.Math.Abs(yearTo - yearFrom) > 1)
                                sqlStr = sqlStr + " OR (ForYear > " + yearFrom + " AND ForYear < " + yearTo + ") ";

                            sqlStr = sqlStr + " OR (ForYear= " + yearTo + " AND (ForMonth >= 1 AND ForMonth <= " + monthTo + ")))";
                        }

                        valueCalc3 = ValueToDBFLT8(D.Handle, sqlStr, D.ExprWord, false);
                    }
                    // The increase words give the absolute change, current minus comparison; for
                    // example, 1200 and 1000 give 200. The percentage words give the relative
                    // change: 1200 over 1000 gives 20, and 800 over 1000 gives -20.
                    if ((exprWord.ToUpper() == "DSUMINCRAB") || (exprWord.ToUpper() == "DQNTINCRAB"))
                        valueCalc2 = valueCalc - valueCalc3;
                    else
                    {
                        // A comparison aggregate smaller in magnitude than cMinValForDevide would
                        // make the quotient huge or infinite. The change is therefore taken as 0,
                        // and the lookup then picks the first bracket above 0.
                        if (Math.Abs(valueCalc3) < cMinValForDevide)
                            valueCalc2 = 0;
                        else
                            valueCalc2 = valueCalc / valueCalc3 * 100 - 100;
                    }
                    sqlStr = "SET DATEFORMAT dmy ";
                    // The bracket lookup is the same as for the single-period words, except that
                    // the date argument sits at index 6 for these words.
                    sqlStr = sqlStr + " SELECT TOP 1 Rabat FROM " + nameTable + " WITH (NOLOCK) WHERE QuantityRabat = " + D.GetValues(0).ToString().Trim();
                    if (nameTable == "QntRabatDatesRows")
                        sqlStr = sqlStr + " AND AvailableFromDate " + PredicateDate + "'" + ConceptTools_StripQuotes(D.GetValues(6).ToString().Trim()) + "'";

                    sqlStr = sqlStr + " AND QUANTITY > " + valueCalc2.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ORDER BY Quantity";
                    D.Result = ValueToDBFLT8(D.Handle, sqlStr, D.ExprWord, false);

                }

                // Compares how many distinct items the partner bought with the size of an item
                // base and looks up the bracket for that percentage.
                if (exprWord.ToUpper() == "DASSORTRAB")   // база за сравнение е брой обекти в друг диапазон или 2 прайслиста
                {
                    // Period from start month argument 1 and month count argument 2.
                    __CalcARGAB((int)D.GetValues(1), (int)D.GetValues(2), ref yearFrom, ref monthFrom, ref yearTo, ref monthTo);
                    // Counts distinct inventory items sold in the period. ISNULL folds rows
                    // without Inventory into a single 0 value, so those rows add at most one to
                    // the count.
                    sqlStr = " SELECT COUNT(DISTINCT ISNULL(Inventory,0)) AS STO FROM StatisticInvServ WITH (NOLOCK) WHERE ";
                    // The code origin for this word is argument 4, and the same 0, 1-10 and 11
                    // filters apply.
                    ArgA = (int)D.GetValues(4);
                    switch (ArgA)
                    {
                        case 0:
                            sqlStr = sqlStr + " Customer = " + sPartner;
                            break;
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                            sqlStr = sqlStr + " Customer IN (SELECT Partner FROM Partners WITH (NOLOCK) WHERE ElFrNomNumber" + ArgA + " = " + sPartner + ") ";
                            break;
                        case 11:
                            sqlStr = sqlStr + " CustomerHeadOffice IN (SELECT PrimaryInvoiceOffice FROM WPartnersCodeLevels WITH (NOLOCK) WHERE WPartner= " + sPartner + " ) ";
                            break;
                    }

                    if (yearFrom == yearTo)
                        sqlStr = sqlStr + " AND ForYear = " + yearFrom + " AND ForMonth >= " + monthFrom + " AND ForMonth <= " + monthTo;
                    else
                    {
                        sqlStr = sqlStr + " AND ((ForYear = " + yearFrom + " AND (ForMonth >= " + monthFrom + " AND ForMonth<=12)) ";
                        if (System.Math.Abs(yearTo - yearFrom) > 1)
                            sqlStr = sqlStr + " OR (ForYear > " + yearFrom + " AND ForYear < " + yearTo + ") ";

                        sqlStr = sqlStr + " OR (ForYear= " + yearTo + " AND (ForMonth >= 1 AND ForMonth <= " + monthTo + ")))";
                    }

                    sumAll = ValueDBINT(D.Handle, sqlStr, D.ExprWord, false);

                    // Argument 3 picks the item base. Base 1 is all of BasePriceList. Base 2 is
                    // the BasePriceList items whose BasePriceListDates date passes the date test.
                    // Base 3 is the items reached from PriceLists. Base 4 is those items further
                    // limited by the PriceListsDates row of the same serial number and kind. There
                    // is no default case, because the range check already fixed 1..4.
                    ArgA = (int)D.GetValues(3);
                    switch (ArgA)
                    {
                        case 1: sqlStr = "SELECT COUNT(DISTINCT ISNULL(InventoryCode,0)) AS STO FROM BasePriceList WITH (NOLOCK)"; break;
                        case 2: sqlStr = "SELECT COUNT(DISTINCT ISNULL(b.InventoryCode,0)) AS STO " +
                                         " FROM BasePriceListDates a WITH (NOLOCK) LEFT JOIN BasePriceList b WITH (NOLOCK) ON b.SerialNumber=a.SerialNumber " +
                                         " WHERE a.DatePriceList" + PredicateDate + "'" + ConceptTools_StripQuotes(D.GetValues(5).ToString().Trim()) + "'"; break;
                        case 3: sqlStr = "SELECT COUNT(DISTINCT ISNULL(b.InventoryCode,0)) AS STO FROM PriceLists a WITH (NOLOCK) " +
                                         "LEFT JOIN BasePriceList b WITH (NOLOCK) ON b.SerialNumber=a.SerialNumber "; break;
                        case 4: sqlStr = "SELECT COUNT(DISTINCT ISNULL(b.InventoryCode,0)) AS STO FROM PriceLists a WITH (NOLOCK) " +
                                         "LEFT JOIN BasePriceList b WITH (NOLOCK) ON b.SerialNumber=a.SerialNumber " +
                                         " LEFT JOIN PriceListsDates c WITH (NOLOCK) ON c.SerialNumber=a.SerialNumber AND c.KindPriceList=a.KindPriceList " +
                                         " WHERE c.DatePriceList " + PredicateDate + "'" + ConceptTools_StripQuotes(D.GetValues(5).ToString().Trim()) + "'"; break;
                    }

                    // ValueDBINT reads the count as an int, unlike the double reads used for the
                    // aggregates.
                    numAll = ValueDBINT(D.Handle, sqlStr, D.ExprWord, false);

                    // Coverage is computed in percent, with an empty base giving 0 instead of a
                    // division by zero. The cast to double keeps the division from truncating; for
                    // example, 45 sold out of 300 gives 15 rather than 0.
                    if (numAll == 0)
                        valueCalc = 0.0;
                    else
                        valueCalc = (double)sumAll / numAll * 100;
                    sqlStr = "SET DATEFORMAT dmy ";
                    sqlStr = sqlStr + " SELECT TOP 1 Rabat FROM " + nameTable + " WITH (NOLOCK) WHERE QuantityRabat = " + D.GetValues(0).ToString().Trim();
                    // Date argument at index 5, the same value the price-list bases 2 and 4
                    // compared against.
                    if (nameTable == "QntRabatDatesRows")
                        sqlStr = sqlStr + " AND AvailableFromDate " + PredicateDate + "'" + ConceptTools_StripQuotes(D.GetValues(5).ToString().Trim()) + "'";

                    sqlStr = sqlStr + " AND QUANTITY > " + valueCalc.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ORDER BY Quantity";
                    D.Result = ValueToDBFLT8(D.Handle, sqlStr, D.ExprWord, false);

                }

                // Counts the partner's distinct customer objects on invoices in the period and
                // uses that count directly as the bracket value.
                if (exprWord.ToUpper() == "DCNTOBJRAB")
                {
                    // Period from start month argument 1 and month count argument 2, with the code
                    // origin in argument 3.
                    __CalcARGAB((int)D.GetValues(1), (int)D.GetValues(2), ref yearFrom, ref monthFrom, ref yearTo, ref monthTo);
                    // ISNULL makes invoices without CustomerObject count as one shared 0 value.
                    sqlStr = "SELECT COUNT(DISTINCT ISNULL(CustomerObject,0)) AS STO FROM StatisticInvoices WITH (NOLOCK) WHERE ";
                    ArgA = (int)D.GetValues(3);
                    switch (ArgA)
                    {
                        case 0:
                            sqlStr = sqlStr + " Customer = " + sPartner;
                            break;
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                            sqlStr = sqlStr + " Customer IN (SELECT Partner FROM Partners WITH (NOLOCK) WHERE ElFrNomNumber" + ArgA + " = " + sPartner + ") ";
                            break;
                        case 11:
                            sqlStr = sqlStr + " CustomerHeadOffice IN (SELECT PrimaryInvoiceOffice FROM WPartnersCodeLevels WITH (NOLOCK) WHERE WPartner= " + sPartner + " ) ";
                            break;
                    }

                    if (yearFrom == yearTo)
                        sqlStr = sqlStr + " AND FromYear = " + yearFrom + " AND FromMonth >= " + monthFrom + " AND FromMonth <= " + monthTo;
                    else
                    {
                        sqlStr = sqlStr + " AND ((FromYear = " + yearFrom + " AND (FromMonth >= " + monthFrom + " AND FromMonth<=12)) ";
                        if (System.Math.Abs(yearTo - yearFrom) > 1)
                            sqlStr = sqlStr + " OR (FromYear > " + yearFrom + " AND FromYear < " + yearTo + ") ";

                        sqlStr = sqlStr + " OR (FromYear= " + yearTo + " AND (FromMonth >= 1 AND FromMonth <= " + monthTo + ")))";
                    }

                    sumAll = ValueDBINT(D.Handle, sqlStr, D.ExprWord, false);

                    sqlStr = "SET DATEFORMAT dmy ";
                    sqlStr = sqlStr + " SELECT TOP 1 Rabat FROM " + nameTable + " WITH (NOLOCK) WHERE QuantityRabat = " + D.GetValues(0).ToString().Trim();
                    // Date argument at index 4, the last argument of this word.
                    if (nameTable == "QntRabatDatesRows")
                        sqlStr = sqlStr + " AND AvailableFromDate " + PredicateDate + "'" + ConceptTools_StripQuotes(D.GetValues(4).ToString().Trim()) + "'";
                    // The strict > comparison applies here as well: 12 objects against brackets 10
                    // and 20 returns the Rabat of the 20 row.
                    sqlStr = sqlStr + " AND QUANTITY > CAST(" + sumAll + " AS FLOAT) ";
                    sqlStr = sqlStr + " ORDER BY Quantity";
                    D.Result = ValueToDBFLT8(D.Handle, sqlStr, D.ExprWord, false);
                }
            } // ParserState == TParserState.psCalculate
            else
            {

                // Same canonical naming as the calculate branch: the D or F letter is dropped and
                // D put back, while a plain word just gains the D prefix.
                if ((Char.ToUpper(exprWord[0]) == 'D') || (Char.ToUpper(exprWord[0]) == 'F'))
                    exprWord = exprWord.Remove(0, 1);
                exprWord = 'D' + exprWord;

                // This switch compares exprWord without ToUpper, so a word reaches a case only
                // when it is spelled exactly like the upper-case labels.
                switch (exprWord)
                {
                    case "DSUMRAB":
                    case "DQNTRAB":
                    case "DASSORTRAB":
                        // Arguments 0 to 4 must be integers. The date at index 5 is checked as a
                        // string only for the D and F forms, matching the positions read in the
                        // calculate branch; DASSORTRAB shares this layout.
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(0));
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(1));
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(2));
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(3));
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(4));
                        if (hasArgF) CompatibileTypes(D.ExprWord, TExprValueType.evtString, D.GetExprValueTypes(5));
                        break;

                    case "DSUMINCRAB":
                    case "DQNTINCRAB":
                    case "DSUMPERRAB":
                    case "DQNTPERRAB":
                        // Arguments 0 to 5 must be integers, and for the D and F forms the date at
                        // index 6 must be a string.
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(0));
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(1));
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(2));
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(3));
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(4));
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(5));
                        if (hasArgF) CompatibileTypes(D.ExprWord, TExprValueType.evtString, D.GetExprValueTypes(6));
                        break;

                    case "DCNTOBJRAB":
                        // Arguments 0 to 3 must be integers, and for the D and F forms the date at
                        // index 4 must be a string.
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(0));
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(1));
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(2));
                        CompatibileTypes(D.ExprWord, TExprValueType.evtInteger, D.GetExprValueTypes(3));
                        if (hasArgF) CompatibileTypes(D.ExprWord, TExprValueType.evtString, D.GetExprValueTypes(4));
                        break;
                }
            }
        }
    }
}
