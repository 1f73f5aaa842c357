/*
 * Implements expression-word handlers for a parser that reads values from supply, payment and
 * invoice tables in SQL Server. Each public handler receives the expression and the parser state.
 * Outside psCalculate, some handlers only check argument types and ranges. In psCalculate, they
 * build SQL text from form context ids and a name-to-column table, run it on parent.Handle and
 * store the answer in parent.Result. Only _PayRecSumPrInv uses the private helpers. These turn
 * compact code strings such as "1,2,5-8#6" into WHERE fragments: InclExclToSQL splits the include
 * and exclude parts, DecodeCondition turns lists and ranges into OR terms, FrNomSQL adds a free
 * nomenclature filter, and all of them rely on ExtractTwoParts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using DBNativeParser;

namespace MSSQLFunc
{
  public partial class ExprWords
  {
    /// <summary>
    /// Sums DocSumWithVAT over PayRecInvDetails rows with RowStatus 3 whose linked document falls
    /// in month ARGA and has KindPayDocument equal to ARGB. YSUMPRINV counts all months up to ARGA
    /// and MSUMPRINV counts only ARGA; ISNULL makes an empty set give 0. Arguments 2 to 4 add
    /// optional filters on the payment-kind description and on the invoice's free nomenclature
    /// codes.
    /// </summary>
    public static void _PayRecSumPrInv(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression parent = (TDBNativeExpression)Expr;

      // Both integer arguments are read in every state, because the check branch validates them
      // and the calculate branch builds SQL from them.
      int ARGA = Convert.ToInt32(parent.GetValues(0));
      int ARGB = Convert.ToInt32(parent.GetValues(1));

      // ParserState == psCalculate
      if (ParserState == TParserState.psCalculate)
      {
        string Sign = string.Empty;
        // The word name chooses the month comparison. For ARGA = 3, YSUMPRINV gives MONTH(...) <=
        // 3 (January to March) and MSUMPRINV gives MONTH(...) = 3.
        if (parent.ExprWord.Name.Equals("YSUMPRINV", StringComparison.OrdinalIgnoreCase))
          Sign = "<=";
        else 
          if (parent.ExprWord.Name.Equals("MSUMPRINV", StringComparison.OrdinalIgnoreCase))
            Sign = "=";

        // Convert.ToString turns a null argument into an empty string, so InclExclToSQL below can
        // trim it and then produce no filter.
        string KindPayDocOrBalAcc = Convert.ToString(parent.GetValues(2));
        
        // ARGB selects the document table the detail row links to and the date column that gives
        // the month. Codes 1-9 and 19-20 go to bank documents, 10-11 to cash documents, 22 to
        // transfers and 23 to closings. Closings are dated by DocumentDate instead of Maturity.
        // The same code is also matched against KindPayDocument.
        string docName = string.Empty;
        string docIdFieldName = string.Empty;
        string DocDateFieldName = string.Empty;

        //Издаване на платежно/касов ордер/банкова операция
        if (IsValueInInterval(ARGB, 1, 9) || IsValueInInterval(ARGB, 19, 20))
        {
          docName = "BankDocuments";
          docIdFieldName = "BankDocId";
          DocDateFieldName = "Maturity";
        }
        else
          if (IsValueInInterval(ARGB, 10, 11))
          {
            docName = "CashDocuments";
            docIdFieldName = "CashDocId";
            DocDateFieldName = "Maturity";
          }
          else
            if (ARGB == 22)
            {
              docName = "PayRecTransfer";
              docIdFieldName = "PayRecTransferId";
              DocDateFieldName = "Maturity";
            }
            else
              if (ARGB == 23)
              {
                docName = "PayRecClosing";
                docIdFieldName = "PayRecClosingId";
                DocDateFieldName = "DocumentDate";
              }

        //От код за Вид платежен документ/Банкова сметка
        string PayDocOrBalAcc = InclExclToSQL(KindPayDocOrBalAcc, "KindPayDocDescr");
        // InclExclToSQL returns an empty string when no codes are given, and only a non-empty
        // result is wrapped, so the {6} slot otherwise stays blank. Example: "4,7#5" becomes AND
        // (((KindPayDocDescr = 4 OR KindPayDocDescr = 7)) AND NOT (KindPayDocDescr = 5)).
        if (PayDocOrBalAcc != string.Empty)
          PayDocOrBalAcc = string.Format("AND ({0})", PayDocOrBalAcc);

        //От свободен номенклатурен код
        string FreeNom = FrNomSQL(parent.GetValues(3) as string, "pri");

        //До свободен номенклатурен код
        string FreeNomTo = FrNomSQL(parent.GetValues(4) as string, "pri");
        
        // The alias pri names PayRecInvoices and is the alias FrNomSQL prefixes to the FreeNom
        // columns, so the two must agree. Slots {6} to {8} each either start with AND or are
        // empty, which keeps the WHERE clause valid when filters are absent.
        string sql = @"SELECT ISNULL(SUM(det.DocSumWithVAT), 0)
              FROM PayRecInvDetails det WITH (NOLOCK)
              INNER JOIN PayRecInvoices pri WITH (NOLOCK)
              ON pri.IdNumber = det.AccountsId
              INNER JOIN {0} doc WITH (NOLOCK)
              ON doc.IdNumber = det.{1}
              WHERE 
                MONTH(doc.{2}) {3} {4} AND 
                KindPayDocument = {5} AND
                det.RowStatus = 3
                {6}
                {7}
                {8}";
        
        sql = string.Format(sql, 
                            docName,              // {0}
                            docIdFieldName,       // {1}
                            DocDateFieldName,     // {2}
                            Sign,                 // {3}
                            ARGA,                 // {4}
                            ARGB,                 // {5}
                            PayDocOrBalAcc,       // {6}
                            FreeNom,              // {7}
                            FreeNomTo);            // {8}

        // The handle is opened only if it is not already open, and ExecuteScalar returns the
        // single sum as an object.
        SqlConnection conn = parent.Handle;
        SqlCommand cmd = new SqlCommand(sql, conn);
        if (conn.State != ConnectionState.Open)
          conn.Open();
        
        parent.Result = cmd.ExecuteScalar();
      }
      else
      {
        // Parameter types are checked outside the calculate state: two integers, then three strings.
        CommonProcs.CompatibileTypes(parent.ExprWord, TExprValueType.evtInteger, parent.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(parent.ExprWord, TExprValueType.evtInteger, parent.GetExprValueTypes(1));
        CommonProcs.CompatibileTypes(parent.ExprWord, TExprValueType.evtString, parent.GetExprValueTypes(2));
        CommonProcs.CompatibileTypes(parent.ExprWord, TExprValueType.evtString, parent.GetExprValueTypes(3));
        CommonProcs.CompatibileTypes(parent.ExprWord, TExprValueType.evtString, parent.GetExprValueTypes(4));
        
        // ARGA is a month and must be 1 to 12. ARGB must be one of the codes the calculate branch
        // maps to a document table; the range 1-11 covers both the bank and the cash codes. Both
        // checks run at parse time, so bad values are rejected before any SQL is built.
        if (!IsValueInInterval(ARGA, 1, 12))
          throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, ARGA, "ARGA", parent.ExprWord.Name));

        if (!IsValueInInterval(ARGB, 1, 11) && !IsValueInInterval(ARGB, 19, 20) && ARGB != 22 && ARGB != 23)
          throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, ARGB, "ARGB", parent.ExprWord.Name));
      }
    }

    /// <summary>
    /// Декодиране на стрингов параметър с формат: numfree,nomenclature[;codes[#codes]],
    /// описващ условие за свободен номенклатурен код.
    /// Възвръща готово SQL условие, започващо с AND, или празен стринг.
    /// </summary>
    private static string FrNomSQL(string condition, string alias)
    {
      // A null, empty or blank condition means no filter. Example: "3,5;1-4#2" with alias "pri"
      // yields AND pri.FreeNom3 = 5 AND ((pri.ElFreeNom3 BETWEEN 1 AND 4) AND NOT (pri.ElFreeNom3
      // = 2)).
      if (string.IsNullOrEmpty(condition) || condition.Trim() == string.Empty)
        return string.Empty;

      // A dot is appended only to a non-empty alias that lacks one, so "pri" becomes "pri." and
      // "pri." stays as is.
      if (!string.IsNullOrEmpty(alias) && alias.IndexOf('.') == -1)
        alias += ".";

      string free, noms;
      // Only the first ';' splits. The part before it holds the free-code number and the
      // nomenclature; the part after it holds optional element codes.
      ExtractTwoParts(condition, ';', out free, out noms);

      // If nothing precedes ';' (for example ";1-4"), the whole condition is ignored, including
      // any element codes.
      if (free == string.Empty)
        return string.Empty;

      string numFree, numNom;
      ExtractTwoParts(free, ',', out numFree, out numNom);

      int number;
      // Both numbers are parsed only to validate them and are inserted as the original text. "3"
      // without a comma, or any non-numeric part, throws. int.TryParse accepts surrounding spaces,
      // so " 3" passes and is inserted with its space.
      if (numFree == string.Empty || numNom == string.Empty || !int.TryParse(numFree, out number) || !int.TryParse(numNom, out number))
        throw new Exception(string.Format("Неправилна конструкция на параметър: {0}", condition));

      if (noms == string.Empty)
      {
        // Without element codes only the nomenclature is fixed: "3,5" gives AND pri.FreeNom3 = 5.
        return string.Format("AND {0}FreeNom{1} = {2}", alias, numFree, numNom);
      }

      // Element codes are matched against the ElFreeNom column with the same number as the FreeNom
      // column.
      string CondidionColumn = alias + "ElFreeNom" + numFree;
      string noms_condition = InclExclToSQL(noms, CondidionColumn);
      
      string resString = "AND {0}FreeNom{1} = {2} AND ({3})";
      return string.Format(resString, alias, numFree, numNom, noms_condition);
    }
    /// <summary>
    /// Генерира SQL условие за разделени със запетаи кодове и интервали.
    /// Напр.: 1,2,5-8
    /// </summary>
    private static string DecodeCondition(string condition, string FieldName)
    {
      // Turns a comma list of integers and from-to ranges into OR terms. "1,2,5-8" on F gives (F =
      // 1 OR F = 2 OR F BETWEEN 5 AND 8), while a single code gets no parentheses. Any element
      // that is empty or not an integer throws, so "1,,2" fails.
      condition = condition.Trim();
      
      if (condition == string.Empty)
        return string.Empty;

      string res = string.Empty;
      string subres;

      string[] codes = condition.Split(new char[] { ',' });
      foreach (string code in codes)
      {
        string from, to;

        // A '-' marks a range. Because ExtractTwoParts splits on the first '-', "-5" has an empty
        // lower bound and "1-2-3" has the upper bound "2-3", and both throw.
        if (code.IndexOf('-') >= 0)
        {
          ExtractTwoParts(code, '-', out from, out to);

          int bound;
          if (from == string.Empty || to == string.Empty || !int.TryParse(from, out bound) || !int.TryParse(to, out bound))
            throw new Exception(string.Format("Неправилен синтаксис на условие: \"{0}\"", code));

          // Bounds go into BETWEEN in the order given, so "8-5" is accepted but matches no value.
          subres = string.Format("{0} BETWEEN {1} AND {2}", FieldName, from, to);
        }
        else
        {
          int dummy;
          if (!int.TryParse(code, out dummy))
            throw new Exception(string.Format("Неправилен синтаксис на условие: \"{0}\"", code));

          subres = string.Format("{0} = {1}", FieldName, code);
        }

        if (res == string.Empty)
          res = subres;
        else
          res = string.Format("{0} OR {1}", res, subres);
      }

      // Parentheses are added only when there is more than one element, so the OR chain stays
      // grouped when callers combine it with AND or NOT.
      if(codes.Length > 1)
        res = string.Format("({0})", res);

      return res;
    }

    /// <summary>
    /// Разделя string-a на две части - всичко до символа Separator и всичко след
    /// след него. Ако няма такъв символ, Part1=str, а Part2=''.
    /// </summary>
    private static void ExtractTwoParts(string str, char Separator, out string Part1, out string Part2)
    {
      // Splits at the first occurrence only. "3,5" gives "3" and "5", "3," gives "3" and empty,
      // ",5" gives empty and "5", and "35" gives "35" and empty. A null str throws
      // NullReferenceException.
      int pos = str.IndexOf(Separator);
      if (pos > 0)
      {
        if (pos == str.Length - 1)//Символът е последен в стринга /съотв. няма контекст след него/
        {
          // Removing the last character gives the same text as Substring(0, pos), since pos is the
          // last index here.
          Part1 = str.Remove(str.Length - 1, 1);
          Part2 = string.Empty;
        }
        else
        {
          Part1 = str.Substring(0, pos);
          Part2 = str.Substring(pos + 1, str.Length - pos - 1);
        }
      }
      else
        if (pos == 0)
        {
          Part1 = string.Empty;
          Part2 = str.Remove(0, 1);
        }
        else
        {
          Part1 = str;
          Part2 = string.Empty;
        }
    }
    private static string InclExclToSQL(string condition, string FieldName)
    {
      // Text before '#' lists codes to include and text after it lists codes to exclude. Trim
      // throws on a null condition, so callers must pass a string.
      condition = condition.Trim();

      string To, Except;

      ExtractTwoParts(condition, '#', out To, out Except);

      string strTo = DecodeCondition(To, FieldName);
      string strExcept = DecodeCondition(Except, FieldName);

      string res;

      // There are four outcomes. If neither part has codes, the result is empty. If both do, it is
      // "(inc) AND NOT (exc)". If only the include part does, it is returned as is. If only the
      // exclude part does, it gives NOT (exc); for example, "#3" on F gives NOT (F = 3).
      if (strTo == string.Empty && strExcept == string.Empty)
       res = string.Empty;
      else
      if (strTo != string.Empty && strExcept != string.Empty)
        res = string.Format("({0}) AND NOT ({1})", strTo, strExcept);
      else
      if (strTo != string.Empty)
        res = strTo;
      else
        res = string.Format("NOT ({0})", strExcept);
      return res;
    }
    
    public static void SupplyArtVchHeadValue(TExpression Expr, TParserState ParserState)
    {
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression parent = (TDBNativeExpression)Expr;

        // The upper-cased word name is the key looked up in Params below, so one handler serves
        // every SAH word listed there.
        string expr = ConceptTools_UpStr(parent.ExprWord.Name.Trim());

        object _SUPPLYARTVCHHEADCONTEXT = GetFormContext0("SUPPLYARTVCHHEADCONTEXT", Expr, true);

        // Without a voucher in the form context, the word yields 0 and no query runs.
        if (_SUPPLYARTVCHHEADCONTEXT == null)
        {
          parent.Result = 0;
        }
        else
        {
          // Each entry maps a word name to the column or SQL expression to select. For example,
          // SAHSD reads VAT from the voucher whose IdNumber equals the context id.
          string Params = @"SAHSMZ=SumWithoutVAT,
                   SAHSDT=StateTax, 
                   SAHSET=EkoTax,
                   SAHSO=SumNetRabat,
                   SAHSMO=SumWithoutVATRb,
                   SAHSDO=TaxBasis,
                   SAHSD=VAT,
                   SAHSP=SumWithVAT,
                   SAHSKO=SumGrossRabat,
                   SAHSKP=SumWithVATRb,
                   SAHCSMZ=CSumWithoutVAT,
                   SAHCSO=CSumNetRabat,
                   SAHCSMO=CSumWithoutVATRb,
                   SAHCSDO=CTaxBasis,
                   SAHCSD=CVAT,
                   SAHCSP=CSumWithVAT,
                   SAHCSKO=CSumGrossRabat,
                   SAHCSKP=CSumWithVATRb,
                   SAHIS=InvoiceSum,
                   SAHVK=RateOfExchange,
                   SAHSPC=SumPaidInCash,
                   SAHSFP=SumForPaiment,
                   SAHCSPC=CSumPaidInCash,
                   SAHCSFP=CSumForPaiment";

          string Field = GetValueFromKeyValueString(Params, expr, 0);

          string sql = string.Format(" SELECT {0} FROM SupplyArtVchHead WITH (NOLOCK) WHERE IdNumber = {1}", Field, _SUPPLYARTVCHHEADCONTEXT);
          parent.Result = ValueToDBFLT8(parent.Handle, sql, parent.ExprWord, true);
        }
      }
    }
    public static void _SAVR(TExpression Expr, TParserState ParserState)
    {
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression parent = (TDBNativeExpression)Expr;

        string expr = ConceptTools_UpStr(parent.ExprWord.Name.Trim());

        object _SUPPLYARTVCHHEADCONTEXT = GetFormContext0("SUPPLYARTVCHHEADCONTEXT", Expr, true);
        // A row is addressed by both the voucher id and its RowNumber, so both context values are
        // needed; if either is missing, the result is 0.
        object _SUPPLYARTVCHROWSCONTEXT = GetFormContext0("SUPPLYARTVCHROWSCONTEXT", Expr, true);

        if (_SUPPLYARTVCHHEADCONTEXT == null || _SUPPLYARTVCHROWSCONTEXT == null)
        {
          parent.Result = 0;
        }
        else
        {
          // SARQNT maps to the expression Quantity / Numerator rather than to one column, so the
          // value is computed in the query.
          string Params = @"SARSMZ=RowSumWithoutVAT,
                   SARSDT=RowSumStateTax,
                   SARSO=RowSumNetRabat,
                   SARSMO=RowSumWithoutVATRb,
                   SARSDO=RowTaxBasis,
                   SARSD=RowVAT,
                   SARSP=RowSumWithVAT,
                   SARSKO=RowSumGrossRabat,
                   SARSKP=RowSumWithVATRb,
                   SARCSMZ=CRSumWithoutVAT,
                   SARCSO=CRSumNetRabat,
                   SARCSMO=CRSumWithoutVATRb,
                   SARCSDO=CRTaxBasis,
                   SARCSD=CRVAT,
                   SARCSP=CRSumWithVAT,
                   SARCSKO=CRSumGrossRabat,
                   SARCSKP=CRSumWithVATRb,
                   SAPTO=PercentRabat,
                   SASTTO=TradeRabat,
                   SARTC=TradePrice,
                   SARTS=TradeSum,
                   SARIS=InvoiceSum,
                   SARQNT=Quantity / Numerator";

          string Field = GetValueFromKeyValueString(Params, expr, 0);

          string sql = string.Format("SELECT {0} FROM SupplyArtVchRows WITH (NOLOCK) WHERE SupplyArtVchId = {1} AND RowNumber = {2} ", Field, _SUPPLYARTVCHHEADCONTEXT, _SUPPLYARTVCHROWSCONTEXT);
          
          parent.Result = ValueToDBFLT8(parent.Handle, sql, parent.ExprWord, true);
        }
      }
    }

    public static void SupplyInvoiceHeadValue(TExpression Expr, TParserState ParserState)
    {
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression parent = (TDBNativeExpression)Expr;

        string expr = ConceptTools_UpStr(parent.ExprWord.Name.Trim());

        object _SUPPLYINVOICEHEADCONTEXT = GetFormContext0("SUPPLYINVOICEHEADCONTEXT", Expr, true);

        if (_SUPPLYINVOICEHEADCONTEXT == null)
        {
          parent.Result = 0;
        }
        else
        {
          string Params = @"SIHSMZ=SumWithoutVAT,
                   SIHSDT=StateTax,
                   SIHSET=EkoTax,
                   SIHSO=SumNetRabat,
                   SIHSNO=AddRabatWithoutVAT,
                   SIHSMO=SumWithoutVATRb,
                   SIHSDO=TaxBasis,
                   SIHSD=VAT,
                   SIHSP=SumWithVAT,
                   SIHSKO=SumGrossRabat,
                   SIHSBO=AddRabatWithVAT,
                   SIHSKP=SumWithVATRb,
                   SIHCSMZ=CSumWithoutVAT,
                   SIHCSO=CSumNetRabat,
                   SIHCSNO=CAddRabatWithoutVAT,
                   SIHCSMO=CSumWithoutVATRb,
                   SIHCSDO=CTaxBasis,
                   SIHCSD=CVAT,
                   SIHCSP=CSumWithVAT,
                   SIHCSKO=CSumGrossRabat,
                   SIHCSBO=CAddRabatWithVAT,
                   SIHCSKP=CSumWithVATRb,
                   SIHIS=InvoiceSum,
                   SIHVK=RateOfExchange,
                   SIHSPC=SumPaidInCash,
                   SIHSFP=SumForPaiment,
                   SIHCSPC=CSumPaidInCash,
                   SIHCSFP=CSumForPaiment,
                   SIHCASHINV=CashAccVAT";

          string Field = GetValueFromKeyValueString(Params, expr, 0);

          string sql = string.Format("SELECT {0} FROM SupplyInvoiceHead WITH (NOLOCK) WHERE IdNumber = {1}", Field, _SUPPLYINVOICEHEADCONTEXT);
          // SIHCASHINV maps to CashAccVAT and is read with ValueDBBIT; every other key is read
          // with ValueToDBFLT8.
          if(expr == "SIHCASHINV")
            parent.Result = ValueDBBIT(parent.Handle, sql, parent.ExprWord, true);
          else
            parent.Result = ValueToDBFLT8(parent.Handle, sql, parent.ExprWord, true);
        }
      }
    }
    public static void SupplyInvoiceRowValue(TExpression Expr, TParserState ParserState)
    {
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression parent = (TDBNativeExpression)Expr;

        string expr = ConceptTools_UpStr(parent.ExprWord.Name.Trim());

        object _SUPPLYINVOICEHEADCONTEXT = GetFormContext0("SUPPLYINVOICEHEADCONTEXT", Expr, true);
        object _SUPPLYINVOICEROWSCONTEXT = GetFormContext0("SUPPLYINVOICEROWSCONTEXT", Expr, true);

        if (_SUPPLYINVOICEHEADCONTEXT == null || _SUPPLYINVOICEROWSCONTEXT == null)
        {
          parent.Result = 0;
        }
        else
        {
          string Params = @"SIRSMZ=RowSumWithoutVAT,
                   SIRSO=RowSumNetRabat,
                   SIRSMO=RowSumWithoutVATRb,
                   SIRSDO=RowTaxBasis,
                   SIRSD=RowVAT,
                   SIRSP=RowSumWithVAT,
                   SIRSKO=RowSumGrossRabat,
                   SIRSKP=RowSumWithVATRb,
                   SIRCSMZ=CRSumWithoutVAT,
                   SIRCSO=CRSumNetRabat,
                   SIRCSMO=CRSumWithoutVATRb,
                   SIRCSDO=CRTaxBasis,
                   SIRCSD=CRVAT,
                   SIRCSP=CRSumWithVAT,
                   SIRCSKO=CRSumGrossRabat,
                   SIRCSKP=CRSumWithVATRb,
                   SIPTO=PercentRabat,
                   SISTO=TradeRabat,
                   SIRTC=TradePrice,
                   SIRTS=TradeSum,
                   SIRIS=InvoiceSum,
                   SIRQNT=Quantity / Numerator";

          string Field = GetValueFromKeyValueString(Params, expr, 0);

          // Follows the same pattern as _SAVR, keyed on SupplyInvoiceId and RowNumber from the
          // invoice head and row contexts.
          string sql = string.Format("SELECT {0} FROM SupplyInvoiceRows WITH (NOLOCK) WHERE SupplyInvoiceId = {1} AND RowNumber = {2} ", Field, _SUPPLYINVOICEHEADCONTEXT, _SUPPLYINVOICEROWSCONTEXT);
          parent.Result = ValueToDBFLT8(parent.Handle, sql, parent.ExprWord, true);
        }
      }
    }
    public static void _SuppRows(TExpression Expr, TParserState ParserState)
    {
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression parent = (TDBNativeExpression)Expr;

        string expr = ConceptTools_UpStr(parent.ExprWord.Name.Trim());

        object _SUPPLIESHEADCONTEXT = GetFormContext0("SUPPLIESHEADCONTEXT", Expr, true);
        object _SUPPLIESROWSCONTEXT = GetFormContext0("SUPPLIESROWSCONTEXT", Expr, true);

        if (_SUPPLIESHEADCONTEXT == null || _SUPPLIESROWSCONTEXT == null)
        {
          parent.Result = 0;
        }
        else
        {
          string Params = @"SSRPRC=SupplyPrice,
                   SSRSUM=SupplySum,
                   SSRQNT=Quantity / Numerator";

          string Field = GetValueFromKeyValueString(Params, expr, 0);

          // Supply rows use SupplyRowNumber as the row key instead of RowNumber.
          string sql = string.Format("SELECT {0} FROM SuppliesRows WITH (NOLOCK) WHERE SupplyId = {1} AND SupplyRowNumber = {2} ", Field, _SUPPLIESHEADCONTEXT, _SUPPLIESROWSCONTEXT);
          parent.Result = ValueToDBFLT8(parent.Handle, sql, parent.ExprWord, true);
        }
      }
    }
    public static void _SKRow(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression parent = (TDBNativeExpression)Expr;

      // ARGA picks the item column: 1 reads InventoryId and any other value reads ServiceCode. The
      // parse branch limits ARGA to 1 or 2.
      int ARGA = (int)parent.GetValues(0);

      // ParserState == psCalculate
      if (ParserState == TParserState.psCalculate)
      {
        parent.Result = false;

        string whatItem = (ARGA == 1 ? "InventoryId" : "ServiceCode");
                
        // The document-kind context selects the row table: 1 for request details, 2 for art
        // voucher rows, 3 for invoice rows. The double cast unboxes the context as an int, so the
        // context must hold an int.
        byte _SKRowKindDocCONTEXT = (byte)(int)GetFormContext0("SKRowKindDocCONTEXT", Expr, true);

        object _GroupEIdNumberCONTEXT = GetFormContext0("GroupEIdNumberCONTEXT", Expr, true);
        object _GroupERowNumberCONTEXT = GetFormContext0("GroupERowNumberCONTEXT", Expr, true);

        if (_GroupEIdNumberCONTEXT == null || _GroupERowNumberCONTEXT == null)
        {
          parent.Result = false;
        }
        else
        {
          string tableName = string.Empty;
          string idNumberFieldName = string.Empty;

          switch (_SKRowKindDocCONTEXT)
          {
            case 1:
              {
                tableName = "SupplyRequestDetails";
                idNumberFieldName = "SupplyReqId";
                break;
              }
            case 2:
              {
                tableName = "SupplyArtVchRows";
                idNumberFieldName = "SupplyArtVchId";
                break;
              }
            case 3:
              {
                tableName = "SupplyInvoiceRows";
                idNumberFieldName = "SupplyInvoiceId";
                break;
              }
          }
          string sql = "SELECT {0} FROM {1} WITH (NOLOCK) WHERE {2} = {3} AND RowNumber = {4}";
          sql = string.Format(sql,
                                  whatItem,                 // {0}
                                  tableName,                // {1}
                                  idNumberFieldName,        // {2}
                                  _GroupEIdNumberCONTEXT,   // {3}
                                  _GroupERowNumberCONTEXT);  // {4}

          // IsNull is cleared before the query so that afterwards it reflects only this lookup.
          // The integer ValueDBINT returns is not used; the word is true only when the call leaves
          // IsNull false.
          parent.ExprWord.IsNull = false;
          ValueDBINT(parent.Handle, sql, parent.ExprWord, true);

          parent.Result = !parent.ExprWord.IsNull;
        }
      }
      else
      {
        CommonProcs.CompatibileTypes(parent.ExprWord, TExprValueType.evtInteger, parent.GetExprValueTypes(0));

        if (ARGA < 1 || ARGA > 2)
          throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, ARGA, "ARGA", "SKRow"));
      }      
    }
    public static void _KindTC(TExpression Expr, TParserState ParserState)
    {
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression parent = (TDBNativeExpression)Expr;

        // Context value 1 selects the art voucher tables and 2 the invoice tables.
        byte _KindTCKindDocCONTEXT = (byte)(int)GetFormContext0("KindTCKindDocCONTEXT", Expr, true);

        object _GroupEIdNumberCONTEXT = GetFormContext0("GroupEIdNumberCONTEXT", Expr, true);
        object _GroupERowNumberCONTEXT = GetFormContext0("GroupERowNumberCONTEXT", Expr, true);

        if (_GroupEIdNumberCONTEXT == null || _GroupERowNumberCONTEXT == null)
        {
          parent.Result = 0;
        }
        else
        {
          string headTableName = string.Empty;
          string rowsTableName = string.Empty;
          string idNumberFieldName = string.Empty;

          switch (_KindTCKindDocCONTEXT)
          {
            case 1:
              {
                headTableName = "SupplyArtVchHead";
                rowsTableName = "SupplyArtVchRows";
                idNumberFieldName = "SupplyArtVchId";
                break;
              }
            case 2:
              {
                headTableName = "SupplyInvoiceHead";
                rowsTableName = "SupplyInvoiceRows";
                idNumberFieldName = "SupplyInvoiceId";
                break;
              }
          }
          // The row's own KindTaxCredit is read first, cast to INT.
          string sql = "SELECT CAST(KindTaxCredit AS INT) FROM {0} WITH (NOLOCK) WHERE {1} = {2} AND RowNumber = {3}";
          sql = string.Format(sql,
                                  rowsTableName,                // {0}
                                  idNumberFieldName,            // {1}
                                  _GroupEIdNumberCONTEXT,       // {2}
                                  _GroupERowNumberCONTEXT);      // {3}

          // IsNull is cleared first so that the check below reflects only this row query.
          parent.ExprWord.IsNull = false;
          parent.Result = ValueDBINT(parent.Handle, sql, parent.ExprWord, true);

          // When the row value comes back null, the head's KindTaxCredit is used instead, and
          // ISNULL turns a null head value into 3.
          if (parent.ExprWord.IsNull)
          {
            sql = "SELECT CAST(ISNULL(KindTaxCredit, 3) AS INT) FROM {0} WITH (NOLOCK) WHERE IdNumber = {1}";
            sql = string.Format(sql,
                                headTableName,                    // {0}
                                _GroupEIdNumberCONTEXT);          // {1}

            parent.Result = ValueDBINT(parent.Handle, sql, parent.ExprWord, true);
          }
        }
      }
    }
    public static void _SPAVIH (TExpression Expr, TParserState ParserState)
    {
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression parent = (TDBNativeExpression)Expr;

        // True when any art voucher head has InvoiceId equal to the invoice in context. The
        // :SUPPLYINVOICEHEADCONTEXT token is passed through parent.ParseSQL before the query runs,
        // and CASE WHEN EXISTS returns exactly one row holding 1 or 0.
        parent.Result = (ValueDBINT(parent.Handle, parent.ParseSQL("SELECT CASE WHEN EXISTS (SELECT IdNumber FROM SupplyArtVchHead WITH (NOLOCK)     WHERE InvoiceId = :SUPPLYINVOICEHEADCONTEXT) THEN 1 ELSE 0 END"), parent.ExprWord, true) == 1);
      }
    }

    // SDSTORE, SDSEC, SDEMPL, SDORD, SDACT, SDCCE, SDCNE, SDCACC
    public static void _Group808(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression parent = (TDBNativeExpression)Expr;

      int ARGA = (int)parent.GetValues(0);

      // ParserState == psCalculate
      if (ParserState == TParserState.psCalculate)
      {
        string expr = ConceptTools_UpStr(parent.ExprWord.Name.Trim());

        string tableName = string.Empty;
        object _ContextValue = null;
        
        // ARGA 1 reads from the art voucher head and any other value reads from the invoice head;
        // the parse branch accepts only 1 and 2.
        if(ARGA == 1)
        {
          _ContextValue = GetFormContext0("SUPPLYARTVCHHEADCONTEXT", Expr, true);
          tableName = "SupplyArtVchHead";
        }
        else
        {
          _ContextValue = GetFormContext0("SUPPLYINVOICEHEADCONTEXT", Expr, true);
          tableName = "SupplyInvoiceHead";
        }

        if (_ContextValue == null)
        {
          parent.Result = 0;
        }
        else
        {
          string Params = @"SDSTORE=DirStore,
                           SDSEC=DirSection,
                           SDEMPL=DirEmployee,
                           SDORD=DirOrder,
                           SDACT=DirActivity,
                           SDCCE=DirCostCenter,
                           SDCNE=DirComercialNet,
                           SDCACC=CAST(DirCashAccount AS INT)";

          string fieldName = GetValueFromKeyValueString(Params, expr, 0);

          string sql = string.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE IdNumber = {2}", fieldName, tableName, _ContextValue);

          // SDSTORE, SDCNE and SDCACC are read as integers, SDCACC after a CAST in SQL; the other
          // Dir columns are read as floats.
          if (expr.Equals("SDSTORE", StringComparison.OrdinalIgnoreCase) || 
              expr.Equals("SDCNE", StringComparison.OrdinalIgnoreCase) ||
              expr.Equals("SDCACC", StringComparison.OrdinalIgnoreCase))
            parent.Result = ValueDBINT(parent.Handle, sql, parent.ExprWord, true);
          else
            parent.Result = ValueToDBFLT8(parent.Handle, sql, parent.ExprWord, true);
        }
      }
      else
      {
        CommonProcs.CompatibileTypes(parent.ExprWord, TExprValueType.evtInteger, parent.GetExprValueTypes(0));

        if (ARGA < 1 || ARGA > 2)
          throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, ARGA, "ARGA", parent.ExprWord.Name));
      }
    }
    public static void _Group809(TExpression Expr, TParserState ParserState)
    {
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression parent = (TDBNativeExpression)Expr;

        string expr = ConceptTools_UpStr(parent.ExprWord.Name.Trim());

        // The context holds an IdNumber of SuppInvAdvRelations; without it the result is 0.
        object _SUPPINVADVCONTEXT = GetFormContext0("SUPPINVADVCONTEXT", Expr, true);

        if (_SUPPINVADVCONTEXT == null)
        {
          parent.Result = 0;
        }
        else
        {
          string Params = @"SIHSPAMO=CloseDialWithoutVAT,
                           SIHSKAMO=ClosedAdvanceSum,
                           SIHSCPAMO=CCloseDialWithoutVAT,
                           SIHSCKAMO=CClosedAdvanceSum";

          string Field = GetValueFromKeyValueString(Params, expr, 0);

          string sql = string.Format("SELECT {0} FROM SuppInvAdvRelations WITH (NOLOCK) WHERE IdNumber = {1}", Field, _SUPPINVADVCONTEXT);
          parent.Result = ValueToDBFLT8(parent.Handle, sql, parent.ExprWord, true);
        }
      }
    }
  }
}
