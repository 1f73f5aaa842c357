/*
 * Each method here is an expression-word handler for the parser and is called with an expression
 * and a parser state. In states other than psCalculate, some handlers check argument types and
 * allowed values, and others do nothing. In psCalculate, a handler reads identifiers from the form
 * context or from the arguments. It then builds one SQL statement by text substitution or
 * String.Format, runs it on Expression.Handle with one of the ValueTo/ValueDB readers, and stores
 * the outcome in Expression.Result. The handlers cover free-nomenclature matching on payable and
 * receivable documents, document-description checks, VAT record head and row fields, and
 * non-current-asset amounts.
 */
using System;
using System.Collections.Generic;
using DBNativeParser;

namespace MSSQLFunc
{
  public partial class ExprWords
  {
    public static void _PayRecFNE(TExpression Expr, TParserState ParserState)
    {
      // During parsing only the argument types are checked. The database is read only in the
      // psCalculate state.
      TDBNativeExpression Expression = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        // Argument 0 is a code that selects the source table. Only the eleven codes listed below
        // and code 708 are accepted, and any other code throws an error that names ARGA.
        Int32 ExprWordCode = (Int32)Expression.GetValues(0);
        Int32 ARGB = (Int32)Expression.GetValues(1);
        Int32 ARGC = (Int32)Expression.GetValues(2);
        Object[] Values = (Object[])Expression.GetValues(3);
        // ARGB is pasted into column names, so it is limited to 1..5 here. This check runs only at
        // calculate time, because the type-check branch below does not look at the values.
        if (!IsValueInInterval(ARGB, 1, 5)) throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, ARGB, "ARGB", Expression.ExprWord.Name));

        String Query = String.Empty;
        if (ExprWordCode == 701 ||
            ExprWordCode == 711 ||
            ExprWordCode == 721 ||
            ExprWordCode == 722 ||
            ExprWordCode == 723 ||
            ExprWordCode == 731 ||
            ExprWordCode == 741 ||
            ExprWordCode == 751 ||
            ExprWordCode == 761 ||
            ExprWordCode == 768 ||
            ExprWordCode == 771)
        {
          // The cast unboxes the context value directly, so it must be a boxed Int32. Code 708
          // below uses Convert.ToInt32 instead.
          Int32 IdNumber = (Int32)GetFormContext0("FNEPAYABLERECEIVABLECONTEXT", Expression, true);
          // Most codes read ElFreeNom_argb_ from one table row. Codes 722 and 723 reach
          // PayRecInvoices through the offset's PeyRecIncId or PeyRecExpId, and code 768 reaches
          // it through the transfer's AccountsId.
          if (ExprWordCode == 701)
            Query = "SELECT ElFreeNom_argb_\r\n                  FROM BankDocuments WITH (NOLOCK)\r\n                  WHERE IdNumber = _idnumber_ AND FreeNom_argb_ = _argc_";
          else if (ExprWordCode == 711)
            Query = "SELECT ElFreeNom_argb_\r\n                  FROM CashDocuments WITH (NOLOCK)\r\n                  WHERE IdNumber = _idnumber_ AND FreeNom_argb_ = _argc_";
          else if (ExprWordCode == 721)
            Query = "SELECT ElFreeNom_argb_\r\n                  FROM PayRecOffsets WITH (NOLOCK)\r\n                  WHERE IdNumber = _idnumber_ AND FreeNom_argb_ = _argc_";
          else if (ExprWordCode == 722)
            Query = "SELECT pri.ElFreeNom_argb_\r\n                    FROM PayRecInvoices pri WITH(NOLOCK)\r\n                    INNER JOIN PayRecOffsets pro WITH(NOLOCK)\r\n                    ON pro.PeyRecIncId = pri.IdNumber\r\n                    WHERE pro.IdNumber = _idnumber_ AND pri.FreeNom_argb_ = _argc_";
          else if (ExprWordCode == 723)
            Query = "SELECT pri.ElFreeNom_argb_\r\n                    FROM PayRecInvoices pri WITH(NOLOCK)\r\n                    INNER JOIN PayRecOffsets pro WITH(NOLOCK)\r\n                    ON pro.PeyRecExpId = pri.IdNumber\r\n                    WHERE pro.IdNumber = _idnumber_ AND pri.FreeNom_argb_ = _argc_";
          else if (ExprWordCode == 731)
            Query = "SELECT ElFreeNom_argb_\r\n                  FROM CurrencyRevaluation WITH (NOLOCK)\r\n                  WHERE IdNumber = _idnumber_ AND FreeNom_argb_ = _argc_";
          else if (ExprWordCode == 741)
            Query = "SELECT ElFreeNom_argb_\r\n                  FROM ProvisedInvoices WITH (NOLOCK)\r\n                  WHERE IdNumber = _idnumber_ AND FreeNom_argb_ = _argc_";
          else if (ExprWordCode == 751)
            Query = "SELECT ElFreeNom_argb_\r\n                  FROM PayRecCreation WITH (NOLOCK)\r\n                  WHERE IdNumber = _idnumber_ AND FreeNom_argb_ = _argc_";
          else if (ExprWordCode == 761)
            Query = "SELECT ElFreeNom_argb_\r\n                  FROM PayRecTransfer WITH (NOLOCK)\r\n                  WHERE IdNumber = _idnumber_ AND FreeNom_argb_ = _argc_";
          else if (ExprWordCode == 768)
            Query = "SELECT pri.ElFreeNom_argb_\r\n                    FROM PayRecInvoices pri WITH(NOLOCK)\r\n                    INNER JOIN PayRecTransfer prtr WITH(NOLOCK)\r\n                    ON prtr.AccountsId = pri.IdNumber\r\n                    WHERE prtr.IdNumber = _idnumber_ AND pri.FreeNom_argb_ = _argc_";
          else if (ExprWordCode == 771)
            Query = "SELECT ElFreeNom_argb_\r\n                  FROM PayRecClosing WITH (NOLOCK)\r\n                  WHERE IdNumber = _idnumber_ AND FreeNom_argb_ = _argc_";

          // The substitution is literal text replacement. For example, IdNumber 42, ARGB 2 and
          // ARGC 7 give "SELECT ElFreeNom2 ... WHERE IdNumber = 42 AND FreeNom2 = 7". The _argb_
          // and _argc_ placeholders are filled in after both branches.
          Query = Query.Replace("_idnumber_", IdNumber.ToString());
        }
        else if (ExprWordCode == 708)
        {
          // Code 708 takes the invoice id from PAYRECINVOICESCONTEXT and filters PayRecInvoices by
          // its own IdNumber, with no join.
          Int32 AccountsId = Convert.ToInt32(GetFormContext0("PAYRECINVOICESCONTEXT", Expression, true));
          Query = "SELECT pri.ElFreeNom_argb_\r\n                  FROM PayRecInvoices pri WITH(NOLOCK)\r\n                  WHERE pri.IdNumber = _accountsid_ AND pri.FreeNom_argb_ = _argc_";
          Query = Query.Replace("_accountsid_", AccountsId.ToString());
        }
        else throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, ExprWordCode, "ARGA", Expression.ExprWord.Name));
        Query = Query.Replace("_argb_", ARGB.ToString());
        Query = Query.Replace("_argc_", ARGC.ToString());
        // The queried value is compared against every entry of the array passed as argument 3.
        Double FreeNom = ValueToDBFLT8(Expression.Handle, Query, Expression.ExprWord, false);

        // Result starts as false, and the loop stops at the first match. A null entry matches only
        // when ExprWord.IsNull is set after the query. A non-null entry is matched by parsing its
        // text with Double.Parse, so an integer 5 matches a stored 5.0, and non-numeric text
        // throws.
        Expression.Result = false;
        foreach (Object Value in Values)
          if (((Value == null) && Expression.ExprWord.IsNull) || ((Value != null) && (Double.Parse(Value.ToString()) == FreeNom)))
          {
            Expression.Result = true; break;
          }
      }
      else
      {
        // Parse-time checks cover only the types: three integers and a variable array. Values are
        // not checked at this point.
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(1));
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(2));
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtVarArray, Expression.GetExprValueTypes(3));
      }
    }

    /// <summary>
    /// Argument 0 is the expected description code, and argument 1 is "DT" or "CT". GetFormContext2
    /// supplies an array: [0] is the kind, [1] is the form id or the VAT record number, [2] is the
    /// movement flag, and [3] is the subkind for kinds 6, 8 and 9.
    /// </summary>
    public static void DocumentDescriptionMatches(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Expression = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        Expression.Result = false;
        Int32 IdCreditDebit = (Int32)Expression.GetValues(0);
        // The comparison ignores case. At calculate time any text other than "DT" is treated as
        // credit, and the parse-time branch limits the argument to dt or ct.
        Boolean IsDT = Expression.GetValues(1).ToString().Equals("DT", StringComparison.OrdinalIgnoreCase);
        Object[] ContextValues = (Object[])GetFormContext2(Expression, true);
        Byte CreditDebit = Convert.ToByte(ContextValues[0]);
        Decimal RecordNumber = new Decimal(0);
        Int32 FormId = 0;
        // Only kind 10 reads [1] as a Decimal. Every other kind unboxes it as Int32, so [1] must
        // then hold a boxed Int32.
        if (CreditDebit == 10) RecordNumber = Convert.ToDecimal(ContextValues[1]); else FormId = (Int32)ContextValues[1];
        // The movement flag must be a boxed Int32. The value 1 means the debit side.
        Boolean MoveDT = (Int32)ContextValues[2] == 1;
        Byte SubKind = 0;
        if ((CreditDebit == 6) ||
            (CreditDebit == 8) ||
            (CreditDebit == 9)) SubKind = Convert.ToByte(ContextValues[3]);

        // When the requested side differs from the context's side, the method returns with Result
        // still false, and no query runs.
        if (MoveDT != IsDT) return;

        // If a kind has no case, such as 7, or a subkind matches no branch, such as kind 8 with
        // subkind 3, Query stays empty when it is passed to ValueToDBFLT8.
        String Query = String.Empty;
        switch (CreditDebit)
        {
          case 4:
            Query = String.Format("SELECT KindDocumentNCA FROM StateNCA s WITH (NOLOCK) INNER JOIN GenDocumentsNCA gd WITH (NOLOCK) ON s.NumberGenDoc = gd.Number WHERE s.Number = {0}", FormId); break;
          case 5:
            // Description columns are cast to DECIMAL(19,0) so that ValueToDBFLT8 reads them as
            // numbers.
            Query = String.Format("SELECT CAST(KindDocInventory AS DECIMAL(19,0)) FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = {0}", FormId); break;
          case 6:
            // Subkind 1 reads invoices, and every other subkind of kind 6 reads article vouchers.
            if (SubKind == 1)
              Query = String.Format("SELECT CAST(InvoiceDescription AS DECIMAL(19,0)) FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = {0}", FormId);
            else
              Query = String.Format("SELECT CAST(ArtVchDescription AS DECIMAL(19,0)) FROM ArticleVchHead WITH (NOLOCK) WHERE IdNumber = {0}", FormId);
            break;
          case 8:
            switch (SubKind)
            {
              case 0:
                Query = String.Format("SELECT CAST(SupplyArtVchDescr AS DECIMAL(19,0)) FROM SupplyArtVchHead WITH (NOLOCK) WHERE IdNumber = {0}", FormId); break;
              case 1:
                Query = String.Format("SELECT CAST(SupplyInvoiceDescr AS DECIMAL(19,0)) FROM SupplyInvoiceHead WITH (NOLOCK) WHERE IdNumber = {0}", FormId); break;
              case 2:
                Query = String.Format("SELECT CAST(SupplyRequestDescr AS DECIMAL(19,0)) FROM SupplyRequests WITH (NOLOCK) WHERE IdNumber = {0}", FormId); break;
            }
            break;
          case 9:
            // Kind 9 routes by subkind. Subkinds 1–9, 19 and 20 read bank documents, 10–11 read
            // cash documents, 12–15 read currency revaluation, 16 reads offsets, 17–18 read
            // provisioned invoices, and 21, 22 and 23 read creation, transfer and closing. For
            // example, subkind 13 reads CurrencyRevaluation.
            if (IsValueInInterval(SubKind, 1, 9) ||
                (SubKind == 19) || (SubKind == 20))
              Query = String.Format("SELECT CAST(KindPayDocDescr AS DECIMAL(19,0)) FROM BankDocuments WITH (NOLOCK) WHERE IdNumber = {0}", FormId);
            else if ((SubKind == 10) || (SubKind == 11))
              Query = String.Format("SELECT CAST(KindPayDocDescr AS DECIMAL(19,0)) FROM CashDocuments WITH (NOLOCK) WHERE IdNumber = {0}", FormId);
            else if (IsValueInInterval(SubKind, 12, 15))
              Query = String.Format("SELECT CAST(KindPayDocDescr AS DECIMAL(19,0)) FROM CurrencyRevaluation WITH (NOLOCK) WHERE IdNumber = {0}", FormId);
            else if (SubKind == 16)
              Query = String.Format("SELECT CAST(KindPayDocDescr AS DECIMAL(19,0)) FROM PayRecOffsets WITH (NOLOCK) WHERE IdNumber = {0}", FormId);
            else if ((SubKind == 17) || (SubKind == 18))
              Query = String.Format("SELECT CAST(KindPayDocDescr AS DECIMAL(19,0)) FROM ProvisedInvoices WITH (NOLOCK) WHERE IdNumber = {0}", FormId);
            else if (SubKind == 21)
              Query = String.Format("SELECT CAST(KindPayDocDescr AS DECIMAL(19,0)) FROM PayRecCreation WITH (NOLOCK) WHERE IdNumber = {0}", FormId);
            else if (SubKind == 22)
              Query = String.Format("SELECT CAST(KindPayDocDescr AS DECIMAL(19,0)) FROM PayRecTransfer WITH (NOLOCK) WHERE IdNumber = {0}", FormId);
            else if (SubKind == 23)
              Query = String.Format("SELECT CAST(KindPayDocDescr AS DECIMAL(19,0)) FROM PayRecClosing WITH (NOLOCK) WHERE IdNumber = {0}", FormId);
            break;
          case 10:
            // Kind 10 is keyed by the VAT record number in RecordNumber rather than by FormId.
            Query = String.Format("SELECT CAST(VATRecDescriptiopn AS DECIMAL(19,0)) FROM VATRecordsHead WITH (NOLOCK) WHERE RecordNumber = {0}", RecordNumber);
            break;
        }
        // The double result is compared with the integer argument. For example, a stored
        // description of 12 and an argument of 12 give true.
        Double Res = ValueToDBFLT8(Expression.Handle, Query, Expression.ExprWord, true);
        Expression.Result = Res == IdCreditDebit;
      }
      else
      {
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtString, Expression.GetExprValueTypes(1));
        // At parse time the literal value of argument 1 is read and must be dt or ct in any case.
        // Other text throws an error that names ARGB.
        String CreditDebit = (String)Expression.GetValues(1);
        if (!CreditDebit.Equals("dt", StringComparison.OrdinalIgnoreCase) && !CreditDebit.Equals("ct", StringComparison.OrdinalIgnoreCase))
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, CreditDebit, "ARGB", Expression.ExprWord.Name));
      }
    }

    /// <summary>
    /// The property comes from the expression word's name. The optional integer argument (1..5)
    /// picks the numbered variant of the signature columns.
    /// </summary>
    public static void _VATRecordsHead(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Expression = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        Byte PropertyCode = 0;
        // With no argument, PropertyCode stays 0.
        if (Expression.Count > 0)
          PropertyCode = Convert.ToByte(Expression.GetValues(0));
        // The record number comes from VATRECORDSHEADCONTEXT and is used both as the VHNumber
        // answer and in each query's WHERE clause.
        Double RecordNumber = Convert.ToDouble(GetFormContext0("VATRECORDSHEADCONTEXT", Expression, true));
        String PropertyName = Expression.ExprWord.Name;
        if (PropertyName.Equals("VHNumber", StringComparison.OrdinalIgnoreCase))
          //Если запрашивается номер ЗРИ, то результат известен
          Expression.Result = RecordNumber;
        else
        {
          String KeyValues =
          @"
          VHSDO=TaxBasis#E,
          VHSD=VAT#E,
          VHSKP=SumWithVAT#E,
          VHDigitSign=VATRecUserI#E,
          VHDateSign=VATRecUserD#D,
          VHPIV=SellInvoiceId#B,
          VHPSIV=SuppInvoiceId#B,
          VHPSD=#B,
          VHDate=RecordDate#D,
          VHDealDate=DealDate#D,
          VHDescr=VATRecDescriptiopn#I";
          // The last character of the looked-up value is the type, and the last two characters are
          // then removed. For example, "TaxBasis#E" gives type 'E' and the column TaxBasis, and
          // "#B" gives an empty column.
          String Val = GetValueFromKeyValueString(KeyValues, PropertyName, 0);
          Char Type = Val[Val.Length - 1];
          Val = Val.Remove(Val.Length - 2);
          // Only the two signature properties take the code as a column suffix. For example,
          // VHDigitSign with 3 reads VATRecUserI3, and with no argument it reads VATRecUserI0.
          if (PropertyName.Equals("VHDigitSign", StringComparison.OrdinalIgnoreCase) ||
              PropertyName.Equals("VHDateSign", StringComparison.OrdinalIgnoreCase))
            Val += (PropertyCode.ToString());
          String Query = String.Empty;
          // VHPSD checks whether any VATRecStoreDoc row exists for the record. The query returns 1
          // or NULL, which the 'B' branch turns into a boolean.
          if (PropertyName.Equals("VHPSD", StringComparison.OrdinalIgnoreCase))
            Query = String.Format(
          @"
          SELECT
            CASE
              WHEN EXISTS(SELECT * FROM VATRecStoreDoc
                          WITH(NOLOCK)
                          WHERE RecordNumber = {0})
              THEN 1
              ELSE NULL
            END", RecordNumber);
          else
            Query = String.Format(
          @"
          SELECT {0}
          FROM VATRecordsHead
          WITH (NOLOCK)
          WHERE RecordNumber = {1}", Val, RecordNumber);
          // No mapped entry uses 'C', and that branch leaves Result unchanged.
          switch (Type)
          {
            case 'B':
              // The value itself is discarded, and only ExprWord.IsNull, read next, decides the
              // result.
              ValueDBINT(Expression.Handle, Query, Expression.ExprWord, true);
              Expression.Result = !Expression.ExprWord.IsNull;
              break;
            case 'I':
              Expression.Result = ValueDBINT(Expression.Handle, Query, Expression.ExprWord, true);
              break;
            case 'E':
              Expression.Result = ValueToDBFLT8(Expression.Handle, Query, Expression.ExprWord, true);
              break;
            case 'D':
              // Dates are returned as dd.MM.yyyy text. When the read sets IsNull, the result
              // becomes an empty string instead.
              Expression.Result = ValueDBDate(Expression.Handle, Query, Expression.ExprWord, true).ToString("dd.MM.yyyy");
              if (Expression.ExprWord.IsNull) Expression.Result = String.Empty;
              break;
            case 'C':
              break;
          }
        }
      }
      else
      {
        if (Expression.Count > 0)
        {
          // The optional argument is checked only when it is present: it must be an integer in
          // 1..5, or an error naming ARGA is thrown.
          CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(0));
          Int32 PropertyCode = (Int32)Expression.GetValues(0);
          if (!IsValueInInterval(PropertyCode, 1, 5)) throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, PropertyCode, "ARGA", Expression.ExprWord.Name));
        }
      }
    }

    /// <summary>
    /// A row is identified by the head record number and the row number, taken from two separate
    /// contexts. Every property is read as a float.
    /// </summary>
    public static void _VATRecordsRows(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression Expression = (TDBNativeExpression)Expr;
      if (ParserState == TParserState.psCalculate)
      {
        Double RecordNumber = Convert.ToDouble(GetFormContext0("VATRECORDSHEADCONTEXT", Expression, true));
        // The row number must be a boxed Int32.
        Int32 RowNumber = (Int32)GetFormContext0("VATRECORDSROWSCONTEXT", Expression, true);
        String PropertyName = Expression.ExprWord.Name;
        String KeyValues =
      @"
          VRSDO=RowTaxBasis,
          VRSD=RowVAT,
          VRSKP=RowSumWithVAT,
          VRUTC=UsedTaxCredit,
          VRDigitSign=VATRecUserI";
        String Val = GetValueFromKeyValueString(KeyValues, PropertyName, 0);
        // Unlike the head handler, the code suffix is appended to any row property. For example,
        // VRSDO with 2 reads RowTaxBasis2.
        if (Expression.Count > 0)
        {
          Int32 PropertyCode = (Int32)Expression.GetValues(0);
          Val += PropertyCode.ToString();
        }

        String Query = String.Format(
      @"
          SELECT {0}
          FROM VATRecordsRows
          WITH (NOLOCK)
          WHERE RecordNumber = {1} AND RowNumber = {2}", Val, RecordNumber, RowNumber);
        // Like the head handler, this builds the WHERE clause by formatting the context numbers
        // into the query text.
        Expression.Result = ValueToDBFLT8(Expression.Handle, Query, Expression.ExprWord, true);
      }
      else
      {
        if (Expression.Count > 0)
        {
          CommonProcs.CompatibileTypes(Expression.ExprWord, TExprValueType.evtInteger, Expression.GetExprValueTypes(0));
          Int32 PropertyCode = (Int32)Expression.GetValues(0);
          if (!IsValueInInterval(PropertyCode, 1, 5)) throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, PropertyCode, "ARGA", Expression.ExprWord.Name));
        }
      }
    }

    // Сумма с учетом амортизации и результата переоценки по внеоборотным активам
    public static void _AmSum(TExpression Expr, TParserState ParserState)
    {
      // Work happens only in psCalculate. Other states do nothing and check no arguments.
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression Expression = (TDBNativeExpression)Expr;

        int StateNCANumber = (Int32)GetFormContext0("StateNCANumber", Expr, true);
        // The value is unboxed as the byte (tinyint) that _NCAConcept reads too. A value of 1 means
        // the state table is read, and any other value means the document table is read.
        Int16 FromStateNCA = (byte)GetFormContext0("FromStateNCA", Expr, true);

        // For example, FromStateNCA 1 reads StateNCA, and 0 or any other value reads DocumentsNCA.
        string FromTable = FromStateNCA == 1 ? "StateNCA" : "DocumentsNCA";

        // The result is the difference of two columns. For example, ValueUnderReview 1000 and
        // ResidualValue 250 give 750.
        string Query = String.Format("SELECT ValueUnderReview - ResidualValue FROM {0} WITH (NOLOCK) WHERE Number = {1}", FromTable, StateNCANumber);
        Expression.Result = ValueToDBFLT8(Expression.Handle, Query, Expression.ExprWord, true);
      }
    }

    // Сумма с учетом амортизации и результата переоценки по внеоборотным активам по валюте
    public static void _CAmSum(TExpression Expr, TParserState ParserState)
    {
      // This follows the same flow as _AmSum but reads the currency-value tables chosen below.
      // Work happens only in psCalculate.
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression Expression = (TDBNativeExpression)Expr;

        int StateNCANumber = (Int32)GetFormContext0("StateNCANumber", Expr, true);
        Int16 FromStateNCA = (byte)GetFormContext0("FromStateNCA", Expr, true);

        // A value of 1 selects StateNCACurrencyVal, and any other value selects
        // DocNCACurrencyValues.
        string FromTable = FromStateNCA == 1 ? "StateNCACurrencyVal" : "DocNCACurrencyValues";

        string Query = String.Format("SELECT ValueUnderReview - ResidualValue FROM {0} WITH (NOLOCK) WHERE Number = {1}", FromTable, StateNCANumber);
        Expression.Result = ValueToDBFLT8(Expression.Handle, Query, Expression.ExprWord, true);
      }
    }

    public static void _GenDocNCAConcept(TExpression Expr, TParserState ParserState)
    {
      // Work happens only in psCalculate.
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression Expression = (TDBNativeExpression)Expr;

        int StateNCANumber = (Int32)GetFormContext0("StateNCANumber", Expr, true);
        Int16 FromStateNCA = (byte)GetFormContext0("FromStateNCA", Expr, true);

        string FromTable = FromStateNCA == 1 ? "StateNCA" : "DocumentsNCA";

        // The selected table is joined to GenDocumentsNCA through NumberGenDoc. The general
        // document's DocMonth is cast to INT so that ValueDBINT can read it.
        string Query = String.Format("SELECT CAST(gd.DocMonth AS INT) FROM {0}  s WITH (NOLOCK) INNER JOIN GenDocumentsNCA gd WITH (NOLOCK) ON s.NumberGenDoc = gd.Number WHERE s.Number = {1}", FromTable, StateNCANumber);
        Expression.Result = ValueDBINT(Expression.Handle, Query, Expression.ExprWord, true);
      }
    }

    // Результат переоценки
    public static void _Reval(TExpression Expr, TParserState ParserState)
    {
      // Work happens only in psCalculate, and there is no argument check.
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression Expression = (TDBNativeExpression)Expr;
        // Unlike the other NCA handlers, the state number comes from the :PSNCA4ANumber parameter,
        // resolved by Params.ParseSQL, rather than from the form context.
        String Query = Expression.Params.ParseSQL("SELECT Revaluation FROM StateNCA WITH (NOLOCK) WHERE Number = :PSNCA4ANumber;");
        Expression.Result = ValueDBBIT(Expression.Handle, Query, Expression.ExprWord, true);
      }
    }
  }
}
