/*
 * Builds the static tables and the word dictionary that formula text is resolved against, and
 * binds every recognised word to an evaluate delegate. Document field descriptions are written row
 * by row into the local array Temp, published as LookupTable and OfferRowTable, and later read
 * back by index to generate words whose text comes from the table and whose evaluation goes
 * through one shared procedure per table. Each AddExprWord call passes a word object, a group code
 * string and a numeric id. The word object carries its text, its procedure, an argument count and
 * sometimes a trailing small number. Many procedures serve a whole family of words, so within a
 * family only the word text and the id differ.
 */
using System;
using System.Globalization;
using DBNativeParser;
using System.Threading;

namespace MSSQLFunc
{
    public partial class ExprWords
    {
        /// <summary>
        /// Runs once per AppDomain, on first use of ExprWords. It fills LookupTable, OfferRowTable
        /// and FieldNames, changes the culture of the thread that triggers it, and then registers
        /// every formula word. The order matters because the loops near the end read LookupTable
        /// and OfferRowTable, so both must be filled before those loops run.
        /// </summary>
        static ExprWords()
        {
            // Stays unassigned until the culture step near the end. It is built from the current
            // thread's LCID, changed, and then handed back to that same thread, so no other object
            // here keeps a reference to it.
            CultureInfo MyCultureInfo;
            // One counter is shared by all five generated-word loops. Each loop resets it to 0 and
            // steps it with a cast, because I + 1 is an int. The id sums such as 6200 + I + 1 are
            // also computed as int after promotion, and the largest index any loop reaches is 35,
            // so the short never wraps.
            short I;
            // Each row of LookupTable has four columns: formula word, source table, column name,
            // and a flag. The loops below register rows 0..126, so RSTUCount must be at least 127.
            // Rows past 126 would never become formula words.
            string[,] Temp = new string[RSTUCount, 4];
            // Rows 0..24 are head fields of ArticleVchHead. The first registration loop reads
            // exactly these 25 rows, so a row added here moves every later block unless the loop
            // bounds and offsets change with it.
            Temp[0, 0] = "AHSMZ";
            // Column 1 names the source table. Column 2 values repeat between the two head tables
            // (SumWithoutVAT is in rows 0 and 61) and between the two row tables, so only the pair
            // of columns 1 and 2 points to one database column.
            Temp[0, 1] = "ArticleVchHead";
            // This row yields the first generated word. The first loop turns AHSMZ into id 6200 +
            // 0 + 1 = 6201 in group "617".
            Temp[0, 2] = "SumWithoutVAT";
            // Only the value "0" in column 3 is checked when registering. Any other value, here
            // "1" for head rows and "2" for row-level rows, still registers the word.
            Temp[0, 3] = "1";
            // AHSA at row 1 becomes 6202. Within this block the id is always 6201 plus the row
            // index, whether or not earlier rows were skipped.
            Temp[1, 0] = "AHSA";
            Temp[1, 1] = "ArticleVchHead";
            Temp[1, 2] = "SumExcise";
            Temp[1, 3] = "1";
            // AHSDT, row 2, becomes 6203.
            Temp[2, 0] = "AHSDT";
            Temp[2, 1] = "ArticleVchHead";
            Temp[2, 2] = "SumStateTax";
            Temp[2, 3] = "1";
            // AHSO, row 3, becomes 6204 and reads SumNetRabat. Its row-level counterparts are
            // split into three numbered columns in the row blocks.
            Temp[3, 0] = "AHSO";
            Temp[3, 1] = "ArticleVchHead";
            Temp[3, 2] = "SumNetRabat";
            Temp[3, 3] = "1";
            // AHSMO, row 4, becomes 6205.
            Temp[4, 0] = "AHSMO";
            Temp[4, 1] = "ArticleVchHead";
            Temp[4, 2] = "SumWithoutVATRb";
            Temp[4, 3] = "1";
            // AHSDO at row 5 becomes 6206. Its column, TaxBasis, has no "Sum" prefix, so column 2
            // is not a function of the word text and must be kept in step by hand.
            Temp[5, 0] = "AHSDO";
            Temp[5, 1] = "ArticleVchHead";
            Temp[5, 2] = "TaxBasis";
            Temp[5, 3] = "1";
            // AHSD, row 6, becomes 6207 and reads the VAT column.
            Temp[6, 0] = "AHSD";
            Temp[6, 1] = "ArticleVchHead";
            Temp[6, 2] = "VAT";
            Temp[6, 3] = "1";
            // AHSP, row 7, becomes 6208.
            Temp[7, 0] = "AHSP";
            Temp[7, 1] = "ArticleVchHead";
            Temp[7, 2] = "SumWithVAT";
            Temp[7, 3] = "1";
            // AHSKO, row 8, becomes 6209.
            Temp[8, 0] = "AHSKO";
            Temp[8, 1] = "ArticleVchHead";
            Temp[8, 2] = "SumGrossRabat";
            Temp[8, 3] = "1";
            // AHSKP, row 9, becomes 6210. It is the last plain sum before the C-prefixed columns
            // start.
            Temp[9, 0] = "AHSKP";
            Temp[9, 1] = "ArticleVchHead";
            Temp[9, 2] = "SumWithVATRb";
            Temp[9, 3] = "1";
            // Row 10 starts the C-prefixed copies of rows 0..9, with the C prefix in both the word
            // and column 2. AHCSMZ therefore becomes 6211, exactly ten above AHSMZ.
            Temp[10, 0] = "AHCSMZ";
            Temp[10, 1] = "ArticleVchHead";
            Temp[10, 2] = "CSumWithoutVAT";
            Temp[10, 3] = "1";
            // Column 3 is "0" here, so AHCSA gets no formula word. Its number 6212 stays unused,
            // because codes come from the row index and not from a running count.
            Temp[11, 0] = "AHCSA";
            Temp[11, 1] = "ArticleVchHead";
            Temp[11, 2] = "CSumExcise";
            // Deleting this row instead of flagging it would give AHCSO and every row after it an
            // id one lower than now, and would pull the first row of the next block into this
            // loop.
            Temp[11, 3] = "0";
            // Column 3 is "0", so AHCSDT is not registered either and code 6213 is skipped. The
            // row stays in LookupTable, so anything that reads the table by index still sees it.
            Temp[12, 0] = "AHCSDT";
            Temp[12, 1] = "ArticleVchHead";
            Temp[12, 2] = "CSumStateTax";
            Temp[12, 3] = "0";
            // AHCSO at row 13 becomes 6214. The two flagged rows above leave 6212 and 6213 without
            // words but do not renumber anything after them.
            Temp[13, 0] = "AHCSO";
            Temp[13, 1] = "ArticleVchHead";
            Temp[13, 2] = "CSumNetRabat";
            Temp[13, 3] = "1";
            // AHCSMO, row 14, becomes 6215.
            Temp[14, 0] = "AHCSMO";
            Temp[14, 1] = "ArticleVchHead";
            Temp[14, 2] = "CSumWithoutVATRb";
            Temp[14, 3] = "1";
            Temp[15, 0] = "AHCSDO";
            Temp[15, 1] = "ArticleVchHead";
            Temp[15, 2] = "CTaxBasis";
            Temp[15, 3] = "1";
            // AHCSD, row 16, becomes 6217 and reads CVAT, the C copy of row 6's column.
            Temp[16, 0] = "AHCSD";
            Temp[16, 1] = "ArticleVchHead";
            Temp[16, 2] = "CVAT";
            Temp[16, 3] = "1";
            // AHCSP, row 17, becomes 6218.
            Temp[17, 0] = "AHCSP";
            Temp[17, 1] = "ArticleVchHead";
            Temp[17, 2] = "CSumWithVAT";
            Temp[17, 3] = "1";
            Temp[18, 0] = "AHCSKO";
            Temp[18, 1] = "ArticleVchHead";
            Temp[18, 2] = "CSumGrossRabat";
            Temp[18, 3] = "1";
            // AHCSKP, row 19, becomes 6220. It closes the C copies, which occupy offsets 10..19 in
            // the same order as offsets 0..9.
            Temp[19, 0] = "AHCSKP";
            Temp[19, 1] = "ArticleVchHead";
            Temp[19, 2] = "CSumWithVATRb";
            Temp[19, 3] = "1";
            // AHVK at offset 20 becomes 6221. IHVK in the invoice head block also sits at offset
            // 20 and becomes 6321, so the two head blocks keep the same offsets for rows 0..20 and
            // their ids differ by exactly 100 there.
            Temp[20, 0] = "AHVK";
            Temp[20, 1] = "ArticleVchHead";
            Temp[20, 2] = "RateOfExchange";
            Temp[20, 3] = "1";
            // From offset 21 the head blocks diverge. AHSPC becomes 6222 here, but SumPaidInCash
            // sits at offset 25 in the invoice block and becomes 6326 there, because InvoicesHead
            // places four extra rebate rows first.
            Temp[21, 0] = "AHSPC";
            Temp[21, 1] = "ArticleVchHead";
            Temp[21, 2] = "SumPaidInCash";
            Temp[21, 3] = "1";
            // AHSFP, row 22, becomes 6223.
            Temp[22, 0] = "AHSFP";
            Temp[22, 1] = "ArticleVchHead";
            Temp[22, 2] = "SumForPaiment";
            Temp[22, 3] = "1";
            // AHCSPC, row 23, becomes 6224.
            Temp[23, 0] = "AHCSPC";
            Temp[23, 1] = "ArticleVchHead";
            Temp[23, 2] = "CSumPaidInCash";
            Temp[23, 3] = "1";
            Temp[24, 0] = "AHCSFP";
            Temp[24, 1] = "ArticleVchHead";
            Temp[24, 2] = "CSumForPaiment";
            Temp[24, 3] = "1";
            // Rows 25..60 (36 rows) are row-level fields of ArticleVchRows. The second loop maps
            // them to codes 6251..6286. For example, ARSMZ at row 25 gets 6250 + 0 + 1 = 6251.
            Temp[25, 0] = "ARSMZ";
            // Every row in this block carries flag "2", so all of ids 6251..6286 are taken and
            // this block has no gaps.
            Temp[25, 1] = "ArticleVchRows";
            Temp[25, 2] = "RowSumWithoutVAT";
            Temp[25, 3] = "2";
            // ARSA at row 26 becomes 6252. For this block the id equals 6250 plus the row index
            // minus 24.
            Temp[26, 0] = "ARSA";
            Temp[26, 1] = "ArticleVchRows";
            Temp[26, 2] = "RowSumExcise";
            Temp[26, 3] = "2";
            // ARSDT, row 27, becomes 6253.
            Temp[27, 0] = "ARSDT";
            Temp[27, 1] = "ArticleVchRows";
            Temp[27, 2] = "RowSumStateTax";
            Temp[27, 3] = "2";
            // The suffixes 1, 2 and 3 come in parallel sets (net, gross, percent and trade
            // rebates) across this block and the invoice block. They must stay at matching
            // offsets, because the row loops add the same fixed base to each block.
            Temp[28, 0] = "ARSO1";
            // ARSO1 at row 28 (offset 3) becomes 6254. IRSO1, at the same offset in the invoice
            // row block, becomes 6354.
            Temp[28, 1] = "ArticleVchRows";
            Temp[28, 2] = "RowSumNetRabat1";
            Temp[28, 3] = "2";
            Temp[29, 0] = "ARSO2";
            Temp[29, 1] = "ArticleVchRows";
            Temp[29, 2] = "RowSumNetRabat2";
            Temp[29, 3] = "2";
            Temp[30, 0] = "ARSO3";
            Temp[30, 1] = "ArticleVchRows";
            Temp[30, 2] = "RowSumNetRabat3";
            Temp[30, 3] = "2";
            // ARSMO, row 31, becomes 6257. It follows the three net rebate rows, so its offset is
            // 6 rather than 4 as in the head block.
            Temp[31, 0] = "ARSMO";
            Temp[31, 1] = "ArticleVchRows";
            Temp[31, 2] = "RowSumWithoutVATRb";
            Temp[31, 3] = "2";
            // ARSDO, row 32, becomes 6258 and reads RowTaxBasis.
            Temp[32, 0] = "ARSDO";
            Temp[32, 1] = "ArticleVchRows";
            Temp[32, 2] = "RowTaxBasis";
            Temp[32, 3] = "2";
            // ARSD, row 33 (offset 8), becomes 6259. IRSD at offset 8 of its block becomes 6359.
            Temp[33, 0] = "ARSD";
            Temp[33, 1] = "ArticleVchRows";
            Temp[33, 2] = "RowVAT";
            Temp[33, 3] = "2";
            // ARSP, row 34, becomes 6260.
            Temp[34, 0] = "ARSP";
            Temp[34, 1] = "ArticleVchRows";
            Temp[34, 2] = "RowSumWithVAT";
            Temp[34, 3] = "2";
            // ARSKO1 at row 35 (offset 10) becomes 6261. It is the first of three gross rebate
            // rows.
            Temp[35, 0] = "ARSKO1";
            Temp[35, 1] = "ArticleVchRows";
            Temp[35, 2] = "RowSumGrossRabat1";
            Temp[35, 3] = "2";
            Temp[36, 0] = "ARSKO2";
            Temp[36, 1] = "ArticleVchRows";
            Temp[36, 2] = "RowSumGrossRabat2";
            Temp[36, 3] = "2";
            Temp[37, 0] = "ARSKO3";
            Temp[37, 1] = "ArticleVchRows";
            Temp[37, 2] = "RowSumGrossRabat3";
            Temp[37, 3] = "2";
            // ARSKP, row 38, becomes 6264 and ends the plain row sums at offset 13.
            Temp[38, 0] = "ARSKP";
            Temp[38, 1] = "ArticleVchRows";
            Temp[38, 2] = "RowSumWithVATRb";
            Temp[38, 3] = "2";
            // ARCSMZ at row 39 (offset 14) starts the C copies of offsets 0..13 and becomes 6265.
            // In column 2 the C row columns use a CR prefix, not the single C prefix of the head
            // columns.
            Temp[39, 0] = "ARCSMZ";
            Temp[39, 1] = "ArticleVchRows";
            Temp[39, 2] = "CRSumWithoutVAT";
            Temp[39, 3] = "2";
            // ARCSA has flag "2", unlike AHCSA in the head block, so the C excise row sum is
            // registered here as 6266.
            Temp[40, 0] = "ARCSA";
            Temp[40, 1] = "ArticleVchRows";
            Temp[40, 2] = "CRSumExcise";
            Temp[40, 3] = "2";
            Temp[41, 0] = "ARCSDT";
            Temp[41, 1] = "ArticleVchRows";
            Temp[41, 2] = "CRSumStateTax";
            Temp[41, 3] = "2";
            // ARCSO1, row 42, becomes 6268.
            Temp[42, 0] = "ARCSO1";
            Temp[42, 1] = "ArticleVchRows";
            Temp[42, 2] = "CRSumNetRabat1";
            Temp[42, 3] = "2";
            Temp[43, 0] = "ARCSO2";
            Temp[43, 1] = "ArticleVchRows";
            Temp[43, 2] = "CRSumNetRabat2";
            Temp[43, 3] = "2";
            Temp[44, 0] = "ARCSO3";
            Temp[44, 1] = "ArticleVchRows";
            Temp[44, 2] = "CRSumNetRabat3";
            Temp[44, 3] = "2";
            Temp[45, 0] = "ARCSMO";
            Temp[45, 1] = "ArticleVchRows";
            Temp[45, 2] = "CRSumWithoutVATRb";
            Temp[45, 3] = "2";
            Temp[46, 0] = "ARCSDO";
            Temp[46, 1] = "ArticleVchRows";
            Temp[46, 2] = "CRTaxBasis";
            Temp[46, 3] = "2";
            // ARCSD, row 47, becomes 6273 and reads CRVAT.
            Temp[47, 0] = "ARCSD";
            Temp[47, 1] = "ArticleVchRows";
            Temp[47, 2] = "CRVAT";
            Temp[47, 3] = "2";
            Temp[48, 0] = "ARCSP";
            Temp[48, 1] = "ArticleVchRows";
            Temp[48, 2] = "CRSumWithVAT";
            Temp[48, 3] = "2";
            // ARCSKO1, row 49, becomes 6275.
            Temp[49, 0] = "ARCSKO1";
            Temp[49, 1] = "ArticleVchRows";
            Temp[49, 2] = "CRSumGrossRabat1";
            Temp[49, 3] = "2";
            Temp[50, 0] = "ARCSKO2";
            Temp[50, 1] = "ArticleVchRows";
            Temp[50, 2] = "CRSumGrossRabat2";
            Temp[50, 3] = "2";
            Temp[51, 0] = "ARCSKO3";
            Temp[51, 1] = "ArticleVchRows";
            Temp[51, 2] = "CRSumGrossRabat3";
            Temp[51, 3] = "2";
            Temp[52, 0] = "ARCSKP";
            Temp[52, 1] = "ArticleVchRows";
            Temp[52, 2] = "CRSumWithVATRb";
            Temp[52, 3] = "2";
            // APTO1 at row 53 becomes 6279. Its column, RowPercentRabat1, is also the column of
            // OfferRowTable row 0, whose word ORPRB1 gets 6421 through the offer row loop, so one
            // column name is reachable through two words.
            Temp[53, 0] = "APTO1";
            Temp[53, 1] = "ArticleVchRows";
            Temp[53, 2] = "RowPercentRabat1";
            Temp[53, 3] = "2";
            Temp[54, 0] = "APTO2";
            Temp[54, 1] = "ArticleVchRows";
            Temp[54, 2] = "RowPercentRabat2";
            Temp[54, 3] = "2";
            Temp[55, 0] = "APTO3";
            Temp[55, 1] = "ArticleVchRows";
            Temp[55, 2] = "RowPercentRabat3";
            Temp[55, 3] = "2";
            // ASTO1 at row 56 becomes 6282. The TradeRabat columns have no row in OfferRowTable.
            Temp[56, 0] = "ASTO1";
            Temp[56, 1] = "ArticleVchRows";
            Temp[56, 2] = "TradeRabat1";
            Temp[56, 3] = "2";
            Temp[57, 0] = "ASTO2";
            Temp[57, 1] = "ArticleVchRows";
            Temp[57, 2] = "TradeRabat2";
            Temp[57, 3] = "2";
            Temp[58, 0] = "ASTO3";
            Temp[58, 1] = "ArticleVchRows";
            Temp[58, 2] = "TradeRabat3";
            Temp[58, 3] = "2";
            // ARTC at row 59 becomes 6285.
            Temp[59, 0] = "ARTC";
            Temp[59, 1] = "ArticleVchRows";
            Temp[59, 2] = "TradePrice";
            Temp[59, 3] = "2";
            // ARTS at row 60 becomes 6286, the last id of group "618". The second loop reads it at
            // I = 35.
            Temp[60, 0] = "ARTS";
            Temp[60, 1] = "ArticleVchRows";
            Temp[60, 2] = "TradeSum";
            Temp[60, 3] = "2";
            // Rows 61..90 (30 rows) are head fields of InvoicesHead. This block has five more rows
            // than the ArticleVchHead block (the four rebate-with/without-VAT sums and IHCASHINV),
            // which is why its loop runs 30 times rather than 25.
            Temp[61, 0] = "IHSMZ";
            // IHSMZ at row 61 becomes 6300 + 0 + 1 = 6301 in group "619". Its column 2 is the same
            // as row 0's, and only column 1 tells them apart.
            Temp[61, 1] = "InvoicesHead";
            Temp[61, 2] = "SumWithoutVAT";
            Temp[61, 3] = "1";
            // IHSA, row 62, becomes 6302, and IHSDT below becomes 6303.
            Temp[62, 0] = "IHSA";
            Temp[62, 1] = "InvoicesHead";
            Temp[62, 2] = "SumExcise";
            Temp[62, 3] = "1";
            Temp[63, 0] = "IHSDT";
            Temp[63, 1] = "InvoicesHead";
            Temp[63, 2] = "SumStateTax";
            Temp[63, 3] = "1";
            Temp[64, 0] = "IHSO";
            Temp[64, 1] = "InvoicesHead";
            Temp[64, 2] = "SumNetRabat";
            Temp[64, 3] = "1";
            // IHSMO, row 65, becomes 6305.
            Temp[65, 0] = "IHSMO";
            Temp[65, 1] = "InvoicesHead";
            Temp[65, 2] = "SumWithoutVATRb";
            Temp[65, 3] = "1";
            Temp[66, 0] = "IHSDO";
            Temp[66, 1] = "InvoicesHead";
            Temp[66, 2] = "TaxBasis";
            Temp[66, 3] = "1";
            Temp[67, 0] = "IHSD";
            Temp[67, 1] = "InvoicesHead";
            Temp[67, 2] = "VAT";
            Temp[67, 3] = "1";
            Temp[68, 0] = "IHSP";
            Temp[68, 1] = "InvoicesHead";
            Temp[68, 2] = "SumWithVAT";
            Temp[68, 3] = "1";
            Temp[69, 0] = "IHSKO";
            Temp[69, 1] = "InvoicesHead";
            Temp[69, 2] = "SumGrossRabat";
            Temp[69, 3] = "1";
            Temp[70, 0] = "IHSKP";
            Temp[70, 1] = "InvoicesHead";
            Temp[70, 2] = "SumWithVATRb";
            Temp[70, 3] = "1";
            // IHCSMZ at row 71 (offset 10) becomes 6311, the same offset AHCSMZ has in the article
            // head block.
            Temp[71, 0] = "IHCSMZ";
            Temp[71, 1] = "InvoicesHead";
            Temp[71, 2] = "CSumWithoutVAT";
            Temp[71, 3] = "1";
            // Column 3 is "0", so IHCSA gets no formula word and code 6312 is left free.
            Temp[72, 0] = "IHCSA";
            Temp[72, 1] = "InvoicesHead";
            Temp[72, 2] = "CSumExcise";
            Temp[72, 3] = "0";
            // Column 3 is "0", so IHCSDT is skipped as well and code 6313 is left free.
            Temp[73, 0] = "IHCSDT";
            Temp[73, 1] = "InvoicesHead";
            Temp[73, 2] = "CSumStateTax";
            Temp[73, 3] = "0";
            // IHCSO at row 74 becomes 6314. The two flagged rows before it leave 6312 and 6313
            // without words but do not shift its id.
            Temp[74, 0] = "IHCSO";
            Temp[74, 1] = "InvoicesHead";
            Temp[74, 2] = "CSumNetRabat";
            Temp[74, 3] = "1";
            Temp[75, 0] = "IHCSMO";
            Temp[75, 1] = "InvoicesHead";
            Temp[75, 2] = "CSumWithoutVATRb";
            Temp[75, 3] = "1";
            Temp[76, 0] = "IHCSDO";
            Temp[76, 1] = "InvoicesHead";
            Temp[76, 2] = "CTaxBasis";
            Temp[76, 3] = "1";
            // IHCSD, row 77, becomes 6317.
            Temp[77, 0] = "IHCSD";
            Temp[77, 1] = "InvoicesHead";
            Temp[77, 2] = "CVAT";
            Temp[77, 3] = "1";
            Temp[78, 0] = "IHCSP";
            Temp[78, 1] = "InvoicesHead";
            Temp[78, 2] = "CSumWithVAT";
            Temp[78, 3] = "1";
            Temp[79, 0] = "IHCSKO";
            Temp[79, 1] = "InvoicesHead";
            Temp[79, 2] = "CSumGrossRabat";
            Temp[79, 3] = "1";
            Temp[80, 0] = "IHCSKP";
            Temp[80, 1] = "InvoicesHead";
            Temp[80, 2] = "CSumWithVATRb";
            Temp[80, 3] = "1";
            // IHVK, row 81 (offset 20), becomes 6321.
            Temp[81, 0] = "IHVK";
            Temp[81, 1] = "InvoicesHead";
            Temp[81, 2] = "RateOfExchange";
            Temp[81, 3] = "1";
            // IHSNO at row 82 (offset 21) becomes 6322. AddRabatWithoutVAT has no row in the
            // ArticleVchHead block, which is where the two head blocks stop lining up.
            Temp[82, 0] = "IHSNO";
            Temp[82, 1] = "InvoicesHead";
            Temp[82, 2] = "AddRabatWithoutVAT";
            Temp[82, 3] = "1";
            // IHSBO, row 83, becomes 6323.
            Temp[83, 0] = "IHSBO";
            Temp[83, 1] = "InvoicesHead";
            Temp[83, 2] = "AddRabatWithVAT";
            Temp[83, 3] = "1";
            // IHCSNO, row 84, becomes 6324, and IHCSBO below becomes 6325.
            Temp[84, 0] = "IHCSNO";
            Temp[84, 1] = "InvoicesHead";
            Temp[84, 2] = "CAddRabatWithoutVAT";
            Temp[84, 3] = "1";
            Temp[85, 0] = "IHCSBO";
            Temp[85, 1] = "InvoicesHead";
            Temp[85, 2] = "CAddRabatWithVAT";
            Temp[85, 3] = "1";
            // IHSPC at row 86 (offset 25) becomes 6326.
            Temp[86, 0] = "IHSPC";
            Temp[86, 1] = "InvoicesHead";
            Temp[86, 2] = "SumPaidInCash";
            Temp[86, 3] = "1";
            Temp[87, 0] = "IHSFP";
            Temp[87, 1] = "InvoicesHead";
            Temp[87, 2] = "SumForPaiment";
            Temp[87, 3] = "1";
            Temp[88, 0] = "IHCSPC";
            Temp[88, 1] = "InvoicesHead";
            Temp[88, 2] = "CSumPaidInCash";
            Temp[88, 3] = "1";
            // IHCSFP, row 89, becomes 6329.
            Temp[89, 0] = "IHCSFP";
            Temp[89, 1] = "InvoicesHead";
            Temp[89, 2] = "CSumForPaiment";
            Temp[89, 3] = "1";
            // Last row of the invoice head block, index 90. The third loop gives it 6300 + 29 + 1
            // = 6330.
            Temp[90, 0] = "IHCASHINV";
            Temp[90, 1] = "InvoicesHead";
            Temp[90, 2] = "CashAccVAT";
            Temp[90, 3] = "1";
            // Rows 91..126 (36 rows) are row-level fields of InvoicesRows and mirror rows 25..60
            // one-to-one. The fourth loop maps them to 6351..6386.
            Temp[91, 0] = "IRSMZ";
            // IRSMZ at row 91 becomes 6351, exactly 100 above ARSMZ's 6251. The difference of 100
            // holds for every row pair of the two row blocks, because both blocks have the same 36
            // rows in the same order and all flags are "2".
            Temp[91, 1] = "InvoicesRows";
            Temp[91, 2] = "RowSumWithoutVAT";
            Temp[91, 3] = "2";
            // IRSA, row 92, becomes 6352.
            Temp[92, 0] = "IRSA";
            Temp[92, 1] = "InvoicesRows";
            Temp[92, 2] = "RowSumExcise";
            Temp[92, 3] = "2";
            Temp[93, 0] = "IRSDT";
            Temp[93, 1] = "InvoicesRows";
            Temp[93, 2] = "RowSumStateTax";
            Temp[93, 3] = "2";
            Temp[94, 0] = "IRSO1";
            Temp[94, 1] = "InvoicesRows";
            Temp[94, 2] = "RowSumNetRabat1";
            Temp[94, 3] = "2";
            Temp[95, 0] = "IRSO2";
            Temp[95, 1] = "InvoicesRows";
            Temp[95, 2] = "RowSumNetRabat2";
            Temp[95, 3] = "2";
            Temp[96, 0] = "IRSO3";
            Temp[96, 1] = "InvoicesRows";
            Temp[96, 2] = "RowSumNetRabat3";
            Temp[96, 3] = "2";
            Temp[97, 0] = "IRSMO";
            Temp[97, 1] = "InvoicesRows";
            Temp[97, 2] = "RowSumWithoutVATRb";
            Temp[97, 3] = "2";
            Temp[98, 0] = "IRSDO";
            Temp[98, 1] = "InvoicesRows";
            Temp[98, 2] = "RowTaxBasis";
            Temp[98, 3] = "2";
            // IRSD is at row 99, and 99 - 91 = 8, so it becomes 6350 + 8 + 1 = 6359.
            Temp[99, 0] = "IRSD";
            Temp[99, 1] = "InvoicesRows";
            Temp[99, 2] = "RowVAT";
            Temp[99, 3] = "2";
            Temp[100, 0] = "IRSP";
            Temp[100, 1] = "InvoicesRows";
            Temp[100, 2] = "RowSumWithVAT";
            Temp[100, 3] = "2";
            // IRSKO1, row 101, becomes 6361.
            Temp[101, 0] = "IRSKO1";
            Temp[101, 1] = "InvoicesRows";
            Temp[101, 2] = "RowSumGrossRabat1";
            Temp[101, 3] = "2";
            Temp[102, 0] = "IRSKO2";
            Temp[102, 1] = "InvoicesRows";
            Temp[102, 2] = "RowSumGrossRabat2";
            Temp[102, 3] = "2";
            Temp[103, 0] = "IRSKO3";
            Temp[103, 1] = "InvoicesRows";
            Temp[103, 2] = "RowSumGrossRabat3";
            Temp[103, 3] = "2";
            Temp[104, 0] = "IRSKP";
            Temp[104, 1] = "InvoicesRows";
            Temp[104, 2] = "RowSumWithVATRb";
            Temp[104, 3] = "2";
            // IRCSMZ at row 105 (offset 14) becomes 6365.
            Temp[105, 0] = "IRCSMZ";
            Temp[105, 1] = "InvoicesRows";
            Temp[105, 2] = "CRSumWithoutVAT";
            Temp[105, 3] = "2";
            // IRCSA has flag "2", like ARCSA, so it becomes 6366. Only the two head blocks hold
            // "0" flags.
            Temp[106, 0] = "IRCSA";
            Temp[106, 1] = "InvoicesRows";
            Temp[106, 2] = "CRSumExcise";
            Temp[106, 3] = "2";
            Temp[107, 0] = "IRCSDT";
            Temp[107, 1] = "InvoicesRows";
            Temp[107, 2] = "CRSumStateTax";
            Temp[107, 3] = "2";
            // IRCSO1, row 108, becomes 6368.
            Temp[108, 0] = "IRCSO1";
            Temp[108, 1] = "InvoicesRows";
            Temp[108, 2] = "CRSumNetRabat1";
            Temp[108, 3] = "2";
            Temp[109, 0] = "IRCSO2";
            Temp[109, 1] = "InvoicesRows";
            Temp[109, 2] = "CRSumNetRabat2";
            Temp[109, 3] = "2";
            Temp[110, 0] = "IRCSO3";
            Temp[110, 1] = "InvoicesRows";
            Temp[110, 2] = "CRSumNetRabat3";
            Temp[110, 3] = "2";
            Temp[111, 0] = "IRCSMO";
            Temp[111, 1] = "InvoicesRows";
            Temp[111, 2] = "CRSumWithoutVATRb";
            Temp[111, 3] = "2";
            Temp[112, 0] = "IRCSDO";
            Temp[112, 1] = "InvoicesRows";
            Temp[112, 2] = "CRTaxBasis";
            Temp[112, 3] = "2";
            Temp[113, 0] = "IRCSD";
            Temp[113, 1] = "InvoicesRows";
            Temp[113, 2] = "CRVAT";
            Temp[113, 3] = "2";
            Temp[114, 0] = "IRCSP";
            Temp[114, 1] = "InvoicesRows";
            Temp[114, 2] = "CRSumWithVAT";
            Temp[114, 3] = "2";
            Temp[115, 0] = "IRCSKO1";
            Temp[115, 1] = "InvoicesRows";
            Temp[115, 2] = "CRSumGrossRabat1";
            Temp[115, 3] = "2";
            Temp[116, 0] = "IRCSKO2";
            Temp[116, 1] = "InvoicesRows";
            Temp[116, 2] = "CRSumGrossRabat2";
            Temp[116, 3] = "2";
            Temp[117, 0] = "IRCSKO3";
            Temp[117, 1] = "InvoicesRows";
            Temp[117, 2] = "CRSumGrossRabat3";
            Temp[117, 3] = "2";
            Temp[118, 0] = "IRCSKP";
            Temp[118, 1] = "InvoicesRows";
            Temp[118, 2] = "CRSumWithVATRb";
            Temp[118, 3] = "2";
            // IPTO1 at row 119 (offset 28) becomes 6379.
            Temp[119, 0] = "IPTO1";
            Temp[119, 1] = "InvoicesRows";
            Temp[119, 2] = "RowPercentRabat1";
            Temp[119, 3] = "2";
            Temp[120, 0] = "IPTO2";
            Temp[120, 1] = "InvoicesRows";
            Temp[120, 2] = "RowPercentRabat2";
            Temp[120, 3] = "2";
            Temp[121, 0] = "IPTO3";
            Temp[121, 1] = "InvoicesRows";
            Temp[121, 2] = "RowPercentRabat3";
            Temp[121, 3] = "2";
            // ISTO1, row 122, becomes 6382.
            Temp[122, 0] = "ISTO1";
            Temp[122, 1] = "InvoicesRows";
            Temp[122, 2] = "TradeRabat1";
            Temp[122, 3] = "2";
            Temp[123, 0] = "ISTO2";
            Temp[123, 1] = "InvoicesRows";
            Temp[123, 2] = "TradeRabat2";
            Temp[123, 3] = "2";
            Temp[124, 0] = "ISTO3";
            Temp[124, 1] = "InvoicesRows";
            Temp[124, 2] = "TradeRabat3";
            Temp[124, 3] = "2";
            // IRTC at row 125 becomes 6385.
            Temp[125, 0] = "IRTC";
            Temp[125, 1] = "InvoicesRows";
            Temp[125, 2] = "TradePrice";
            Temp[125, 3] = "2";
            // Row 126 is the last row any loop reads. IRTS gets 6350 + 35 + 1 = 6386.
            Temp[126, 0] = "IRTS";
            // These are the last of the 127 rows. If RSTUCount were below 127, the first write
            // past the array's end would throw IndexOutOfRangeException before LookupTable is
            // assigned.
            Temp[126, 1] = "InvoicesRows";
            Temp[126, 2] = "TradeSum";
            Temp[126, 3] = "2";
            // LookupTable keeps this array. Temp is then pointed at a new, smaller array, so the
            // next block does not overwrite these rows.
            LookupTable = Temp;
            // OfferRowTable has two columns: formula word and column name. All ORCount rows are
            // registered later with no filter, so ORCount must equal the 13 rows filled here. A
            // larger count would register words from unfilled (null) entries.
            Temp = new string[ORCount, 2];
            // These rows become codes 6421..6433 in order. ORPRB1 at index 0 gets 6420 + 0 + 1 =
            // 6421, and OCSRB3 at index 12 gets 6433.
            Temp[0, 0] = "ORPRB1";
            // Column 1 holds only the column name. This table has no source-table column and no
            // flag, so the loop that reads it registers every row.
            Temp[0, 1] = "RowPercentRabat1";
            Temp[1, 0] = "ORPRB2";
            Temp[1, 1] = "RowPercentRabat2";
            Temp[2, 0] = "ORPRB3";
            Temp[2, 1] = "RowPercentRabat3";
            // ORSRB1 at index 3 becomes 6420 + 3 + 1 = 6424.
            Temp[3, 0] = "ORSRB1";
            Temp[3, 1] = "RowPriceNetRabat1";
            Temp[4, 0] = "ORSRB2";
            Temp[4, 1] = "RowPriceNetRabat2";
            Temp[5, 0] = "ORSRB3";
            Temp[5, 1] = "RowPriceNetRabat3";
            // ORPMZ at index 6 becomes 6420 + 6 + 1 = 6427.
            Temp[6, 0] = "ORPMZ";
            Temp[6, 1] = "RowPriceWithoutVAT";
            // ORPRC at index 7 becomes 6428.
            Temp[7, 0] = "ORPRC";
            Temp[7, 1] = "RowPriceWithoutVATRb";
            // OCPMZ at index 8 starts the C-prefixed columns, which carry a CR prefix in column 1,
            // and becomes 6429.
            Temp[8, 0] = "OCPMZ";
            Temp[8, 1] = "CRPriceWithoutVAT";
            Temp[9, 0] = "OCPRC";
            Temp[9, 1] = "CRPriceWithoutVATRb";
            // OCSRB1, index 10, becomes 6431.
            Temp[10, 0] = "OCSRB1";
            Temp[10, 1] = "CRPriceNetRabat1";
            Temp[11, 0] = "OCSRB2";
            Temp[11, 1] = "CRPriceNetRabat2";
            // Index 12 is the highest index written. If ORCount were below 13, one of these writes
            // would throw IndexOutOfRangeException inside the static constructor.
            Temp[12, 0] = "OCSRB3";
            Temp[12, 1] = "CRPriceNetRabat3";
            // Temp is not reassigned after this point, so LookupTable and OfferRowTable refer to
            // two separate arrays and later writes to one never show in the other.
            OfferRowTable = Temp;

            // Fifteen field names, held as a plain array in FieldNames. Their positions are fixed
            // by this order, so inserting a name shifts every later index.
            FieldNames = new string[]
            {
                "AnElValue1",
                "AnElValue2",
                "AnElValue3",
                "AnElValue4",
                "AnElValue5",
                "AnElValue6",
                "AnElValue7",
                "NumberDoc",
                "DateDoc",
                "AccDate",
                "FreeDate",
                "Digit1",
                "Digit2",
                "Digit3",
                "TextSign"
            };
            // A CultureInfo built from an LCID is a writable copy, so its number and date formats
            // can be changed without touching the shared read-only culture object. Other cultural
            // settings of the current thread are kept.
            MyCultureInfo = new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID);
            // A dot decimal separator is set for this thread so that numbers formatted or parsed
            // with the current culture use "." whatever the user's regional settings. For example,
            // 1234.5 formats as "1234.5" and not "1234,5".
            MyCultureInfo.NumberFormat.NumberDecimalSeparator = ".";
            // The short date pattern is fixed to day.month.year. For example, 5 March 2024 is
            // shown as "05.03.2024", in line with the date functions registered below that use the
            // current culture.
            MyCultureInfo.DateTimeFormat.ShortDatePattern = "dd.MM.yyyy";
            // This changes only the thread that first touched ExprWords. A static constructor runs
            // once, so other threads and later threads keep their own culture.
            Thread.CurrentThread.CurrentCulture = MyCultureInfo;
            // The dictionary must exist before the first AddExprWord call, because every
            // registration below adds to it.
            ExprWordList = new System.Collections.Generic.Dictionary<string, DBNativeParser.TExprWord>();
            // VarArrayOf and EvaluateExpr are the only words registered with the extra false
            // argument. All other words use the three-argument form.
            AddExprWord(new DBNativeParser.TVarArrayFunction("VarArrayOf", new DBNativeParser.TEvaluateProc(BasicExprWords._VarArrayOf), -1), "1", 1, false);
            // From the first registration on, an exception from AddExprWord or from a word
            // constructor leaves the static constructor. The runtime then raises
            // TypeInitializationException, and every later use of ExprWords in this AppDomain
            // fails the same way, because a static constructor is not run again. EvaluateExpr
            // shares group "1" and id 1 with VarArrayOf, so only the word text tells these two
            // apart.
            AddExprWord(new DBNativeParser.TVarArrayFunction("EvaluateExpr", new DBNativeParser.TEvaluateProc(BasicExprWords._EvaluateExpr), -1), "1", 1, false);
            // Brackets, comma and the reserved hex and string prefix characters are registered as
            // words too, with ids 2..8 in group "1", so the tokenizer finds them in the same
            // dictionary as functions.
            AddExprWord(new DBNativeParser.TLeftRoundBracket("("), "1", 2);
            // The closing round bracket takes id 3, right after the opening bracket's 2.
            AddExprWord(new DBNativeParser.TRightRoundBracket(")"), "1", 3);
            // Square brackets take ids 4 and 5, in the same open-then-close order as the round
            // ones.
            AddExprWord(new DBNativeParser.TLeftSquareBracket("["), "1", 4);
            AddExprWord(new DBNativeParser.TRightSquareBracket("]"), "1", 5);
            // The word text is built from ParseConstants.CommaChar with ToString, so a change to
            // that constant changes which character this entry matches.
            AddExprWord(new DBNativeParser.TComma(ParseConstants.CommaChar.ToString()), "1", 6);
            // The hex prefix character from ParseConstants is reserved so it cannot be used as a
            // user word. It is given no evaluate procedure.
            AddExprWord(new DBNativeParser.TReserved(ParseConstants.HexChar.ToString()), "1", 7);
            // The string prefix character is reserved the same way as the hex prefix, with id 8
            // and no evaluate procedure.
            AddExprWord(new DBNativeParser.TReserved(ParseConstants.StrChar.ToString()), "1", 8);
            // "@+" and "@-" are the one-argument forms of plus and minus. They share ids 9 and 10
            // in group "1" with the two-argument "+" and "-" below, so the id alone does not tell
            // the two forms apart. The word text does.
            AddExprWord(new DBNativeParser.TVariantFunction("@+", new DBNativeParser.TEvaluateProc(BasicExprWords._Positive), 1, (ushort)1), "1", 9);
            // "@-" has argument count 1 and calls _Negative, while "@+" above calls _Positive with
            // the same count.
            AddExprWord(new DBNativeParser.TVariantFunction("@-", new DBNativeParser.TEvaluateProc(BasicExprWords._Negative), 1, (ushort)1), "1", 10);
            // The two-argument "+" and "-" carry the same trailing value (4) as "or" and "xor".
            AddExprWord(new DBNativeParser.TVariantFunction("+", new DBNativeParser.TEvaluateProc(BasicExprWords._Addition), 2, (ushort)4), "1", 9);
            // The two-argument "-" calls _Subtraction and reuses id 10 from "@-".
            AddExprWord(new DBNativeParser.TVariantFunction("-", new DBNativeParser.TEvaluateProc(BasicExprWords._Subtraction), 2, (ushort)4), "1", 10);
            // "*" and "/" carry the same trailing value (3) as "div", "mod" and "and". "/" uses
            // real division, while "div" below is the integer form.
            AddExprWord(new DBNativeParser.TExtendedFunction("*", new DBNativeParser.TEvaluateProc(BasicExprWords._Multiplication), 2, (ushort)3), "1", 11);
            // "/" returns an extended value through _RealDivision. "div" below is a
            // TIntegerFunction, so the two divisions differ in result type as well as in
            // procedure.
            AddExprWord(new DBNativeParser.TExtendedFunction("/", new DBNativeParser.TEvaluateProc(BasicExprWords._RealDivision), 2, (ushort)3), "1", 12);


            // "div" and "mod" take ids 13 and 14, and both are integer functions with two
            // arguments.
            AddExprWord(new DBNativeParser.TIntegerFunction("div", new DBNativeParser.TEvaluateProc(BasicExprWords._IntegerDivision), 2, (ushort)3), "1", 13);

            // "mod" calls _Remainder and keeps the integer result type of "div".
            AddExprWord(new DBNativeParser.TIntegerFunction("mod", new DBNativeParser.TEvaluateProc(BasicExprWords._Remainder), 2, (ushort)3), "1", 14);

            // "not" is the only one-argument logical word. Its trailing value (2) differs from
            // every binary operator here.
            AddExprWord(new DBNativeParser.TVariantFunction("not", new DBNativeParser.TEvaluateProc(BasicExprWords._Not), 1, (ushort)2), "1", 15);

            // "and" is a TVariantFunction, not a TBooleanFunction like the comparison words, so
            // registration does not fix its result type to boolean.
            AddExprWord(new DBNativeParser.TVariantFunction("and", new DBNativeParser.TEvaluateProc(BasicExprWords._And), 2, (ushort)3), "1", 16);

            // "or" and "xor" take ids 17 and 18 and call separate procedures, _Or and _Xor.
            AddExprWord(new DBNativeParser.TVariantFunction("or", new DBNativeParser.TEvaluateProc(BasicExprWords._Or), 2, (ushort)4), "1", 17);

            // "xor" completes the logical words. Ids 15..18 hold not, and, or and xor in that
            // order.
            AddExprWord(new DBNativeParser.TVariantFunction("xor", new DBNativeParser.TEvaluateProc(BasicExprWords._Xor), 2, (ushort)4), "1", 18);

            // All six comparison operators share the trailing value 5 and return a boolean. IN and
            // OUT further down use the same value 5.
            AddExprWord(new DBNativeParser.TBooleanFunction("=", new DBNativeParser.TEvaluateProc(BasicExprWords._Equality), 2, (ushort)5), "1", 19);

            // "<>" calls _Inequality with id 20.
            AddExprWord(new DBNativeParser.TBooleanFunction("<>", new DBNativeParser.TEvaluateProc(BasicExprWords._Inequality), 2, (ushort)5), "1", 20);

            // "<" and ">" take ids 21 and 22.
            AddExprWord(new DBNativeParser.TBooleanFunction("<", new DBNativeParser.TEvaluateProc(BasicExprWords._Less), 2, (ushort)5), "1", 21);

            AddExprWord(new DBNativeParser.TBooleanFunction(">", new DBNativeParser.TEvaluateProc(BasicExprWords._Greater), 2, (ushort)5), "1", 22);

            // "<=" and ">=" take ids 23 and 24, closing the comparison set that starts with "=" at
            // 19.
            AddExprWord(new DBNativeParser.TBooleanFunction("<=", new DBNativeParser.TEvaluateProc(BasicExprWords._LessOrEqual), 2, (ushort)5), "1", 23);

            AddExprWord(new DBNativeParser.TBooleanFunction(">=", new DBNativeParser.TEvaluateProc(BasicExprWords._GreaterOrEqual), 2, (ushort)5), "1", 24);

            // The boolean constants pass their value through the named argument value. False takes
            // id 25 and True takes 26.
            AddExprWord(new DBNativeParser.TBooleanConstant("False", value: false), "1", 25);

            // Once the two constants below are added, ids 2..28 of group "1" are all taken, with 9
            // and 10 each used twice.
            AddExprWord(new DBNativeParser.TBooleanConstant("True", value: true), "1", 26);

            // The null word takes its text from ParseConstants.NullStr, so its spelling follows
            // that constant and not a literal here.
            AddExprWord(new DBNativeParser.TVariantConstant(ParseConstants.NullStr, null), "1", 27);

            // ALL is a string constant that evaluates to its own name.
            AddExprWord(new DBNativeParser.TStringConstant("ALL", "ALL"), "1", 28);







            // CURDATE takes no arguments and returns a string. _CURDATE formats it with
            // ParseConstants.CommonDateFormat, not with the short date pattern set above.
            AddExprWord(new DBNativeParser.TStringFunction("CURDATE", new DBNativeParser.TEvaluateProc(_CURDATE), 0), "2", 101);


            // CURMONTH is registered without an argument count, unlike CURDATE and CURYEAR, which
            // pass 0 explicitly. It takes id 31 in group "2".
            AddExprWord(new DBNativeParser.TIntegerFunction("CURMONTH", new DBNativeParser.TEvaluateProc(_CURMONTH)), "2", 31);

            // FIRSTDATE and LASTDATE accept -1 as their argument count, the same value used by the
            // other list-taking words such as Max and Min.
            AddExprWord(new DBNativeParser.TStringFunction("FIRSTDATE", new DBNativeParser.TEvaluateProc(_FIRSTDATE), -1), "2", 32);

            // LASTDATE takes id 33, one after FIRSTDATE, and has the same string type and -1
            // count.
            AddExprWord(new DBNativeParser.TStringFunction("LASTDATE", new DBNativeParser.TEvaluateProc(_LASTDATE), -1), "2", 33);

            // CURYEAR takes id 34. The date words of group "2" therefore use 31..34, while CURDATE
            // alone uses 101.
            AddExprWord(new DBNativeParser.TIntegerFunction("CURYEAR", new DBNativeParser.TEvaluateProc(_CURYEAR), 0), "2", 34);



            // The empty-value word takes its text from ParseConstants.VEmptyStr, like the null
            // word takes it from NullStr.
            AddExprWord(new DBNativeParser.TVariantConstant(ParseConstants.VEmptyStr, null), "1", 35);

            // Abs also takes group "2" and id 101, the same pair as CURDATE, so for these two the
            // word text is the only difference. The numeric and string functions from here run
            // 101..115 in registration order.
            AddExprWord(new DBNativeParser.TExtendedFunction("Abs", new DBNativeParser.TEvaluateProc(BasicExprWords._Abs), 1), "2", 101);

            // Ceil and Floor are integer functions of one argument, with ids 102 and 103.
            AddExprWord(new DBNativeParser.TIntegerFunction("Ceil", new DBNativeParser.TEvaluateProc(BasicExprWords._Ceil), 1), "2", 102);

            AddExprWord(new DBNativeParser.TIntegerFunction("Floor", new DBNativeParser.TEvaluateProc(BasicExprWords._Floor), 1), "2", 103);

            // Frac is registered as an extended function, unlike the integer-typed Ceil, Floor and
            // Int around it.
            AddExprWord(new DBNativeParser.TExtendedFunction("Frac", new DBNativeParser.TEvaluateProc(BasicExprWords._Frac), 1), "2", 104);

            // IfThen is the only word given an argument-evaluation callback (_ParamIfThen) as well
            // as its evaluate procedure.
            AddExprWord(new DBNativeParser.TVariantFunction("IfThen", new DBNativeParser.TEvaluateProc(BasicExprWords._IfThen), -1, new DBNativeParser.TEvaluateArgumentFunc(BasicExprWords._ParamIfThen)), "2", 105);

            // InRange takes exactly three arguments and returns a boolean, id 106.
            AddExprWord(new DBNativeParser.TBooleanFunction("InRange", new DBNativeParser.TEvaluateProc(BasicExprWords._InRange), 3), "2", 106);

            // Int, id 107, is an integer function of one argument.
            AddExprWord(new DBNativeParser.TIntegerFunction("Int", new DBNativeParser.TEvaluateProc(BasicExprWords._Int), 1), "2", 107);

            // Max, Mean and Min all pass -1 as their count, but each calls its own procedure.
            // Their ids are 108..110.
            AddExprWord(new DBNativeParser.TExtendedFunction("Max", new DBNativeParser.TEvaluateProc(BasicExprWords._Max), -1), "2", 108);

            // Mean, id 109, returns an extended value like Max and Min.
            AddExprWord(new DBNativeParser.TExtendedFunction("Mean", new DBNativeParser.TEvaluateProc(BasicExprWords._Mean), -1), "2", 109);

            AddExprWord(new DBNativeParser.TExtendedFunction("Min", new DBNativeParser.TEvaluateProc(BasicExprWords._Min), -1), "2", 110);

            // Power takes exactly two arguments, id 111.
            AddExprWord(new DBNativeParser.TExtendedFunction("Power", new DBNativeParser.TEvaluateProc(BasicExprWords._Power), 2), "2", 111);

            // Round is registered as an integer function with one argument, so it takes no
            // digit-count argument.
            AddExprWord(new DBNativeParser.TIntegerFunction("Round", new DBNativeParser.TEvaluateProc(BasicExprWords._Round), 1), "2", 112);

            // Copy returns a string from three arguments, id 113.
            AddExprWord(new DBNativeParser.TStringFunction("Copy", new DBNativeParser.TEvaluateProc(BasicExprWords._Copy), 3), "2", 113);

            // Length is an integer function of one argument, id 114.
            AddExprWord(new DBNativeParser.TIntegerFunction("Length", new DBNativeParser.TEvaluateProc(BasicExprWords._Length), 1), "2", 114);

            // DaysBetween takes two arguments and returns an integer. Its id, 115, ends the
            // 101..115 run.
            AddExprWord(new DBNativeParser.TIntegerFunction("DaysBetween", new DBNativeParser.TEvaluateProc(BasicExprWords._DaysBetween), 2), "2", 115);


            // SameValue jumps to id 200 and uses the same -1 count as Max and Min, but it is
            // registered as a boolean function.
            AddExprWord(new DBNativeParser.TBooleanFunction("SameValue", new DBNativeParser.TEvaluateProc(BasicExprWords._SameValue), -1), "2", 200);






            // FNE, VD and CMS take a fixed three, two and three arguments. Their group codes
            // ("505", "506") are separate from the store document groups "501".."504".
            AddExprWord(new DBNativeParser.TBooleanFunction("FNE", new DBNativeParser.TEvaluateProc(EvaluateFneExpression), 3), "505", 5201);

            // FNE, CMS and VD hold ids 5201, 5202 and 5203. CMS sits in group "506", while the
            // other two are in "505".
            AddExprWord(new DBNativeParser.TBooleanFunction("VD", new DBNativeParser.TEvaluateProc(DocumentDescriptionMatches), 2), "505", 5203);

            // The VAT record words VH* (group "111") and VR* (group "112") each route every member
            // to a single evaluate procedure, _VATRecordsHead or _VATRecordsRows. That procedure
            // must tell the words apart from the word or its id, so ids 1100..1111 and 1120..1124
            // must stay unique within their groups.
            AddExprWord(new DBNativeParser.TExtendedFunction("VHSDO", new DBNativeParser.TEvaluateProc(_VATRecordsHead)), "111", 1100);

            // VHSD takes 1101, right after VHSDO's 1100. The VH ids follow registration order
            // without gaps up to 1111.
            AddExprWord(new DBNativeParser.TExtendedFunction("VHSD", new DBNativeParser.TEvaluateProc(_VATRecordsHead)), "111", 1101);

            // VHSKP, id 1102, is the last of the three sum words in the VH set.
            AddExprWord(new DBNativeParser.TExtendedFunction("VHSKP", new DBNativeParser.TEvaluateProc(_VATRecordsHead)), "111", 1102);

            // VHDigitSign and VHDateSign take one argument, while the other VH words take none.
            // All of them still share _VATRecordsHead.
            AddExprWord(new DBNativeParser.TExtendedFunction("VHDigitSign", new DBNativeParser.TEvaluateProc(_VATRecordsHead), 1), "111", 1103);

            AddExprWord(new DBNativeParser.TStringFunction("VHDateSign", new DBNativeParser.TEvaluateProc(_VATRecordsHead), 1), "111", 1104);

            // VHPIV, VHPSIV and VHPSD (1105..1107) are the boolean members of the VH set.
            AddExprWord(new DBNativeParser.TBooleanFunction("VHPIV", new DBNativeParser.TEvaluateProc(_VATRecordsHead)), "111", 1105);

            AddExprWord(new DBNativeParser.TBooleanFunction("VHPSIV", new DBNativeParser.TEvaluateProc(_VATRecordsHead)), "111", 1106);

            AddExprWord(new DBNativeParser.TBooleanFunction("VHPSD", new DBNativeParser.TEvaluateProc(_VATRecordsHead)), "111", 1107);

            // VHNumber is an extended function, while VHDescr further down is an integer function,
            // though both call _VATRecordsHead.
            AddExprWord(new DBNativeParser.TExtendedFunction("VHNumber", new DBNativeParser.TEvaluateProc(_VATRecordsHead)), "111", 1108);

            // VHDate and VHDealDate (1109 and 1110) return strings.
            AddExprWord(new DBNativeParser.TStringFunction("VHDate", new DBNativeParser.TEvaluateProc(_VATRecordsHead)), "111", 1109);

            AddExprWord(new DBNativeParser.TStringFunction("VHDealDate", new DBNativeParser.TEvaluateProc(_VATRecordsHead)), "111", 1110);

            // VHDescr, id 1111, is the last VH word.
            AddExprWord(new DBNativeParser.TIntegerFunction("VHDescr", new DBNativeParser.TEvaluateProc(_VATRecordsHead)), "111", 1111);

            // The VR set starts a new group and a new id base, 1120. Its first three words repeat
            // VHSDO, VHSD and VHSKP with R in place of H.
            AddExprWord(new DBNativeParser.TExtendedFunction("VRSDO", new DBNativeParser.TEvaluateProc(_VATRecordsRows)), "112", 1120);

            AddExprWord(new DBNativeParser.TExtendedFunction("VRSD", new DBNativeParser.TEvaluateProc(_VATRecordsRows)), "112", 1121);

            AddExprWord(new DBNativeParser.TExtendedFunction("VRSKP", new DBNativeParser.TEvaluateProc(_VATRecordsRows)), "112", 1122);

            // VRUTC, id 1123, has no VH counterpart.
            AddExprWord(new DBNativeParser.TExtendedFunction("VRUTC", new DBNativeParser.TEvaluateProc(_VATRecordsRows)), "112", 1123);

            // VRDigitSign takes one argument, like VHDigitSign, and ends the VR ids at 1124.
            AddExprWord(new DBNativeParser.TExtendedFunction("VRDigitSign", new DBNativeParser.TEvaluateProc(_VATRecordsRows), 1), "112", 1124);


            // QntSDR and SQntSDR are read through named procedures. The price and sum words next
            // to them use their own procedures.
            AddExprWord(new DBNativeParser.TExtendedFunction("QntSDR", new DBNativeParser.TEvaluateProc(StoreRowBaseQuantity)), "501", 5001);

            // SQntSDR takes id 5002 and its own procedure, StoreRowSecondBaseQuantity.
            AddExprWord(new DBNativeParser.TExtendedFunction("SQntSDR", new DBNativeParser.TEvaluateProc(StoreRowSecondBaseQuantity)), "501", 5002);

            // PriceSDR and CPriceSDR (5003 and 5004) form a plain and C-prefixed pair, as do
            // SumSDR and CSumSDR after them.
            AddExprWord(new DBNativeParser.TExtendedFunction("PriceSDR", new DBNativeParser.TEvaluateProc(_PriceSDR)), "501", 5003);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPriceSDR", new DBNativeParser.TEvaluateProc(_CPriceSDR)), "501", 5004);

            AddExprWord(new DBNativeParser.TExtendedFunction("SumSDR", new DBNativeParser.TEvaluateProc(_SumSDR)), "501", 5005);

            // CSumSDR, id 5006, closes group "501".
            AddExprWord(new DBNativeParser.TExtendedFunction("CSumSDR", new DBNativeParser.TEvaluateProc(_CSumSDR)), "501", 5006);

            // Group "502" starts at 5051 with VKSDH, which calls StoreHeadExchangeRate.
            AddExprWord(new DBNativeParser.TExtendedFunction("VKSDH", new DBNativeParser.TEvaluateProc(StoreHeadExchangeRate)), "502", 5051);

            AddExprWord(new DBNativeParser.TExtendedFunction("SumSDH", new DBNativeParser.TEvaluateProc(_SumSDH)), "502", 5052);

            // CSumSDH, 5053, is the C partner of SumSDH, 5052.
            AddExprWord(new DBNativeParser.TExtendedFunction("CSumSDH", new DBNativeParser.TEvaluateProc(_CSumSDH)), "502", 5053);

            // UserFD1..UserFN3 share _UserFD, and their R variants share _UserFD_SDR. Each
            // procedure can only tell its words apart by name or by ids 5054..5065.
            AddExprWord(new DBNativeParser.TExtendedFunction("UserFD1", new DBNativeParser.TEvaluateProc(_UserFD)), "502", 5054);

            AddExprWord(new DBNativeParser.TExtendedFunction("UserFD2", new DBNativeParser.TEvaluateProc(_UserFD)), "502", 5055);

            AddExprWord(new DBNativeParser.TExtendedFunction("UserFD3", new DBNativeParser.TEvaluateProc(_UserFD)), "502", 5056);

            // UserFN1..UserFN3 keep calling _UserFD even though the word changes from FD to FN.
            // Their ids continue at 5057..5059.
            AddExprWord(new DBNativeParser.TExtendedFunction("UserFN1", new DBNativeParser.TEvaluateProc(_UserFD)), "502", 5057);

            AddExprWord(new DBNativeParser.TExtendedFunction("UserFN2", new DBNativeParser.TEvaluateProc(_UserFD)), "502", 5058);

            AddExprWord(new DBNativeParser.TExtendedFunction("UserFN3", new DBNativeParser.TEvaluateProc(_UserFD)), "502", 5059);

            // The R forms switch to _UserFD_SDR from id 5060, six ids after UserFD1's 5054.
            AddExprWord(new DBNativeParser.TExtendedFunction("UserFD1R", new DBNativeParser.TEvaluateProc(_UserFD_SDR)), "502", 5060);

            AddExprWord(new DBNativeParser.TExtendedFunction("UserFD2R", new DBNativeParser.TEvaluateProc(_UserFD_SDR)), "502", 5061);

            AddExprWord(new DBNativeParser.TExtendedFunction("UserFD3R", new DBNativeParser.TEvaluateProc(_UserFD_SDR)), "502", 5062);

            // The R forms of the FN words are spelled UserFRN1R..UserFRN3R, with ids 5063..5065.
            AddExprWord(new DBNativeParser.TExtendedFunction("UserFRN1R", new DBNativeParser.TEvaluateProc(_UserFD_SDR)), "502", 5063);

            AddExprWord(new DBNativeParser.TExtendedFunction("UserFRN2R", new DBNativeParser.TEvaluateProc(_UserFD_SDR)), "502", 5064);

            AddExprWord(new DBNativeParser.TExtendedFunction("UserFRN3R", new DBNativeParser.TEvaluateProc(_UserFD_SDR)), "502", 5065);

            // In group "503" each word calls its own procedure, and the ids 5101..5114 follow
            // registration order.
            AddExprWord(new DBNativeParser.TExtendedFunction("Price1Inv", new DBNativeParser.TEvaluateProc(_Price1Inv)), "503", 5101);

            AddExprWord(new DBNativeParser.TExtendedFunction("Price2Inv", new DBNativeParser.TEvaluateProc(_Price2Inv)), "503", 5102);

            AddExprWord(new DBNativeParser.TExtendedFunction("Price3Inv", new DBNativeParser.TEvaluateProc(_Price3Inv)), "503", 5103);

            AddExprWord(new DBNativeParser.TExtendedFunction("RabatInv", new DBNativeParser.TEvaluateProc(_RabatInv)), "503", 5104);

            // OvRtInv and MOvRtInv take 5105 and 5106.
            AddExprWord(new DBNativeParser.TExtendedFunction("OvRtInv", new DBNativeParser.TEvaluateProc(_OvRtInv)), "503", 5105);

            AddExprWord(new DBNativeParser.TExtendedFunction("MOvRtInv", new DBNativeParser.TEvaluateProc(_MOvRtInv)), "503", 5106);

            AddExprWord(new DBNativeParser.TExtendedFunction("VATInv", new DBNativeParser.TEvaluateProc(_VATInv)), "503", 5107);

            AddExprWord(new DBNativeParser.TExtendedFunction("PExcInv", new DBNativeParser.TEvaluateProc(_PExcInv)), "503", 5108);

            AddExprWord(new DBNativeParser.TExtendedFunction("SExcInv", new DBNativeParser.TEvaluateProc(_SExcInv)), "503", 5109);

            AddExprWord(new DBNativeParser.TExtendedFunction("DutyInv", new DBNativeParser.TEvaluateProc(_DutyInv)), "503", 5110);

            AddExprWord(new DBNativeParser.TExtendedFunction("GrWInv", new DBNativeParser.TEvaluateProc(_GrWInv)), "503", 5111);

            AddExprWord(new DBNativeParser.TExtendedFunction("NtWInv", new DBNativeParser.TEvaluateProc(_NtWInv)), "503", 5112);

            AddExprWord(new DBNativeParser.TExtendedFunction("WstInv", new DBNativeParser.TEvaluateProc(_WstInv)), "503", 5113);

            // VolInv, 5114, ends group "503". Its M-prefixed form MVolInv is registered in group
            // "601".
            AddExprWord(new DBNativeParser.TExtendedFunction("VolInv", new DBNativeParser.TEvaluateProc(_VolInv)), "503", 5114);

            // CoefM is the only word in group "504" and takes one argument, id 5151.
            AddExprWord(new DBNativeParser.TExtendedFunction("CoefM", new DBNativeParser.TEvaluateProc(_CoefM), 1), "504", 5151);

            // CMS returns a boolean from three arguments through ValidateMaterialCode.
            AddExprWord(new DBNativeParser.TBooleanFunction("CMS", new DBNativeParser.TEvaluateProc(ValidateMaterialCode), 3), "506", 5202);

            // DAR, in group "510" with id 5229, takes three arguments. DARPR in group "908" takes
            // four.
            AddExprWord(new DBNativeParser.TBooleanFunction("DAR", new DBNativeParser.TEvaluateProc(MatchesRowContext), 3), "510", 5229);

            // The SDH* words (group "507") all go through _InvGroup_J, and their ids run
            // 5210..5221.
            AddExprWord(new DBNativeParser.TVariantFunction("SDHFST", new DBNativeParser.TEvaluateProc(_InvGroup_J)), "507", 5210);

            // SDHKDI takes 5211. The SDH ids follow registration order from 5210.
            AddExprWord(new DBNativeParser.TVariantFunction("SDHKDI", new DBNativeParser.TEvaluateProc(_InvGroup_J)), "507", 5211);

            AddExprWord(new DBNativeParser.TVariantFunction("SDHKOP", new DBNativeParser.TEvaluateProc(_InvGroup_J)), "507", 5212);

            AddExprWord(new DBNativeParser.TVariantFunction("SDHDST", new DBNativeParser.TEvaluateProc(_InvGroup_J)), "507", 5213);

            AddExprWord(new DBNativeParser.TVariantFunction("SDHDSE", new DBNativeParser.TEvaluateProc(_InvGroup_J)), "507", 5214);

            AddExprWord(new DBNativeParser.TVariantFunction("SDHDDL", new DBNativeParser.TEvaluateProc(_InvGroup_J)), "507", 5215);

            AddExprWord(new DBNativeParser.TVariantFunction("SDHDCS", new DBNativeParser.TEvaluateProc(_InvGroup_J)), "507", 5216);

            AddExprWord(new DBNativeParser.TVariantFunction("SDHDEM", new DBNativeParser.TEvaluateProc(_InvGroup_J)), "507", 5217);

            AddExprWord(new DBNativeParser.TVariantFunction("SDHDTM", new DBNativeParser.TEvaluateProc(_InvGroup_J)), "507", 5218);

            AddExprWord(new DBNativeParser.TVariantFunction("SDHDAC", new DBNativeParser.TEvaluateProc(_InvGroup_J)), "507", 5219);

            AddExprWord(new DBNativeParser.TVariantFunction("SDHDCC", new DBNativeParser.TEvaluateProc(_InvGroup_J)), "507", 5220);

            // SDHPIV is a boolean function, while the other SDH words are variant functions,
            // though all of them share _InvGroup_J.
            AddExprWord(new DBNativeParser.TBooleanFunction("SDHPIV", new DBNativeParser.TEvaluateProc(_InvGroup_J)), "507", 5221);

            // SDNumber and SDReportNum share _InvNumbers and are integer functions, with ids 5230
            // and 5231.
            AddExprWord(new DBNativeParser.TIntegerFunction("SDNumber", new DBNativeParser.TEvaluateProc(_InvNumbers)), "508", 5230);

            // SDReportNum, 5231, is the second and last word of group "508".
            AddExprWord(new DBNativeParser.TIntegerFunction("SDReportNum", new DBNativeParser.TEvaluateProc(_InvNumbers)), "508", 5231);

            // STODateSign returns a string from one argument, id 5240 in group "509".
            AddExprWord(new DBNativeParser.TStringFunction("STODateSign", new DBNativeParser.TEvaluateProc(_InvDateSigns), 1), "509", 5240);





            // DT and CT are string constants that evaluate to their own names.
            AddExprWord(new DBNativeParser.TStringConstant("DT", "DT"), "200", 2007);

            // CT, id 2008, pairs with DT at 2007 in group "200".
            AddExprWord(new DBNativeParser.TStringConstant("CT", "CT"), "200", 2008);

            // ANPRC and ANPRD (2009 and 2010) pass -1 as their count and return strings.
            AddExprWord(new DBNativeParser.TStringFunction("ANPRC", new DBNativeParser.TEvaluateProc(_ANPRC), -1), "200", 2009);

            AddExprWord(new DBNativeParser.TStringFunction("ANPRD", new DBNativeParser.TEvaluateProc(_ANPRD), -1), "200", 2010);

            // AN1..AN4 share EvaluateFormContext and take no arguments. Their ids are 2011, 2012,
            // 2013 and 2017.
            AddExprWord(new DBNativeParser.TStringFunction("AN1", new DBNativeParser.TEvaluateProc(EvaluateFormContext)), "200", 2011);

            // AN2 takes 2012, between AN1's 2011 and AN3's 2013.
            AddExprWord(new DBNativeParser.TStringFunction("AN2", new DBNativeParser.TEvaluateProc(EvaluateFormContext)), "200", 2012);

            AddExprWord(new DBNativeParser.TStringFunction("AN3", new DBNativeParser.TEvaluateProc(EvaluateFormContext)), "200", 2013);

            // After AN3, the AN words skip 2014..2016, and no word in this constructor takes those
            // ids. 2018 and 2019 are not used here either.
            AddExprWord(new DBNativeParser.TStringFunction("AN4", new DBNativeParser.TEvaluateProc(EvaluateFormContext)), "200", 2017);

            // ANEList takes two arguments, id 2020, and ANEListNom below takes three, id 2027.
            AddExprWord(new DBNativeParser.TStringFunction("ANEList", new DBNativeParser.TEvaluateProc(_ANEList), 2), "200", 2020);

            // The ids 2021..2026 between these two are taken further down by the ACC words and the
            // AV words.
            AddExprWord(new DBNativeParser.TStringFunction("ANEListNom", new DBNativeParser.TEvaluateProc(_ANEListNom), 3), "200", 2027);

            // ANEField returns an extended value from three arguments, id 2028.
            AddExprWord(new DBNativeParser.TExtendedFunction("ANEField", new DBNativeParser.TEvaluateProc(_ANEField), 3), "200", 2028);

            // ACCMONTH and ACCYEAR (2021 and 2022) are integer functions registered with no
            // argument count.
            AddExprWord(new DBNativeParser.TIntegerFunction("ACCMONTH", new DBNativeParser.TEvaluateProc(_ACCMONTH)), "200", 2021);

            AddExprWord(new DBNativeParser.TIntegerFunction("ACCYEAR", new DBNativeParser.TEvaluateProc(_ACCYEAR)), "200", 2022);

            // ACCFIRSTDATE and ACCLASTDATE return strings, with ids 2023 and 2024.
            AddExprWord(new DBNativeParser.TStringFunction("ACCFIRSTDATE", new DBNativeParser.TEvaluateProc(AccountingFirstDate)), "200", 2023);

            AddExprWord(new DBNativeParser.TStringFunction("ACCLASTDATE", new DBNativeParser.TEvaluateProc(_ACCLASTDATE)), "200", 2024);

            // AVWN and AV take 2025 and 2026, which fill the last ids between ANEList and
            // ANEListNom.
            AddExprWord(new DBNativeParser.TStringFunction("AVWN", new DBNativeParser.TEvaluateProc(_AllWONull)), "200", 2025);

            // AV calls _AllWithNull, the counterpart of AVWN's _AllWONull.
            AddExprWord(new DBNativeParser.TStringFunction("AV", new DBNativeParser.TEvaluateProc(_AllWithNull)), "200", 2026);

            // A..F are integer constants 10..15, the values of the hex digits with those letters.
            // Any identifier spelled with one of these letters alone resolves to the number.
            AddExprWord(new DBNativeParser.TIntegerConstant("A", 10), "200", 2030);

            // B is 11 with id 2031. Each of these letters has id 2020 plus its value, so A is 2030
            // and F is 2035.
            AddExprWord(new DBNativeParser.TIntegerConstant("B", 11), "200", 2031);

            AddExprWord(new DBNativeParser.TIntegerConstant("C", 12), "200", 2032);

            AddExprWord(new DBNativeParser.TIntegerConstant("D", 13), "200", 2033);

            AddExprWord(new DBNativeParser.TIntegerConstant("E", 14), "200", 2034);

            // F is 15 with id 2035. MonthAAD later takes 2036, but in group "233".
            AddExprWord(new DBNativeParser.TIntegerConstant("F", 15), "200", 2035);



            // The G*, P* and S* turnover words and their 1 and 2 variants (group "201", ids
            // 2101..2157) are all served by _GroupANC and take a variable argument list. The id
            // sequence runs straight through the base, 1 and 2 sets, with 19 words per set.
            AddExprWord(new DBNativeParser.TExtendedFunction("GNS", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2101);

            // GND takes 2102. Every word in the base set has id 2101 plus its position in the set,
            // counting GNS as position 0.
            AddExprWord(new DBNativeParser.TExtendedFunction("GND", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2102);

            AddExprWord(new DBNativeParser.TExtendedFunction("GNK", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2103);

            AddExprWord(new DBNativeParser.TExtendedFunction("GNND", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2104);

            AddExprWord(new DBNativeParser.TExtendedFunction("GNNK", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2105);

            AddExprWord(new DBNativeParser.TExtendedFunction("GOD", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2106);

            AddExprWord(new DBNativeParser.TExtendedFunction("GOK", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2107);

            // PNS at position 7 takes 2108 and starts the P words of the base set.
            AddExprWord(new DBNativeParser.TExtendedFunction("PNS", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2108);

            AddExprWord(new DBNativeParser.TExtendedFunction("PND", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2109);

            AddExprWord(new DBNativeParser.TExtendedFunction("PNK", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2110);

            AddExprWord(new DBNativeParser.TExtendedFunction("PNND", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2111);

            AddExprWord(new DBNativeParser.TExtendedFunction("PNNK", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2112);

            AddExprWord(new DBNativeParser.TExtendedFunction("POD", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2113);

            AddExprWord(new DBNativeParser.TExtendedFunction("POK", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2114);

            // SLS at position 14 takes 2115 and starts the S words.
            AddExprWord(new DBNativeParser.TExtendedFunction("SLS", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2115);

            AddExprWord(new DBNativeParser.TExtendedFunction("SLD", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2116);

            AddExprWord(new DBNativeParser.TExtendedFunction("SLK", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2117);

            AddExprWord(new DBNativeParser.TExtendedFunction("SND", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2118);

            AddExprWord(new DBNativeParser.TExtendedFunction("SNK", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2119);

            // GNS1 starts the 1 set at 2101 + 19 = 2120, so any word added to the base set would
            // collide with it.
            AddExprWord(new DBNativeParser.TExtendedFunction("GNS1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2120);

            AddExprWord(new DBNativeParser.TExtendedFunction("GND1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2121);

            AddExprWord(new DBNativeParser.TExtendedFunction("GNK1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2122);

            AddExprWord(new DBNativeParser.TExtendedFunction("GNND1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2123);

            AddExprWord(new DBNativeParser.TExtendedFunction("GNNK1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2124);

            AddExprWord(new DBNativeParser.TExtendedFunction("GOD1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2125);

            AddExprWord(new DBNativeParser.TExtendedFunction("GOK1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2126);

            AddExprWord(new DBNativeParser.TExtendedFunction("PNS1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2127);

            AddExprWord(new DBNativeParser.TExtendedFunction("PND1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2128);

            AddExprWord(new DBNativeParser.TExtendedFunction("PNK1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2129);

            AddExprWord(new DBNativeParser.TExtendedFunction("PNND1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2130);

            AddExprWord(new DBNativeParser.TExtendedFunction("PNNK1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2131);

            AddExprWord(new DBNativeParser.TExtendedFunction("POD1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2132);

            AddExprWord(new DBNativeParser.TExtendedFunction("POK1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2133);

            AddExprWord(new DBNativeParser.TExtendedFunction("SLS1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2134);

            AddExprWord(new DBNativeParser.TExtendedFunction("SLD1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2135);

            AddExprWord(new DBNativeParser.TExtendedFunction("SLK1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2136);

            AddExprWord(new DBNativeParser.TExtendedFunction("SND1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2137);

            AddExprWord(new DBNativeParser.TExtendedFunction("SNK1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2138);

            // GNS2 starts the 2 set at 2120 + 19 = 2139.
            AddExprWord(new DBNativeParser.TExtendedFunction("GNS2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2139);

            AddExprWord(new DBNativeParser.TExtendedFunction("GND2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2140);

            AddExprWord(new DBNativeParser.TExtendedFunction("GNK2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2141);

            AddExprWord(new DBNativeParser.TExtendedFunction("GNND2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2142);

            AddExprWord(new DBNativeParser.TExtendedFunction("GNNK2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2143);

            AddExprWord(new DBNativeParser.TExtendedFunction("GOD2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2144);

            AddExprWord(new DBNativeParser.TExtendedFunction("GOK2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2145);

            AddExprWord(new DBNativeParser.TExtendedFunction("PNS2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2146);

            AddExprWord(new DBNativeParser.TExtendedFunction("PND2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2147);

            AddExprWord(new DBNativeParser.TExtendedFunction("PNK2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2148);

            AddExprWord(new DBNativeParser.TExtendedFunction("PNND2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2149);

            AddExprWord(new DBNativeParser.TExtendedFunction("PNNK2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2150);

            AddExprWord(new DBNativeParser.TExtendedFunction("POD2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2151);

            // POK is at position 13, so POK2 gets 2101 + 2 * 19 + 13 = 2152.
            AddExprWord(new DBNativeParser.TExtendedFunction("POK2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2152);

            AddExprWord(new DBNativeParser.TExtendedFunction("SLS2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2153);

            AddExprWord(new DBNativeParser.TExtendedFunction("SLD2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2154);

            AddExprWord(new DBNativeParser.TExtendedFunction("SLK2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2155);

            AddExprWord(new DBNativeParser.TExtendedFunction("SND2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2156);

            // SNK2, at position 18 of set 2, gets 2101 + 38 + 18 = 2157, the last id of group
            // "201".
            AddExprWord(new DBNativeParser.TExtendedFunction("SNK2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "201", 2157);

            // The "fn" variants (group "230") take a fixed two arguments and go through _GroupA1
            // instead of _GroupANC.
            AddExprWord(new DBNativeParser.TExtendedFunction("GNSfn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2160);

            // Only six base words have fn forms: GNS, GOD, GOK, POD, POK and SLS. Each has plain,
            // 1 and 2 variants, so the id is 2160 + 3 * word position + variant.
            AddExprWord(new DBNativeParser.TExtendedFunction("GNS1fn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2161);

            AddExprWord(new DBNativeParser.TExtendedFunction("GNS2fn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2162);

            // GODfn is word position 1 with variant 0, so its id is 2160 + 3 = 2163.
            AddExprWord(new DBNativeParser.TExtendedFunction("GODfn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2163);

            AddExprWord(new DBNativeParser.TExtendedFunction("GOD1fn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2164);

            AddExprWord(new DBNativeParser.TExtendedFunction("GOD2fn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2165);

            AddExprWord(new DBNativeParser.TExtendedFunction("GOKfn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2166);

            AddExprWord(new DBNativeParser.TExtendedFunction("GOK1fn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2167);

            AddExprWord(new DBNativeParser.TExtendedFunction("GOK2fn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2168);

            AddExprWord(new DBNativeParser.TExtendedFunction("PODfn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2169);

            AddExprWord(new DBNativeParser.TExtendedFunction("POD1fn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2170);

            AddExprWord(new DBNativeParser.TExtendedFunction("POD2fn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2171);

            AddExprWord(new DBNativeParser.TExtendedFunction("POKfn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2172);

            AddExprWord(new DBNativeParser.TExtendedFunction("POK1fn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2173);

            AddExprWord(new DBNativeParser.TExtendedFunction("POK2fn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2174);

            // SLSfn is at position 5 and takes 2160 + 15 = 2175.
            AddExprWord(new DBNativeParser.TExtendedFunction("SLSfn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2175);

            AddExprWord(new DBNativeParser.TExtendedFunction("SLS1fn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2176);

            // SLS2fn, 2177, ends group "230".
            AddExprWord(new DBNativeParser.TExtendedFunction("SLS2fn", new DBNativeParser.TEvaluateProc(_GroupA1), 2), "230", 2177);

            // The M* monthly words (group "202", ids 2201..2227) also use _GroupANC, with nine
            // words per set across the base, 1 and 2 sets.
            AddExprWord(new DBNativeParser.TExtendedFunction("MGOD", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2201);

            // The monthly set holds nine words: MGOD, MGOK, MPOD, MPOK, MSLS, MSLD, MSLK, MSND and
            // MSNK. The id is 2201 + 9 * set + position.
            AddExprWord(new DBNativeParser.TExtendedFunction("MGOK", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2202);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPOD", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2203);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPOK", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2204);

            // MSLS, at position 4, takes 2205.
            AddExprWord(new DBNativeParser.TExtendedFunction("MSLS", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2205);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSLD", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2206);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSLK", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2207);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSND", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2208);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSNK", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2209);

            // MGOD1 starts the 1 set at 2201 + 9 = 2210.
            AddExprWord(new DBNativeParser.TExtendedFunction("MGOD1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2210);

            AddExprWord(new DBNativeParser.TExtendedFunction("MGOK1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2211);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPOD1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2212);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPOK1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2213);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSLS1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2214);

            // MSLD1 gets 2201 + 9 + 5 = 2215.
            AddExprWord(new DBNativeParser.TExtendedFunction("MSLD1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2215);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSLK1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2216);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSND1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2217);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSNK1", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2218);

            // MGOD2 starts the 2 set at 2219.
            AddExprWord(new DBNativeParser.TExtendedFunction("MGOD2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2219);

            AddExprWord(new DBNativeParser.TExtendedFunction("MGOK2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2220);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPOD2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2221);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPOK2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2222);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSLS2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2223);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSLD2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2224);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSLK2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2225);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSND2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2226);

            // MSNK2 gets 2201 + 18 + 8 = 2227, the last id of group "202".
            AddExprWord(new DBNativeParser.TExtendedFunction("MSNK2", new DBNativeParser.TEvaluateProc(_GroupANC), -1), "202", 2227);

            // The monthly "fn" variants (group "231") take three arguments, one more than the
            // group "230" words, and use _GroupB1.
            AddExprWord(new DBNativeParser.TExtendedFunction("MGODfn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2230);

            // The monthly fn words cover MGOD, MGOK, MPOD, MPOK and MSLS, each with plain, 1 and 2
            // forms, so the id is 2230 + 3 * word position + variant.
            AddExprWord(new DBNativeParser.TExtendedFunction("MGOD1fn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2231);

            AddExprWord(new DBNativeParser.TExtendedFunction("MGOD2fn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2232);

            // MGOKfn is at position 1 and gets 2233.
            AddExprWord(new DBNativeParser.TExtendedFunction("MGOKfn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2233);

            AddExprWord(new DBNativeParser.TExtendedFunction("MGOK1fn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2234);

            AddExprWord(new DBNativeParser.TExtendedFunction("MGOK2fn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2235);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPODfn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2236);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPOD1fn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2237);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPOD2fn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2238);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPOKfn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2239);

            // MPOK1fn gets 2230 + 3 * 3 + 1 = 2240.
            AddExprWord(new DBNativeParser.TExtendedFunction("MPOK1fn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2240);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPOK2fn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2241);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSLSfn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2242);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSLS1fn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2243);

            // MSLS2fn, 2244, ends group "231".
            AddExprWord(new DBNativeParser.TExtendedFunction("MSLS2fn", new DBNativeParser.TEvaluateProc(_GroupB1), 3), "231", 2244);

            // P1..P9 and PA..PF follow the same digit-then-hex-letter order as the constants A..F,
            // and their ids run 2251..2265. These words take precedence only where the full text
            // "PA".."PF" is read as one word, not as "P" followed by a constant.
            AddExprWord(new DBNativeParser.TVariantFunction("P1", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2251);

            // P2 takes 2252. Every P word's id is 2250 plus the value of its last character.
            AddExprWord(new DBNativeParser.TVariantFunction("P2", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2252);

            AddExprWord(new DBNativeParser.TVariantFunction("P3", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2253);

            AddExprWord(new DBNativeParser.TVariantFunction("P4", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2254);

            AddExprWord(new DBNativeParser.TVariantFunction("P5", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2255);

            AddExprWord(new DBNativeParser.TVariantFunction("P6", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2256);

            AddExprWord(new DBNativeParser.TVariantFunction("P7", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2257);

            AddExprWord(new DBNativeParser.TVariantFunction("P8", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2258);

            AddExprWord(new DBNativeParser.TVariantFunction("P9", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2259);

            // PA takes 2260, which matches the constant A's value of 10.
            AddExprWord(new DBNativeParser.TVariantFunction("PA", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2260);

            AddExprWord(new DBNativeParser.TVariantFunction("PB", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2261);

            AddExprWord(new DBNativeParser.TVariantFunction("PC", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2262);

            AddExprWord(new DBNativeParser.TVariantFunction("PD", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2263);

            AddExprWord(new DBNativeParser.TVariantFunction("PE", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2264);

            // PF, 2265, is the last P word.
            AddExprWord(new DBNativeParser.TVariantFunction("PF", new DBNativeParser.TEvaluateProc(EvaluateMtName)), "232", 2265);

            // CalcMonth is a constant with the value 1, registered in the same group as the P
            // words.
            AddExprWord(new DBNativeParser.TIntegerConstant("CalcMonth", 1), "232", 2266);

            // PKOR/GKOR take two arguments and the M* forms below take three. Ids 2301..2320 keep
            // the P and G words interleaved, so each odd id is a P word and the next even id is
            // its G pair.
            AddExprWord(new DBNativeParser.TExtendedFunction("PKOR", new DBNativeParser.TEvaluateProc(_PKOR), 2), "203", 2301);

            // GKOR calls EvaluateGkor. Every other word in groups "203" and "204" calls a
            // procedure named after the word.
            AddExprWord(new DBNativeParser.TExtendedFunction("GKOR", new DBNativeParser.TEvaluateProc(EvaluateGkor), 2), "203", 2302);

            // PKOR1C and GKOR1C take 2303 and 2304.
            AddExprWord(new DBNativeParser.TExtendedFunction("PKOR1C", new DBNativeParser.TEvaluateProc(_PKOR1C), 2), "203", 2303);

            AddExprWord(new DBNativeParser.TExtendedFunction("GKOR1C", new DBNativeParser.TEvaluateProc(_GKOR1C), 2), "203", 2304);

            AddExprWord(new DBNativeParser.TExtendedFunction("PKOR1D", new DBNativeParser.TEvaluateProc(_PKOR1D), 2), "203", 2305);

            AddExprWord(new DBNativeParser.TExtendedFunction("GKOR1D", new DBNativeParser.TEvaluateProc(_GKOR1D), 2), "203", 2306);

            AddExprWord(new DBNativeParser.TExtendedFunction("PKOR2C", new DBNativeParser.TEvaluateProc(_PKOR2C), 2), "203", 2307);

            AddExprWord(new DBNativeParser.TExtendedFunction("GKOR2C", new DBNativeParser.TEvaluateProc(_GKOR2C), 2), "203", 2308);

            AddExprWord(new DBNativeParser.TExtendedFunction("PKOR2D", new DBNativeParser.TEvaluateProc(_PKOR2D), 2), "203", 2309);

            AddExprWord(new DBNativeParser.TExtendedFunction("GKOR2D", new DBNativeParser.TEvaluateProc(_GKOR2D), 2), "203", 2310);

            // Each M form takes the id of its base word plus 10, so MPKOR is 2301 + 10 = 2311.
            AddExprWord(new DBNativeParser.TExtendedFunction("MPKOR", new DBNativeParser.TEvaluateProc(_MPKOR), 3), "204", 2311);

            AddExprWord(new DBNativeParser.TExtendedFunction("MGKOR", new DBNativeParser.TEvaluateProc(_MGKOR), 3), "204", 2312);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPKOR1C", new DBNativeParser.TEvaluateProc(_MPKOR1C), 3), "204", 2313);

            AddExprWord(new DBNativeParser.TExtendedFunction("MGKOR1C", new DBNativeParser.TEvaluateProc(_MGKOR1C), 3), "204", 2314);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPKOR1D", new DBNativeParser.TEvaluateProc(_MPKOR1D), 3), "204", 2315);

            // MGKOR1D gets GKOR1D's 2306 + 10 = 2316.
            AddExprWord(new DBNativeParser.TExtendedFunction("MGKOR1D", new DBNativeParser.TEvaluateProc(_MGKOR1D), 3), "204", 2316);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPKOR2C", new DBNativeParser.TEvaluateProc(_MPKOR2C), 3), "204", 2317);

            AddExprWord(new DBNativeParser.TExtendedFunction("MGKOR2C", new DBNativeParser.TEvaluateProc(_MGKOR2C), 3), "204", 2318);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPKOR2D", new DBNativeParser.TEvaluateProc(_MPKOR2D), 3), "204", 2319);

            AddExprWord(new DBNativeParser.TExtendedFunction("MGKOR2D", new DBNativeParser.TEvaluateProc(_MGKOR2D), 3), "204", 2320);

            // AP takes two arguments and returns a variant, id 2400 in group "205".
            AddExprWord(new DBNativeParser.TVariantFunction("AP", new DBNativeParser.TEvaluateProc(AccountAnalysisValue), 2), "205", 2400);

            // NP, in group "206", also takes two arguments, id 2401.
            AddExprWord(new DBNativeParser.TVariantFunction("NP", new DBNativeParser.TEvaluateProc(NonAnalyticAttribute), 2), "206", 2401);



            // VK takes four arguments, id 2410.
            AddExprWord(new DBNativeParser.TExtendedFunction("VK", new DBNativeParser.TEvaluateProc(ExchangeRateValue), 4), "207", 2410);

            // VZK is an integer function of one argument and shares group "207" with VK.
            AddExprWord(new DBNativeParser.TIntegerFunction("VZK", new DBNativeParser.TEvaluateProc(CurrencyQuantity), 1), "207", 2411);

            // D1, D2, C1, C2 and S evaluate to column names, not values. A formula gets the name
            // of the debit or credit sign column, or of RowSum, for use by another word.
            AddExprWord(new DBNativeParser.TStringConstant("D1", "UnAnSign1ValueDebit"), "208", 2420);

            // D2, id 2421, evaluates to "UnAnSign2ValueDebit".
            AddExprWord(new DBNativeParser.TStringConstant("D2", "UnAnSign2ValueDebit"), "208", 2421);

            AddExprWord(new DBNativeParser.TStringConstant("C1", "UnAnSign1ValueCredit"), "208", 2422);

            AddExprWord(new DBNativeParser.TStringConstant("C2", "UnAnSign2ValueCredit"), "208", 2423);

            // S, id 2424, evaluates to "RowSum".
            AddExprWord(new DBNativeParser.TStringConstant("S", "RowSum"), "208", 2424);

            // ASSUM takes two arguments and sits in group "208" with the column-name constants, id
            // 2425.
            AddExprWord(new DBNativeParser.TExtendedFunction("ASSUM", new DBNativeParser.TEvaluateProc(_ASSUM), 2), "208", 2425);

            // ANE takes one argument and is alone in group "209".
            AddExprWord(new DBNativeParser.TExtendedFunction("ANE", new DBNativeParser.TEvaluateProc(AnalyticNotEmpty), 1), "209", 2430);

            // BAL, OPR, OPP and OSK share _GenericGroupM but take four, four, five and five
            // arguments. FAN uses its own procedure and takes nine.
            AddExprWord(new DBNativeParser.TExtendedFunction("BAL", new DBNativeParser.TEvaluateProc(_GenericGroupM), 4), "210", 2440);

            // OPR, 2441, takes four arguments like BAL.
            AddExprWord(new DBNativeParser.TExtendedFunction("OPR", new DBNativeParser.TEvaluateProc(_GenericGroupM), 4), "210", 2441);

            AddExprWord(new DBNativeParser.TExtendedFunction("OPP", new DBNativeParser.TEvaluateProc(_GenericGroupM), 5), "210", 2442);

            AddExprWord(new DBNativeParser.TExtendedFunction("OSK", new DBNativeParser.TEvaluateProc(_GenericGroupM), 5), "210", 2443);

            // FAN, 2444, ends group "210".
            AddExprWord(new DBNativeParser.TExtendedFunction("FAN", new DBNativeParser.TEvaluateProc(_GenericGroupM_FAN), 9), "210", 2444);

            // OBW takes four arguments and is alone in group "211".
            AddExprWord(new DBNativeParser.TExtendedFunction("OBW", new DBNativeParser.TEvaluateProc(TurnoverRegisterValue), 4), "211", 2450);

            // PGLK and GGLK share LedgerMonthValue and take four arguments each.
            AddExprWord(new DBNativeParser.TExtendedFunction("PGLK", new DBNativeParser.TEvaluateProc(LedgerMonthValue), 4), "212", 2460);

            // GGLK, 2461, follows PGLK's 2460.
            AddExprWord(new DBNativeParser.TExtendedFunction("GGLK", new DBNativeParser.TEvaluateProc(LedgerMonthValue), 4), "212", 2461);

            // TCA takes two arguments, id 2471, and is alone in group "213".
            AddExprWord(new DBNativeParser.TExtendedFunction("TCA", new DBNativeParser.TEvaluateProc(AccAnalysisAmount), 2), "213", 2471);

            // SUM calls _RSUM with two arguments, id 2481, and is alone in group "214".
            AddExprWord(new DBNativeParser.TExtendedFunction("SUM", new DBNativeParser.TEvaluateProc(_RSUM), 2), "214", 2481);

            // DNOS and EXCISE share _DNOSEXCISE and pass no argument count. Their ids are 2490 and
            // 2491.
            AddExprWord(new DBNativeParser.TExtendedFunction("DNOS", new DBNativeParser.TEvaluateProc(_DNOSEXCISE)), "215", 2490);

            AddExprWord(new DBNativeParser.TExtendedFunction("EXCISE", new DBNativeParser.TEvaluateProc(_DNOSEXCISE)), "215", 2491);

            // TBAL, TOPR, TOPP and TOSK each sit in their own group, with ids 2801, 2811, 2821 and
            // 2831. Each takes three fewer arguments than BAL, OPR, OPP and OSK: 1, 1, 2 and 2
            // against 4, 4, 5 and 5.
            AddExprWord(new DBNativeParser.TExtendedFunction("TBAL", new DBNativeParser.TEvaluateProc(_TBAL), 1), "216", 2801);

            // TOPR takes one argument, like TBAL.
            AddExprWord(new DBNativeParser.TExtendedFunction("TOPR", new DBNativeParser.TEvaluateProc(_TOPR), 1), "217", 2811);

            // TOPP takes two arguments.
            AddExprWord(new DBNativeParser.TExtendedFunction("TOPP", new DBNativeParser.TEvaluateProc(_TOPP), 2), "218", 2821);

            // TOSK takes two arguments.
            AddExprWord(new DBNativeParser.TExtendedFunction("TOSK", new DBNativeParser.TEvaluateProc(_TOSK), 2), "219", 2831);

            // TKOL takes one argument, in group "220" with id 2836.
            AddExprWord(new DBNativeParser.TExtendedFunction("TKOL", new DBNativeParser.TEvaluateProc(ColumnFromSource), 1), "220", 2836);

            // FOLDERMONTH passes no argument count, while DOCMONTH below passes 0 explicitly. Both
            // are in group "221".
            AddExprWord(new DBNativeParser.TIntegerFunction("FOLDERMONTH", new DBNativeParser.TEvaluateProc(_FOLDERMONTH)), "221", 2837);

            // DOCMONTH, 2838, follows FOLDERMONTH's 2837.
            AddExprWord(new DBNativeParser.TIntegerFunction("DOCMONTH", new DBNativeParser.TEvaluateProc(_DOCMONTH), 0), "221", 2838);

            // The ARG* constants evaluate to their own names. ARGFC is in group "222", the other
            // four in "223".
            AddExprWord(new DBNativeParser.TStringConstant("ARGFC", "ARGFC"), "222", 2840);

            // ARGND..ARGFD take ids 2841..2844.
            AddExprWord(new DBNativeParser.TStringConstant("ARGND", "ARGND"), "223", 2841);

            AddExprWord(new DBNativeParser.TStringConstant("ARGDD", "ARGDD"), "223", 2842);

            AddExprWord(new DBNativeParser.TStringConstant("ARGAD", "ARGAD"), "223", 2843);

            AddExprWord(new DBNativeParser.TStringConstant("ARGFD", "ARGFD"), "223", 2844);

            // LIST and RANGE (variable arguments) produce values for IN and OUT, which are
            // two-argument boolean words with the same trailing value 5 as the comparison
            // operators.
            AddExprWord(new DBNativeParser.TExtendedFunction("LIST", new DBNativeParser.TEvaluateProc(_GroupII), -1), "224", 2280);

            // LIST and RANGE share _GroupII and take ids 2280 and 2281.
            AddExprWord(new DBNativeParser.TExtendedFunction("RANGE", new DBNativeParser.TEvaluateProc(_GroupII), -1), "224", 2281);

            // IN and OUT share _OperII, with ids 2282 and 2283.
            AddExprWord(new DBNativeParser.TBooleanFunction("IN", new DBNativeParser.TEvaluateProc(_OperII), 2, (ushort)5), "224", 2282);

            AddExprWord(new DBNativeParser.TBooleanFunction("OUT", new DBNativeParser.TEvaluateProc(_OperII), 2, (ushort)5), "224", 2283);

            // MonthAAD and MonthRF share a procedure but sit in separate groups, "233" and "234".
            AddExprWord(new DBNativeParser.TIntegerFunction("MonthAAD", new DBNativeParser.TEvaluateProc(_MT_By_Context)), "233", 2036);

            // MonthRF takes 2029, which falls among the group "200" ids.
            AddExprWord(new DBNativeParser.TIntegerFunction("MonthRF", new DBNativeParser.TEvaluateProc(_MT_By_Context)), "234", 2029);

            // Almost every fixed-asset word from here to group "412" is served by _NCAConcept, so
            // that procedure tells them apart by word or by the ids 4001..4490. Ids must stay
            // unique across groups "401".."412". AmSum, CAmSum and NCADocMonth use their own
            // procedures.
            AddExprWord(new DBNativeParser.TBooleanFunction("Reval", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4001);

            // The words of group "401" take consecutive ids 4001..4035 in registration order.
            AddExprWord(new DBNativeParser.TExtendedFunction("Cor", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4002);

            // NBalVl, 4003.
            AddExprWord(new DBNativeParser.TExtendedFunction("NBalVl", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4003);

            AddExprWord(new DBNativeParser.TExtendedFunction("VURBR", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4004);

            AddExprWord(new DBNativeParser.TExtendedFunction("RES", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4005);

            AddExprWord(new DBNativeParser.TExtendedFunction("RESBY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4006);

            AddExprWord(new DBNativeParser.TExtendedFunction("RESY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4007);

            AddExprWord(new DBNativeParser.TExtendedFunction("RpS", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4008);

            AddExprWord(new DBNativeParser.TExtendedFunction("ARSBY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4009);

            AddExprWord(new DBNativeParser.TExtendedFunction("ARSY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4010);

            AddExprWord(new DBNativeParser.TExtendedFunction("AMBR", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4011);

            AddExprWord(new DBNativeParser.TExtendedFunction("RVR", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4012);

            AddExprWord(new DBNativeParser.TExtendedFunction("ExpRes", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4013);

            AddExprWord(new DBNativeParser.TExtendedFunction("IncRes", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4014);

            AddExprWord(new DBNativeParser.TExtendedFunction("VURD", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4015);

            AddExprWord(new DBNativeParser.TExtendedFunction("VURK", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4016);

            AddExprWord(new DBNativeParser.TExtendedFunction("RAD", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4017);

            AddExprWord(new DBNativeParser.TExtendedFunction("RAK", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4018);

            AddExprWord(new DBNativeParser.TExtendedFunction("RRD", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4019);

            AddExprWord(new DBNativeParser.TExtendedFunction("RRK", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4020);

            AddExprWord(new DBNativeParser.TExtendedFunction("ERD", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4021);

            AddExprWord(new DBNativeParser.TExtendedFunction("ERC", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4022);

            AddExprWord(new DBNativeParser.TExtendedFunction("AMRBY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4023);

            AddExprWord(new DBNativeParser.TExtendedFunction("AMRC", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4024);

            // AMR, RUN, RENT and similar words without a period suffix take one argument. Their
            // BY, C and other suffixed siblings take none.
            AddExprWord(new DBNativeParser.TExtendedFunction("AMR", new DBNativeParser.TEvaluateProc(_NCAConcept), 1), "401", 4025);

            // AQR, 4026, passes no argument count, although it sits between AMR, which takes one,
            // and the AMR suffix forms.
            AddExprWord(new DBNativeParser.TExtendedFunction("AQR", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4026);

            AddExprWord(new DBNativeParser.TExtendedFunction("AMRBM", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4027);

            AddExprWord(new DBNativeParser.TExtendedFunction("AMRAY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4028);

            AddExprWord(new DBNativeParser.TExtendedFunction("AMREM", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4029);

            // RUNBY and RUNC are integer functions, with ids 4030 and 4031.
            AddExprWord(new DBNativeParser.TIntegerFunction("RUNBY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4030);

            AddExprWord(new DBNativeParser.TIntegerFunction("RUNC", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4031);

            // RUN takes one argument, 4032.
            AddExprWord(new DBNativeParser.TIntegerFunction("RUN", new DBNativeParser.TEvaluateProc(_NCAConcept), 1), "401", 4032);

            // RENTBY and RENTC return extended values, with ids 4033 and 4034.
            AddExprWord(new DBNativeParser.TExtendedFunction("RENTBY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4033);

            AddExprWord(new DBNativeParser.TExtendedFunction("RENTC", new DBNativeParser.TEvaluateProc(_NCAConcept)), "401", 4034);

            AddExprWord(new DBNativeParser.TExtendedFunction("RENT", new DBNativeParser.TEvaluateProc(_NCAConcept), 1), "401", 4035);

            // Group "402" holds the second set of AMR words (ids 4151..4156). Their C-prefixed
            // counterparts are in group "404".
            AddExprWord(new DBNativeParser.TExtendedFunction("AMR2BY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "402", 4151);

            // AMR2C, 4152.
            AddExprWord(new DBNativeParser.TExtendedFunction("AMR2C", new DBNativeParser.TEvaluateProc(_NCAConcept)), "402", 4152);

            // AMR2 takes one argument, like AMR.
            AddExprWord(new DBNativeParser.TExtendedFunction("AMR2", new DBNativeParser.TEvaluateProc(_NCAConcept), 1), "402", 4153);

            AddExprWord(new DBNativeParser.TExtendedFunction("AMR2BM", new DBNativeParser.TEvaluateProc(_NCAConcept)), "402", 4154);

            AddExprWord(new DBNativeParser.TExtendedFunction("AMR2AY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "402", 4155);

            AddExprWord(new DBNativeParser.TExtendedFunction("AMR2EM", new DBNativeParser.TEvaluateProc(_NCAConcept)), "402", 4156);

            // CReval is boolean, like Reval in group "401", with id 4200.
            AddExprWord(new DBNativeParser.TBooleanFunction("CReval", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4200);

            AddExprWord(new DBNativeParser.TExtendedFunction("CCor", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4201);

            // CNBalVl, 4202.
            AddExprWord(new DBNativeParser.TExtendedFunction("CNBalVl", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4202);

            AddExprWord(new DBNativeParser.TExtendedFunction("CVURBR", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4203);

            AddExprWord(new DBNativeParser.TExtendedFunction("CRES", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4204);

            AddExprWord(new DBNativeParser.TExtendedFunction("CRESBY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4205);

            AddExprWord(new DBNativeParser.TExtendedFunction("CRESY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4206);

            // CRVR takes 4207 and CRpS takes 4208. In group "401", RpS (4008) comes before RVR
            // (4012), so the C ids do not keep the base order.
            AddExprWord(new DBNativeParser.TExtendedFunction("CRVR", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4207);

            AddExprWord(new DBNativeParser.TExtendedFunction("CRpS", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4208);

            AddExprWord(new DBNativeParser.TExtendedFunction("CARSBY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4209);

            AddExprWord(new DBNativeParser.TExtendedFunction("CARSY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4210);

            AddExprWord(new DBNativeParser.TExtendedFunction("CAMRBY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4211);

            AddExprWord(new DBNativeParser.TExtendedFunction("CAMRC", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4212);

            AddExprWord(new DBNativeParser.TExtendedFunction("CAMR", new DBNativeParser.TEvaluateProc(_NCAConcept), 1), "403", 4213);

            AddExprWord(new DBNativeParser.TExtendedFunction("CAMRBM", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4214);

            AddExprWord(new DBNativeParser.TExtendedFunction("CAMRAY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4215);

            AddExprWord(new DBNativeParser.TExtendedFunction("CAMREM", new DBNativeParser.TEvaluateProc(_NCAConcept)), "403", 4216);

            // Group "404" starts at 4300.
            AddExprWord(new DBNativeParser.TExtendedFunction("CExpRes", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4300);

            AddExprWord(new DBNativeParser.TExtendedFunction("CIncRes", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4301);

            AddExprWord(new DBNativeParser.TExtendedFunction("CVURD", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4302);

            AddExprWord(new DBNativeParser.TExtendedFunction("CVURK", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4303);

            AddExprWord(new DBNativeParser.TExtendedFunction("CRAD", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4304);

            AddExprWord(new DBNativeParser.TExtendedFunction("CRAK", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4305);

            AddExprWord(new DBNativeParser.TExtendedFunction("CRRD", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4306);

            AddExprWord(new DBNativeParser.TExtendedFunction("CRRK", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4307);

            AddExprWord(new DBNativeParser.TExtendedFunction("CERD", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4308);

            AddExprWord(new DBNativeParser.TExtendedFunction("CERC", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4309);

            // CAMR2BY starts the C copies of group "402" at 4310.
            AddExprWord(new DBNativeParser.TExtendedFunction("CAMR2BY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4310);

            AddExprWord(new DBNativeParser.TExtendedFunction("CAMR2C", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4311);

            AddExprWord(new DBNativeParser.TExtendedFunction("CAMR2", new DBNativeParser.TEvaluateProc(_NCAConcept), 1), "404", 4312);

            // In group "404" the ids skip 4314. CAMR2BM follows CAQR at 4315.
            AddExprWord(new DBNativeParser.TExtendedFunction("CAQR", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4313);

            AddExprWord(new DBNativeParser.TExtendedFunction("CAMR2BM", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4315);

            AddExprWord(new DBNativeParser.TExtendedFunction("CAMR2AY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4316);

            AddExprWord(new DBNativeParser.TExtendedFunction("CAMR2EM", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4317);

            // CAMBR2, 4318, ends group "404". No unprefixed AMBR2 is registered here.
            AddExprWord(new DBNativeParser.TExtendedFunction("CAMBR2", new DBNativeParser.TEvaluateProc(_NCAConcept)), "404", 4318);

            // Group "405" starts at 4380 with TAmSum.
            AddExprWord(new DBNativeParser.TExtendedFunction("TAmSum", new DBNativeParser.TEvaluateProc(_NCAConcept)), "405", 4380);

            AddExprWord(new DBNativeParser.TExtendedFunction("TAMRBY", new DBNativeParser.TEvaluateProc(_NCAConcept)), "405", 4381);

            AddExprWord(new DBNativeParser.TExtendedFunction("TAMRC", new DBNativeParser.TEvaluateProc(_NCAConcept)), "405", 4382);

            // TAMR takes one argument, id 4383.
            AddExprWord(new DBNativeParser.TExtendedFunction("TAMR", new DBNativeParser.TEvaluateProc(_NCAConcept), 1), "405", 4383);

            // Excess and Decrease take 4384 and 4385.
            AddExprWord(new DBNativeParser.TExtendedFunction("Excess", new DBNativeParser.TEvaluateProc(_NCAConcept)), "405", 4384);

            AddExprWord(new DBNativeParser.TExtendedFunction("Decrease", new DBNativeParser.TEvaluateProc(_NCAConcept)), "405", 4385);

            // Group "406" starts at 4420 with VUR.
            AddExprWord(new DBNativeParser.TExtendedFunction("VUR", new DBNativeParser.TEvaluateProc(_NCAConcept)), "406", 4420);

            AddExprWord(new DBNativeParser.TExtendedFunction("Rev", new DBNativeParser.TEvaluateProc(_NCAConcept)), "406", 4421);

            // AmSum calls _AmSum rather than _NCAConcept, with id 4422.
            AddExprWord(new DBNativeParser.TExtendedFunction("AmSum", new DBNativeParser.TEvaluateProc(_AmSum)), "406", 4422);

            // CrAmSum returns to _NCAConcept, with id 4423.
            AddExprWord(new DBNativeParser.TExtendedFunction("CrAmSum", new DBNativeParser.TEvaluateProc(_NCAConcept)), "406", 4423);

            AddExprWord(new DBNativeParser.TExtendedFunction("SuppV", new DBNativeParser.TEvaluateProc(_NCAConcept)), "406", 4424);

            AddExprWord(new DBNativeParser.TExtendedFunction("SellV", new DBNativeParser.TEvaluateProc(_NCAConcept)), "406", 4425);

            AddExprWord(new DBNativeParser.TExtendedFunction("AcqVl", new DBNativeParser.TEvaluateProc(_NCAConcept)), "406", 4426);

            // Each C word of group "407" has the id of its group "406" counterpart plus 20, so
            // CVUR is 4420 + 20 = 4440.
            AddExprWord(new DBNativeParser.TExtendedFunction("CVUR", new DBNativeParser.TEvaluateProc(_NCAConcept)), "407", 4440);

            AddExprWord(new DBNativeParser.TExtendedFunction("CReV", new DBNativeParser.TEvaluateProc(_NCAConcept)), "407", 4441);

            // CAmSum gets AmSum's 4422 + 20 = 4442, and like AmSum it calls its own procedure.
            AddExprWord(new DBNativeParser.TExtendedFunction("CAmSum", new DBNativeParser.TEvaluateProc(_CAmSum)), "407", 4442);

            AddExprWord(new DBNativeParser.TExtendedFunction("CCrAmSum", new DBNativeParser.TEvaluateProc(_NCAConcept)), "407", 4443);

            AddExprWord(new DBNativeParser.TExtendedFunction("CSuppV", new DBNativeParser.TEvaluateProc(_NCAConcept)), "407", 4444);

            AddExprWord(new DBNativeParser.TExtendedFunction("CSellV", new DBNativeParser.TEvaluateProc(_NCAConcept)), "407", 4445);

            AddExprWord(new DBNativeParser.TExtendedFunction("CAcqVl", new DBNativeParser.TEvaluateProc(_NCAConcept)), "407", 4446);

            // Group "408" starts at 4450 with StockNum.
            AddExprWord(new DBNativeParser.TExtendedFunction("StockNum", new DBNativeParser.TEvaluateProc(_NCAConcept)), "408", 4450);

            AddExprWord(new DBNativeParser.TExtendedFunction("ToStockNum", new DBNativeParser.TEvaluateProc(_NCAConcept)), "408", 4451);

            // NCADocNumber and YearOnEnter are integer functions, with ids 4452 and 4453.
            AddExprWord(new DBNativeParser.TIntegerFunction("NCADocNumber", new DBNativeParser.TEvaluateProc(_NCAConcept)), "408", 4452);

            AddExprWord(new DBNativeParser.TIntegerFunction("YearOnEnter", new DBNativeParser.TEvaluateProc(_NCAConcept)), "408", 4453);

            // NCADocMonth, 4454, calls _GenDocNCAConcept.
            AddExprWord(new DBNativeParser.TIntegerFunction("NCADocMonth", new DBNativeParser.TEvaluateProc(_GenDocNCAConcept)), "408", 4454);

            // The three date words of group "409" return strings and take ids 4460..4462.
            AddExprWord(new DBNativeParser.TStringFunction("DateActMotion", new DBNativeParser.TEvaluateProc(_NCAConcept)), "409", 4460);

            AddExprWord(new DBNativeParser.TStringFunction("ActDateOnEnter", new DBNativeParser.TEvaluateProc(_NCAConcept)), "409", 4461);

            AddExprWord(new DBNativeParser.TStringFunction("ReconstructionDate", new DBNativeParser.TEvaluateProc(_NCAConcept)), "409", 4462);

            // NCAFN, NCAFLT and NCADATE each take one argument and sit in their own groups, with
            // ids 4470, 4480 and 4490.
            AddExprWord(new DBNativeParser.TExtendedFunction("NCAFN", new DBNativeParser.TEvaluateProc(_NCAConcept), 1), "410", 4470);

            // NCAFLT, 4480.
            AddExprWord(new DBNativeParser.TExtendedFunction("NCAFLT", new DBNativeParser.TEvaluateProc(_NCAConcept), 1), "411", 4480);

            // NCADATE returns a string, 4490.
            AddExprWord(new DBNativeParser.TStringFunction("NCADATE", new DBNativeParser.TEvaluateProc(_NCAConcept), 1), "412", 4490);

            // CURPRICELIST and CURBASEPRNUM share _CurPriceList. CURCURRENCY, CURBANK and
            // CURNUMRATE share _CurCurrency.
            AddExprWord(new DBNativeParser.TIntegerFunction("CURPRICELIST", new DBNativeParser.TEvaluateProc(_CurPriceList)), "600", 6006);

            // CURBASEPRNUM, 6007.
            AddExprWord(new DBNativeParser.TIntegerFunction("CURBASEPRNUM", new DBNativeParser.TEvaluateProc(_CurPriceList)), "600", 6007);

            // CURCURRENCY, CURBANK and CURNUMRATE take 6008..6010.
            AddExprWord(new DBNativeParser.TIntegerFunction("CURCURRENCY", new DBNativeParser.TEvaluateProc(_CurCurrency)), "600", 6008);

            AddExprWord(new DBNativeParser.TIntegerFunction("CURBANK", new DBNativeParser.TEvaluateProc(_CurCurrency)), "600", 6009);

            AddExprWord(new DBNativeParser.TIntegerFunction("CURNUMRATE", new DBNativeParser.TEvaluateProc(_CurCurrency)), "600", 6010);

            // CURRMS takes one argument, 6012. No word in this constructor uses 6011.
            AddExprWord(new DBNativeParser.TIntegerFunction("CURRMS", new DBNativeParser.TEvaluateProc(_CURRMS), 1), "600", 6012);

            // DOCDATE returns a string, 6014, which leaves 6013 free in this constructor.
            AddExprWord(new DBNativeParser.TStringFunction("DOCDATE", new DBNativeParser.TEvaluateProc(_DOCDATE)), "600", 6014);

            AddExprWord(new DBNativeParser.TIntegerFunction("OWNOBJECT", new DBNativeParser.TEvaluateProc(_OwnObject)), "600", 6015);

            // RESTPRICELIST, 6016, ends group "600".
            AddExprWord(new DBNativeParser.TIntegerFunction("RESTPRICELIST", new DBNativeParser.TEvaluateProc(_RestPriceList)), "600", 6016);

            // The M* item words (group "601") and S* words (group "602") all go through
            // ResolveItemPriceOrTax except the weight and volume words, which use _MInv, and SPT,
            // which uses ResolveServicePrice.
            AddExprWord(new DBNativeParser.TExtendedFunction("MFC", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "601", 6020);

            // MDC, 6021.
            AddExprWord(new DBNativeParser.TExtendedFunction("MDC", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "601", 6021);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPCD", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "601", 6022);

            AddExprWord(new DBNativeParser.TExtendedFunction("MPCE", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "601", 6023);

            AddExprWord(new DBNativeParser.TExtendedFunction("MOTS", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "601", 6024);

            AddExprWord(new DBNativeParser.TExtendedFunction("MNAD", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "601", 6025);

            // MST takes 6027, and no word here takes 6026.
            AddExprWord(new DBNativeParser.TExtendedFunction("MST", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "601", 6027);

            AddExprWord(new DBNativeParser.TExtendedFunction("MDDS", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "601", 6028);

            AddExprWord(new DBNativeParser.TExtendedFunction("MAKP", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "601", 6029);

            AddExprWord(new DBNativeParser.TExtendedFunction("MAKS", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "601", 6030);

            AddExprWord(new DBNativeParser.TExtendedFunction("MMIT", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "601", 6031);

            // MGrWInv..MVolInv take 6033..6036 and call _MInv.
            AddExprWord(new DBNativeParser.TExtendedFunction("MGrWInv", new DBNativeParser.TEvaluateProc(_MInv)), "601", 6033);

            AddExprWord(new DBNativeParser.TExtendedFunction("MNtWInv", new DBNativeParser.TEvaluateProc(_MInv)), "601", 6034);

            AddExprWord(new DBNativeParser.TExtendedFunction("MWstInv", new DBNativeParser.TEvaluateProc(_MInv)), "601", 6035);

            // MVolInv, 6036, ends group "601".
            AddExprWord(new DBNativeParser.TExtendedFunction("MVolInv", new DBNativeParser.TEvaluateProc(_MInv)), "601", 6036);

            // Most S words take the id of their M counterpart plus 19, so MDC's 6021 gives SDC
            // 6040.
            AddExprWord(new DBNativeParser.TExtendedFunction("SDC", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "602", 6040);

            AddExprWord(new DBNativeParser.TExtendedFunction("SPCD", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "602", 6041);

            AddExprWord(new DBNativeParser.TExtendedFunction("SPCE", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "602", 6042);

            // SOTS has id 6032, below the rest of its group (6040..6052), and between the MMIT
            // (6031) and MGrWInv (6033) ids of group "601".
            AddExprWord(new DBNativeParser.TExtendedFunction("SOTS", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "602", 6032);

            // SNAD gets MNAD's 6025 + 19 = 6044.
            AddExprWord(new DBNativeParser.TExtendedFunction("SNAD", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "602", 6044);

            AddExprWord(new DBNativeParser.TExtendedFunction("SST", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "602", 6046);

            AddExprWord(new DBNativeParser.TExtendedFunction("SDDS", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "602", 6047);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAKP", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "602", 6048);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAKS", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "602", 6049);

            AddExprWord(new DBNativeParser.TExtendedFunction("SMIT", new DBNativeParser.TEvaluateProc(ResolveItemPriceOrTax)), "602", 6050);

            // SPT, 6052, has no M counterpart and calls ResolveServicePrice.
            AddExprWord(new DBNativeParser.TExtendedFunction("SPT", new DBNativeParser.TEvaluateProc(ResolveServicePrice)), "602", 6052);

            // The rebate words D*Rab (group "603"), F*Rab (group "604") and the unprefixed *Rab
            // (group "621", registered after the lookup loops) all use EvaluateRabatExpression
            // with a variable argument list. Only their ids 6500..6527 differ.
            AddExprWord(new DBNativeParser.TExtendedFunction("DSumRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "603", 6500);


            // DQntRab, 6501. The order Sum, Qnt, SumInc, QntInc, SumPer, QntPer, CntObj, Assort
            // repeats in each of the three rebate groups.
            AddExprWord(new DBNativeParser.TExtendedFunction("DQntRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "603", 6501);

            AddExprWord(new DBNativeParser.TExtendedFunction("DSumIncRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "603", 6502);

            AddExprWord(new DBNativeParser.TExtendedFunction("DQntIncRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "603", 6503);

            AddExprWord(new DBNativeParser.TExtendedFunction("DSumPerRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "603", 6504);

            AddExprWord(new DBNativeParser.TExtendedFunction("DQntPerRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "603", 6505);

            AddExprWord(new DBNativeParser.TExtendedFunction("DCntObjRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "603", 6506);

            AddExprWord(new DBNativeParser.TExtendedFunction("DAssortRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "603", 6507);

            // Each F word takes its D counterpart's id plus 10, so FSumRab is 6510.
            AddExprWord(new DBNativeParser.TExtendedFunction("FSumRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "604", 6510);

            AddExprWord(new DBNativeParser.TExtendedFunction("FQntRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "604", 6511);

            AddExprWord(new DBNativeParser.TExtendedFunction("FSumIncRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "604", 6512);

            AddExprWord(new DBNativeParser.TExtendedFunction("FQntIncRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "604", 6513);

            AddExprWord(new DBNativeParser.TExtendedFunction("FSumPerRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "604", 6514);

            AddExprWord(new DBNativeParser.TExtendedFunction("FQntPerRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "604", 6515);

            AddExprWord(new DBNativeParser.TExtendedFunction("FCntObjRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "604", 6516);

            // FAssortRab, 6517, ends group "604".
            AddExprWord(new DBNativeParser.TExtendedFunction("FAssortRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "604", 6517);

            // The base price list words take one argument. Their D and F variants take two and
            // share _DPriceBPL or _DPricePL, each in its own group "606".."610".
            AddExprWord(new DBNativeParser.TExtendedFunction("PriceBPL", new DBNativeParser.TEvaluateProc(_PriceBPL), 1), "605", 6060);

            // DPriceBPL, 6061, takes two arguments.
            AddExprWord(new DBNativeParser.TExtendedFunction("DPriceBPL", new DBNativeParser.TEvaluateProc(_DPriceBPL), 2), "606", 6061);

            // FPriceBPL, in group "607" with id 6062, shares _DPriceBPL.
            AddExprWord(new DBNativeParser.TExtendedFunction("FPriceBPL", new DBNativeParser.TEvaluateProc(_DPriceBPL), 2), "607", 6062);

            // PricePL, 6063, takes one argument.
            AddExprWord(new DBNativeParser.TExtendedFunction("PricePL", new DBNativeParser.TEvaluateProc(_PricePL), 1), "608", 6063);

            AddExprWord(new DBNativeParser.TExtendedFunction("DPricePL", new DBNativeParser.TEvaluateProc(_DPricePL), 2), "609", 6064);

            AddExprWord(new DBNativeParser.TExtendedFunction("FPricePL", new DBNativeParser.TEvaluateProc(_DPricePL), 2), "610", 6065);

            // SDCM takes two arguments, while SMDC, SMPCD and SMPCE take one. All four call
            // StockPrice.
            AddExprWord(new DBNativeParser.TExtendedFunction("SDCM", new DBNativeParser.TEvaluateProc(StockPrice), 2), "611", 6071);

            // SMDC, 6072.
            AddExprWord(new DBNativeParser.TExtendedFunction("SMDC", new DBNativeParser.TEvaluateProc(StockPrice), 1), "611", 6072);

            AddExprWord(new DBNativeParser.TExtendedFunction("SMPCD", new DBNativeParser.TEvaluateProc(StockPrice), 1), "611", 6073);

            AddExprWord(new DBNativeParser.TExtendedFunction("SMPCE", new DBNativeParser.TEvaluateProc(StockPrice), 1), "611", 6074);

            // Group "612" mixes several procedures (QuantityRebate, _KOPL, _KOTS, _SOPL,
            // CalcGroupRebate, _DMOTS). KPTO, KSTO and the K*OTS/K*NAD words are the one-argument
            // variants.
            AddExprWord(new DBNativeParser.TExtendedFunction("MKO", new DBNativeParser.TEvaluateProc(QuantityRebate)), "612", 6081);

            // KOPL takes 6083. Groups "612" and "627" fill one id range, 6081..6128, between them.
            AddExprWord(new DBNativeParser.TExtendedFunction("KOPL", new DBNativeParser.TEvaluateProc(_KOPL)), "612", 6083);

            // KRBP, 6087.
            AddExprWord(new DBNativeParser.TExtendedFunction("KRBP", new DBNativeParser.TEvaluateProc(_KOTS)), "612", 6087);

            // CRBP, 6092.
            AddExprWord(new DBNativeParser.TExtendedFunction("CRBP", new DBNativeParser.TEvaluateProc(_KOTS)), "612", 6092);

            // SOPL takes three arguments, 6096.
            AddExprWord(new DBNativeParser.TExtendedFunction("SOPL", new DBNativeParser.TEvaluateProc(_SOPL), 3), "612", 6096);

            // PTO, STO, DPTO, DSTO, KPTO and KSTO take 6100..6105, all through CalcGroupRebate.
            AddExprWord(new DBNativeParser.TExtendedFunction("PTO", new DBNativeParser.TEvaluateProc(CalcGroupRebate)), "612", 6100);

            AddExprWord(new DBNativeParser.TExtendedFunction("STO", new DBNativeParser.TEvaluateProc(CalcGroupRebate)), "612", 6101);

            AddExprWord(new DBNativeParser.TExtendedFunction("DPTO", new DBNativeParser.TEvaluateProc(CalcGroupRebate)), "612", 6102);

            AddExprWord(new DBNativeParser.TExtendedFunction("DSTO", new DBNativeParser.TEvaluateProc(CalcGroupRebate)), "612", 6103);

            // KPTO takes one argument.
            AddExprWord(new DBNativeParser.TExtendedFunction("KPTO", new DBNativeParser.TEvaluateProc(CalcGroupRebate), 1), "612", 6104);

            AddExprWord(new DBNativeParser.TExtendedFunction("KSTO", new DBNativeParser.TEvaluateProc(CalcGroupRebate), 1), "612", 6105);

            // DMOTS, DMNAD, DSOTS and DSNAD take 6107..6110 and pass no argument count.
            AddExprWord(new DBNativeParser.TExtendedFunction("DMOTS", new DBNativeParser.TEvaluateProc(_DMOTS)), "612", 6107);

            AddExprWord(new DBNativeParser.TExtendedFunction("DMNAD", new DBNativeParser.TEvaluateProc(_DMOTS)), "612", 6108);

            AddExprWord(new DBNativeParser.TExtendedFunction("DSOTS", new DBNativeParser.TEvaluateProc(_DMOTS)), "612", 6109);

            AddExprWord(new DBNativeParser.TExtendedFunction("DSNAD", new DBNativeParser.TEvaluateProc(_DMOTS)), "612", 6110);

            // Each K form here has the id of its D form plus 8, so DMOTS's 6107 gives KMOTS 6115.
            AddExprWord(new DBNativeParser.TExtendedFunction("KMOTS", new DBNativeParser.TEvaluateProc(_DMOTS), 1), "612", 6115);

            AddExprWord(new DBNativeParser.TExtendedFunction("KMNAD", new DBNativeParser.TEvaluateProc(_DMOTS), 1), "612", 6116);

            AddExprWord(new DBNativeParser.TExtendedFunction("KSOTS", new DBNativeParser.TEvaluateProc(_DMOTS), 1), "612", 6117);

            AddExprWord(new DBNativeParser.TExtendedFunction("KSNAD", new DBNativeParser.TEvaluateProc(_DMOTS), 1), "612", 6118);

            // MODOTS and SODPL take three arguments, and their D-prefixed forms in group "614"
            // take four.
            AddExprWord(new DBNativeParser.TExtendedFunction("MODOTS", new DBNativeParser.TEvaluateProc(_MOOTS), 3), "613", 6130);

            // SODPL shares _SOPL with SOPL and DSOPL.
            AddExprWord(new DBNativeParser.TExtendedFunction("SODPL", new DBNativeParser.TEvaluateProc(_SOPL), 3), "613", 6131);

            // DMOOTS, 6140, takes four arguments.
            AddExprWord(new DBNativeParser.TExtendedFunction("DMOOTS", new DBNativeParser.TEvaluateProc(_MOOTS), 4), "614", 6140);

            // DSOPL, 6141, takes four arguments.
            AddExprWord(new DBNativeParser.TExtendedFunction("DSOPL", new DBNativeParser.TEvaluateProc(_SOPL), 4), "614", 6141);

            // MKDO and KODPL (6151 and 6152) pass no argument count.
            AddExprWord(new DBNativeParser.TExtendedFunction("MKDO", new DBNativeParser.TEvaluateProc(GetDatedQuantityRebate)), "615", 6151);

            AddExprWord(new DBNativeParser.TExtendedFunction("KODPL", new DBNativeParser.TEvaluateProc(_KODPL)), "615", 6152);

            // DMKO and DKOPL (6160 and 6161) take one argument each and share procedures with MKDO
            // and KODPL.
            AddExprWord(new DBNativeParser.TExtendedFunction("DMKO", new DBNativeParser.TEvaluateProc(GetDatedQuantityRebate), 1), "616", 6160);

            AddExprWord(new DBNativeParser.TExtendedFunction("DKOPL", new DBNativeParser.TEvaluateProc(_KODPL), 1), "616", 6161);

            // The four loops turn LookupTable rows into formula words that all use _RSTU. Each
            // block gets its own group and id base, 6200, 6250, 6300 and 6350, plus the index
            // within the block plus one. Rows with flag "0" are skipped, and their ids are left
            // unused.
            I = 0;
            // 25 is the size of the ArticleVchHead block (rows 0..24). It must match that block,
            // or the loop will take rows from the next block.
            while (I < 25)
            {
                // string.Equals("0") compares ordinally, so only the exact text "0" skips a row. A
                // null flag in a row the loop reads would throw NullReferenceException; every row
                // from 0 to 126 has column 3 set.
                if (!LookupTable[I, 3].Equals("0"))
                {
                    // _RSTU is shared by every generated word, so the word text or the id is what
                    // selects the LookupTable row at evaluation time.
                    AddExprWord(new DBNativeParser.TExtendedFunction(LookupTable[I, 0], new DBNativeParser.TEvaluateProc(_RSTU)), "617", 6200 + I + 1);
                }
                // I + 1 is computed as int, so the cast is needed to store it back. The largest
                // value stored here is 25.
                I = (short)(I + 1);
            }
            // Second block: 36 rows starting at 25, so the last row read is 60. Ids run
            // 6251..6286.
            I = 0;
            // The bound 36 is the size of the ArticleVchRows block.
            while (I < 36)
            {
                // When I = 35 the row read is 60, ARTS, whose flag is "2".
                if (!LookupTable[I + 25, 3].Equals("0"))
                {
                    // ARSO2 at row 29 has I = 4 and becomes 6250 + 4 + 1 = 6255.
                    AddExprWord(new DBNativeParser.TExtendedFunction(LookupTable[I + 25, 0], new DBNativeParser.TEvaluateProc(_RSTU)), "618", 6250 + I + 1);
                }
                I = (short)(I + 1);
            }
            // Third block: 30 rows starting at 61, so the last row read is 90. Ids run 6301..6330
            // with 6312 and 6313 unused.
            I = 0;
            // The bound 30 is the size of the InvoicesHead block.
            while (I < 30)
            {
                // At I = 11 and I = 12 the rows are 72 and 73, whose flag "0" leaves 6312 and 6313
                // without words.
                if (!LookupTable[I + 61, 3].Equals("0"))
                {
                    // IHSBO at row 83 has I = 22 and becomes 6300 + 22 + 1 = 6323.
                    AddExprWord(new DBNativeParser.TExtendedFunction(LookupTable[I + 61, 0], new DBNativeParser.TEvaluateProc(_RSTU)), "619", 6300 + I + 1);
                }
                I = (short)(I + 1);
            }
            // Fourth block: 36 rows starting at 91, so the last row read is 126. Ids run
            // 6351..6386.
            I = 0;
            // The bound 36 matches the InvoicesRows block.
            while (I < 36)
            {
                // Every row in this block has flag "2", so this check never skips a row.
                if (!LookupTable[I + 91, 3].Equals("0"))
                {
                    // IRCSA at row 106 has I = 15 and becomes 6350 + 15 + 1 = 6366.
                    AddExprWord(new DBNativeParser.TExtendedFunction(LookupTable[I + 91, 0], new DBNativeParser.TEvaluateProc(_RSTU)), "620", 6350 + I + 1);
                }
                I = (short)(I + 1);
            }

            // Registered after the loops, but the dictionary is keyed by word, so the order only
            // matters if a word here repeats one generated above. SumRab and the other words in
            // this group do not.
            AddExprWord(new DBNativeParser.TExtendedFunction("SumRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "621", 6520);


            // QntRab takes 6521, its D counterpart's 6501 plus 20.
            AddExprWord(new DBNativeParser.TExtendedFunction("QntRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "621", 6521);

            AddExprWord(new DBNativeParser.TExtendedFunction("SumIncRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "621", 6522);

            AddExprWord(new DBNativeParser.TExtendedFunction("QntIncRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "621", 6523);

            AddExprWord(new DBNativeParser.TExtendedFunction("SumPerRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "621", 6524);

            AddExprWord(new DBNativeParser.TExtendedFunction("QntPerRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "621", 6525);

            AddExprWord(new DBNativeParser.TExtendedFunction("CntObjRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "621", 6526);

            // AssortRab, 6527, ends group "621".
            AddExprWord(new DBNativeParser.TExtendedFunction("AssortRab", new DBNativeParser.TEvaluateProc(EvaluateRabatExpression), -1), "621", 6527);

            // PTO1..PTO3 and STO1..STO3 go through RowRabatValue. Their ids 6401..6413 lie between
            // the invoice row block (up to 6386) and the offer row words (from 6421).
            AddExprWord(new DBNativeParser.TExtendedFunction("PTO1", new DBNativeParser.TEvaluateProc(RowRabatValue)), "622", 6401);

            // PTO2, 6402.
            AddExprWord(new DBNativeParser.TExtendedFunction("PTO2", new DBNativeParser.TEvaluateProc(RowRabatValue)), "622", 6402);

            AddExprWord(new DBNativeParser.TExtendedFunction("PTO3", new DBNativeParser.TEvaluateProc(RowRabatValue)), "622", 6403);

            // STO1..STO3 are in group "623", with ids ten above PTO1..PTO3.
            AddExprWord(new DBNativeParser.TExtendedFunction("STO1", new DBNativeParser.TEvaluateProc(RowRabatValue)), "623", 6411);

            AddExprWord(new DBNativeParser.TExtendedFunction("STO2", new DBNativeParser.TEvaluateProc(RowRabatValue)), "623", 6412);

            AddExprWord(new DBNativeParser.TExtendedFunction("STO3", new DBNativeParser.TEvaluateProc(RowRabatValue)), "623", 6413);

            // Every OfferRowTable row is registered, with no flag check, as a _Inv_Ch word with id
            // 6420 + index + 1. ORCount bounds the loop, so it must not exceed the filled rows.
            I = 0;
            // The counter starts again from 0. With 13 filled rows the last index read is 12.
            while (I < ORCount)
            {
                // ORPRC at index 7 becomes 6420 + 7 + 1 = 6428 in group "624", and every word from
                // this loop calls _Inv_Ch.
                AddExprWord(new DBNativeParser.TExtendedFunction(OfferRowTable[I, 0], new DBNativeParser.TEvaluateProc(_Inv_Ch)), "624", 6420 + I + 1);
                I = (short)(I + 1);
            }

            // PromoPrice takes one argument, in group "625" with id 6481.
            AddExprWord(new DBNativeParser.TExtendedFunction("PromoPrice", new DBNativeParser.TEvaluateProc(_PromoPrice), 1), "625", 6481);

            // BPLCol takes one argument and calls _BPLCOL, in group "626" with id 6482.
            AddExprWord(new DBNativeParser.TExtendedFunction("BPLCol", new DBNativeParser.TEvaluateProc(_BPLCOL), 1), "626", 6482);

            // The K/O/C OTS and NAD words of group "627" reuse _KOTS and _DMOTS. KRBP and CRBP in
            // group "612" also use _KOTS, so that procedure serves ids from both groups.
            AddExprWord(new DBNativeParser.TExtendedFunction("KOTS", new DBNativeParser.TEvaluateProc(_KOTS)), "627", 6085);

            AddExprWord(new DBNativeParser.TExtendedFunction("KNAD", new DBNativeParser.TEvaluateProc(_KOTS)), "627", 6086);

            AddExprWord(new DBNativeParser.TExtendedFunction("OOTS", new DBNativeParser.TEvaluateProc(_KOTS)), "627", 6088);

            AddExprWord(new DBNativeParser.TExtendedFunction("ONAD", new DBNativeParser.TEvaluateProc(_KOTS)), "627", 6089);

            AddExprWord(new DBNativeParser.TExtendedFunction("COTS", new DBNativeParser.TEvaluateProc(_KOTS)), "627", 6090);

            AddExprWord(new DBNativeParser.TExtendedFunction("CNAD", new DBNativeParser.TEvaluateProc(_KOTS)), "627", 6091);

            // MOOTS takes three arguments, 6094, like MODOTS in group "613".
            AddExprWord(new DBNativeParser.TExtendedFunction("MOOTS", new DBNativeParser.TEvaluateProc(_MOOTS), 3), "627", 6094);

            // IOTS takes one argument, 6098.
            AddExprWord(new DBNativeParser.TExtendedFunction("IOTS", new DBNativeParser.TEvaluateProc(_IOTS), 1), "627", 6098);

            // DKOTS..DCNAD take 6111..6114 through _DMOTS and pass no argument count.
            AddExprWord(new DBNativeParser.TExtendedFunction("DKOTS", new DBNativeParser.TEvaluateProc(_DMOTS)), "627", 6111);

            AddExprWord(new DBNativeParser.TExtendedFunction("DKNAD", new DBNativeParser.TEvaluateProc(_DMOTS)), "627", 6112);

            AddExprWord(new DBNativeParser.TExtendedFunction("DCOTS", new DBNativeParser.TEvaluateProc(_DMOTS)), "627", 6113);

            AddExprWord(new DBNativeParser.TExtendedFunction("DCNAD", new DBNativeParser.TEvaluateProc(_DMOTS)), "627", 6114);

            // KKOTS..KCNAD take 6119..6122 and one argument, eight above DKOTS..DCNAD.
            AddExprWord(new DBNativeParser.TExtendedFunction("KKOTS", new DBNativeParser.TEvaluateProc(_DMOTS), 1), "627", 6119);

            AddExprWord(new DBNativeParser.TExtendedFunction("KKNAD", new DBNativeParser.TEvaluateProc(_DMOTS), 1), "627", 6120);

            AddExprWord(new DBNativeParser.TExtendedFunction("KCOTS", new DBNativeParser.TEvaluateProc(_DMOTS), 1), "627", 6121);

            AddExprWord(new DBNativeParser.TExtendedFunction("KCNAD", new DBNativeParser.TEvaluateProc(_DMOTS), 1), "627", 6122);

            // DOOTS and DONAD take 6125 and 6126.
            AddExprWord(new DBNativeParser.TExtendedFunction("DOOTS", new DBNativeParser.TEvaluateProc(_DMOTS)), "627", 6125);

            AddExprWord(new DBNativeParser.TExtendedFunction("DONAD", new DBNativeParser.TEvaluateProc(_DMOTS)), "627", 6126);

            // KOOTS and KONAD take 6127 and 6128, with one argument each.
            AddExprWord(new DBNativeParser.TExtendedFunction("KOOTS", new DBNativeParser.TEvaluateProc(_DMOTS), 1), "627", 6127);

            AddExprWord(new DBNativeParser.TExtendedFunction("KONAD", new DBNativeParser.TEvaluateProc(_DMOTS), 1), "627", 6128);

            // SumWithoutVAT and the three words after it use the same text as LookupTable column
            // names. They resolve through _MT_By_Context, which also serves MonthAAD and MonthRF.
            AddExprWord(new DBNativeParser.TExtendedFunction("SumWithoutVAT", new DBNativeParser.TEvaluateProc(_MT_By_Context)), "628", 6600);

            // SumWithVAT, 6601.
            AddExprWord(new DBNativeParser.TExtendedFunction("SumWithVAT", new DBNativeParser.TEvaluateProc(_MT_By_Context)), "628", 6601);

            AddExprWord(new DBNativeParser.TExtendedFunction("CSumWithoutVAT", new DBNativeParser.TEvaluateProc(_MT_By_Context)), "628", 6602);

            AddExprWord(new DBNativeParser.TExtendedFunction("CSumWithVAT", new DBNativeParser.TEvaluateProc(_MT_By_Context)), "628", 6603);

            // The P*, S* and M* field words of group "629" take one argument through _GroupY. PKP
            // takes none and uses _GroupY_1, and TABL takes two and uses _GroupY_2. TABL's id 6663
            // sits inside the M* range.
            AddExprWord(new DBNativeParser.TExtendedFunction("PFN", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6640);

            // PINT, 6641. The S and M sets have no INT word.
            AddExprWord(new DBNativeParser.TExtendedFunction("PINT", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6641);

            AddExprWord(new DBNativeParser.TExtendedFunction("PFLT", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6642);

            AddExprWord(new DBNativeParser.TExtendedFunction("PDATE", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6643);

            AddExprWord(new DBNativeParser.TExtendedFunction("PHOUR", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6644);

            AddExprWord(new DBNativeParser.TExtendedFunction("PDH", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6645);

            AddExprWord(new DBNativeParser.TExtendedFunction("PSTR", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6646);

            // PKP is an integer function with no argument count, 6647.
            AddExprWord(new DBNativeParser.TIntegerFunction("PKP", new DBNativeParser.TEvaluateProc(_GroupY_1)), "629", 6647);

            // The S set starts at 6650, ten above PFN's 6640, and repeats FN, FLT, DATE, HOUR, DH
            // and STR.
            AddExprWord(new DBNativeParser.TExtendedFunction("SFN", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6650);

            AddExprWord(new DBNativeParser.TExtendedFunction("SFLT", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6651);

            AddExprWord(new DBNativeParser.TExtendedFunction("SDATE", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6652);

            AddExprWord(new DBNativeParser.TExtendedFunction("SHOUR", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6653);

            AddExprWord(new DBNativeParser.TExtendedFunction("SDH", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6654);

            AddExprWord(new DBNativeParser.TExtendedFunction("SSTR", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6655);

            // The M set starts at 6660.
            AddExprWord(new DBNativeParser.TExtendedFunction("MFN", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6660);

            AddExprWord(new DBNativeParser.TExtendedFunction("MFLT", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6661);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSTR", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6662);

            // MDATE, MHOUR and MDH return strings, while their P* and S* counterparts are
            // registered as extended (numeric) functions.
            AddExprWord(new DBNativeParser.TStringFunction("MDATE", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6664);

            AddExprWord(new DBNativeParser.TStringFunction("MHOUR", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6665);

            AddExprWord(new DBNativeParser.TStringFunction("MDH", new DBNativeParser.TEvaluateProc(_GroupY), 1), "629", 6666);

            AddExprWord(new DBNativeParser.TExtendedFunction("TABL", new DBNativeParser.TEvaluateProc(_GroupY_2), 2), "629", 6663);

            // KFAK, 6670, is an integer function that calls InvoiceKind.
            AddExprWord(new DBNativeParser.TIntegerFunction("KFAK", new DBNativeParser.TEvaluateProc(InvoiceKind)), "630", 6670);

            // KRow takes one argument and returns a boolean, 6675. SKRow in group "806" is its
            // supply form.
            AddExprWord(new DBNativeParser.TBooleanFunction("KRow", new DBNativeParser.TEvaluateProc(_KRow), 1), "630", 6675);

            // SRQntSDR and SRSQntSDR take 6671 and 6672.
            AddExprWord(new DBNativeParser.TExtendedFunction("SRQntSDR", new DBNativeParser.TEvaluateProc(_InvGroup_V1G1)), "631", 6671);

            AddExprWord(new DBNativeParser.TExtendedFunction("SRSQntSDR", new DBNativeParser.TEvaluateProc(_InvGroup_V1G1)), "631", 6672);

            // FQntSDR and FSQntSDR, in group "632", take 6673 and 6674, so the ids 6670..6675 are
            // spread over groups "630".."632".
            AddExprWord(new DBNativeParser.TExtendedFunction("FQntSDR", new DBNativeParser.TEvaluateProc(_InvGroup_V1G1)), "632", 6673);

            AddExprWord(new DBNativeParser.TExtendedFunction("FSQntSDR", new DBNativeParser.TEvaluateProc(_InvGroup_V1G1)), "632", 6674);

            // InvDigitSign returns an integer, while the supply form SINVDIGITSIGN in group "810"
            // is registered as an extended function.
            AddExprWord(new DBNativeParser.TIntegerFunction("InvDigitSign", new DBNativeParser.TEvaluateProc(_InvGroup_D1), 1), "633", 6331);

            // InvDigitSign's 6331 and InvDateSign's 6341 fall between the generated invoice head
            // ids (up to 6330) and the invoice row ids (from 6351).
            AddExprWord(new DBNativeParser.TStringFunction("InvDateSign", new DBNativeParser.TEvaluateProc(_InvGroup_E1), 1), "634", 6341);

            // TOOTS and DTOOTS take one argument, and KDTOOTS takes two.
            AddExprWord(new DBNativeParser.TExtendedFunction("TOOTS", new DBNativeParser.TEvaluateProc(_TOOTS), 1), "635", 6620);

            AddExprWord(new DBNativeParser.TExtendedFunction("DTOOTS", new DBNativeParser.TEvaluateProc(_TOOTS), 1), "635", 6621);

            // KDTOOTS, 6622.
            AddExprWord(new DBNativeParser.TExtendedFunction("KDTOOTS", new DBNativeParser.TEvaluateProc(_TOOTS), 2), "635", 6622);

            // CTC is alone in group "636", with id 6630.
            AddExprWord(new DBNativeParser.TExtendedFunction("CTC", new DBNativeParser.TEvaluateProc(ReadCtcContext)), "636", 6630);

            // PAVIH passes no argument count, 6710. SPAVIH in group "807" is its supply form.
            AddExprWord(new DBNativeParser.TBooleanFunction("PAVIH", new DBNativeParser.TEvaluateProc(_PAVIH)), "637", 6710);

            // The D* direction words (group "638") and their supply counterparts SD* (group "808")
            // take one argument. DSTORE, DCNE and DCACC return integers, and the rest return
            // extended values.
            AddExprWord(new DBNativeParser.TIntegerFunction("DSTORE", new DBNativeParser.TEvaluateProc(_Group638), 1), "638", 6720);

            // DSEC, 6721.
            AddExprWord(new DBNativeParser.TExtendedFunction("DSEC", new DBNativeParser.TEvaluateProc(_Group638), 1), "638", 6721);

            AddExprWord(new DBNativeParser.TExtendedFunction("DEMPL", new DBNativeParser.TEvaluateProc(_Group638), 1), "638", 6722);

            AddExprWord(new DBNativeParser.TExtendedFunction("DORD", new DBNativeParser.TEvaluateProc(_Group638), 1), "638", 6723);

            AddExprWord(new DBNativeParser.TExtendedFunction("DACT", new DBNativeParser.TEvaluateProc(_Group638), 1), "638", 6724);

            AddExprWord(new DBNativeParser.TExtendedFunction("DCCE", new DBNativeParser.TEvaluateProc(_Group638), 1), "638", 6725);

            // DCNE and DCACC are integer functions, 6726 and 6727.
            AddExprWord(new DBNativeParser.TIntegerFunction("DCNE", new DBNativeParser.TEvaluateProc(_Group638), 1), "638", 6726);

            AddExprWord(new DBNativeParser.TIntegerFunction("DCACC", new DBNativeParser.TEvaluateProc(_Group638), 1), "638", 6727);

            // IHSPAMO..IHSCKAMO take 6750..6753. Their supply forms in group "809" have ids 1500
            // higher.
            AddExprWord(new DBNativeParser.TExtendedFunction("IHSPAMO", new DBNativeParser.TEvaluateProc(_Group639)), "639", 6750);

            AddExprWord(new DBNativeParser.TExtendedFunction("IHSKAMO", new DBNativeParser.TEvaluateProc(_Group639)), "639", 6751);

            AddExprWord(new DBNativeParser.TExtendedFunction("IHSCPAMO", new DBNativeParser.TEvaluateProc(_Group639)), "639", 6752);

            AddExprWord(new DBNativeParser.TExtendedFunction("IHSCKAMO", new DBNativeParser.TEvaluateProc(_Group639)), "639", 6753);

            // IHLCNC and IHLCCP are integer functions, 6760 and 6761.
            AddExprWord(new DBNativeParser.TIntegerFunction("IHLCNC", new DBNativeParser.TEvaluateProc(_InvoiceLeaseContract)), "640", 6760);

            AddExprWord(new DBNativeParser.TIntegerFunction("IHLCCP", new DBNativeParser.TEvaluateProc(_InvoiceLeaseContract)), "640", 6761);

            // IHLCPP and IHLCMP return extended values, 6762 and 6763.
            AddExprWord(new DBNativeParser.TExtendedFunction("IHLCPP", new DBNativeParser.TEvaluateProc(_InvoiceLeaseContract)), "640", 6762);

            AddExprWord(new DBNativeParser.TExtendedFunction("IHLCMP", new DBNativeParser.TEvaluateProc(_InvoiceLeaseContract)), "640", 6763);

            // StoreSum is alone in group "641", with id 6770.
            AddExprWord(new DBNativeParser.TExtendedFunction("StoreSum", new DBNativeParser.TEvaluateProc(_StoreSum)), "641", 6770);

            // The supply document words SAH*, SAR*, SIH* and SIR* repeat the sales head and row
            // abbreviations with an S prefix. Each set uses a single procedure, so ids 8001..8171
            // must stay unique.
            AddExprWord(new DBNativeParser.TExtendedFunction("SAHSMZ", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8001);

            // SAHSDT, 8002.
            AddExprWord(new DBNativeParser.TExtendedFunction("SAHSDT", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8002);

            // SAHSET, 8003, has no counterpart among the LookupTable words.
            AddExprWord(new DBNativeParser.TExtendedFunction("SAHSET", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8003);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHSO", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8004);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHSMO", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8005);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHSDO", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8006);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHSD", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8007);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHSP", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8008);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHSKO", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8009);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHSKP", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8010);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHCSMZ", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8011);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHCSO", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8012);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHCSMO", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8013);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHCSDO", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8014);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHCSD", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8015);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHCSP", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8016);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHCSKO", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8017);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHCSKP", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8018);

            // SAHIS, 8019, also has no LookupTable counterpart.
            AddExprWord(new DBNativeParser.TExtendedFunction("SAHIS", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8019);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHVK", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8020);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHSPC", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8021);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHSFP", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8022);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHCSPC", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8023);

            AddExprWord(new DBNativeParser.TExtendedFunction("SAHCSFP", new DBNativeParser.TEvaluateProc(SupplyArtVchHeadValue)), "801", 8024);

            // Unlike the sales row words, the SAR* words carry one unsuffixed rebate each (SARSO,
            // SAPTO, SASTTO) instead of the 1..3 variants.
            AddExprWord(new DBNativeParser.TExtendedFunction("SARSMZ", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8050);

            // SARSDT, 8051.
            AddExprWord(new DBNativeParser.TExtendedFunction("SARSDT", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8051);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARSO", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8052);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARSMO", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8053);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARSDO", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8054);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARSD", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8055);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARSP", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8056);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARSKO", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8057);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARSKP", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8058);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARCSMZ", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8059);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARCSO", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8060);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARCSMO", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8061);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARCSDO", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8062);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARCSD", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8063);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARCSP", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8064);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARCSKO", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8065);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARCSKP", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8066);

            // SAPTO and SASTTO take 8067 and 8068.
            AddExprWord(new DBNativeParser.TExtendedFunction("SAPTO", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8067);

            AddExprWord(new DBNativeParser.TExtendedFunction("SASTTO", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8068);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARTC", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8069);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARTS", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8070);

            AddExprWord(new DBNativeParser.TExtendedFunction("SARIS", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8071);

            // SARQNT, 8072, ends group "802".
            AddExprWord(new DBNativeParser.TExtendedFunction("SARQNT", new DBNativeParser.TEvaluateProc(_SAVR)), "802", 8072);

            // Group "803" starts at 8101.
            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSMZ", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8101);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSDT", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8102);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSET", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8103);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSO", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8104);

            // SIHSNO and SIHSBO (8105 and 8111) correspond to IHSNO and IHSBO, which only the
            // invoice head block has. Group "801" has no such words.
            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSNO", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8105);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSMO", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8106);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSDO", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8107);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSD", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8108);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSP", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8109);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSKO", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8110);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSBO", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8111);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSKP", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8112);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHCSMZ", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8113);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHCSO", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8114);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHCSNO", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8115);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHCSMO", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8116);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHCSDO", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8117);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHCSD", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8118);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHCSP", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8119);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHCSKO", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8120);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHCSBO", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8121);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHCSKP", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8122);

            // SIHIS, 8123.
            AddExprWord(new DBNativeParser.TExtendedFunction("SIHIS", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8123);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHVK", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8124);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSPC", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8125);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSFP", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8126);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHCSPC", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8127);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHCSFP", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8128);

            // SIHCASHINV is the only boolean word among the supply invoice head values, though it
            // shares SupplyInvoiceHeadValue with the numeric ones.
            AddExprWord(new DBNativeParser.TBooleanFunction("SIHCASHINV", new DBNativeParser.TEvaluateProc(SupplyInvoiceHeadValue)), "803", 8129);

            // Group "804" starts at 8150 and, unlike group "802", has no SDT row word.
            AddExprWord(new DBNativeParser.TExtendedFunction("SIRSMZ", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8150);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRSO", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8151);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRSMO", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8152);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRSDO", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8153);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRSD", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8154);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRSP", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8155);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRSKO", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8156);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRSKP", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8157);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRCSMZ", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8158);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRCSO", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8159);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRCSMO", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8160);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRCSDO", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8161);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRCSD", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8162);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRCSP", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8163);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRCSKO", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8164);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRCSKP", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8165);

            // SIPTO and SISTO take 8166 and 8167.
            AddExprWord(new DBNativeParser.TExtendedFunction("SIPTO", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8166);

            AddExprWord(new DBNativeParser.TExtendedFunction("SISTO", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8167);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRTC", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8168);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRTS", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8169);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIRIS", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8170);

            // SIRQNT, 8171, ends group "804".
            AddExprWord(new DBNativeParser.TExtendedFunction("SIRQNT", new DBNativeParser.TEvaluateProc(SupplyInvoiceRowValue)), "804", 8171);

            // SSRPRC, SSRSUM and SSRQNT share _SuppRows and take 8200..8202.
            AddExprWord(new DBNativeParser.TExtendedFunction("SSRPRC", new DBNativeParser.TEvaluateProc(_SuppRows)), "805", 8200);

            AddExprWord(new DBNativeParser.TExtendedFunction("SSRSUM", new DBNativeParser.TEvaluateProc(_SuppRows)), "805", 8201);

            AddExprWord(new DBNativeParser.TExtendedFunction("SSRQNT", new DBNativeParser.TEvaluateProc(_SuppRows)), "805", 8202);

            // SKRow takes one argument, 8210.
            AddExprWord(new DBNativeParser.TBooleanFunction("SKRow", new DBNativeParser.TEvaluateProc(_SKRow), 1), "806", 8210);

            // KindTC is an integer function, 8211.
            AddExprWord(new DBNativeParser.TIntegerFunction("KindTC", new DBNativeParser.TEvaluateProc(_KindTC)), "806", 8211);

            // SPAVIH, 8220.
            AddExprWord(new DBNativeParser.TBooleanFunction("SPAVIH", new DBNativeParser.TEvaluateProc(_SPAVIH)), "807", 8220);

            // Each SD word has the id of its D counterpart plus 1510, so DSTORE's 6720 gives
            // SDSTORE 8230. The integer or extended type matches as well.
            AddExprWord(new DBNativeParser.TIntegerFunction("SDSTORE", new DBNativeParser.TEvaluateProc(_Group808), 1), "808", 8230);

            AddExprWord(new DBNativeParser.TExtendedFunction("SDSEC", new DBNativeParser.TEvaluateProc(_Group808), 1), "808", 8231);

            AddExprWord(new DBNativeParser.TExtendedFunction("SDEMPL", new DBNativeParser.TEvaluateProc(_Group808), 1), "808", 8232);

            AddExprWord(new DBNativeParser.TExtendedFunction("SDORD", new DBNativeParser.TEvaluateProc(_Group808), 1), "808", 8233);

            AddExprWord(new DBNativeParser.TExtendedFunction("SDACT", new DBNativeParser.TEvaluateProc(_Group808), 1), "808", 8234);

            AddExprWord(new DBNativeParser.TExtendedFunction("SDCCE", new DBNativeParser.TEvaluateProc(_Group808), 1), "808", 8235);

            AddExprWord(new DBNativeParser.TIntegerFunction("SDCNE", new DBNativeParser.TEvaluateProc(_Group808), 1), "808", 8236);

            AddExprWord(new DBNativeParser.TIntegerFunction("SDCACC", new DBNativeParser.TEvaluateProc(_Group808), 1), "808", 8237);

            // SIHSPAMO gets 6750 + 1500 = 8250.
            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSPAMO", new DBNativeParser.TEvaluateProc(_Group809)), "809", 8250);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSKAMO", new DBNativeParser.TEvaluateProc(_Group809)), "809", 8251);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSCPAMO", new DBNativeParser.TEvaluateProc(_Group809)), "809", 8252);

            AddExprWord(new DBNativeParser.TExtendedFunction("SIHSCKAMO", new DBNativeParser.TEvaluateProc(_Group809)), "809", 8253);

            // SINVDIGITSIGN takes one argument, 8290.
            AddExprWord(new DBNativeParser.TExtendedFunction("SINVDIGITSIGN", new DBNativeParser.TEvaluateProc(_InvGroup_K), 1), "810", 8290);

            // SINVDATESIGN returns a string from one argument, 8291.
            AddExprWord(new DBNativeParser.TStringFunction("SINVDATESIGN", new DBNativeParser.TEvaluateProc(_InvGroup_L), 1), "811", 8291);

            // The payment record sums of groups "901" and "902" all use _PayRec_Group901. Only the
            // CPRDOF* words and PRDOFRT take one argument.
            AddExprWord(new DBNativeParser.TExtendedFunction("PRDOCSUM", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9101);

            // The PRDOCSUM words come in triples (PRDOCSUM, CPRDOCSUM, CPRDOCBSUM) for the plain
            // form and for suffixes 1..4, so the id is 9101 + 3 * suffix + position.
            AddExprWord(new DBNativeParser.TExtendedFunction("CPRDOCSUM", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9102);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRDOCBSUM", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9103);

            // PRDOCSUM1 gets 9101 + 3 = 9104.
            AddExprWord(new DBNativeParser.TExtendedFunction("PRDOCSUM1", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9104);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRDOCSUM1", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9105);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRDOCBSUM1", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9106);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRDOCSUM2", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9107);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRDOCSUM2", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9108);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRDOCBSUM2", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9109);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRDOCSUM3", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9110);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRDOCSUM3", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9111);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRDOCBSUM3", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9112);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRDOCSUM4", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9113);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRDOCSUM4", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9114);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRDOCBSUM4", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9115);

            // PRDOFSOV, PRDOFSV and PRDOFSWV take 9116..9118.
            AddExprWord(new DBNativeParser.TExtendedFunction("PRDOFSOV", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9116);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRDOFSV", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9117);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRDOFSWV", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9118);

            // CPRDOFSOV..CPRDOFWV take 9119..9121.
            AddExprWord(new DBNativeParser.TExtendedFunction("CPRDOFSOV", new DBNativeParser.TEvaluateProc(_PayRec_Group901), 1), "901", 9119);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRDOFSV", new DBNativeParser.TEvaluateProc(_PayRec_Group901), 1), "901", 9120);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRDOFWV", new DBNativeParser.TEvaluateProc(_PayRec_Group901), 1), "901", 9121);

            // PRCRTSOV..CPRCRTSBV take 9122..9127.
            AddExprWord(new DBNativeParser.TExtendedFunction("PRCRTSOV", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9122);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRCRTSV", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9123);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRCRTSBV", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9124);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRCRTSOV", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9125);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRCRTSV", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9126);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRCRTSBV", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "901", 9127);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRDOCRT", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "902", 9150);

            // PRDOFRT has id 9154, which leaves 9151..9153 unused in group "902".
            AddExprWord(new DBNativeParser.TExtendedFunction("PRDOFRT", new DBNativeParser.TEvaluateProc(_PayRec_Group901), 1), "902", 9154);

            // PRDOCCRT, 9155.
            AddExprWord(new DBNativeParser.TExtendedFunction("PRDOCCRT", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "902", 9155);

            // PRDOCKPD is an integer function, 9156.
            AddExprWord(new DBNativeParser.TIntegerFunction("PRDOCKPD", new DBNativeParser.TEvaluateProc(_PayRec_Group901)), "902", 9156);

            // PRIDSMO, 9160. Group "903" calls _PayRec_Group903.
            AddExprWord(new DBNativeParser.TExtendedFunction("PRIDSMO", new DBNativeParser.TEvaluateProc(_PayRec_Group903)), "903", 9160);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRIDSD", new DBNativeParser.TEvaluateProc(_PayRec_Group903)), "903", 9161);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRIDSKP", new DBNativeParser.TEvaluateProc(_PayRec_Group903)), "903", 9162);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRIDSMO", new DBNativeParser.TEvaluateProc(_PayRec_Group903)), "903", 9163);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRIDSD", new DBNativeParser.TEvaluateProc(_PayRec_Group903)), "903", 9164);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRIDSKP", new DBNativeParser.TEvaluateProc(_PayRec_Group903)), "903", 9165);

            // CPRIDSTD, 9166, has no unprefixed counterpart.
            AddExprWord(new DBNativeParser.TExtendedFunction("CPRIDSTD", new DBNativeParser.TEvaluateProc(_PayRec_Group903)), "903", 9166);

            // Group "904" starts at 9170 and calls _PayRec_Group904.
            AddExprWord(new DBNativeParser.TExtendedFunction("PRISSMO", new DBNativeParser.TEvaluateProc(_PayRec_Group904)), "904", 9170);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRISSD", new DBNativeParser.TEvaluateProc(_PayRec_Group904)), "904", 9171);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRISSKP", new DBNativeParser.TEvaluateProc(_PayRec_Group904)), "904", 9172);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRISSMO", new DBNativeParser.TEvaluateProc(_PayRec_Group904)), "904", 9173);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRISSD", new DBNativeParser.TEvaluateProc(_PayRec_Group904)), "904", 9174);

            AddExprWord(new DBNativeParser.TExtendedFunction("CPRISSKP", new DBNativeParser.TEvaluateProc(_PayRec_Group904)), "904", 9175);

            // The digit and date sign words for payment records take one argument each, like the
            // other digit and date sign words.
            AddExprWord(new DBNativeParser.TExtendedFunction("PayRecDigitSign", new DBNativeParser.TEvaluateProc(PayRecDigitSign), 1), "905", 9180);

            AddExprWord(new DBNativeParser.TStringFunction("PayRecDateSign", new DBNativeParser.TEvaluateProc(PayRecDateSign), 1), "906", 9181);

            // PRPartHO..PRORD take 9185..9195.
            AddExprWord(new DBNativeParser.TExtendedFunction("PRPartHO", new DBNativeParser.TEvaluateProc(_PayRecDirections)), "907", 9185);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRPartner", new DBNativeParser.TEvaluateProc(_PayRecDirections)), "907", 9186);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRAccPers", new DBNativeParser.TEvaluateProc(_PayRecDirections)), "907", 9187);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRACT", new DBNativeParser.TEvaluateProc(_PayRecDirections)), "907", 9188);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRSEC", new DBNativeParser.TEvaluateProc(_PayRecDirections)), "907", 9189);

            // PRSTORE is an integer function, like DSTORE and SDSTORE.
            AddExprWord(new DBNativeParser.TIntegerFunction("PRSTORE", new DBNativeParser.TEvaluateProc(_PayRecDirections)), "907", 9190);

            AddExprWord(new DBNativeParser.TExtendedFunction("PREMPL", new DBNativeParser.TEvaluateProc(_PayRecDirections)), "907", 9191);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRTRMN", new DBNativeParser.TEvaluateProc(_PayRecDirections)), "907", 9192);

            AddExprWord(new DBNativeParser.TIntegerFunction("PRCNE", new DBNativeParser.TEvaluateProc(_PayRecDirections)), "907", 9193);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRCCE", new DBNativeParser.TEvaluateProc(_PayRecDirections)), "907", 9194);

            AddExprWord(new DBNativeParser.TExtendedFunction("PRORD", new DBNativeParser.TEvaluateProc(_PayRecDirections)), "907", 9195);

            // PRPTYPE takes two arguments, 9196.
            AddExprWord(new DBNativeParser.TBooleanFunction("PRPTYPE", new DBNativeParser.TEvaluateProc(_PRPTYPE), 2), "907", 9196);

            // DARPR takes four arguments, 9201.
            AddExprWord(new DBNativeParser.TBooleanFunction("DARPR", new DBNativeParser.TEvaluateProc(_DARPR), 4), "908", 9201);

            // PRIKPR, PRIKResp and PRIKInv are integer functions, 9210..9212.
            AddExprWord(new DBNativeParser.TIntegerFunction("PRIKPR", new DBNativeParser.TEvaluateProc(_PayRecInv)), "909", 9210);

            AddExprWord(new DBNativeParser.TIntegerFunction("PRIKResp", new DBNativeParser.TEvaluateProc(_PayRecInv)), "909", 9211);

            AddExprWord(new DBNativeParser.TIntegerFunction("PRIKInv", new DBNativeParser.TEvaluateProc(_PayRecInv)), "909", 9212);

            // PRIAdvInv, 9213, is a boolean function.
            AddExprWord(new DBNativeParser.TBooleanFunction("PRIAdvInv", new DBNativeParser.TEvaluateProc(_PayRecInv)), "909", 9213);

            // The cash and bank account words take two arguments, the yearly and monthly sum words
            // take five, and the accountable person words take four.
            AddExprWord(new DBNativeParser.TExtendedFunction("CASHACCPNS", new DBNativeParser.TEvaluateProc(_PayRecCashAccPNS), 2), "910", 9220);

            // BANKACCPNS, 9221.
            AddExprWord(new DBNativeParser.TExtendedFunction("BANKACCPNS", new DBNativeParser.TEvaluateProc(_PayRecBankAccPNS), 2), "910", 9221);

            AddExprWord(new DBNativeParser.TExtendedFunction("CASHACCSLS", new DBNativeParser.TEvaluateProc(_PayRecCashAccSLS), 2), "910", 9222);

            AddExprWord(new DBNativeParser.TExtendedFunction("BANKACCSLS", new DBNativeParser.TEvaluateProc(_PayRecBankAccSLS), 2), "910", 9223);

            // YSUMPAYDOC, 9224.
            AddExprWord(new DBNativeParser.TExtendedFunction("YSUMPAYDOC", new DBNativeParser.TEvaluateProc(_PayRecSumPayDoc), 5), "910", 9224);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSUMPAYDOC", new DBNativeParser.TEvaluateProc(_PayRecSumPayDoc), 5), "910", 9225);

            // YSUMPRINV and MSUMPRINV take 9226 and 9227.
            AddExprWord(new DBNativeParser.TExtendedFunction("YSUMPRINV", new DBNativeParser.TEvaluateProc(_PayRecSumPrInv), 5), "910", 9226);

            AddExprWord(new DBNativeParser.TExtendedFunction("MSUMPRINV", new DBNativeParser.TEvaluateProc(_PayRecSumPrInv), 5), "910", 9227);

            // ACCPERSPNS, 9228.
            AddExprWord(new DBNativeParser.TExtendedFunction("ACCPERSPNS", new DBNativeParser.TEvaluateProc(_PayRecAccPersPNS), 4), "910", 9228);

            AddExprWord(new DBNativeParser.TExtendedFunction("ACCPERSSLS", new DBNativeParser.TEvaluateProc(_PayRecAccPersSLS), 4), "910", 9229);

            // PayRecFNE takes four arguments, one more than FNE.
            AddExprWord(new DBNativeParser.TBooleanFunction("PayRecFNE", new DBNativeParser.TEvaluateProc(_PayRecFNE), 4), "911", 9230);

            // SCElKol takes seven arguments, more than any other word except FAN.
            AddExprWord(new DBNativeParser.TExtendedFunction("SCElKol", new DBNativeParser.TEvaluateProc(BudgetElementAmount), 7), "1001", 10011);

            // BUDMONTH, 10012, is the last registration, and the constructor adds no word after
            // it.
            AddExprWord(new DBNativeParser.TIntegerFunction("BUDMONTH", new DBNativeParser.TEvaluateProc(_BUDMONTH)), "1001", 10012);
        }
    }
}
