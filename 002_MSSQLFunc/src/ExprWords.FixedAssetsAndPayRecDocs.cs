/*
 * Turns expression-language words into single-value SQL lookups against fixed-asset (NCA) state or
 * document tables and payment/receipt document tables, and validates their constant arguments
 * during the check pass. Each handler gets the expression and the parser state; under psCalculate
 * it reads record identifiers from form context, picks a column expression and a table, runs a
 * SELECT … WITH (NOLOCK) through one of the ValueDB* helpers, and stores the scalar in
 * WordExpr.Result. Under any other state, _NCAConcept and _PayRec_Group901 range-check a constant
 * first argument, while the 903 and 904 handlers do nothing. _NCAConcept decodes '#'-separated
 * masks with GetNextWord and MultiplyField, and _PayRec_Group901 picks a ';'-separated slot by
 * document kind with GetField.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using DBNativeParser;


namespace MSSQLFunc
{
    public partial class ExprWords
    {
        /// <summary>
        /// Resolves one fixed-asset word either by building and running a SELECT from its mask
        /// (calculate pass) or by range-checking its constant argument (check pass).
        /// </summary>
        public static void _NCAConcept(TExpression Expr, TParserState ParserState)
        {
            // Rows 0–8 map each state table to its document table and are used for the
            // FromStateNCA redirect; rows 9–112 map a word to a mask of the form
            // Type#ArgCat#Table#Field[#Field…], where Type selects the reader in the switch below,
            // ArgCat decides how a numeric suffix is appended, and several fields are summed in
            // SQL.
            string[,] _conceptWords = new string[113, 2] {{"StateNCA", "DocumentsNCA"},
                                                        {"StateNCACurrencyVal", "DocNCACurrencyValues"},
                                                        {"StateNCAAccAmort", "DocNCAAccAmort"},
                                                        {"StateNCAAccAmort2", "DocNCAAccAmort2"},
                                                        {"StateNCACurrAmort", "DocNCACurrAmort"},
                                                        {"StateNCACurrAmort2", "DocNCACurrAmort2"},
                                                        {"StateNCATaxAmort", "DocNCATaxAmort"},
                                                        {"StateNCARents", "DocNCARents"},
                                                        {"StateNCARuns", "DocNCARuns"},
                                                        /* 9*/{"Reval", "B#0#StateNCA#Revaluation"},
                                                        /*10*/{"Cor", "E#0#StateNCA#CoeffRevaluation"},
                                                        /*11*/{"NBalVl", "E#0#StateNCA#NewBalanceValue"},
                                                        /*12*/{"VURBR", "E#0#StateNCA#ValUndReviewBefReval"},
                                                        /*13*/{"RES", "E#0#StateNCA#ReconstructionSum"},
                                                        /*14*/{"RESBY", "E#0#StateNCA#AccumReconSumBYear"},
                                                        /*15*/{"RESY", "E#0#StateNCA#AccumReconstrSumYear"},
                                                        /*16*/{"RpS", "E#0#StateNCA#RepairSum"},
                                                        /*17*/{"ARSBY", "E#0#StateNCA#AccumRepairSumBYear"},
                                                        /*18*/{"ARSY", "E#0#StateNCA#AccumRepairSumYear"},
                                                        /*19*/{"AMBR", "E#0#StateNCAAccAmort#AmortBefReval"},
                                                        /*20*/{"RVR", "E#0#StateNCAAccAmort#RevalReserve"},
                                                        /*21*/{"ExpRes", "E#0#StateNCAAccAmort#ExpenseReserve"},
                                                        /*22*/{"IncRes", "E#0#StateNCAAccAmort#IncomeReserve"},
                                                        /*23*/{"VURD", "E#0#StateNCAAccAmort#ValUndReviewDebit"},
                                                        /*24*/{"VURK", "E#0#StateNCAAccAmort#ValUndReviewCredit"},
                                                        /*25*/{"RAD", "E#0#StateNCAAccAmort#RevAmortDebit"},
                                                        /*26*/{"RAK", "E#0#StateNCAAccAmort#RevAmortCredit"},
                                                        /*27*/{"RRD", "E#0#StateNCAAccAmort#RevReserveDebit"},
                                                        /*28*/{"RRK", "E#0#StateNCAAccAmort#RevReserveCredit"},
                                                        /*29*/{"ERD", "E#0#StateNCAAccAmort#ExpReserveDebit"},
                                                        /*30*/{"ERC", "E#0#StateNCAAccAmort#IncReserveCredit"},
                                                        /*C 31*/ {"AMRBY", "E#0#StateNCAAccAmort#AccumQuotaBegYear"},
                                                        /*C 32*/ {"AMRC", "E#C#StateNCAAccAmort#AmortQuota"},
                                                        /*  33*/ {"AMR", "E#1#StateNCAAccAmort#AmortQuota"},
                                                        /*  34*/ {"AQR", "E#0#StateNCAAccAmort#AccumQuotaReval"},
                                        /*C-1M 35*/ {"AMRBM", "E#C-1M#StateNCAAccAmort#AccumQuotaBegYear#AccumQuotaReval#AmortQuota"},
                                              /*C> 36*/ {"AMRAY", "E#CM#StateNCAAccAmort#AmortQuota"},
                                  /*C>-1M 37*/ {"AMREM", "E#CM#StateNCAAccAmort#AccumQuotaBegYear#AccumQuotaReval#AmortQuota"},
                                                        /*C 38*/ {"RUNBY", "I#0#StateNCARuns#RunBegYear"},
                                                        /*C 39*/ {"RUNC", "I#C#StateNCARuns#Run"},
                                                        /*  40*/ {"RUN", "I#1#StateNCARuns#Run"},
                                                        /*C 41*/ {"RENTBY", "E#0#StateNCARents#RentBegYear"},
                                                        /*C 42*/ {"RENTC", "E#C#StateNCARents#Rent"},
                                                        /*  43*/ {"RENT", "E#1#StateNCARents#Rent"},
                                                        /*C 44*/ {"AMR2BY", "E#0#StateNCAAccAmort2#AccumQuotaBegYear"},
                                                        /*C 45*/ {"AMR2C", "E#C#StateNCAAccAmort2#AmortQuota"},
                                                        /*  46*/ {"AMR2", "E#1#StateNCAAccAmort2#AmortQuota"},
                                        /*C-1M 47*/ {"AMR2BM", "E#C-1M#StateNCAAccAmort2#AccumQuotaBegYear#AmortQuota"},
                                              /*C> 48*/ {"AMR2AY", "E#CM#StateNCAAccAmort2#AmortQuota"},
                                  /*C>-1M 49*/ {"AMR2EM", "E#CM#StateNCAAccAmort2#AccumQuotaBegYear#AmortQuota"},
                                                        /* 50*/{"CReval", "B#0#StateNCACurrencyVal#Revaluation"},
                                                        /* 51*/{"CCor", "E#0#StateNCACurrencyVal#CoeffRevaluation"},
                                                        /* 52*/{"CNBalVl", "E#0#StateNCACurrencyVal#NewBalanceValue"},
                                                        /* 53*/{"CVURBR", "E#0#StateNCACurrencyVal#ValUndReviewBefReval"},
                                                        /* 54*/{"CRES", "E#0#StateNCACurrencyVal#ReconstructionSum"},
                                                        /* 55*/{"CRESBY", "E#0#StateNCACurrencyVal#AccumReconSumBYear"},
                                                        /* 56*/{"CRESY", "E#0#StateNCACurrencyVal#AccumReconstrSumYear"},
                                                        /* 57*/{"CRVR", "E#0#StateNCACurrAmort2#RevalReserve"},
                                                        /* 58*/{"CRpS", "E#0#StateNCACurrencyVal#RepairSum"},
                                                        /* 59*/{"CARSBY", "E#0#StateNCACurrencyVal#AccumRepairSumBYear"},
                                                        /* 60*/{"CARSY", "E#0#StateNCACurrencyVal#AccumRepairSumYear"},
                                        /*C 61*/ {"CAMRBY", "E#0#StateNCACurrAmort#AccumQuotaBegYear"},
                                        /*C 62*/ {"CAMRC", "E#C#StateNCACurrAmort#AmortQuota"},
                                        /*  63*/ {"CAMR", "E#1#StateNCACurrAmort#AmortQuota"},
                                        /*C-1M 64*/ {"CAMRBM", "E#C-1M#StateNCACurrAmort#AccumQuotaBegYear#AmortQuota"},
                                        /*C> 65*/ {"CAMRAY", "E#CM#StateNCACurrAmort#AmortQuota"},
                                        /*C>-1M 66*/ {"CAMREM", "E#CM#StateNCACurrAmort#AccumQuotaBegYear#AmortQuota"},
                                                        /* 67*/{"CExpRes", "E#0#StateNCACurrAmort2#ExpenseReserve"},
                                                        /* 68*/{"CIncRes", "E#0#StateNCACurrAmort2#IncomeReserve"},
                                                        /* 69*/{"CVURD", "E#0#StateNCACurrAmort2#ValUndReviewDebit"},
                                                        /* 70*/{"CVURK", "E#0#StateNCACurrAmort2#ValUndReviewCredit"},
                                                        /* 71*/{"CRAD", "E#0#StateNCACurrAmort2#RevAmortDebit"},
                                                        /* 72*/{"CRAK", "E#0#StateNCACurrAmort2#RevAmortCredit"},
                                                        /* 73*/{"CRRD", "E#0#StateNCACurrAmort2#RevReserveDebit"},
                                                        /* 74*/{"CRRK", "E#0#StateNCACurrAmort2#RevReserveCredit"},
                                                        /* 75*/{"CERD", "E#0#StateNCACurrAmort2#ExpReserveDebit"},
                                                        /* 76*/{"CERC", "E#0#StateNCACurrAmort2#IncReserveCredit"},
                                        /*C 77*/ {"CAMR2BY", "E#0#StateNCACurrAmort2#AccumQuotaBegYear"},
                                        /*C 78*/ {"CAMR2C", "E#C#StateNCACurrAmort2#AmortQuota"},
                                        /*  79*/ {"CAMR2", "E#1#StateNCACurrAmort2#AmortQuota"},
                                        /*  80*/ {"CAQR", "E#0#StateNCACurrAmort2#AccumQuotaReval"},
                                        /*C-1M 81*/ {"CAMR2BM", "E#C-1M#StateNCACurrAmort2#AccumQuotaBegYear#AccumQuotaReval#AmortQuota"},
                                        /*C> 82*/ {"CAMR2AY", "E#CM#StateNCACurrAmort2#AmortQuota"},
                                        /*C>-1M 83*/ {"CAMR2EM", "E#CM#StateNCACurrAmort2#AccumQuotaBegYear#AccumQuotaReval#AmortQuota"},
                                                        /* 84*/{"CAMBR2", "E#0#StateNCACurrAmort2#AmortBefReval"},
                                                        /* 85*/{"TAmSum", "E#0#StateNCATaxAmort#AmortSum"},
                                                        /*C 86*/ {"TAMRBY", "E#0#StateNCATaxAmort#AccumQuotaBegYear"},
                                                        /*C 87*/ {"TAMRC", "E#C#StateNCATaxAmort#AmortQuota"},
                                                        /*  88*/ {"TAMR", "E#1#StateNCATaxAmort#AmortQuota"},
                                                        /* 89*/{"Excess", "E#0#StateNCATaxAmort#Excess"},
                                                        /* 90*/{"Decrease", "E#0#StateNCATaxAmort#Decrease"},
                                                        /* 91*/{"VUR", "E#0#StateNCA#ValueUnderReview"},
                                                        /* 92*/{"Rev", "E#0#StateNCA#ResidualValue"},
                                                        /* 93*/{"CrAmSum", "E#0#StateNCA#CAmortSum"},
                                                        /* 94*/{"SuppV", "E#0#StateNCA#SupplyValue"},
                                                        /* 95*/{"SellV", "E#0#StateNCA#SellValue"},
                                                        /* 96*/{"AcqVl", "E#0#StateNCA#AcquisitionValue"},
                                                        /* 97*/{"CVUR", "E#0#StateNCACurrencyVal#ValueUnderReview"},
                                                        /* 98*/{"CReV", "E#0#StateNCACurrencyVal#ResidualValue"},
                                                        /* 99*/{"CCrAmSum", "E#0#StateNCACurrencyVal#CAmortSum"},
                                                        /*100*/{"CSuppV", "E#0#StateNCACurrencyVal#SupplyValue"},
                                                        /*101*/{"CSellV", "E#0#StateNCACurrencyVal#SellValue"},
                                                        /*102*/{"CAcqVl", "E#0#StateNCACurrencyVal#AcquisitionValue"},
                                                        /*103*/{"StockNum", "E#0#StateNCA#StockNumber"},
                                                        /*104*/{"ToStockNum", "E#0#StateNCA#ToStockNumber"},
                                                        /*105*/{"NCADocNumber", "I#0#StateNCA#DocumentNumber"},
                                                        /*106*/{"YearOnEnter", "I#0#StateNCA#CAST(YearOnEnter AS INT)"},
                                                        /*107*/{"DateActMotion", "D#0#StateNCA#DateActMotion"},
                                                        /*108*/{"ActDateOnEnter", "D#0#StateNCA#ActDateOnEnter"},
                                                        /*109*/{"ReconstructionDate", "D#0#StateNCA#ReconstructionDate"},
                                                        /*110*/{"NCAFN", "E#1#StateNCA#NCAFreeNom"},
                                                        /*111*/{"NCAFLT", "E#1#StateNCA#NCANum"},
                                                        /*112*/{"NCADATE", "D#1#StateNCA#NCADate"}};
            // The check branch runs for every parser state other than psCalculate.
            if (ParserState == TParserState.psCalculate)
            {
                #region psCalculate
                TDBNativeExpression WordExpr = (TDBNativeExpression)Expr;

                // The lookup below upper-cases both sides, so matching the word name is
                // case-insensitive; the first matching row wins.
                string Conceptz = WordExpr.ExprWord.Name.ToUpper();
                // The fixed-asset record number is read from form context and placed unquoted in
                // the WHERE clause as the Number key.
                int StateNCANumberColumn = (int)GetFormContext0("StateNCANumber", Expr, true);
                // Zero means the record is read from the document tables instead of the state
                // tables; see the redirect after the table name is parsed.
                byte FromStateNCA = (byte)GetFormContext0("FromStateNCA", Expr, true);
                string SourceTableOrMask = "";
                // The index is declared outside the loop so that the same variable can be reset
                // and reused for the table-name redirect.
                short i = 0;
                for (; i < _conceptWords.GetLength(0); i++)
                    if (Conceptz.Equals(_conceptWords[i, 0].ToUpper()))
                    {
                        SourceTableOrMask = _conceptWords[i, 1];
                        break;
                    }
                // Only a word with no row in the table leaves the mask empty, so it is rejected
                // before any parsing.
                if (SourceTableOrMask == "")
                    throw new Exception(String.Format(DBNativeParser.ParseConstants.rInvalidConcept, Conceptz));
                // Each GetNextWord call takes one '#' segment off the front of the mask, so the
                // four reads must stay in this order: type, argument category, table, then fields.
                // For "E#CM#StateNCAAccAmort#AmortQuota" this yields 'E', then "CM", then the
                // table, leaving "AmortQuota".
                char FieldType = GetNextWord(ref SourceTableOrMask)[0];
                string ArgCat = GetNextWord(ref SourceTableOrMask);
                // 'C' categories take their value from ParamValue(Handle, 4, 1), '1' takes it from
                // the word's first argument, and '0' keeps 0, which means no numeric suffix.
                bool ArgCatIsConstant = ArgCat[0] == 'C';
                byte ArgCatValue = 0;
                if (ArgCatIsConstant)
                    ArgCatValue = Convert.ToByte(ParamValue(WordExpr.Handle, 4, 1));
                else if (ArgCat[0] == '1')
                    ArgCatValue = (byte)(int)WordExpr.GetValues(0);
                // Only "C-1M" is long enough and has "-1" at positions 1–2, so its constant is
                // reduced by one. A constant of 1 becomes 0, which sends it to the trailing-plus
                // removal below.
                bool ArgCatNeedsMinus1 = false;
                if (ArgCat.Length >= 3)
                    if (ArgCat.Substring(1, 2) == "-1")
                    { ArgCatValue--; ArgCatNeedsMinus1 = true; }
                // With FromStateNCA equal to 0, the redirect looks for this name among the keys,
                // compared case-sensitively, and swaps it for the paired name; for example,
                // StateNCAAccAmort becomes DocNCAAccAmort. A name with no match is kept as it is.
                string TableName = GetNextWord(ref SourceTableOrMask);
                if (FromStateNCA == 0)
                {
                    i = 0; for (; i < _conceptWords.GetLength(0); i++)
                        if (TableName.Equals(_conceptWords[i, 0]))
                        { TableName = _conceptWords[i, 1]; break; }
                }
                // The loop appends every field except the last followed by " + " and leaves the
                // last one in ft0. For "A#B#C" this gives FieldName "A + B + " and ft0 "C"; for a
                // single field, FieldName stays empty and ft0 holds that field.
                StringBuilder FieldName = new StringBuilder();
                string ft0 = "";
                do
                {
                    ft0 = GetNextWord(ref SourceTableOrMask);
                    if (SourceTableOrMask != "")
                        FieldName = FieldName.Append(ft0 + " + ");
                }
                while (SourceTableOrMask.Trim() != "");
                // A value of 0 means no per-period suffix. The 0 and 1 categories get the bare
                // column, and a decremented C-1M drops the last field entirely.
                if (ArgCatValue == 0)
                {
                    // This removes the last non-blank character, the dangling '+'. For AMRBM with
                    // constant 1, "AccumQuotaBegYear + AccumQuotaReval + " becomes
                    // "AccumQuotaBegYear + AccumQuotaReval", and AmortQuota is left out.
                    if (ArgCatNeedsMinus1)
                        FieldName = FieldName.Remove(FieldName.ToString().Trim().Length - 1, 1);
                    else
                        FieldName = FieldName.Append(ft0);
                }
                else
                {
                    // A constant of 13 yields 0 without querying the database.
                    if (ArgCatIsConstant && (ArgCatValue == 13))
                    {
                        WordExpr.Result = 0;
                        return;
                    }
                    // The test against 13 above uses the value after any decrement, so for C-1M
                    // words it is a constant of 14 that short-circuits. With an "M" category the
                    // last field is expanded into a numbered sum; AMREM with constant 3 gives
                    // "AccumQuotaBegYear + AccumQuotaReval + AmortQuota1 + AmortQuota2 +
                    // AmortQuota3". Otherwise a single suffix is appended, so AMR with argument 3
                    // reads AmortQuota3.
                    if (ArgCat.IndexOf("M") != -1)
                        FieldName = FieldName.Append(MultiplyField(ft0, ArgCatValue));
                    else
                        FieldName = FieldName.Append(ft0 + ArgCatValue.ToString());
                }

                // The column expression and table come from the fixed table, and the key is an
                // int, so the statement is composed by string formatting with no parameters.
                string FullSqlExpression =
                    String.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE Number = {2}",
                    FieldName, TableName, StateNCANumberColumn);
                // The mask's type letter decides which reader runs and therefore the CLR type
                // stored in Result.
                switch (FieldType)
                {
                    case 'B':
                        WordExpr.Result = ValueDBBIT(WordExpr.Handle, FullSqlExpression, WordExpr.ExprWord, true);
                        break;
                    case 'I':
                        WordExpr.Result = ValueDBINT(WordExpr.Handle, FullSqlExpression, WordExpr.ExprWord, true);
                        break;
                    case 'E':
                        WordExpr.Result = ValueToDBFLT8(WordExpr.Handle, FullSqlExpression, WordExpr.ExprWord, true);
                        break;
                    case 'D':
                        // Dates are returned as text in day.month.year form. IsNull is checked
                        // after the read, so a null column yields an empty string rather than the
                        // formatted date.
                        WordExpr.Result = ValueDBDate(WordExpr.Handle, FullSqlExpression, WordExpr.ExprWord, true).ToString("dd.MM.yyyy");
                        if (WordExpr.ExprWord.IsNull)
                            WordExpr.Result = string.Empty;
                        break;
                    // No mask in the table starts with 'C', and this case leaves Result untouched.
                    case 'C':
                        break;
                }
                #endregion
            }
            else
            {
                #region psCheck
                TDBNativeExpression WordExpr = (TDBNativeExpression)Expr;
                // The check only applies when the first argument is a compile-time constant; other
                // arguments are not range-checked here.
                if ((WordExpr.Count > 0) && (WordExpr.GetArguments(0).ExprWord.ExprType == TExprType.etConstant))
                {
                    string Conceptz = WordExpr.ExprWord.Name.ToUpper();
                    // These are the words whose mask uses the '1' category, where the first
                    // argument becomes the column suffix or the NCAF* selector.
                    if ((Conceptz == "AMR") || (Conceptz == "RUN") || (Conceptz == "RENT") ||
                        (Conceptz == "AMR2") ||
                        (Conceptz == "CAMR") || (Conceptz == "CAMR2") || (Conceptz == "TAMR") ||
                        (Conceptz == "NCAFN") ||
                        (Conceptz == "NCAFLT") ||
                        (Conceptz == "NCADATE")
                    )
                    {
                        CommonProcs.CompatibileTypes(WordExpr.ExprWord, TExprValueType.evtInteger,
                            WordExpr.GetExprValueTypes(0));
                        // The integer argument is narrowed to a byte before the range test, the
                        // same way the calculate branch reads it.
                        byte ValueARGA = (byte)(int)WordExpr.GetValues(0);
                        if ((Conceptz == "NCAFN") || (Conceptz == "NCAFLT") || (Conceptz == "NCADATE"))
                        {
                            // NCAFN, NCAFLT and NCADATE accept 1 to 5; the other listed words
                            // accept 1 to 12, matching the numbered column suffixes they produce.
                            if ((ValueARGA < 1) || (ValueARGA > 5))
                                throw new Exception(String.Format(
                                    DBNativeParser.ParseConstants.S_InvalidParamValue,
                                    ValueARGA,
                                    "ARGA",
                                    WordExpr.ExprWord.Name
                                ));
                        }
                        else
                            if ((ValueARGA < 1) || (ValueARGA > 12))
                                throw new Exception(String.Format(
                                    DBNativeParser.ParseConstants.S_InvalidParamValue,
                                    ValueARGA,
                                    "ARGA",
                                    WordExpr.ExprWord.Name
                                ));
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Splits off the text before the first '#' and leaves the caller's string holding
        /// everything after it. "E#0#X" returns "E" and leaves "0#X". With no '#', it returns the
        /// whole string and sets s to "", which is what ends the field loop in _NCAConcept.
        /// </summary>
        internal static string GetNextWord(ref string s)
        {
            int i = s.IndexOf("#");
            string Result;
            if (i == -1)
            {
                Result = s;
                s = "";
                return Result;
            }
            else
            {
                // The original string is kept so the prefix can still be cut from it after s has
                // been shortened.
                Result = s;
                s = s.Remove(0, i + 1);
                return Result.Substring(0, i);
            }
        }

        /// <summary>
        /// Builds an SQL sum of numbered columns from field1 to field&lt;limit&gt;.
        /// MultiplyField("AmortQuota", 3) gives "AmortQuota1 + AmortQuota2 + AmortQuota3".
        /// _NCAConcept only calls it with a nonzero limit.
        /// </summary>
        internal static string MultiplyField(string field, byte limit)
        {
            string Result = "";
            for (int i = 1; i <= limit; i++)
                Result += field + i.ToString() + " + ";
            // This drops the trailing " + " (three characters) left by the last loop pass.
            return Result.Substring(0, Result.Length - 3);
        }

        /// <summary>
        /// Returns the 1-based field_number-th piece of s split on delimiter. It does this by
        /// walking from one delimiter to the next, and the end of the string counts as a closing
        /// delimiter. For "A;B;C" with 2, the positions move from 1 to 3, then the start skips past
        /// the ';' and "B" is returned. An empty slot such as the eighth in "X;;;;;;;" yields "".
        /// </summary>
        private static string GetField(string s, byte field_number, char delimiter)
        {
            // The original number is kept because field_number is counted down in the loop, and
            // only the original number tells whether the start sits on a delimiter.
            byte fnumber = field_number;
            int from_pos = 0;
            int to_pos = s.IndexOf(delimiter);
            // Each pass after the first moves the window one field to the right. When no further
            // delimiter exists, the end of the string becomes the right bound.
            do
            {
                field_number--;
                if (field_number > 0)
                {
                    from_pos = to_pos;
                    to_pos = s.IndexOf(delimiter, from_pos + 1);
                    if (to_pos == -1)
                        to_pos = s.Length;
                }
            } while (field_number > 0);
            // Field 1 starts at index 0. Every later field starts one past its leading delimiter.
            if (fnumber > 1)
                from_pos++;
            // When field 1 is requested, this relies on the string containing the delimiter. Every
            // entry used with ';' has one, and the '/' lookups here run on two-part values.
            return s.Substring(from_pos, to_pos - from_pos);
        }

        /// <summary>
        /// Reads a payment/receipt document amount or rate whose column and table depend on the
        /// document kind held in form context. The check pass validates the alternative selector
        /// used by offset words.
        /// </summary>
        public static void _PayRec_Group901(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression WordExpr = (TDBNativeExpression)Expr;
            int Arga = 0;
            // The name is used as read, and every comparison below is ordinal and ignores case.
            string Conceptz = WordExpr.ExprWord.Name;
            if (ParserState == TParserState.psCalculate)
            {
                // Each entry is a word followed by eight ';' slots. In order, the slots serve
                // bank, cash, currency-revaluation, offset, provised-invoice, creation, transfer
                // and closing documents, matching the slot numbers passed to GetField below. An
                // empty slot means the word has no column for that kind. In the offset slot,
                // "Inc/Exp" pairs are chosen by the first argument.
                string KeyValueString = @"
          PRDOCSUM=TotalAccAmount;AccAmount;CurrTranslDifference;;ProvisedSum;;;,
          CPRDOCSUM=CurrAmount;Amount;;;ProvisedCurrSum;;;,
          CPRDOCBSUM=TotalAmount;;;;;;;,
          PRDOCSUM1=AccAmount1;AccAmount1;;;;;;,
          CPRDOCSUM1=CurrAmount1;;;;;;;,
          CPRDOCBSUM1=Amount1;;;;;;;,
          PRDOCSUM2=AccAmount2;AccAmount2;;;;;;,
          CPRDOCSUM2=CurrAmount2;;;;;;;,
          CPRDOCBSUM2=Amount2;;;;;;;,
          PRDOCSUM3=AccAmount3;AccAmount3;;;;;;,
          CPRDOCSUM3=CurrAmount3;;;;;;;,
          CPRDOCBSUM3=Amount3;;;;;;;,
          PRDOCSUM4=AccAmount4;AccAmount4;;;;;;,
          CPRDOCSUM4=CurrAmount4;;;;;;;,
          CPRDOCBSUM4=Amount4;;;;;;;,
          PRDOFSOV=;;;AmountWithoutVAT;;;;,
          PRDOFSV=;;;AmountVAT;;;;,
          PRDOFSWV=;;;Amount;;;;,
          CPRDOFSOV=;;;CurrAmountWOVATPRInc/CurrAmountWOVATPRExp;;;;,
          CPRDOFSV=;;;CurrAmountVATPRInc/CurrAmountVATPRExp;;;;,
          CPRDOFWV=;;;CurrAmountPRInc/CurrAmountPRExp;;;;,
          PRCRTSOV=;;;;;SumWithoutVAT;SumWithoutVAT;SumWithoutVAT,
          PRCRTSV=;;;;;SumVAT;SumVAT;SumVAT,
          PRCRTSBV=;;;;;SumWithVAT;SumWithVAT;SumWithVAT,
          CPRCRTSOV=;;;;;CurrSumWithoutVAT;CurrSumWithoutVAT;CurrSumWithoutVAT,
          CPRCRTSV=;;;;;CurrSumVAT;CurrSumVAT;CurrSumVAT,
          CPRCRTSBV=;;;;;CurrSumWithVAT;CurrSumWithVAT;CurrSumWithVAT,
          PRDOCRT=RateOfExchange;RateOfExcange1;RateOfExchange;;;RateOfExchange;RateOfExchange;RateOfExchange,
          PRDOFRT=;;;RateofExchangeInc/RateofExchangeExp;;;;,
          PRDOCCRT=CrossRate;;;;;;;";
                // The kind is read before the word is dispatched because PRDOCKPD returns it
                // directly, with no query.
                byte PayDocKind = Convert.ToByte(GetFormContext0("KINDPAYDOCCONTEXT", WordExpr, true));
                if (Conceptz.Equals("PRDOCKPD", StringComparison.OrdinalIgnoreCase))
                    WordExpr.Result = PayDocKind;
                else
                {
                    // This identifier becomes the IdNumber key of whichever table the kind
                    // selects.
                    int PayRecDocContext = (int)GetFormContext0("PAYRECDOCCONTEXT", WordExpr, true);

                    // The looked-up value is the eight-slot string for this word, and each branch
                    // below extracts one slot from it.
                    string FieldStr = GetValueFromKeyValueString(KeyValueString, Conceptz, 0);
                    string FieldStr0 = string.Empty;
                    string TableName0 = string.Empty;
                    // A kind matched by none of the branches (for example 0 or anything above 23)
                    // leaves both field and table empty, and the result becomes 0.
                    if (ExprWords.IsValueInInterval(PayDocKind, 1, 9) || ExprWords.IsValueInInterval(PayDocKind, 19, 20))
                    {
                        FieldStr0 = GetField(FieldStr, 1, ';'); TableName0 = "BankDocuments";
                    }
                    else if (ExprWords.IsValueInInterval(PayDocKind, 10, 11))
                    {
                        FieldStr0 = GetField(FieldStr, 2, ';'); TableName0 = "CashDocuments";
                    }
                    else if (ExprWords.IsValueInInterval(PayDocKind, 12, 15))
                    {
                        FieldStr0 = GetField(FieldStr, 3, ';'); TableName0 = "CurrencyRevaluation";
                    }
                    else if (PayDocKind == 16)
                    {
                        // Only in the offset slot do the four listed words carry two '/'
                        // alternatives. Other words keep the slot as it is.
                        FieldStr0 = GetField(FieldStr, 4, ';');
                        if (Conceptz.Equals("CPRDOFSOV", StringComparison.OrdinalIgnoreCase) ||
                            Conceptz.Equals("CPRDOFSV", StringComparison.OrdinalIgnoreCase) ||
                            Conceptz.Equals("CPRDOFWV", StringComparison.OrdinalIgnoreCase) ||
                            Conceptz.Equals("PRDOFRT", StringComparison.OrdinalIgnoreCase)
                        )
                        {
                            // The first argument, already checked to be 1 or 2 in the check pass,
                            // picks the alternative. CPRDOFWV with 2 reads "CurrAmountPRExp".
                            Arga = (int)WordExpr.GetValues(0);
                            FieldStr0 = GetField(FieldStr0, (byte)Arga, '/');
                        }
                        TableName0 = "PayRecOffsets";
                    }
                    else if (ExprWords.IsValueInInterval(PayDocKind, 17, 18))
                    {
                        FieldStr0 = GetField(FieldStr, 5, ';'); TableName0 = "ProvisedInvoices";
                    }
                    else if (PayDocKind == 21)
                    {
                        FieldStr0 = GetField(FieldStr, 6, ';'); TableName0 = "PayRecCreation";
                    }
                    else if (PayDocKind == 22)
                    {
                        FieldStr0 = GetField(FieldStr, 7, ';'); TableName0 = "PayRecTransfer";
                    }
                    else if (PayDocKind == 23)
                    {
                        FieldStr0 = GetField(FieldStr, 8, ';'); TableName0 = "PayRecClosing";
                    }
                    // An empty slot gives 0 without touching the database. PRDOFSOV for a bank
                    // kind is one example.
                    if (FieldStr0 == string.Empty)
                        WordExpr.Result = 0;
                    else
                    {
                        // Example: PRDOCSUM for kind 10 produces "SELECT AccAmount FROM
                        // CashDocuments WITH (NOLOCK) WHERE IdNumber = <id>". Every column in the
                        // map is read as a float.
                        string FullSqlExpression =
                            String.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE IdNumber = {2}",
                            FieldStr0, TableName0, PayRecDocContext);

                        WordExpr.Result = ValueToDBFLT8(WordExpr.Handle, FullSqlExpression, WordExpr.ExprWord, true);
                    }
                }
            }
            else
            {
                // The check pass validates only the four words that select a '/' alternative; they
                // need an integer-compatible argument equal to 1 or 2.
                if (Conceptz.Equals("CPRDOFSOV", StringComparison.OrdinalIgnoreCase) ||
                    Conceptz.Equals("CPRDOFSV", StringComparison.OrdinalIgnoreCase) ||
                    Conceptz.Equals("CPRDOFWV", StringComparison.OrdinalIgnoreCase) ||
                    Conceptz.Equals("PRDOFRT", StringComparison.OrdinalIgnoreCase)
                )
                {
                    CommonProcs.CompatibileTypes(WordExpr.ExprWord, TExprValueType.evtInteger,
                        WordExpr.GetExprValueTypes(0));
                    Arga = (int)WordExpr.GetValues(0);
                    if (!ExprWords.IsValueInInterval(Arga, 1, 2))
                        throw new Exception(String.Format(
                            DBNativeParser.ParseConstants.S_InvalidParamValue,
                            Arga,
                            "ARGA",
                            WordExpr.ExprWord.Name
                        ));
                }
            }
        }

        /// <summary>
        /// Reads one amount column of an invoice detail row identified by two form-context values.
        /// The SQL flips its sign for certain kind combinations. There is no check-pass work.
        /// </summary>
        public static void _PayRec_Group903(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression WordExpr = (TDBNativeExpression)Expr;

            if (ParserState == TParserState.psCalculate)
            {
                // Each entry maps the word straight to a column of PayRecInvDetails.
                string KeyValueString = @"
          PRIDSMO=SumWithoutVAT,
          PRIDSD=SumVAT,
          PRIDSKP=SumWithVAT,
          CPRIDSMO=CurrSumWithoutVAT,
          CPRIDSD=CurrSumVAT,
          CPRIDSKP=CurrSumWithVAT,
          CPRIDSTD=CurrTranslDifference";

                // The detail row is identified by the pair of the owning invoice's id and the row
                // number, both taken from form context.
                int AccountsId = Convert.ToInt32(GetFormContext0("PAYRECINVDETACCOUNTSIDCONTEXT", WordExpr, true));
                int RowNumber = Convert.ToInt32(GetFormContext0("PAYRECINVDETROWNUMBERCONTEXT", WordExpr, true));
                // The word name is passed exactly as parsed, so it must match a key in the map.
                string Field0 = GetValueFromKeyValueString(KeyValueString, WordExpr.ExprWord.Name, 0);

                // {0} appears twice, so String.Format puts the column into both branches. The
                // value is negated only for a detail whose PayRecInvStatus is 1 and whose document
                // kind is one of 1, 4, 8, 9, 10, 19 on an invoice of kind 2, or one of 2, 3, 5, 6,
                // 7, 11, 20 on an invoice of kind 1. Otherwise the value is returned as stored.
                // The join links each detail to its invoice through AccountsId.
                string FieldSign = @"SELECT CASE WHEN ((pri.KindPeyRec = 2 AND (d.KindPayDoc IN (1, 4, 8, 9, 10, 19))) OR (pri.KindPeyRec = 1 AND (d.KindPayDoc IN (2, 3, 5, 6, 7, 11, 20)))) AND d.PayRecInvStatus = 1
                     THEN -{0}
                     ELSE {0}
                   END
            FROM PayRecInvDetails d WITH (NOLOCK)
            INNER JOIN PayRecInvoices pri WITH (NOLOCK)
            ON pri.IdNumber = d.AccountsId
            WHERE d.AccountsId = {1} AND RowNumber = {2}";
                // Example: PRIDSKP with AccountsId 7 and row 2 yields "CASE … THEN -SumWithVAT
                // ELSE SumWithVAT END … WHERE d.AccountsId = 7 AND RowNumber = 2".
                FieldSign = String.Format(FieldSign,
                    Field0,
                    AccountsId, RowNumber);
                WordExpr.Result = ValueToDBFLT8(WordExpr.Handle, FieldSign, WordExpr.ExprWord, true);
            }
        }

        /// <summary>
        /// Reads one amount column of a PayRecInvRowDet row located by three form-context keys.
        /// Nothing happens outside the calculate pass.
        /// </summary>
        public static void _PayRec_Group904(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression WordExpr = (TDBNativeExpression)Expr;
            if (ParserState == TParserState.psCalculate)
            {
                // Each entry maps the word to a column of PayRecInvRowDet; unlike the 903 handler,
                // no sign rule is applied.
                string KeyValueString = @"
          PRISSMO=SumWithoutVAT,
          PRISSD=SumVAT,
          PRISSKP=SumWithVAT,
          CPRISSMO=CurrSumWithoutVAT,
          CPRISSD=CurrSumVAT,
          CPRISSKP=CurrSumWithVAT";

                // All three keys are needed because the row-detail record is identified by the
                // invoice row, the account and the detail row number together.
                int PayRecInvoicesRowsId = (int)GetFormContext0("PAYRECINVROWDETROWSIDCONTEXT", WordExpr, true);
                int AccountsId = (int)GetFormContext0("PAYRECINVROWDETACCOUNTSIDCONTEXT", WordExpr, true);
                int RowNumber = (int)GetFormContext0("PAYRECINVROWDETROWNUMCONTEXT", WordExpr, true);
                string Field0 = GetValueFromKeyValueString(KeyValueString, WordExpr.ExprWord.Name, 0);
                string SqlStr;
                // The keys are ints placed straight into the text. The column comes from the fixed
                // map above.
                SqlStr = "SELECT {0} FROM PayRecInvRowDet WITH (NOLOCK) WHERE PayRecInvoicesRowsId = {1} AND AccountsId = {2} AND PayRecInvDetRowNum = {3}";
                SqlStr = string.Format(SqlStr, Field0, PayRecInvoicesRowsId, AccountsId, RowNumber);
                // The selected column is always read as a float through the same reader the other
                // amount words use.
                WordExpr.Result = ValueToDBFLT8(WordExpr.Handle, SqlStr, WordExpr.ExprWord, true);
            }
        }
    }
}
