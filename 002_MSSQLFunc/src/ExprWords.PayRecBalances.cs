/*
 * Computes payables/receivables balances and payment sums as parser words. In the check state each
 * word checks argument types and a month of 1..12; in the calculate state it runs SQL on the
 * expression's connection. The cash and bank words first select the register accounts allowed by
 * an include/exclude list from InclExclToSQL, then query each account's state and add the results
 * into a decimal. The PNS forms take the year from the database name and bound dates by the first
 * of the month, while the SLS forms bound them with dbo.GetLimitDateInMonthYear and need no year.
 * The accountable-person and payment-document words run one scalar query whose raw result becomes
 * the value.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBNativeParser;

namespace MSSQLFunc
{
  public partial class ExprWords
  {
    /* #DOC_410
      Word-PayRecCashAccPNS
      Parameter-Month,Code,@Number(1..n)|INTEGER&Include/Exclude Code list|STRING&@
      RESULT: (DOUBLE) End balance of Cash registry accounts
    */
    public static void _PayRecCashAccPNS(TExpression Expr, TParserState ParserState)
    {
      // Adds up, over the cash registers chosen by the code list in argument 1, each register's
      // balance as of the start of the month given in argument 0.
      TDBNativeExpression NExpr = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        Int32 Month = Convert.ToInt32(NExpr.GetValues(0));
        String CodeList = Convert.ToString(NExpr.GetValues(1));

        // An empty condition from InclExclToSQL means no restriction, so no WHERE is added.
        // Otherwise the condition becomes the whole WHERE clause.
        String Cond = InclExclToSQL(CodeList, "Code");
        Cond = String.Format("SELECT Code FROM CashAccounts WITH(NOLOCK) {0} ORDER BY Code",
                                (Cond == String.Empty) ? String.Empty : "WHERE " + Cond);

        SqlConnection Conn = NExpr.Handle;
        //От името на базата данни извличам годината
        SqlCommand CMD = new SqlCommand("SELECT DB_NAME()", Conn);
        if (Conn.State != ConnectionState.Open)
          Conn.Open();
        // The name must be exactly 20 characters, and its last four (positions 16 to 19) must
        // parse as an integer, which becomes Year. Any other name throws, with the name in the
        // message.
        String DBName = CMD.ExecuteScalar() as String;
        if (DBName.Length != 20 || !Int32.TryParse(DBName.Substring(16, 4), out Int32 Year))
        {
          throw new Exception(String.Format("От името на базата данни не може да се извлече годината: \"{0}\"",
            DBName));
        }

        SqlDataAdapter ADT = new SqlDataAdapter(Cond, Conn);
        DataSet DS = new DataSet();


        if (Conn.State != ConnectionState.Open)
          Conn.Open();
        ADT.Fill(DS, "ResultTable");

        DataTable UnderlyingData = DS.Tables[0];
        Decimal RemainingSum = 0;
        Int32 CashAccount;
        String SQLText;
        // Each register costs one query, which takes only the newest state row dated on or before
        // the first of Month in Year. A register with several earlier rows therefore contributes a
        // single value.
        foreach (DataRow Row in UnderlyingData.Rows)
        {
          //Изчисляваме крайното салдо за касовата сметка
          CashAccount = Convert.ToInt32(Row[0]);//ID на касов регистър
          // Взема се стойността от BegBalance ако съответния месец е равен на месеца във ForDate.
	        //В противен случай взема се EndBalance
          SQLText =
            String.Format(
          @"SELECT TOP 1 CASE WHEN MONTH(ForDate) = {1} THEN BegBalance ELSE EndBalance END
              FROM CashAccState WITH(NOLOCK) 
              WHERE CashAccount = {0} AND ForDate <= '01.{1}.{2}'
              ORDER BY ForDate DESC", CashAccount, Month, Year);
          // Each register's value goes through ValueToDBFLT8 and then Convert.ToDecimal before it
          // is added, so the running total is a decimal.
          RemainingSum +=
            Convert.ToDecimal(ValueToDBFLT8(NExpr.Handle, SQLText, NExpr.ExprWord, false));
        }

        NExpr.Result = RemainingSum;

      }
      else
      {
        //Number, InclExclList
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtInteger, NExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtString, NExpr.GetExprValueTypes(1));

        // The month range is checked only in this state; the calculate state formats the month
        // into the query as given.
        Int32 Month = Convert.ToInt32(NExpr.GetValues(0));
        if (!IsValueInInterval(Month, 1, 12))
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, Month, 
            "ARGA", NExpr.ExprWord.Name));                  
      }
    }

    /* #DOC_411
      Word-PayRecBankAccPNS
      Parameter-Month,BankAccCode,@Number(1..n)|INTEGER&Include/Exclude BankAccCode list|STRING&@
      RESULT: (DOUBLE) End balance of Bank registry accounts
    */
    public static void _PayRecBankAccPNS(TExpression Expr, TParserState ParserState)
    {
      // Works like _PayRecCashAccPNS but for bank accounts. The include/exclude list applies to
      // BankAccCode, and each configured Bank and Account pair is looked up in BankAccState.
      TDBNativeExpression NExpr = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        Int32 Month = Convert.ToInt32(NExpr.GetValues(0));
        String CodeList = Convert.ToString(NExpr.GetValues(1));

        String Cond = InclExclToSQL(CodeList, "BankAccCode");
        Cond = String.Format("SELECT Bank, Account FROM WBankAccountsSetup WITH(NOLOCK) {0} ORDER BY BankAccCode",
                                (Cond == String.Empty) ? String.Empty : "WHERE " + Cond );

        SqlConnection Conn = NExpr.Handle;
        //От името на базата данни извличам годината
        SqlCommand CMD = new SqlCommand("SELECT DB_NAME()", Conn);
        if (Conn.State != ConnectionState.Open)
          Conn.Open();
        String DBName = CMD.ExecuteScalar() as String;
        // The database-name rule is the same as for the cash word: exactly 20 characters, with the
        // year in the last four.
        if (DBName.Length != 20 || !Int32.TryParse(DBName.Substring(16, 4), out Int32 Year))
        {
          throw new Exception(String.Format("От името на базаат данни не може да се извлече годината: \"{0}\"",
            DBName));
        }


        SqlDataAdapter ADT = new SqlDataAdapter(Cond, Conn);
        DataSet DS = new DataSet();


        if (Conn.State != ConnectionState.Open)
          Conn.Open();
        ADT.Fill(DS, "ResultTable");

        DataTable UnderlyingData = DS.Tables[0];

        Decimal RemainingSum = 0;
        Int32 Bank;
        String Account, SQLText;
        foreach (DataRow Row in UnderlyingData.Rows)
        {
          //Взимаме крайното салдо за банковата сметка
          Bank = Convert.ToInt32(Row[0]);
          // Single quotes in the account are doubled because the account is placed inside a quoted
          // SQL literal, so O'K becomes O''K.
          Account = Convert.ToString(Row[1]).Replace("'", "''");
          // Взема се стойността от BegBalance ако съответния месец е равен на месеца във ForDate.
          //В противен случай взема се EndBalance
          SQLText =
            String.Format(
          @"SELECT TOP 1 CASE WHEN MONTH(ForDate) = {2} THEN BegBalance ELSE EndBalance END
              FROM BankAccState WITH(NOLOCK) 
              WHERE Bank = {0} AND BankAccount = '{1}' AND ForDate <= '01.{2}.{3}'
              ORDER BY ForDate DESC", Bank, Account, Month, Year);
          RemainingSum +=
            Convert.ToDecimal(ValueToDBFLT8(NExpr.Handle, SQLText, NExpr.ExprWord, false));
        }

        NExpr.Result = RemainingSum;

      }
      else
      {
        //Number, InclExclList
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtInteger, NExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtString, NExpr.GetExprValueTypes(1));

        Int32 Month = Convert.ToInt32(NExpr.GetValues(0));
        if (!IsValueInInterval(Month, 1, 12))
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, Month,
            "ARGA", NExpr.ExprWord.Name));                  
      }
    }

    /* #DOC_412
      Word-PayRecAccPersPNS
      Parameter-Month,AccountablePerson,@CounterpartyIdFrom(Defaunt 1)|INTEGER&@CounterpartyIdTo(Default High(Integer))|INTEGER&Include/Exclude AccountablePerson list|STRING
      RESULT: (DOUBLE) Salldo (Obligations to Accountability persons)
     */
    public static void _PayRecAccPersPNS(TExpression Expr, TParserState ParserState)
    {
      /*
        АИ(8D77709F-5B38-482F-8E7C-F52F91A5FC5C) - Задължения към подотчетни лица.
      */
      TDBNativeExpression NExpr = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {      
        // Argument 1 is the include/exclude list applied to i.AccountablePerson. Arguments 2 and 3
        // are counterparty bounds that FrNomSQL turns into fragments using the alias i.
        Int32 Month = Convert.ToInt32(NExpr.GetValues(0));
        String PersonList = Convert.ToString(NExpr.GetValues(1));
        String Cond = InclExclToSQL(PersonList, "i.AccountablePerson");
        // The trailing AND lets the condition sit in front of the next predicate in every WHERE of
        // the query. An empty list stays empty, so no dangling AND appears.
        if (Cond != String.Empty) Cond += " AND";

        SqlConnection Conn = NExpr.Handle;
        //От името на базата данни извличам годината
        SqlCommand CMD = new SqlCommand("SELECT DB_NAME()", Conn);
        if (Conn.State != ConnectionState.Open)
          Conn.Open();
        String DBName = CMD.ExecuteScalar() as String;
        if (DBName.Length != 20 || !Int32.TryParse(DBName.Substring(16, 4), out Int32 Year))
        {
          throw new Exception(String.Format("От името на базата данни не може да се извлече годината: \"{0}\"",DBName));
        }

        // Balance as of the first of Month: open kind-1 invoices minus open kind-2 invoices, minus
        // kind-1 detail rows with RowStatus 3 dated before that day, plus such kind-2 rows.
        // Invoices count when their status is 1, or 2 with a PrevAccountsId, and when they have
        // such a detail row or a Maturity before that day. Example: 1000 − 300 − 600 + 50 = 150.
        String SQLText = String.Format(
@"SELECT 
               (SELECT ISNULL(SUM(
                                  (InvoiceSum - PYClInvoiceSum) * (CASE i.Status WHEN 1 THEN 1 ELSE -1 END)
                                 ), 0)
                FROM PayRecInvoices i WITH(NOLOCK)
                WHERE KindPeyRec = 1 AND 
                  (Status = 1 OR (Status = 2 AND PrevAccountsId IS NOT NULL)) AND
                  {0}
                  (IdNumber IN (SELECT AccountsId 
                                FROM PayRecInvDetails d WITH(NOLOCK)
                                INNER JOIN PayRecInvoices i WITH(NOLOCK) 
                                ON i.IdNumber = d.AccountsId 
                                WHERE {0}
                                  d.DocumentDate < '01.{1}.{2}' AND 
                                  d.RowStatus = 3 AND 
                                  i.KindPeyRec = 1
                                  {3} {4}) 
                   OR Maturity < '01.{1}.{2}') 
                  {3} {4})

               -

               (SELECT ISNULL(SUM(
                                  (InvoiceSum - PYClInvoiceSum) * (CASE i.Status WHEN 1 THEN 1 ELSE -1 END)
                                 ), 0) 
                FROM PayRecInvoices i WITH(NOLOCK) 
                WHERE KindPeyRec = 2 AND 
                  (Status = 1 OR (Status = 2 AND PrevAccountsId IS NOT NULL)) AND
                  {0}
                  (IdNumber IN (SELECT AccountsId 
                                FROM PayRecInvDetails d WITH(NOLOCK)
                                INNER JOIN PayRecInvoices i WITH(NOLOCK) 
                                ON i.IdNumber = d.AccountsId 
                                WHERE {0}
                                  d.DocumentDate < '01.{1}.{2}' AND 
                                  d.RowStatus = 3 AND 
                                  i.KindPeyRec = 2
                                  {3} {4}) 
                   OR Maturity < '01.{1}.{2}')
                  {3} {4}) 

               -

               (SELECT ISNULL(SUM(
                                  d.SumWithVAT * (CASE d.PayRecInvStatus WHEN 1 THEN 1 ELSE -1 END)
                                 ), 0) 
                FROM PayRecInvDetails d WITH(NOLOCK)
                INNER JOIN PayRecInvoices i WITH(NOLOCK) 
                ON i.IdNumber = d.AccountsId 
                WHERE {0}
                  d.DocumentDate < '01.{1}.{2}' AND 
                  d.RowStatus = 3 AND 
                  KindPeyRec = 1
                  {3} {4})

               +

               (SELECT ISNULL(SUM(
                                  d.SumWithVAT * (CASE d.PayRecInvStatus WHEN 1 THEN 1 ELSE -1 END)
                                 ), 0) 
                FROM PayRecInvDetails d WITH(NOLOCK)
                INNER JOIN PayRecInvoices i WITH(NOLOCK) 
                ON i.IdNumber = d.AccountsId 
                WHERE {0}
                  d.DocumentDate < '01.{1}.{2}' AND 
                  d.RowStatus = 3 AND 
                  KindPeyRec = 2
                  {3} {4})",
          Cond, Month, Year, //@0,@1,@2
          FrNomSQL(NExpr.GetValues(2) as String, "i"),//CounterpartyIdFrom @3
          FrNomSQL(NExpr.GetValues(3) as String, "i"));//CounterpartyIdTo @4

        SqlCommand Cmd = new SqlCommand(SQLText, Conn);
        if (Conn.State != ConnectionState.Open)
          Conn.Open();
        // ISNULL turns each empty part into 0, so the scalar is a number even when nothing
        // matches. It is stored exactly as returned.
        NExpr.Result = Cmd.ExecuteScalar();               
      }
      else
      {
        //Number, InclExclList
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtInteger, NExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtString, NExpr.GetExprValueTypes(1));

        Int32 Month = Convert.ToInt32(NExpr.GetValues(0));
        if (!IsValueInInterval(Month, 1, 12))
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, Month,
            "ARGA", NExpr.ExprWord.Name));                  
      }      
    }

    /* #DOC_416
      Word-PayRecCashAccSLS
      Parameter-Month, AccList,@Number(1..n)|INTEGER&Include/Exclude AccountablePerson list|STRING
      RESULT: (DOUBLE) Salldo - End balance of Cash registry accounts
    */    
    public static void _PayRecCashAccSLS(TExpression Expr, TParserState ParserState)
    {
      // Works like _PayRecCashAccPNS, but as of the limit date that dbo.GetLimitDateInMonthYear
      // gives for Month, so no year is read from the database name.
      TDBNativeExpression NExpr = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        Int32 Month = Convert.ToInt32(NExpr.GetValues(0));
        String CodeList = Convert.ToString(NExpr.GetValues(1));
        String Cond = InclExclToSQL(CodeList, "Code");
        Cond = String.Format("SELECT Code FROM CashAccounts WITH(NOLOCK) {0} ORDER BY Code",
                                (Cond == String.Empty) ? String.Empty : "WHERE " + Cond);

        SqlConnection Conn = NExpr.Handle;

        SqlDataAdapter ADT = new SqlDataAdapter(Cond, Conn);
        DataSet DS = new DataSet();


        if (Conn.State != ConnectionState.Open)
          Conn.Open();
        ADT.Fill(DS, "ResultTable");

        DataTable UnderlyingData = DS.Tables[0];
        Decimal RemainingSum = 0;
        Int32 CashAccount;
        String SQLText;
        foreach (DataRow Row in UnderlyingData.Rows)
        {
          //Изчисляваме крайното салдо за касовата сметка
          CashAccount = Convert.ToInt32(Row[0]);          
          // The inner query finds the newest ForDate on or before the limit. The outer SUM adds
          // EndBalance from every row with that date, so several rows on one day are all counted.
          SQLText =
            String.Format(
          @"SELECT SUM(EndBalance) 
              FROM CashAccState WITH(NOLOCK) 
              WHERE 
                CashAccount = {0} AND 
                ForDate = (SELECT TOP 1 ForDate 
                           FROM CashAccState WITH(NOLOCK) 
                           WHERE CashAccount = {0} AND ForDate <= dbo.GetLimitDateInMonthYear({1},'31.12.9999') 
                           ORDER BY ForDate DESC)", CashAccount, Month);
          RemainingSum +=
            Convert.ToDecimal(ValueToDBFLT8(NExpr.Handle, SQLText, NExpr.ExprWord, false));
        }

        NExpr.Result = RemainingSum;

      }
      else
      {
        //Number, InclExclList
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtInteger, NExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtString, NExpr.GetExprValueTypes(1));

        Int32 Month = Convert.ToInt32(NExpr.GetValues(0));
        if (!IsValueInInterval(Month, 1, 12))
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, Month,
            "ARGA", NExpr.ExprWord.Name));                  
      }
    }

    /* #DOC_417
      Word-PayRecBankAccSLS
      Parameter-Month,BankAccCode,@Number(1..n)|INTEGER&Include/Exclude BankAccCode list|STRING&@
      RESULT: (DOUBLE) Salldo - End balance of Bank registry accounts
    */    
    public static void _PayRecBankAccSLS(TExpression Expr, TParserState ParserState)
    {
      // Bank counterpart of _PayRecCashAccSLS: one query per configured Bank and Account pair,
      // summing EndBalance on the newest ForDate up to the month's limit date.
      TDBNativeExpression NExpr = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        Int32 Month = Convert.ToInt32(NExpr.GetValues(0));
        String CodeList = Convert.ToString(NExpr.GetValues(1));

        String Cond = InclExclToSQL(CodeList, "BankAccCode");
        Cond = String.Format("SELECT Bank, Account FROM WBankAccountsSetup WITH(NOLOCK) {0} ORDER BY BankAccCode",
                                (Cond == String.Empty) ? String.Empty : "WHERE " + Cond );

        SqlConnection Conn = NExpr.Handle;

        SqlDataAdapter ADT = new SqlDataAdapter(Cond, Conn);
        DataSet DS = new DataSet();


        if (Conn.State != ConnectionState.Open)
          Conn.Open();
        ADT.Fill(DS, "ResultTable");

        DataTable UnderlyingData = DS.Tables[0];

        Decimal RemainingSum = 0;
        Int32 Bank;
        String Account, SQLText;
        foreach (DataRow Row in UnderlyingData.Rows)
        {
          //Взимаме крайното салдо за банковата сметка
          Bank = Convert.ToInt32(Row[0]);
          // Quotes are doubled so the account fits inside the literal, as in the PNS bank word.
          Account = Convert.ToString(Row[1]).Replace("'", "''");
          SQLText =
            String.Format(
          @"SELECT SUM(EndBalance) 
              FROM BankAccState WITH(NOLOCK) 
              WHERE 
                Bank = {0} AND 
                BankAccount = '{1}' AND 
                ForDate = (SELECT TOP 1 ForDate 
              FROM BankAccState WITH(NOLOCK) 
              WHERE Bank = {0} AND BankAccount = '{1}' AND ForDate <= dbo.GetLimitDateInMonthYear({2},'31.12.9999') 
              ORDER BY ForDate DESC)", Bank, Account, Month);
          RemainingSum +=
            Convert.ToDecimal(ValueToDBFLT8(NExpr.Handle, SQLText, NExpr.ExprWord, false));
        }

        NExpr.Result = RemainingSum;

      }
      else
      {
        //Number, InclExclList
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtInteger, NExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtString, NExpr.GetExprValueTypes(1));

        Int32 Month = Convert.ToInt32(NExpr.GetValues(0));
        if (!IsValueInInterval(Month, 1, 12))
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, Month,
            "ARGA", NExpr.ExprWord.Name));                  
      }
    }

    /* #DOC_418
      Word-PayRecAccPersSLS
      Parameter-Month,AccountablePerson,@CounterpartyIdFrom(Defaunt 1)|INTEGER&@CounterpartyIdTo(Default High(Integer))|INTEGER&Include/Exclude AccountablePerson list|STRING
      RESULT: (DOUBLE) Salldo (Obligations to accountability persons)
     */
    public static void _PayRecAccPersSLS(TExpression Expr, TParserState ParserState)
    {
      // Builds the same four-part balance as _PayRecAccPersPNS. The difference is that every date
      // bound is "on or before dbo.GetLimitDateInMonthYear for Month" rather than "before the
      // first of Month", and no year is read.
      TDBNativeExpression NExpr = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {      
        Int32 Month = Convert.ToInt32(NExpr.GetValues(0));
        String PersonList = Convert.ToString(NExpr.GetValues(1));
        String Cond = InclExclToSQL(PersonList, "i.AccountablePerson");
        if (Cond != String.Empty) Cond += " AND";
        // {0} is the person condition with its trailing AND, {1} the month, and {2} and {3} the
        // FrNomSQL counterparty fragments. Each is repeated in every part, so all four sums see
        // the same filters.
        String SQLText = String.Format(
@"SELECT 
               (SELECT ISNULL(SUM(
                                  (InvoiceSum - PYClInvoiceSum) * (CASE i.Status WHEN 1 THEN 1 ELSE -1 END)
                                 ), 0)
                FROM PayRecInvoices i WITH(NOLOCK)
                WHERE KindPeyRec = 1 AND
                  (Status = 1 OR (Status = 2 AND PrevAccountsId IS NOT NULL)) AND
                  {0}
                  (IdNumber IN (SELECT AccountsId 
                                FROM PayRecInvDetails d WITH(NOLOCK)
                                INNER JOIN PayRecInvoices i WITH(NOLOCK) 
                                ON i.IdNumber = d.AccountsId 
                                WHERE {0}
                                  d.DocumentDate <= dbo.GetLimitDateInMonthYear({1},'31.12.9999') AND 
                                  d.RowStatus = 3 AND 
                                  i.KindPeyRec = 1
                                  {2} {3}) 
                   OR Maturity <= dbo.GetLimitDateInMonthYear({1},'31.12.9999')) 
                  {2} {3})

               -

               (SELECT ISNULL(SUM(
                                  (InvoiceSum - PYClInvoiceSum) * (CASE i.Status WHEN 1 THEN 1 ELSE -1 END)
                                 ), 0)
                FROM PayRecInvoices i WITH(NOLOCK)
                WHERE KindPeyRec = 2 AND
                  (Status = 1 OR (Status = 2 AND PrevAccountsId IS NOT NULL)) AND
                  {0}
                  (IdNumber IN (SELECT AccountsId 
                                FROM PayRecInvDetails d WITH(NOLOCK)
                                INNER JOIN PayRecInvoices i WITH(NOLOCK) 
                                ON i.IdNumber = d.AccountsId 
                                WHERE {0}
                                  d.DocumentDate <= dbo.GetLimitDateInMonthYear({1},'31.12.9999') AND 
                                  d.RowStatus = 3 AND 
                                  i.KindPeyRec = 2
                                  {2} {3}) 
                   OR Maturity <= dbo.GetLimitDateInMonthYear({1},'31.12.9999')) 
                  {2} {3})

               -

               (SELECT ISNULL(SUM(
                                  d.SumWithVAT * (CASE d.PayRecInvStatus WHEN 1 THEN 1 ELSE -1 END)
                                 ), 0)
                FROM PayRecInvDetails d WITH(NOLOCK)
                INNER JOIN PayRecInvoices i WITH(NOLOCK) 
                ON i.IdNumber = d.AccountsId 
                WHERE {0}
                  d.DocumentDate <= dbo.GetLimitDateInMonthYear({1},'31.12.9999') AND 
                  d.RowStatus = 3 AND 
                  KindPeyRec = 1
                  {2} {3})

               +

               (SELECT ISNULL(SUM(
                                  d.SumWithVAT * (CASE d.PayRecInvStatus WHEN 1 THEN 1 ELSE -1 END)
                                 ), 0)
                FROM PayRecInvDetails d WITH(NOLOCK)
                INNER JOIN PayRecInvoices i WITH(NOLOCK) 
                ON i.IdNumber = d.AccountsId 
                WHERE {0}
                  d.DocumentDate <= dbo.GetLimitDateInMonthYear({1},'31.12.9999') AND 
                  d.RowStatus = 3 AND 
                  KindPeyRec = 2
                  {2} {3})",
          Cond, Month,//@0,@1
          FrNomSQL(NExpr.GetValues(2) as String, "i"),//CounterpartyIdFrom @2
          FrNomSQL(NExpr.GetValues(3) as String, "i"));//CounterpartyIdTo @3

        SqlConnection Conn = NExpr.Handle;
        SqlCommand Cmd = new SqlCommand(SQLText, Conn);
        if (Conn.State != ConnectionState.Open)
          Conn.Open();
        // As in the PNS form, the scalar is stored exactly as returned.
        NExpr.Result = Cmd.ExecuteScalar();               
      }
      else
      {
        //Number, InclExclList
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtInteger, NExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtString, NExpr.GetExprValueTypes(1));

        Int32 Month = Convert.ToInt32(NExpr.GetValues(0));
        if (!IsValueInInterval(Month, 1, 12))
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, Month,
            "ARGA", NExpr.ExprWord.Name));                  
      }      
    } 
    /* #DOC_419
      Word-PayRecSumPayDoc
      Parameter-Month,Year,@PayTerm(0,1)|INTEGER&Payment document (1..13)|INTEGER&Record source|STRING&
                          @Issued document number from(Default 1)|STRING&
                          Issued document number to(Default High(Integer))|STRING
      RESULT: (DOUBLE) Payments and transfers in period (credit to debt)
    */
    public static void _PayRecSumPayDoc(TExpression Expr, TParserState ParserState)
    {
      // Sums one amount field over executed, non-annulled payment documents of one kind. Argument
      // 0 is the month, 1 the document kind, 2 the source include/exclude list on KindPayDocDescr,
      // and 3 and 4 the FrNomSQL filters.
      TDBNativeExpression NExpr = (TDBNativeExpression)Expr;
      
      // Month and kind are read before the state test, so both states need arguments 0 and 1 to be
      // evaluable.
      Int32 Month = Convert.ToInt32(NExpr.GetValues(0));
      Int32 KindPayDoc = Convert.ToInt32(NExpr.GetValues(1));

      if (ParserState == TParserState.psCalculate)
      {
        // YSUMPAYDOC compares MONTH(date) with <=, covering months 1 through Month. MSUMPAYDOC
        // uses =, covering that month only.
        String Sign = String.Empty;

        //"Плащания разход" or "Разходооборот"
        if (NExpr.ExprWord.Name.Equals( "YSUMPAYDOC", StringComparison.OrdinalIgnoreCase))
          Sign = "<=";
        else if (NExpr.ExprWord.Name.Equals( "MSUMPAYDOC", StringComparison.OrdinalIgnoreCase))
          Sign = "=";

        String Source = Convert.ToString(NExpr.GetValues(2));
        
        String TblName = String.Empty;
        String Field = String.Empty;
        String DateField = String.Empty;
        // The kind selects the table, amount and date column. Kinds 1–9 and 19–20 use
        // BankDocuments.TotalAccAmount by Maturity; 10–11 CashDocuments.AccAmount1 by Maturity;
        // 12–13 CurrencyRevaluation.CurrTranslDifference by ToDate. Kind 22 uses
        // PayRecTransfer.SumWithVAT by Maturity and 23 PayRecClosing.SumWithVAT by DocumentDate.
        // These are exactly the kinds the check state accepts.
        if (IsValueInInterval(KindPayDoc, 1, 9) || IsValueInInterval(KindPayDoc, 19, 20))
        {
          TblName = "BankDocuments";
          Field = "TotalAccAmount";
          DateField = "Maturity";
        }
        else if (IsValueInInterval(KindPayDoc, 10, 11))
        {
          TblName = "CashDocuments";
          Field = "AccAmount1";
          DateField = "Maturity";
        }
        else if (IsValueInInterval(KindPayDoc, 12, 13))
        {
          TblName = "CurrencyRevaluation";
          Field = "CurrTranslDifference";
          DateField = "ToDate";
        }
        else if (KindPayDoc == 22)
        {
          TblName = "PayRecTransfer";
          Field = "SumWithVAT";
          DateField = "Maturity";
        }
        else if (KindPayDoc == 23)
        {
          TblName = "PayRecClosing";
          Field = "SumWithVAT";
          DateField = "DocumentDate";
        }

        // The source condition is wrapped as AND (...) so it can follow the fixed predicates. An
        // empty list adds nothing.
        String Cond = InclExclToSQL(Source, "KindPayDocDescr");
        if (Cond != String.Empty) Cond = String.Format("AND ({0})", Cond);

        String DocNmb = FrNomSQL(NExpr.GetValues(3) as String, String.Empty);
        String DocDate = FrNomSQL(NExpr.GetValues(4) as String, String.Empty);
        
        // Example: MSUMPAYDOC with Month 4 and kind 11 gives SELECT ISNULL(SUM(AccAmount1), 0)
        // FROM CashDocuments WHERE MONTH(Maturity) = 4 AND KindPayDocument = 11 AND ExecutedOn IS
        // NOT NULL AND Annul IS NULL, followed by the optional filters.
        String SQLText = String.Format(               
@"SELECT ISNULL(SUM({0}), 0)
              FROM {1} WITH (NOLOCK)
              WHERE 
                MONTH({2}) {3} {4} AND 
                KindPayDocument = {5} AND
                ExecutedOn IS NOT NULL AND
                Annul IS NULL
                {6}
                {7}
                {8}",            
              Field, TblName, DateField, Sign, Month, KindPayDoc, Cond, DocNmb, DocDate);
        
        SqlConnection Conn = NExpr.Handle;
        SqlCommand Cmd = new SqlCommand(SQLText, Conn);
        if (Conn.State != ConnectionState.Open)
          Conn.Open();
        // ISNULL makes the result 0 when nothing matches, and the scalar is stored exactly as
        // returned.
        NExpr.Result = Cmd.ExecuteScalar();
      }
      else
      {

        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtInteger, NExpr.GetExprValueTypes(0));
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtInteger, NExpr.GetExprValueTypes(1));

        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtString, NExpr.GetExprValueTypes(2));
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtString, NExpr.GetExprValueTypes(3));
        CommonProcs.CompatibileTypes(NExpr.ExprWord, TExprValueType.evtString, NExpr.GetExprValueTypes(4));

        // Month must be 1..12, and the kind must be one of 1..13, 19, 20, 22 or 23.
        if (!IsValueInInterval(Month, 1, 12))
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, Month,
            "ARGA", NExpr.ExprWord.Name));
        if (!IsValueInInterval(KindPayDoc, 1, 13) && !IsValueInInterval(KindPayDoc, 19, 20) &&
          KindPayDoc != 22 && KindPayDoc != 23)
          throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, KindPayDoc,
            "ARGB", NExpr.ExprWord.Name));
      }      
    }
  }//ExprWords
}
