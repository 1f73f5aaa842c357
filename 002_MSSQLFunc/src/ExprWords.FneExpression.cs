/*
 * Checks whether one classification value of a document, its row or a linked reference record is
 * among a list of candidates, for use in report formulas. When calculating, argA selects a section
 * and a record source, and argB is checked against the fields that source allows. The document key
 * comes either from SQL parameters resolved by d.ParseSQL or from a named form context. A SELECT
 * is then built, usually by nesting a key lookup inside a query on Partners, Stores,
 * MaterialStocks, Services or StateNCA. ValueToDBFLT8 runs it into fetched, and the closing loop
 * matches fetched against argC to set d.Result.
 */
using System;
using System.Collections.Generic;
using DBNativeParser;

namespace MSSQLFunc
{
	public partial class ExprWords
	{
	    /// <summary>
	    /// Report-formula function: argA picks the document section and the related record, argB
	    /// picks which classification field to read, and argC lists the values to test. The fetched
	    /// number is compared against argC and d.Result becomes true on the first match. In the psCalculate
	    /// state the query is built and executed. In any other state only the argument types are
	    /// checked.
	    /// </summary>
	    public static void EvaluateFneExpression(TExpression Expr, TParserState ParserState) {
            // The cast requires Expr to be a TDBNativeExpression in both parser states. d supplies
            // the argument values, the connection Handle, ParseSQL, the ExprWord used in error
            // messages, and the Result the method sets.
            var d = (TDBNativeExpression) Expr;
            if (ParserState == TParserState.psCalculate) {
                // Arguments are read by position: 0 is argA, 1 is argB and 2 is argC. The casts
                // assume argA and argB arrive as integers and argC as an object array.
                var argA = (int) d.GetValues(0);
                var argB = (int) d.GetValues(1);
                var argC = (object[]) d.GetValues(2);

                // valArgB is the partner field number derived from argB in the partner branches.
                // argB 5..14 maps to 1..10 and 201..210 maps to 11..20, so argB 7 gives
                // ElFrNomNumber3 and argB 203 gives ElFrNomNumber13.
                int valArgB;
                var sql = string.Empty;
                // Every section ends by storing its single read in fetched, and the closing loop
                // compares argC against this value.
                double fetched;
                object formContext = null;
                // delimiter and context are passed by ref to __DecodeANPRxOutput together with a
                // form context. The queries that follow use context[0] as the document key and
                // context[1] as the row number.
                var delimiter = ' ';
                var column = string.Empty;
                List<string> context = new List<string>();
                // The flag has two meanings. In sections 1002..1014, 201..212 and 301..314 it is
                // true for an allowed argB, and false leads to the throw. From section 401 on,
                // each branch sets it true for a disallowed argB, and true leads to the throw.
                bool isValidArgB = true;
                // docID and rowNumber identify the source document and, for row-level argA values,
                // its row in sections 401 onward. Values that are never set stay 0.
                int docID = 0, rowNumber = 0;
                // Sections from 401 on build their query from these parts. srcTable, igrRefFld and
                // fld give the inner read. nomTable, keyFld and valueFld give the outer lookup. An
                // empty nomTable or keyFld selects the single-table form of the query.
                string nomTable = string.Empty, srcTable = string.Empty, igrRefFld = string.Empty, fld = string.Empty, keyFld = string.Empty, valueFld = string.Empty;
                int fieldDigit, tableDigit;
                // recordNumber is used only by section 901..917, whose head context is unboxed as
                // decimal rather than int.
                decimal recordNumber;
                // rowContext receives the object array of the supply voucher and supply invoice
                // row contexts, and only its element 1 is read, as the row number.
                object[] rowContext;

                #region Раздел: Общая информация.
                // argA 1..12 reads from the current store document. Its queries carry :PSDH5D...
                // parameters, which d.ParseSQL resolves, so no form context is read here.
                if (argA >= 1 && argA <= 12) {
                    // Each argA group has its own allowed argB ranges. Partner roles 1..6 take
                    // 5..14 or 201..210, items 7..8 take 1..4, 46..51 or 211..220, 9 takes 16..18,
                    // 10 takes 221..223, and stores 11..12 take 41..45. Anything else throws with
                    // argB and "ARGB" in the message.
                    if (IsValueInInterval(argA, 1, 6) && (!IsValueInInterval(argB, 5, 14) && !IsValueInInterval(argB, 201, 210))) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));
                    if (IsValueInInterval(argA, 7, 8) && (!IsValueInInterval(argB, 1, 4) && !IsValueInInterval(argB, 46, 51) && !IsValueInInterval(argB, 211, 220))) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));
                    if (argA == 9 && !IsValueInInterval(argB, 16, 18)) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));
                    if (argA == 10 && !IsValueInInterval(argB, 221, 223)) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));
                    if (IsValueInInterval(argA, 11, 12) && !IsValueInInterval(argB, 41, 45)) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));

                    // Only this section checks argC element types. Each element must be a boxed
                    // int, byte or short, and a null element also throws here because the
                    // is-checks fail on null.
                    foreach (var arg in argC) if (!(arg is int) && !(arg is byte) && !(arg is short)) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, arg, "ARGC", d.ExprWord.Name));

                    // Cases 1..7 read a key column from the document head by IdNumber. Case 8
                    // reads the row's Inventory by StoreDocId and NumberRow. For 1..8 the text is
                    // reused below as a subquery.
                    switch (argA) {
                        case 1: sql = "SELECT Deliverer FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = :PSDH5DIdNumber"; break;
                        case 2: sql = "SELECT Customer FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = :PSDH5DIdNumber"; break;
                        case 3: sql = "SELECT Consignee FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = :PSDH5DIdNumber"; break;
                        case 4: sql = "SELECT Dealer FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = :PSDH5DIdNumber"; break;
                        case 5: sql = "SELECT Mediator FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = :PSDH5DIdNumber"; break;
                        case 6: sql = "SELECT RemakeFirm FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = :PSDH5DIdNumber"; break;
                        case 7: sql = "SELECT Product FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = :PSDH5DIdNumber"; break;
                        case 8: sql = "SELECT Inventory FROM StoreDocumentsRows WITH (NOLOCK) WHERE StoreDocId = :PSDH5DStoreDocId AND NumberRow = :PSDH5DNumberRow"; break;
                        // argB 16..18 becomes ElementOtherNom1..3, so argB 17 reads
                        // ElementOtherNom2 from the head.
                        case 9: sql = string.Format("SELECT ElementOtherNom{0} FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = :PSDH5DIdNumber;", argB - 15); break;
                        // argB 221..223 becomes ElementOtherNom1..3 on the document row, so argB
                        // 223 reads ElementOtherNom3.
                        case 10: sql = string.Format("SELECT ElementOtherNom{0} FROM StoreDocumentsRows WITH (NOLOCK) WHERE StoreDocId = :PSDH5DStoreDocId AND NumberRow = :PSDH5DNumberRow", argB - 220); break;
                        // argB 41..45 becomes StoreFrNom1..5. The store code comes from the head's
                        // FromStore for 11 and from InStore for 12.
                        case 11: sql = string.Format("SELECT StoreFrNom{0} FROM Stores WITH (NOLOCK) WHERE Code = (SELECT FromStore FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = :PSDH5DIdNumber)", argB - 40); break;
                        case 12: sql = string.Format("SELECT StoreFrNom{0} FROM Stores WITH (NOLOCK) WHERE Code = (SELECT InStore FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = :PSDH5DIdNumber)", argB - 40); break;
                        default: sql = string.Empty; break;
                    }

                    // d.Result is cleared before any query runs. If a read throws, the expression
                    // therefore holds false.
                    d.Result = false;
                    // For argA 9..12 this read is the final value. For 1..8 the key it reads is
                    // not used directly; the same sql text is embedded as a subquery below and
                    // fetched is replaced.
                    fetched = ValueToDBFLT8(d.Handle, d.ParseSQL(sql), d.ExprWord, true);

                    if (IsValueInInterval(argA, 1, 6)) {
                        // Example: argA 2 with argB 9 gives valArgB 5, so the query reads
                        // ElFrNomNumber5 of the partner stored in the Customer column.
                        valArgB = IsValueInInterval(argB, 5, 14) ? argB - 4 : argB - 190;

                        // The head query from the switch becomes the subquery that selects the
                        // partner key. The outer query is passed through ParseSQL so the embedded
                        // :PSDH5D parameters are resolved.
                        sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = ({1})", valArgB, sql);
                        fetched = ValueToDBFLT8(d.Handle, d.ParseSQL(sql), d.ExprWord, false);
                    } else if (IsValueInInterval(argA, 7, 8)) {
                        // argB 1..4 and 46..51 map through a fixed table, not by arithmetic. For
                        // example 4 gives ElKindMaterial, 2 gives ElUserField4 and 46 gives
                        // ElUserField3.
                        switch (argB) {
                            case 4: column = "ElKindMaterial"; break;
                            case 1: column = "ElStatNumber"; break;
                            case 46: column = "ElUserField3"; break;
                            case 2: column = "ElUserField4"; break;
                            case 3: column = "ElUserField5"; break;
                            case 47: column = "ElUserField6"; break;
                            case 48: column = "ElUserField7"; break;
                            case 49: column = "ElUserField8"; break;
                            case 50: column = "ElUserField9"; break;
                            case 51: column = "ElUserField10"; break;
                        }
                        // argB 211..220 maps to ElUserField11..20, so 214 reads ElUserField14.
                        // This runs after the switch, which sets no column for these values.
                        if (IsValueInInterval(argB, 211, 220)) column = string.Format("ElUserField{0}", argB - 200);

                        // The item key read by the argA 7 or 8 query is nested as the IdNumber
                        // filter on MaterialStocks.
                        sql = d.ParseSQL(string.Format("SELECT {0} FROM MaterialStocks WITH (NOLOCK) WHERE IdNumber = ({1});", column, sql));

                        fetched = ValueToDBFLT8(d.Handle, d.ParseSQL(sql), d.ExprWord, false);
                    }
                #endregion

                #region Раздел: Справочник НМА.
                } else if (argA >= 101 && argA <= 108) {
                    // argA 101..106 read a partner field and allow argB 5..14 or 201..210.
                    // 107..108 read the asset record's own NCAFreeNom field and allow only 21..25.
                    if (IsValueInInterval(argA, 101, 106) && (!IsValueInInterval(argB, 5, 14) && !IsValueInInterval(argB, 201, 210))) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));
                    if ((argA == 107 || argA == 108) && (argB < 21 || argB > 25)) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));
                    
                    // Cases 101..103 and 107 take their key from one form context and query
                    // DocumentsNCA. Cases 104..106 and 108 take it from another and query
                    // StateNCA.
                    switch (argA) {
                        case 101: case 102: case 103: formContext = GetFormContext0("FNEDOCUMENTSNCACONTEXT", d, true); break;
                        case 104: case 105: case 106: formContext = GetFormContext0("FNESTATENCACONTEXT", d, true); break;
                        case 107: formContext = GetFormContext0("FNEDOCUMENTSNCACONTEXT", d, true); break;
                        case 108: formContext = GetFormContext0("FNESTATENCACONTEXT", d, true); break;
                    }

                    // After this call, context[0] holds the asset document number used in every
                    // query of this section.
                    __DecodeANPRxOutput(formContext, ref delimiter, ref context);

                    // valArgB is computed for all cases here but used only by 101..106; 107 and
                    // 108 derive their field from argB directly.
                    valArgB = IsValueInInterval(argB, 5, 14) ? argB - 4 : argB - 190;
                    switch (argA) {
                        // Cases 101..106 choose the partner role column: Supplier, Customer or
                        // Insurer. The partner's ElFrNomNumber field is then read through that
                        // key.
                        case 101: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Supplier FROM DocumentsNCA WITH (NOLOCK) WHERE Number = {1})", valArgB, context[0]); break;
                        case 102: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Customer FROM DocumentsNCA WITH (NOLOCK) WHERE Number = {1})", valArgB, context[0]); break;
                        case 103: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Insurer FROM DocumentsNCA WITH (NOLOCK) WHERE Number = {1})", valArgB, context[0]); break;
                        case 104: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Supplier FROM StateNCA WITH (NOLOCK) WHERE Number = {1})", valArgB, context[0]); break;
                        case 105: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Customer FROM StateNCA WITH (NOLOCK) WHERE Number = {1})", valArgB, context[0]); break;
                        case 106: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Insurer FROM StateNCA WITH (NOLOCK) WHERE Number = {1})", valArgB, context[0]); break;
                        // argB 21..25 becomes NCAFreeNom1..5, so argB 23 reads NCAFreeNom3 from
                        // the asset document row keyed by context[0].
                        case 107: sql = string.Format("SELECT NCAFreeNom{0} FROM DocumentsNCA WITH (NOLOCK) WHERE Number = {1}", argB - 20, context[0]); break;
                        case 108: sql = string.Format("SELECT NCAFreeNom{0} FROM StateNCA WITH (NOLOCK) WHERE Number = {1}", argB - 20, context[0]); break;
                    }

                    // The text is passed through d.ParseSQL before ValueToDBFLT8 runs it.
                    fetched = ValueToDBFLT8(d.Handle, d.ParseSQL(sql), d.ExprWord, false);
                #endregion

                #region Раздел: Торговые предложения.
                } else if (argA >= 1002 && argA <= 1014) {
                    // Head-level cases use the head context; row-level cases 1009, 1011, 1012 and
                    // 1014 use the rows context, which must supply both document id and row
                    // number.
                    if (IsValueInInterval(argA, 1002, 1008) || argA == 1010) formContext = GetFormContext0("FNEARTICLEVCHHEADCONTEXT", d, true);
                    else if (argA == 1009 || argA == 1011 || argA == 1012 || argA == 1014) formContext = GetFormContext0("FNEARTICLEVCHROWSCONTEXT", d, true);

                    // context[0] is then the offer IdNumber. For the row-level cases context[1] is
                    // the row number.
                    __DecodeANPRxOutput(formContext, ref delimiter, ref context);

                    // The allowed argB ranges for each argA are checked here, after the form
                    // context is read. 1002..1008 are partner roles, 1009 is items, 1010 is the
                    // payment kind (15) or head fields 31..35, 1011 is services 27..29, 1012 is
                    // row fields 31..35, and 1014 is stores 41..45.
                    if (IsValueInInterval(argA, 1002, 1008)) isValidArgB = IsValueInInterval(argB, 5, 14) || IsValueInInterval(argB, 201, 210);
                    else if (argA == 1009) isValidArgB = IsValueInInterval(argB, 1, 4) || IsValueInInterval(argB, 46, 51) || IsValueInInterval(argB, 211, 220);
                    else if (argA == 1010) isValidArgB = argB == 15 || IsValueInInterval(argB, 31, 35);
                    else if (argA == 1011) isValidArgB = IsValueInInterval(argB, 27, 29);
                    else if (argA == 1012) isValidArgB = IsValueInInterval(argB, 31, 35);
                    else if (argA == 1014) isValidArgB = IsValueInInterval(argB, 41, 45);
                    else isValidArgB = true;
                    // Invalid argB throws only after the context lookup; the context read
                    // therefore happens first even for bad input.
                    if (!isValidArgB) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));
                    
                    // The same mapping as elsewhere is used: 5..14 becomes 1..10 and 201..210
                    // becomes 11..20. Only cases 1002..1008 use it.
                    valArgB = (IsValueInInterval(argB, 5, 14)) ? argB - 4 : argB - 190;
                    switch (argA) {
                        // Each case 1002..1008 reads one partner role column from OfferHead. The
                        // partner's ElFrNomNumber field is then read through it.
                        case 1002: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Customer FROM OfferHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 1003: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Consignee FROM OfferHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 1004: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Dealer FROM OfferHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 1005: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Mediator FROM OfferHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 1006: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT RemakeFirm FROM OfferHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 1007: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Tenant FROM OfferHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 1008: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK)  WHERE Partner = (SELECT LeaseHold FROM OfferHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        // For 1009 the column comes from the same fixed table as the
                        // store-document items, and the item comes from the offer row.
                        case 1009:
                            switch (argB) {
                                case 4: column = "ElKindMaterial"; break;
                                case 1: column = "ElStatNumber"; break;
                                case 46: column = "ElUserField3"; break;
                                case 2: column = "ElUserField4"; break;
                                case 3: column = "ElUserField5"; break;
                                case 47: column = "ElUserField6"; break;
                                case 48: column = "ElUserField7"; break;
                                case 49: column = "ElUserField8"; break;
                                case 50: column = "ElUserField9"; break;
                                case 51: column = "ElUserField10"; break;
                            }
                            if (IsValueInInterval(argB, 211, 220)) column = string.Format("ElUserField{0}", argB - 200);

                            // context[1] fills RowNumber and context[0] fills OfferId, so the row
                            // context must carry the offer id first.
                            sql = string.Format("SELECT {0} FROM MaterialStocks WITH (NOLOCK) WHERE IdNumber = (SELECT Inventory FROM OfferRows WITH (NOLOCK) WHERE RowNumber = {1} AND OfferId = {2})", column, context[1], context[0]);
                            break;
                        // argB 15 reads the head's KindPayment. Otherwise 31..35 becomes
                        // OfferFrNom1..5, so argB 33 reads OfferFrNom3.
                        case 1010: 
                            if (argB == 15) sql = string.Format("SELECT KindPayment FROM OfferHead WITH (NOLOCK) WHERE IdNumber = {0}", context[0]);
                            else sql = string.Format("SELECT OfferFrNom{0} FROM OfferHead WITH (NOLOCK) WHERE IdNumber = {1}", argB - 30, context[0]);
                            break;
                        // argB 27..29 becomes ElUserField4..6 of the service linked to the row, so
                        // argB 28 reads ElUserField5.
                        case 1011: 
                            column = string.Format("ElUserField{0}", argB - 23);
                            sql = string.Format("SELECT {0} FROM Services WITH (NOLOCK) WHERE Code = (SELECT ServiceCode FROM OfferRows WITH (NOLOCK) WHERE RowNumber = {1} AND OfferId = {2})", column, context[1], context[0]);
                            break;
                        // argB 31..35 becomes OfferFrNom1..5 on the offer row itself.
                        case 1012: 
                            column = string.Format("OfferFrNom{0}", argB - 30);
                            sql = string.Format("SELECT {0} FROM OfferRows WITH (NOLOCK) WHERE RowNumber = {1} AND OfferId = {2}", column, context[1], context[0]);
                            break;
                        // argB 41..45 becomes StoreFrNom1..5 of the store named on the offer row.
                        case 1014: sql = string.Format("SELECT StoreFrNom{0} FROM Stores WITH (NOLOCK) WHERE Code = (SELECT Store FROM OfferRows WITH (NOLOCK) WHERE RowNumber = {1} AND OfferId = {2})", argB - 40, context[1], context[0]); break;
                        default: sql = string.Empty; break;
                    }

                    // This section's query holds only literal keys from context, and is still
                    // passed through d.ParseSQL before execution.
                    fetched = ValueToDBFLT8(d.Handle, d.ParseSQL(sql), d.ExprWord, false);
                #endregion

                #region Раздел: Подразделение накладных внутреннего перемещения.
                } else if (argA >= 201 && argA <= 212) {
                    // Head-level 201..208 and 210 use the head context. Row-level 209, 211 and 212
                    // use the rows context.
                    if (IsValueInInterval(argA, 201, 208)) { formContext = GetFormContext0("FNEARTICLEVCHHEADCONTEXT", d, true); }
                    else if (argA == 210) { formContext = GetFormContext0("FNEARTICLEVCHHEADCONTEXT", d, true); }
                    else if (argA == 209 || argA == 211 || argA == 212) { formContext = GetFormContext0("FNEARTICLEVCHROWSCONTEXT", d, true); }

                    __DecodeANPRxOutput(formContext, ref delimiter, ref context);

                    // 201 reads a store field (41..45), 202..208 partner roles, 209 items, 210
                    // payment kind or head fields, 211 services, and 212 row fields.
                    if (argA == 201) isValidArgB = IsValueInInterval(argB, 41, 45);
                    else if (IsValueInInterval(argA, 202, 208)) isValidArgB = IsValueInInterval(argB, 5, 14) || IsValueInInterval(argB, 201, 210);
                    else if (argA == 209) isValidArgB = IsValueInInterval(argB, 1, 4) || IsValueInInterval(argB, 46, 51) || IsValueInInterval(argB, 211, 220);
                    else if (argA == 210) isValidArgB = argB == 15 || IsValueInInterval(argB, 31, 35);
                    else if (argA == 211) isValidArgB = IsValueInInterval(argB, 27, 29);
                    else if (argA == 212) isValidArgB = IsValueInInterval(argB, 31, 35);
                    else isValidArgB = true;
                    if (!isValidArgB) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));

                    valArgB = (IsValueInInterval(argB, 5, 14)) ? argB - 4 : argB - 190;
                    // The queries mirror the offer section but read ArticleVchHead and
                    // ArticleVchRows, with ArticleVoucherId as the row's link to the head.
                    switch (argA) {
                        case 201:
                            // argB 41..45 becomes StoreFrNom1..5 of the head's Store, so argB 45
                            // reads StoreFrNom5.
                            sql = string.Format("SELECT StoreFrNom{0} FROM Stores WITH (NOLOCK) WHERE Code = (SELECT Store FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {1})", argB - 40, context[0]);
                            break;
                        case 202: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Customer FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 203: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Consignee FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 204: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Dealer FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 205: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Mediator FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 206: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT RemakeFirm FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 207: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Tenant FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 208: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT LeaseHold FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 209:
                            switch (argB) {
                                case 4: column = "ElKindMaterial"; break;
                                case 1: column = "ElStatNumber"; break;
                                case 46: column = "ElUserField3"; break;
                                case 2: column = "ElUserField4"; break;
                                case 3: column = "ElUserField5"; break;
                                case 47: column = "ElUserField6"; break;
                                case 48: column = "ElUserField7"; break;
                                case 49: column = "ElUserField8"; break;
                                case 50: column = "ElUserField9"; break;
                                case 51: column = "ElUserField10"; break;
                            }
                            if (IsValueInInterval(argB, 211, 220)) column = string.Format("ElUserField{0}", argB - 200);

                            // As in the offer section, context[1] is the row number and context[0]
                            // the voucher id.
                            sql = string.Format("SELECT {0} FROM MaterialStocks WITH (NOLOCK) WHERE IdNumber=(SELECT Inventory FROM ArticleVchRows WITH (NOLOCK) WHERE RowNumber = {1} AND ArticleVoucherId = {2})", column, context[1], context[0]);
                            break;
                        case 210: 
                            // argB 15 reads KindPayment. Otherwise 31..35 becomes ArtVchFrNom1..5
                            // on the head.
                            if (argB == 15) sql = string.Format("SELECT KindPayment FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {0}", context[0]);
                            else sql = string.Format("SELECT ArtVchFrNom{0} FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {1}", argB - 30, context[0]);
                            break;
                        case 211: 
                            // argB 27..29 becomes ElUserField4..6 of the row's service.
                            column = string.Format("ElUserField{0}", argB - 23);
                            sql = string.Format("SELECT {0} FROM Services WITH (NOLOCK) WHERE Code = (SELECT ServiceCode FROM ArticleVchRows WITH (NOLOCK) WHERE RowNumber = {1} AND ArticleVoucherId = {2})", column, context[1], context[0]);
                            break;
                        // argB 31..35 becomes ArtVchFrNom1..5 on the voucher row.
                        case 212: column = string.Format("ArtVchFrNom{0}", argB - 30);
                            sql = string.Format("SELECT {0} FROM ArticleVchRows WITH (NOLOCK) WHERE RowNumber = {1} AND ArticleVoucherId = {2}", column, context[1], context[0]);
                            break;
                        default: sql = string.Empty; break;
                    }

                    // fetched holds the single value that ValueToDBFLT8 returns for the parsed
                    // query.
                    fetched = ValueToDBFLT8(d.Handle, d.ParseSQL(sql), d.ExprWord, false);
                    #endregion

                #region Раздел: Отчёты НАКЛАДНЫЕ.
                } else if (argA >= 301 && argA <= 314) {
                    // 301..308 and 310 read from the invoice head, and 309 and 311..314 from the
                    // invoice rows context.
                    if (IsValueInInterval(argA, 301, 308)) formContext = GetFormContext0("FNEINVOICESHEADCONTEXT", d, true);
                    else if (argA == 310) formContext = GetFormContext0("FNEINVOICESHEADCONTEXT", d, true);
                    else if (argA == 309 || IsValueInInterval(argA, 311, 314)) formContext = GetFormContext0("FNEINVOICESROWSCONTEXT", d, true);

                    __DecodeANPRxOutput(formContext, ref delimiter, ref context);

                    // Store cases are 301 (head Store), 313 (head DirStore) and 314 (row Store),
                    // all with argB 41..45. The other groups match the offer section's ranges.
                    if (argA == 301 || argA == 313 || argA == 314) isValidArgB = IsValueInInterval(argB, 41, 45);
                    else if (IsValueInInterval(argA, 302, 308)) isValidArgB = IsValueInInterval(argB, 5, 14) || IsValueInInterval(argB, 201, 210);
                    else if (argA == 309) isValidArgB = IsValueInInterval(argB, 1, 4) || IsValueInInterval(argB, 46, 51) || IsValueInInterval(argB, 211, 220);
                    else if (argA == 310) isValidArgB = argB == 15 || IsValueInInterval(argB, 31, 35);
                    else if (argA == 311) isValidArgB = IsValueInInterval(argB, 27, 29);
                    else if (argA == 312 ) isValidArgB = IsValueInInterval(argB, 31, 35);
                    else isValidArgB = true;
                    if (!isValidArgB) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));

                    // Only cases 302..308 use valArgB.
                    valArgB = (IsValueInInterval(argB, 5, 14)) ? argB - 4 : argB - 190;
                    switch (argA) {
                        // argB 41..45 becomes StoreFrNom1..5, keyed through the invoice head's
                        // Store column.
                        case 301: sql = string.Format("SELECT StoreFrNom{0} FROM Stores WITH (NOLOCK) WHERE Code = (SELECT Store FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {1})", argB - 40, context[0]); break;
                        case 302: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Customer FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 303: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Consignee FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 304: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Dealer FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 305: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Mediator FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 306: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT RemakeFirm FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 307: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT Tenant FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 308: sql = string.Format("SELECT ElFrNomNumber{0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT LeaseHold FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {1})", valArgB, context[0]); break;
                        case 309:
                            switch (argB) {
                                case 4: column = "ElKindMaterial"; break;
                                case 1: column = "ElStatNumber"; break;
                                case 46: column = "ElUserField3"; break;
                                case 2: column = "ElUserField4"; break;
                                case 3: column = "ElUserField5"; break;
                                case 47: column = "ElUserField6"; break;
                                case 48: column = "ElUserField7"; break;
                                case 49: column = "ElUserField8"; break;
                                case 50: column = "ElUserField9"; break;
                                case 51: column = "ElUserField10"; break;
                            }
                            if (IsValueInInterval(argB, 211, 220)) column = string.Format("ElUserField{0}", argB - 200);

                            // context[1] fills RowNumber and context[0] fills InvoiceId.
                            sql = string.Format("SELECT {0} FROM MaterialStocks WITH (NOLOCK) WHERE IdNumber=(SELECT Inventory FROM InvoicesRows WITH (NOLOCK) WHERE RowNumber = {1} AND InvoiceId = {2})",column, context[1], context[0]);
                            break;
                        case 310: 
                            // argB 15 reads KindPayment. Otherwise 31..35 becomes InvoiceFrNom1..5
                            // on the head.
                            if (argB == 15) sql = string.Format("SELECT KindPayment FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {0}", context[0]);
                            else sql = string.Format("SELECT InvoiceFrNom{0} FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {1}", argB - 30, context[0]);
                            break;
                        // argB 27..29 becomes ElUserField4..6 of the row's service.
                        case 311: column = string.Format("ElUserField{0}", argB - 23);
                            sql = string.Format("SELECT {0} FROM Services WITH (NOLOCK) WHERE Code = (SELECT ServiceCode FROM InvoicesRows WITH (NOLOCK) WHERE RowNumber = {1} AND InvoiceId = {2})", column, context[1], context[0]);
                            break;
                        case 312: 
                            // argB 31..35 becomes InvoiceFrNom1..5 on the invoice row.
                            column = string.Format("InvoiceFrNom{0}", argB - 30);
                            sql = string.Format("SELECT {0} FROM InvoicesRows WITH (NOLOCK) WHERE RowNumber = {1} AND InvoiceId = {2}", column, context[1], context[0]);
                            break;
                        // 313 uses the head's DirStore instead of Store.
                        case 313: sql = string.Format("SELECT StoreFrNom{0} FROM Stores WITH (NOLOCK) WHERE Code = (SELECT DirStore FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {1})", argB - 40, context[0]); break;
                        // The placeholders are filled in reverse, so context[0] still goes to
                        // InvoiceId and context[1] to RowNumber.
                        case 314: sql = string.Format("SELECT StoreFrNom{0} FROM Stores WITH (NOLOCK) WHERE Code = (SELECT Store FROM InvoicesRows WITH (NOLOCK) WHERE InvoiceId = {1} AND RowNumber = {2})", argB - 40, context[0], context[1]); break;
                        default: sql = string.Empty; break;
                    }

                    // fetched is the single value read for the chosen invoice field.
                    fetched = ValueToDBFLT8(d.Handle, d.ParseSQL(sql), d.ExprWord, false);
                #endregion

                #region Раздел: Заявки на снабжение.
                } else if (argA >= 401 && argA <= 415) {
                    // From here the flag is true when argB lies outside every allowed range. 401,
                    // 414 and 415 take 41..45, 402..408 take partner ranges, 409..410 take item
                    // ranges, 411 and 413 take 52..56, and 412 takes 27..29.
                    if (argA == 401 || argA == 414 || argA == 415) isValidArgB = !IsValueInInterval(argB, 41, 45);
                    else if (IsValueInInterval(argA, 402, 408)) isValidArgB = !IsValueInInterval(argB, 5, 14) && !IsValueInInterval(argB, 201, 210);
                    else if (argA == 409 || argA == 410) isValidArgB = !IsValueInInterval(argB, 1, 4) && !IsValueInInterval(argB, 46, 51) && !IsValueInInterval(argB, 211, 220);
                    else if (argA == 411) isValidArgB = !IsValueInInterval(argB, 52, 56);
                    else if (argA == 412) isValidArgB = !IsValueInInterval(argB, 27, 29);
                    else if (argA == 413) isValidArgB = !IsValueInInterval(argB, 52, 56);
                    else isValidArgB = true;
                    // The throw fires on true, which here means argB is not allowed.
                    if (isValidArgB) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));

                    // The request context is unboxed straight to int. The details context is read
                    // only for the row-level cases 410, 412, 413 and 415, so rowNumber stays 0
                    // otherwise.
                    docID = (int) GetFormContext0("FNESUPPLYREQUESTSCONTEXT", d, true);
                    if (argA == 410 || argA == 412 || argA == 413 || argA == 415)
                        rowNumber = (int) GetFormContext0("FNESUPPLYREQUESTDETAILSCONTEXT", d, true);

                    // 401 reads the request's Store, 414 its DirStore and 415 the detail row's
                    // Store. All three then look up StoreFrNom in Stores by Code.
                    if (argA == 401 || argA == 414 || argA == 415) {
                        // This section is assembled from parts: srcTable and igrRefFld pick the
                        // source row, fld the column in that row, and nomTable, keyFld and valueFld
                        // the classification table, its key and the value column.
                        srcTable = (argA == 401 || argA == 414) ? "SupplyRequests" : "SupplyRequestDetails";
                        igrRefFld = (argA == 401 || argA == 414) ? string.Format("IdNumber = {0}", docID) : string.Format("SupplyReqId = {0} AND RowNumber = {1}", docID, rowNumber);
                        fld = (argA == 401 || argA == 415) ? "Store" : "DirStore";
                        nomTable = "Stores";
                        keyFld = "Code";
                        // argB 43 gives StoreFrNom3.
                        valueFld = string.Format("StoreFrNom{0}", argB - 40);
                    } else if (IsValueInInterval(argA, 402, 408)) {
                        // The partner role columns for 402..408 differ from the invoice section;
                        // for example 402 reads Supplier and 407 reads Lessor.
                        srcTable = "SupplyRequests";
                        igrRefFld = string.Format("IdNumber = {0}", docID);
                        switch (argA) {
                            case 402: fld = "Supplier"; break;
                            case 403: fld = "Consignee"; break;
                            case 404: fld = "Dealer"; break;
                            case 405: fld = "Mediator"; break;
                            case 406: fld = "RemakeFirm"; break;
                            case 407: fld = "Lessor"; break;
                            case 408: fld = "LeaseFrom"; break;
                        }
                        nomTable = "Partners";
                        keyFld = "Partner";

                        valArgB = IsValueInInterval(argB, 5, 14) ? argB - 4 : argB - 190;

                        // Example: argA 402, argB 7 and docID 15 give the inner query SELECT
                        // Supplier FROM SupplyRequests WITH (NOLOCK) WHERE IdNumber = 15, wrapped
                        // as SELECT ElFrNomNumber3 FROM Partners WITH (NOLOCK) WHERE Partner =
                        // (...).
                        valueFld = string.Format("ElFrNomNumber{0}", valArgB);
                    } else if (argA == 409 || argA == 410) {
                        // 409 takes the item from the request's DirProduct. 410 takes it from the
                        // detail row's InventoryId.
                        if (argA == 409) {
                            srcTable = "SupplyRequests";
                            igrRefFld = string.Format("IdNumber = {0}", docID);
                            fld = "DirProduct";
                        } else {
                            srcTable = "SupplyRequestDetails";
                            igrRefFld = string.Format("SupplyReqId = {0} AND RowNumber = {1}", docID, rowNumber);
                            fld = "InventoryId";
                        }
                        nomTable = "MaterialStocks";
                        keyFld = "IdNumber";
                        switch (argB) {
                            case 4: valueFld = "ElKindMaterial"; break;
                            case 1: valueFld = "ElStatNumber"; break;
                            case 46: valueFld = "ElUserField3"; break;
                            case 2: valueFld = "ElUserField4"; break;
                            case 3: valueFld = "ElUserField5"; break;
                            case 47: valueFld = "ElUserField6"; break;
                            case 48: valueFld = "ElUserField7"; break;
                            case 49: valueFld = "ElUserField8"; break;
                            case 50: valueFld = "ElUserField9"; break;
                            case 51: valueFld = "ElUserField10"; break;
                        }
                        // argB 211..220 maps to ElUserField11..20 after the fixed table.
                        if (IsValueInInterval(argB, 211, 220)) valueFld = string.Format("ElUserField{0}", argB - 200);
                    } else if (argA == 411) {
                        // argB 52..56 becomes SuppReqFrNom1..5 on the request itself. The empty
                        // nomTable keeps the query single-level.
                        srcTable = "SupplyRequests";
                        igrRefFld = string.Format("IdNumber = {0}", docID);
                        fld = string.Format("SuppReqFrNom{0}", argB - 51);
                        nomTable = string.Empty;
                    } else if (argA == 412) {
                        // argB 27..29 becomes ElUserField4..6 of the service named by the detail
                        // row's ServiceCode.
                        srcTable = "SupplyRequestDetails";
                        igrRefFld = string.Format("SupplyReqId = {0} AND RowNumber = {1}", docID, rowNumber);
                        fld = "ServiceCode";
                        nomTable = "Services";
                        keyFld = "Code";
                        valueFld = string.Format("ElUserField{0}", argB - 23);
                    } else if (argA == 413) {
                        srcTable = "SupplyRequestDetails";
                        igrRefFld = string.Format("SupplyReqId = {0} AND RowNumber = {1}", docID, rowNumber);
                        // The same SuppReqFrNom1..5 mapping as 411 is used, read from the detail
                        // row.
                        fld = string.Format("SuppReqFrNom{0}", argB - 51);
                        nomTable = string.Empty;
                    }

                    // The inner read is always built. The outer lookup is added only when a
                    // reference table was chosen, with the inner query as the key filter.
                    sql = string.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE {2}", fld, srcTable, igrRefFld);
                    if (nomTable != string.Empty) sql = string.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE {2} = ({3})", valueFld, nomTable, keyFld, sql);

                    // The query contains only literal values, and it goes to ValueToDBFLT8 without
                    // d.ParseSQL.
                    fetched = ValueToDBFLT8(d.Handle, sql, d.ExprWord, false);
                #endregion

                #region Раздел: Заявки на снабжение с НДС.
                } else if (argA >= 501 && argA <= 515) {
                    // The rules are as in the request section, except that 511 also accepts argB
                    // 15 for the head's KindPayment.
                    if (argA == 501 || argA == 514 || argA == 515) isValidArgB = !IsValueInInterval(argB, 41, 45);
                    else if (IsValueInInterval(argA, 502, 508)) isValidArgB = !IsValueInInterval(argB, 5, 14) && !IsValueInInterval(argB, 201, 210);
                    else if (argA == 509 || argA == 510) isValidArgB = !IsValueInInterval(argB, 1, 4) && !IsValueInInterval(argB, 46, 51) && !IsValueInInterval(argB, 211, 220);
                    else if (argA == 511) isValidArgB = argB != 15 && !IsValueInInterval(argB, 52, 56);
                    else if (argA == 512) isValidArgB = !IsValueInInterval(argB, 27, 29);
                    else if (argA == 513) isValidArgB = !IsValueInInterval(argB, 52, 56);
                    else isValidArgB = true;
                    // As above, true here means argB is outside every allowed range.
                    if (isValidArgB) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));

                    // Convert.ToInt32 accepts any convertible numeric type from this context,
                    // unlike the direct unboxing in the request section.
                    docID = Convert.ToInt32(GetFormContext0("FNESUPPLYARTVCHHEADCONTEXT", d, true));
                    if (argA == 510 || argA == 512 || argA == 513 || argA == 515)
                    {
                        // The row context is an object array, and element 1 is taken as the row
                        // number. The voucher id comes from the head context instead.
                        rowContext = (object[]) GetFormContext0("FNESUPPLYARTVCHROWSCONTEXT", d, true);
                        rowNumber = Convert.ToInt32(rowContext[1]);
                    }
                    
                    // 501 reads the head's Store, 514 the head's DirStore and 515 the row's Store.
                    if (argA == 501 || argA == 514 || argA == 515) {
                        srcTable = (argA == 501 || argA == 514) ? "SupplyArtVchHead" : "SupplyArtVchRows";
                        igrRefFld = (argA == 501 || argA == 514) ? string.Format("IdNumber = {0}", docID) : string.Format("SupplyArtVchId = {0} AND RowNumber = {1}", docID, rowNumber);
                        fld = (argA == 501 || argA == 515) ? "Store" : "DirStore";
                        nomTable = "Stores";
                        keyFld = "Code";
                        valueFld = string.Format("StoreFrNom{0}", argB - 40);
                    } else if (IsValueInInterval(argA, 502, 508)) {
                        srcTable = "SupplyArtVchHead";
                        igrRefFld = string.Format("IdNumber = {0}", docID);
                        switch (argA) {
                            case 502: fld = "Supplier"; break;
                            case 503: fld = "Consignee"; break;
                            case 504: fld = "Dealer"; break;
                            case 505: fld = "Mediator"; break;
                            case 506: fld = "RemakeFirm"; break;
                            case 507: fld = "Lessor"; break;
                            case 508: fld = "LeaseFrom"; break;
                        }
                        nomTable = "Partners";
                        keyFld = "Partner";

                        valArgB = IsValueInInterval(argB, 5, 14) ? argB - 4 : argB - 190;

                        valueFld = string.Format("ElFrNomNumber{0}", valArgB);
                    } else if (argA == 509 || argA == 510) {
                        if (argA == 509) {
                            srcTable = "SupplyArtVchHead";
                            igrRefFld = string.Format("IdNumber = {0}", docID);
                            fld = "DirProduct";
                        } else {
                            srcTable = "SupplyArtVchRows";
                            igrRefFld = string.Format("SupplyArtVchId = {0} AND RowNumber = {1}", docID, rowNumber);
                            fld = "InventoryId";
                        }
                        nomTable = "MaterialStocks";
                        keyFld = "IdNumber";
                        switch (argB) {
                            case 4: valueFld = "ElKindMaterial"; break;
                            case 1: valueFld = "ElStatNumber"; break;
                            case 46: valueFld = "ElUserField3"; break;
                            case 2: valueFld = "ElUserField4"; break;
                            case 3: valueFld = "ElUserField5"; break;
                            case 47: valueFld = "ElUserField6"; break;
                            case 48: valueFld = "ElUserField7"; break;
                            case 49: valueFld = "ElUserField8"; break;
                            case 50: valueFld = "ElUserField9"; break;
                            case 51: valueFld = "ElUserField10"; break;
                        }
                        if (IsValueInInterval(argB, 211, 220)) valueFld = string.Format("ElUserField{0}", argB - 200);
                    } else if (argA == 511) {
                        srcTable = "SupplyArtVchHead";
                        igrRefFld = string.Format("IdNumber = {0}", docID);
                        // argB 15 reads KindPayment. Otherwise 52..56 becomes ArtVchFrNom1..5, so
                        // argB 54 reads ArtVchFrNom3.
                        fld = argB == 15 ? "KindPayment" : string.Format("ArtVchFrNom{0}", argB - 51);
                        nomTable = string.Empty;
                    } else if (argA == 512) {
                        srcTable = "SupplyArtVchRows";
                        igrRefFld = string.Format("SupplyArtVchId = {0} AND RowNumber = {1}", docID, rowNumber);
                        fld = "ServiceCode";
                        nomTable = "Services";
                        keyFld = "Code";
                        valueFld = string.Format("ElUserField{0}", argB - 23);
                    } else if (argA == 513) {
                        srcTable = "SupplyArtVchRows";
                        igrRefFld = string.Format("SupplyArtVchId = {0} AND RowNumber = {1}", docID, rowNumber);
                        // The same ArtVchFrNom1..5 mapping is used, on the voucher row.
                        fld = string.Format("ArtVchFrNom{0}", argB - 51);
                        nomTable = string.Empty;
                    }

                    // The query is assembled as in the request section. It is wrapped only for
                    // reference-table lookups.
                    sql = string.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE {2}", fld, srcTable, igrRefFld);
                    if (nomTable != string.Empty ) sql = string.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE {2} = ({3})", valueFld, nomTable, keyFld, sql);

                    fetched = ValueToDBFLT8(d.Handle, sql, d.ExprWord, false);
                #endregion

                #region Раздел: Счет-фактура на поставку.
                } else if (argA >= 601 && argA <= 615) {
                    // The rules repeat those of the supply voucher section for the supply invoice
                    // tables.
                    if (argA == 601 || argA == 614 || argA == 615) isValidArgB = !IsValueInInterval(argB, 41, 45);
                    else if (IsValueInInterval(argA, 602, 608)) isValidArgB = !IsValueInInterval(argB, 5, 14) && !IsValueInInterval(argB, 201, 210);
                    else if (argA == 609 || argA == 610) isValidArgB = !IsValueInInterval(argB, 1, 4) && !IsValueInInterval(argB, 46, 51) && !IsValueInInterval(argB, 211, 220);
                    else if (argA == 611) isValidArgB = argB != 15 && !IsValueInInterval(argB, 52, 56);
                    else if (argA == 612) isValidArgB = !IsValueInInterval(argB, 27, 29);
                    else if (argA == 613) isValidArgB = !IsValueInInterval(argB, 52, 56);
                    else isValidArgB = true;
                    // True means argB is not allowed for this argA.
                    if (isValidArgB) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));

                    docID = Convert.ToInt32(GetFormContext0("FNESUPPLYINVOICEHEADCONTEXT", d, true));
                    if (argA == 610 || argA == 612 || argA == 613 || argA == 615)
                    {
                        // As with the voucher rows, element 1 of the row context is the row
                        // number.
                        rowContext = (object[]) GetFormContext0("FNESUPPLYINVOICEROWSCONTEXT", d, true);
                        rowNumber = Convert.ToInt32(rowContext[1]);
                    }

                    if (argA == 601 || argA == 614 || argA == 615) {
                        srcTable = (argA == 601 || argA == 614) ? "SupplyInvoiceHead" : "SupplyInvoiceRows";
                        igrRefFld = (argA == 601 || argA == 614) ? string.Format("IdNumber = {0}", docID) : string.Format("SupplyInvoiceId = {0} AND RowNumber = {1}", docID, rowNumber);
                        fld = (argA == 601 || argA == 615) ? "Store" : "DirStore";
                        nomTable = "Stores";
                        keyFld = "Code";
                        valueFld = string.Format("StoreFrNom{0}", argB - 40);
                    } else if (IsValueInInterval(argA, 602, 608)) {
                        srcTable = "SupplyInvoiceHead";
                        igrRefFld = string.Format("IdNumber = {0}", docID);
                        switch (argA) {
                            case 602: fld = "Supplier"; break;
                            case 603: fld = "Consignee"; break;
                            case 604: fld = "Dealer"; break;
                            case 605: fld = "Mediator"; break;
                            case 606: fld = "RemakeFirm"; break;
                            case 607: fld = "Lessor"; break;
                            case 608: fld = "LeaseFrom"; break;
                        }
                        nomTable = "Partners";
                        keyFld = "Partner";

                        valArgB = IsValueInInterval(argB, 5, 14) ? argB - 4 : argB - 190;

                        valueFld = string.Format("ElFrNomNumber{0}", valArgB);
                    } else if (argA == 609 || argA == 610) {
                        if (argA == 609) {
                            srcTable = "SupplyInvoiceHead";
                            igrRefFld = string.Format("IdNumber = {0}", docID);
                            fld = "DirProduct";
                        } else {
                            srcTable = "SupplyInvoiceRows";
                            igrRefFld = string.Format("SupplyInvoiceId = {0} AND RowNumber = {1}", docID, rowNumber);
                            fld = "InventoryId";
                        }
                        nomTable = "MaterialStocks";
                        keyFld = "IdNumber";
                        switch (argB) {
                            case 4: valueFld = "ElKindMaterial"; break;
                            case 1: valueFld = "ElStatNumber"; break;
                            case 46: valueFld = "ElUserField3"; break;
                            case 2: valueFld = "ElUserField4"; break;
                            case 3: valueFld = "ElUserField5"; break;
                            case 47: valueFld = "ElUserField6"; break;
                            case 48: valueFld = "ElUserField7"; break;
                            case 49: valueFld = "ElUserField8"; break;
                            case 50: valueFld = "ElUserField9"; break;
                            case 51: valueFld = "ElUserField10"; break;
                        }
                        if (IsValueInInterval(argB, 211, 220)) valueFld = string.Format("ElUserField{0}", argB - 200);
                    } else if (argA == 611) {
                        srcTable = "SupplyInvoiceHead";
                        igrRefFld = string.Format("IdNumber = {0}", docID);
                        // argB 15 reads KindPayment. Otherwise 52..56 becomes InvoiceFrNom1..5 on
                        // the supply invoice head.
                        fld = argB == 15 ? "KindPayment" : string.Format("InvoiceFrNom{0}", argB - 51);
                        nomTable = string.Empty;
                    } else if (argA == 612) {
                        srcTable = "SupplyInvoiceRows";
                        igrRefFld = string.Format("SupplyInvoiceId = {0} AND RowNumber = {1}", docID, rowNumber);
                        fld = "ServiceCode";
                        nomTable = "Services";
                        keyFld = "Code";
                        valueFld = string.Format("ElUserField{0}", argB - 23);
                    } else if (argA == 613) {
                        srcTable = "SupplyInvoiceRows";
                        igrRefFld = string.Format("SupplyInvoiceId = {0} AND RowNumber = {1}", docID, rowNumber);
                        fld = string.Format("InvoiceFrNom{0}", argB - 51);
                        nomTable = string.Empty;
                    }

                    // The query is assembled from srcTable, fld and igrRefFld, then wrapped when
                    // nomTable is set.
                    sql = string.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE {2}", fld, srcTable, igrRefFld);
                    if (nomTable != string.Empty ) sql = string.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE {2} = ({3})", valueFld, nomTable, keyFld, sql);

                    fetched = ValueToDBFLT8(d.Handle, sql, d.ExprWord, false);
                #endregion

                #region Раздел: Реестры оплаты и получения.
                } else if ((argA >= 701 && argA <= 708) || (argA >= 711 && argA <= 718) || argA == 721 || (argA >= 731 && argA <= 733) || (argA >= 741 && argA <= 744) || (argA >= 751 && argA <= 755) || (argA >= 761 && argA <= 765) || argA == 768 || (argA >= 771 && argA <= 775) || argA == 778) {
                    // The codes are grouped by their units digit: 1 and 8 are free fields 61..65,
                    // 2 is stores 41..45, 3 is items, and 4 to 7 are partner ranges. As elsewhere
                    // in these sections, true means argB is not allowed.
                    if (argA == 701 || argA == 711 || argA == 721 || argA == 731 || argA == 741 || argA == 751 || argA == 761 || argA == 771) isValidArgB = !IsValueInInterval(argB, 61, 65);
                    else if (argA == 702 || argA == 712 || argA == 732 || argA == 742 || argA == 752 || argA == 762 || argA == 772) isValidArgB = !IsValueInInterval(argB, 41, 45);
                    else if (argA == 703 || argA == 713 || argA == 733 || argA == 743 || argA == 753 || argA == 763 || argA == 773) isValidArgB = !IsValueInInterval(argB, 1, 4) && !IsValueInInterval(argB, 46, 51) && !IsValueInInterval(argB, 211, 220);
                    else if (argA == 704 || argA == 714 || argA == 744 || argA == 754 || argA == 764 || argA == 774) isValidArgB = !IsValueInInterval(argB, 5, 14) && !IsValueInInterval(argB, 201, 210);
                    else if (argA == 705 || argA == 715 || argA == 755 || argA == 765 || argA == 775) isValidArgB = !IsValueInInterval(argB, 5, 14) && !IsValueInInterval(argB, 201, 210);
                    else if (argA == 706 || argA == 707 || argA == 716 || argA == 717) isValidArgB = !IsValueInInterval(argB, 5, 14) && !IsValueInInterval(argB, 201, 210);
                    else if (argA == 708 || argA == 718 || argA == 768 || argA == 778) isValidArgB = !IsValueInInterval(argB, 61, 65);
                    else isValidArgB = true;
                    if (isValidArgB) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));

                    // Codes 706..708, 716..718, 768 and 778 read a payment-receipt invoice
                    // identified by a separate context. The rest go through the table and field
                    // digits below.
                    if (argA == 706 || argA == 707 || argA == 708 || argA == 716 || argA == 717 || argA == 718 || argA == 768 || argA == 778) {
                        docID = Convert.ToInt32(GetFormContext0("PAYRECINVDETACCOUNTSIDCONTEXT", d, true));
                        if (argA == 708 || argA == 718 || argA == 768 || argA == 778) {
                            // argB 61..65 becomes ElFreeNom1..5, so argB 64 reads ElFreeNom4 of
                            // PayRecInvoices.
                            valueFld = string.Format("ElFreeNom{0}", argB - 60);
                            sql = string.Format("SELECT {0} FROM PayRecInvoices WITH (NOLOCK) WHERE IdNumber = {1}", valueFld, docID);
                        } else {
                            valArgB = IsValueInInterval(argB, 5, 14) ? argB - 4 : argB - 190;
                            valueFld = string.Format("ElFrNomNumber{0}", valArgB);
                            // 706 and 716 go through PartnerHeadOffice, and 707 and 717 through
                            // Partner. Both then read the partner's ElFrNomNumber field.
                            fld = (argA == 706 || argA == 716) ? "PartnerHeadOffice" : "Partner";
                            sql = string.Format("SELECT {0} FROM Partners WITH (NOLOCK) WHERE Partner = (SELECT {1} FROM PayRecInvoices WITH (NOLOCK) WHERE IdNumber = {2})", valueFld, fld, docID);
                        }
                    } else {
                        // The remaining codes take their document id from this context. sql is
                        // cleared so the test after the switches can tell whether a template was
                        // prepared.
                        docID = (int) GetFormContext0("FNEPAYABLERECEIVABLECONTEXT", d, true);
                        sql = string.Empty;
                        // For example, 753 gives tableDigit 5 (PayRecCreation) and fieldDigit 3
                        // (material of DirProduct). 742 gives tableDigit 4 (ProvisedInvoices) and
                        // fieldDigit 2 (store).
                        fieldDigit = argA % 10; tableDigit = (argA / 10) % 10;

                        // The tens digit names the source table. Only 3 and 4 prepare a template,
                        // and only when the units digit is 4.
                        switch (tableDigit) {
                            case 0: srcTable = "BankDocuments"; break;
                            case 1: srcTable = "CashDocuments"; break;
                            case 2: srcTable = "PayRecInvoices"; break;
                            case 3: 
                                srcTable = "CurrencyRevaluation";
                                // The template reads {0} through the invoice that
                                // CurrencyRevaluation points to by PayRecInvId, joined to
                                // Partners. It is filled with valueFld and docID after the field
                                // switch.
                                if (fieldDigit == 4) sql = @"SELECT {0}
                           FROM PayRecInvoices pri
                           WITH (NOLOCK)
                           LEFT OUTER JOIN Partners p
                           WITH (NOLOCK)
                           ON p.Partner = pri.Partner
                           WHERE pri.IdNumber = (SELECT PayRecInvId
                                                 FROM CurrencyRevaluation
                                                 WITH (NOLOCK)
                                                 WHERE IdNumber = {1})";
                                break;
                            case 4: 
                                srcTable = "ProvisedInvoices";
                                if (fieldDigit == 4) sql = @"SELECT {0}
                            FROM PayRecInvoices pri
                            WITH (NOLOCK)
                            LEFT OUTER JOIN Partners p
                            WITH (NOLOCK)
                            ON p.Partner = pri.Partner
                            WHERE pri.IdNumber = (SELECT PayRecInvId
                                                  FROM ProvisedInvoices
                                                  WITH (NOLOCK)
                                                  WHERE IdNumber = {1})";
                                break;
                            case 5: srcTable = "PayRecCreation"; break;
                            case 6: srcTable = "PayRecTransfer"; break;
                            case 7: srcTable = "PayRecClosing"; break;
                        }

                        // The units digit picks the field. 1 is the source row's own ElFreeNom
                        // field. 2, 3, 4 and 5 each name a reference table (kept in igrRefFld),
                        // its key, and the source column to join on.
                        switch (fieldDigit) {
                            case 1:
                                // Units digit 1 reads the register's own free field, and the empty
                                // keyFld selects the single-table query below.
                                igrRefFld = string.Empty;
                                fld = string.Format("ElFreeNom{0}", argB - 60);
                                keyFld = string.Empty;
                                break;
                            case 2:
                                // argB 41..45 becomes StoreFrNom1..5 of the store in the source's
                                // DirStore column.
                                igrRefFld = "Stores";
                                keyFld = "Code";
                                fld = "DirStore";
                                valueFld = string.Format("StoreFrNom{0}", argB - 40);
                                break;
                            case 3:
                                // The item comes from the source's DirProduct, and argB maps
                                // through the same fixed table and 211..220 rule as the other item
                                // lookups.
                                igrRefFld = "MaterialStocks";
                                keyFld = "IdNumber";
                                fld = "DirProduct";
                                switch (argB) {
                                    case 4: valueFld = "ElKindMaterial"; break;
                                    case 1: valueFld = "ElStatNumber"; break;
                                    case 46: valueFld = "ElUserField3"; break;
                                    case 2: valueFld = "ElUserField4"; break;
                                    case 3: valueFld = "ElUserField5"; break;
                                    case 47: valueFld = "ElUserField6"; break;
                                    case 48: valueFld = "ElUserField7"; break;
                                    case 49: valueFld = "ElUserField8"; break;
                                    case 50: valueFld = "ElUserField9"; break;
                                    case 51: valueFld = "ElUserField10"; break;
                                }
                                if (IsValueInInterval(argB, 211, 220)) valueFld = string.Format("ElUserField{0}", argB - 200);
                                break;
                            // The partner comes from PartnerHeadOffice. argB 5..14 and 201..210
                            // map to ElFrNomNumber1..20.
                            case 4:
                                igrRefFld = "Partners";
                                keyFld = "Partner";
                                fld = "PartnerHeadOffice";
                                if (IsValueInInterval(argB, 5, 14)) valueFld = string.Format("ElFrNomNumber{0}", argB - 4);
                                else if (IsValueInInterval(argB, 201, 210)) valueFld = string.Format("ElFrNomNumber{0}", argB - 190);
                                break;
                            // As case 4, but the partner comes from the Partner column.
                            case 5: 
                                igrRefFld = "Partners";
                                keyFld = "Partner";
                                fld = "Partner";
                                if (IsValueInInterval(argB, 5, 14)) valueFld = string.Format("ElFrNomNumber{0}", argB - 4);
                                else if (IsValueInInterval(argB, 201, 210)) valueFld = string.Format("ElFrNomNumber{0}", argB - 190);
                                break;
                        }

                        // A prepared template (only revaluation or provision with fieldDigit 4)
                        // takes priority. Otherwise keyFld decides between a direct read and a join.
                        if (sql != string.Empty) sql = string.Format(sql, valueFld, docID);
                        else if (keyFld == string.Empty) sql = string.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE IdNumber = {2}", fld, srcTable, docID);
                        else sql = string.Format("SELECT {0} FROM {1} main WITH (NOLOCK) LEFT OUTER JOIN {2} nom WITH (NOLOCK) ON nom.{3} = main.{4} WHERE main.IdNumber = {5}", valueFld, srcTable, igrRefFld, keyFld, fld, docID);
                    }

                    // Example: argA 702 with argB 43 builds SELECT StoreFrNom3 FROM BankDocuments
                    // main WITH (NOLOCK) LEFT OUTER JOIN Stores nom WITH (NOLOCK) ON nom.Code =
                    // main.DirStore WHERE main.IdNumber = docID. argA 711 with argB 62 reads
                    // ElFreeNom2 directly from CashDocuments.
                    fetched = ValueToDBFLT8(d.Handle, sql, d.ExprWord, false);
                #endregion

                #region Раздел: Ведомости счет-фактур.
                } else if (argA >= 901 && argA <= 917) {
                    // These are separate ifs, not else-ifs, but their argA ranges do not overlap.
                    // At most one applies, and every argA from 901 to 917 is covered, so the
                    // earlier value of the flag is always replaced.
                    if (argA == 912 || argA == 913) isValidArgB = !IsValueInInterval(argB, 41, 45);
                    if (IsValueInInterval(argA, 901, 911)) isValidArgB = !IsValueInInterval(argB, 5, 14) && !IsValueInInterval(argB, 201, 210);
                    if (argA == 914 || argA == 915) isValidArgB = !IsValueInInterval(argB, 1, 4) && !IsValueInInterval(argB, 46, 51) && !IsValueInInterval(argB, 211, 220);
                    if (argA == 916) isValidArgB = !IsValueInInterval(argB, 27, 29);
                    if (argA == 917) isValidArgB = !IsValueInInterval(argB, 21, 25);
                    // True means argB is outside the range allowed for this argA.
                    if (isValidArgB) throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argB, "ARGB", d.ExprWord.Name));

                    // The head context is unboxed as decimal. The row number is read only for the
                    // row-level cases 915, 916 and 917.
                    recordNumber = (decimal) GetFormContext0("FNEVATRECORDSHEADCONTEXT", d, true);
                    if (argA == 915 || argA == 916 || argA == 917)
                        rowNumber = (int) GetFormContext0("FNEVATRECORDSROWSCONTEXT", d, true);
                    
                    // 912 reads the head's Store and 913 its DirStore. argB 41..45 becomes
                    // StoreFrNom1..5.
                    if (argA == 912 || argA == 913) {                        
                        srcTable = "VATRecordsHead";
                        igrRefFld = string.Format("RecordNumber = {0}", recordNumber);
                        fld = (argA == 912) ? "Store" : "DirStore";
                        nomTable = "Stores";
                        keyFld = "Code";
                        valueFld = string.Format("StoreFrNom{0}", argB - 40);
                    } else if (IsValueInInterval(argA, 901, 911)) {
                        // 901..911 choose a partner role column of VATRecordsHead. The partner's
                        // ElFrNomNumber field is read through it.
                        srcTable = "VATRecordsHead";
                        igrRefFld = string.Format("RecordNumber = {0}", recordNumber);
                        switch (argA) {
                            case 901: fld = "Supplier"; break;
                            case 902: fld = "Customer"; break;
                            case 903: fld = "SuppConsignee"; break;
                            case 904: fld = "CustConsignee"; break;
                            case 905: fld = "Dealer"; break;
                            case 906: fld = "Mediator"; break;
                            case 907: fld = "RemakeFirm"; break;
                            case 908: fld = "Lessor"; break;
                            case 909: fld = "Tenant"; break;
                            case 910: fld = "LeaseFrom"; break;
                            case 911: fld = "LeaseHold"; break;
                        }
                        nomTable = "Partners";
                        keyFld = "Partner";
                        
                        valArgB = IsValueInInterval(argB, 5, 14) ? argB - 4 : argB - 190;
                        
                        valueFld = string.Format("ElFrNomNumber{0}", valArgB);
                    } else if (argA == 914 || argA == 915) {
                        // 914 takes the item from the head's DirProduct. 915 takes it from the
                        // row's Inventory.
                        if (argA == 914) {
                            srcTable = "VATRecordsHead";
                            igrRefFld = string.Format("RecordNumber = {0}", recordNumber);
                            fld = "DirProduct";
                        } else {
                            srcTable = "VATRecordsRows";
                            igrRefFld = string.Format("RecordNumber = {0} AND RowNumber = {1}", recordNumber, rowNumber);
                            fld = "Inventory";
                        }
                        nomTable = "MaterialStocks";
                        keyFld = "IdNumber";
                        switch (argB) {
                            case 4: valueFld = "ElKindMaterial"; break;
                            case 1: valueFld = "ElStatNumber"; break;
                            case 46: valueFld = "ElUserField3"; break;
                            case 2: valueFld = "ElUserField4"; break;
                            case 3: valueFld = "ElUserField5"; break;
                            case 47: valueFld = "ElUserField6"; break;
                            case 48: valueFld = "ElUserField7"; break;
                            case 49: valueFld = "ElUserField8"; break;
                            case 50: valueFld = "ElUserField9"; break;
                            case 51: valueFld = "ElUserField10"; break;
                        }
                        if (IsValueInInterval(argB, 211, 220)) valueFld = string.Format("ElUserField{0}", argB - 200);
                    } else if (argA == 916) {
                        // argB 27..29 becomes ElUserField4..6 of the row's service.
                        srcTable = "VATRecordsRows";
                        igrRefFld = string.Format("RecordNumber = {0} AND RowNumber = {1}", recordNumber, rowNumber);
                        fld = "ServiceCode";
                        nomTable = "Services";
                        keyFld = "Code";
                        valueFld = string.Format("ElUserField{0}", argB - 23);
                    } else if (argA == 917) {
                        // The row's StockNumber is matched against StateNCA.StockNumber. argB
                        // 21..25 becomes NCAFreeNom1..5.
                        srcTable = "VATRecordsRows";
                        igrRefFld = string.Format("RecordNumber = {0} AND RowNumber = {1}", recordNumber, rowNumber);
                        fld = "StockNumber";
                        nomTable = "StateNCA";
                        keyFld = "StockNumber";
                        valueFld = string.Format("NCAFreeNom{0}", argB - 20);
                    }

                    sql = string.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE {2}", fld, srcTable, igrRefFld);
                    // The wrapper is applied unconditionally here, because every branch in this
                    // section sets nomTable, keyFld and valueFld.
                    sql = string.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE {2} = ({3})", valueFld, nomTable, keyFld, sql);

                    // fetched is read from the literal-valued query without d.ParseSQL.
                    fetched = ValueToDBFLT8(d.Handle, sql, d.ExprWord, false);
                #endregion
                }
                else throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, argA, "ARGA", d.ExprWord.Name));

                #region Конец.
                // An argA outside every section has already thrown with "ARGA", so this point is
                // reached only after a successful read.
                d.Result = false;
                foreach (var arg in argC) {
                    // A null element matches only when d.ExprWord.IsNull is true, whatever fetched
                    // holds. Other elements are parsed from their string form and compared exactly
                    // with fetched. For example, argC {3, 7} with fetched 7.0 matches on the
                    // second element.
                    if ((arg == null && d.ExprWord.IsNull) || (arg != null && double.Parse(arg.ToString()) == fetched)) {
                        // The first match ends the loop. An empty argC, or no match, leaves
                        // d.Result false.
                        d.Result = true;
                        break;
                    }
                }
                #endregion
			}
			else {
                // Outside psCalculate, only the argument types are validated: argA and argB must be
                // integers, and argC must be a value list.
                CommonProcs.CompatibileTypes(d.ExprWord, TExprValueType.evtInteger, d.GetExprValueTypes(0));
                CommonProcs.CompatibileTypes(d.ExprWord, TExprValueType.evtInteger, d.GetExprValueTypes(1));
                CommonProcs.CompatibileTypes(d.ExprWord, TExprValueType.evtVarArray, d.GetExprValueTypes(2));
			}
	    }
    }
}
