/*
 * Adds expression words to the partial ExprWords class that read values from payment and receipt
 * documents through SQL queries. Each handler receives the expression and a parser state. In
 * psCalculate it takes ids from the form context, picks a table and column from its integer
 * arguments or from the word's own name, runs a SELECT, and stores the value in dexpr.Result. In
 * other states some handlers only check argument types and ranges. Across the methods, the number
 * from PAYRECTABLECONTEXT or KINDPAYDOCCONTEXT selects the document table, and some fields are
 * read from the linked PayRecInvoices row instead of the document row.
 */
using System;
using System.Data.SqlTypes;

using DBNativeParser;

namespace MSSQLFunc
{
   public partial class ExprWords
   {
     /// <summary>
     /// PayRecDigitSign> Връща числова стойност от документа за плащане/получаване
     ///  PayRecDigitSign(<Номер на поле>)
     /// </summary>
     /// <param name="Expr"></param>
     /// <param name="ParserState"></param>
	   public static void PayRecDigitSign(TExpression Expr, TParserState ParserState)
	   {
		   // The cast gives access to Handle, ExprWord and Result, which the queries below need.
		   // The language throws InvalidCastException if Expr is any other expression type.
		   TDBNativeExpression dexpr = (TDBNativeExpression)Expr;
		   // nArg1 is the field number. It is read before the state check so that, outside
		   // calculation, it can still be rejected by the final range test for 1 to 13.
		   int nArg1 = (int)Expr.GetValues(0);  
		   
		   // Only the calculate state touches the database. In any other state the method does
		   // nothing except throw for a field number outside 1 to 13.
		   if(ParserState == TParserState.psCalculate)
       {
         // nPayRecDoc is the IdNumber of the document row. nPayRecTable is a 1-based position in
         // sTableName and in the sDf arrays, from 1 for BankDocuments to 7 for PayRecClosing.
         int nPayRecDoc = Convert.ToInt32(GetFormContext0("PAYRECDOCCONTEXT", dexpr, true));
         int nPayRecTable = Convert.ToInt32(GetFormContext0("PAYRECTABLECONTEXT", dexpr, true));
         int nPayRecAccountsID = 0;
         
         // The accounts id is read only for fields 11 to 13, which join through PayRecInvDetails.
         // For every other field it stays 0 and is never used.
         if(IsValueInInterval(nArg1, 11, 13))
         {
           nPayRecAccountsID = Convert.ToInt32(GetFormContext0("PAYRECINVDETACCOUNTSIDCONTEXT", dexpr, true));
         }
         
         // sTableName and sDf6 to sDf10 are parallel arrays indexed by nPayRecTable - 1. For
         // example, table 2 with field 8 gives CashDocuments.NumberDoc, and table 5 with field 9
         // gives PayRecCreation.ProformaInvNumber.
         string[] sTableName = new String[]{
                                            "BankDocuments",
                                            "CashDocuments",
                                            "PayRecOffsets",
                                            "ProvisedInvoices",
                                            "PayRecCreation",
                                            "PayRecTransfer",
                                            "PayRecClosing"
                                            };
                                            
         // An empty string in an sDf array means that document kind has no such column. Later that
         // makes the result 0 without running a query.
         string[] sDf6 = new String[]{
										"ClosedTotalAmount",
										"ClosedAmount",
										"",
										"",
										"",
										"",
										"ClosedAmount"
                                            };
                                            
         string[] sDf7 = new String[]{
										"ClosedTotalAccAmount",
										"ClosedAccAmount",
										"",
										"",
										"",
										"",
										"ClosedAmount"
                                            };
                                            
		 string[] sDf8 = new String[]{
										"",
										"NumberDoc",
										"",
										"",
										"ArtVchNumber",
										"ArtVchNumber",
										"DocumentNumberDigit"
                                            };
                                            
		 string[] sDf9 = new String[]{
										"",
										"",
										"",
										"",
										"ProformaInvNumber",
										"ProformaInvNumber",
										""
                                            };
                                            
		 string[] sDf10 = new String[]{ 
										"",
										"NumberDoc",
										"",
										"",
										"DocumentNumberDigit",
										"DocumentNumberDigit",
										"DocumentNumberDigit"
                                            };                                            
                                            
		// A table number outside 1 to 7 makes this index throw IndexOutOfRangeException before any
		// field or query is chosen.
		string sTableNme = sTableName[nPayRecTable - 1];
		string sFieldName = string.Empty;
		string sQueryStr = string.Empty;
		
		// Fields 1 to 5 always map to UserFieldFloat1 to UserFieldFloat5 on the document row,
		// whatever the table. For example, nArg1 = 3 gives UserFieldFloat3.
		if (IsValueInInterval(nArg1, 1, 5))	 
			sFieldName = string.Format("UserFieldFloat{0}", nArg1);
		else if (nArg1 == 6)
			sFieldName = sDf6[nPayRecTable - 1];
		else if (nArg1 == 7)
			sFieldName = sDf7[nPayRecTable - 1];
		else if (nArg1 == 8)
			sFieldName = sDf8[nPayRecTable - 1];
		else if (nArg1 == 9)
			sFieldName = sDf9[nPayRecTable - 1];
		else if (nArg1 == 10)
			sFieldName = sDf10[nPayRecTable - 1];
		else if (IsValueInInterval(nArg1, 11, 13))
		{
			// For fields 11 to 13 the column belongs to PayRecInvoices (alias pri): 11 reads
			// ArtVchNumber, 12 reads ProformaInvNumber and 13 reads InvoiceNumber.
			if (nArg1 == 11)
				sFieldName = "ArtVchNumber";
			else if (nArg1 == 12)
				sFieldName = "ProformaInvNumber";
			else 
				sFieldName = "InvoiceNumber";
				
			// Each document kind joins PayRecInvDetails on its own key column (BankDocId,
			// CashDocId, ProvisedReceiptId and so on). It keeps only the detail whose AccountsId
			// equals the context accounts id, then reads the column from the invoice that detail
			// points to.
			if (nPayRecTable == 1) 
				sQueryStr = string.Format(@"SELECT pri.{0}
                FROM BankDocuments doc WITH(NOLOCK)
                INNER JOIN PayRecInvDetails det WITH(NOLOCK)
                ON det.BankDocId = doc.IdNumber
                INNER JOIN PayRecInvoices pri WITH(NOLOCK)
                ON det.AccountsId = pri.IdNumber
                WHERE doc.IdNumber = {1} AND det.AccountsId = {2}", sFieldName, nPayRecDoc, nPayRecAccountsID);
			else if (nPayRecTable == 2)  
				sQueryStr = string.Format(@"SELECT pri.{0}
                FROM CashDocuments doc WITH(NOLOCK)
                INNER JOIN PayRecInvDetails det WITH(NOLOCK)
                ON det.CashDocId = doc.IdNumber
                INNER JOIN PayRecInvoices pri WITH(NOLOCK)
                ON det.AccountsId = pri.IdNumber
                WHERE doc.IdNumber = {1} AND det.AccountsId = {2}", sFieldName, nPayRecDoc, nPayRecAccountsID);
			else if (nPayRecTable == 3)  
      {
				// An offset document can be linked from a detail through either of two columns.
				// ORIGINPAYRECCONTEXT = 1 selects AccOffsIncId and 2 selects AccOffsExpId; any
				// other value throws.
				byte nOrigin = Convert.ToByte(GetFormContext0("ORIGINPAYRECCONTEXT", dexpr, true));
				string sAccOffsIDField;
				if (nOrigin == 1)
				  sAccOffsIDField = "AccOffsIncId";
				else if (nOrigin == 2)
				  sAccOffsIDField = "AccOffsExpId";
				else 
				  throw new Exception(@"Стойността на контекст ""ORIGINPAYRECCONTEXT"" може да бъде само 1 или 2");
					
				sQueryStr = string.Format(@"SELECT pri.{0}
                FROM PayRecOffsets doc WITH(NOLOCK)
                INNER JOIN PayRecInvDetails det WITH(NOLOCK)
                ON det.{1} = doc.IdNumber
                INNER JOIN PayRecInvoices pri WITH(NOLOCK)
                ON det.AccountsId = pri.IdNumber
                WHERE doc.IdNumber = {2} AND det.AccountsId = {3}", sFieldName, sAccOffsIDField, nPayRecDoc, nPayRecAccountsID);
      }
			else if (nPayRecTable == 4)  
				sQueryStr = string.Format(@"SELECT pri.{0}
                FROM ProvisedInvoices doc WITH(NOLOCK)
                INNER JOIN PayRecInvDetails det WITH(NOLOCK)
                ON det.ProvisedReceiptId = doc.IdNumber
                INNER JOIN PayRecInvoices pri WITH(NOLOCK)
                ON det.AccountsId = pri.IdNumber
                WHERE doc.IdNumber = {1} AND det.AccountsId = {2}", sFieldName, nPayRecDoc, nPayRecAccountsID);
			else if (nPayRecTable == 5)  
			{
				// PayRecCreation is read directly by its own IdNumber with no invoice join. Here
				// field 13 maps to DocumentNumberDigit instead of InvoiceNumber.
				if (nArg1 == 11)
					sFieldName = "ArtVchNumber";
				else if (nArg1 == 12)
					sFieldName = "ProformaInvNumber";
				else
					sFieldName = "DocumentNumberDigit";	
						
				sQueryStr = string.Format(@"SELECT {0}
                FROM PayRecCreation WITh (NOLOCK)
                WHERE IdNumber = {1}", sFieldName, nPayRecDoc);
      }
			else if (nPayRecTable == 6) 
				sQueryStr = string.Format(@"SELECT pri.{0}
                FROM PayRecTransfer doc WITH(NOLOCK)
                INNER JOIN PayRecInvDetails det WITH(NOLOCK)
                ON det.PayRecTransferId = doc.IdNumber
                INNER JOIN PayRecInvoices pri WITH(NOLOCK)
                ON det.AccountsId = pri.IdNumber
                WHERE doc.IdNumber = {1} AND det.AccountsId = {2}", sFieldName, nPayRecDoc, nPayRecAccountsID);
			else if (nPayRecTable == 7) 
				sQueryStr = string.Format(@"SELECT pri.{0}
                FROM PayRecClosing doc WITH(NOLOCK)
                INNER JOIN PayRecInvDetails det WITH(NOLOCK)
                ON det.PayRecClosingId = doc.IdNumber
                INNER JOIN PayRecInvoices pri WITH(NOLOCK)
                ON det.AccountsId = pri.IdNumber
                WHERE doc.IdNumber = {1} AND det.AccountsId = {2}", sFieldName, nPayRecDoc, nPayRecAccountsID);
		}
		
		// Fields 1 to 10 always use the single-row query on the document table. The join query
		// above is built only for 11 to 13.
		if (IsValueInInterval(nArg1, 1, 10))
		{	
			// An empty column name from an sDf array gives a result of 0 without querying the
			// database.
			if (sFieldName == string.Empty)
        dexpr.Result = 0;
			else
			{
        // Example: table 1, field 6 and document 42 give "SELECT ClosedTotalAmount FROM
        // BankDocuments WITH (NOLOCK) WHERE IdNumber = 42".
        sQueryStr = string.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE IdNumber = {2}", sFieldName, sTableNme, nPayRecDoc);
				dexpr.Result = ValueToDBFLT8(dexpr.Handle, sQueryStr, dexpr.ExprWord, true);
			}
		}
		else if (IsValueInInterval(nArg1, 11, 13))
		{
			// For fields 11 to 13 the join query built above is executed. If the query text is
			// empty, the result is 0 instead.
			if (string.IsNullOrEmpty(sQueryStr))
        dexpr.Result = 0;
			else
				dexpr.Result = ValueToDBFLT8(dexpr.Handle, sQueryStr, dexpr.ExprWord, true);
		}	
       }
		   else if (!IsValueInInterval(nArg1, 1, 13)) 
			   throw new System.Exception(string.Format(ParseConstants.S_InvalidParamValue, nArg1, "ARGA", dexpr.ExprWord.Name));
     }
     
     /// <summary>
     /// PayRecDateSign> Връща дата от документа за плащане/получаване във формат dd.MM.yyyy
     ///  PayRecDateSign(<Номер на поле>)
     /// </summary>
     /// <param name="Expr"></param>
     /// <param name="ParserState"></param>
	   public static void PayRecDateSign(TExpression Expr, TParserState ParserState)
	   {
		   // Follows the same scheme as PayRecDigitSign, but the field numbers map to date columns
		   // and the result is formatted text.
		   TDBNativeExpression dexpr = (TDBNativeExpression)Expr;
		   int nArg1 = (int)Expr.GetValues(0);  
		   
		   // As in PayRecDigitSign, only the calculate state queries. Other states only reject
		   // field numbers outside 1 to 13.
		   if(ParserState == TParserState.psCalculate)
       {
         int nPayRecDoc = Convert.ToInt32(GetFormContext0("PAYRECDOCCONTEXT", dexpr, true));
         int nPayRecTable = Convert.ToInt32(GetFormContext0("PAYRECTABLECONTEXT", dexpr, true));
         int nPayRecAccountsID = 0;
         
         // Here the invoice range is 10 to 13, one wider than in PayRecDigitSign. So the accounts
         // id is read for field 10 too.
         if(IsValueInInterval(nArg1, 10, 13))
         {
           nPayRecAccountsID = Convert.ToInt32(GetFormContext0("PAYRECINVDETACCOUNTSIDCONTEXT", dexpr, true));
         }
         
         // These arrays are indexed by nPayRecTable - 1, as in PayRecDigitSign. For example, table
         // 7 with field 9 gives PayRecClosing.DocumentDate.
         string[] sTableName = new String[]{
                                            "BankDocuments",
                                            "CashDocuments",
                                            "PayRecOffsets",
                                            "ProvisedInvoices",
                                            "PayRecCreation",
                                            "PayRecTransfer",
                                            "PayRecClosing"
                                            };
                                            
         string[] sDf6   = new String[]{
										"EmitationDate",
										"DateDoc",
										"",
										"",
										"ArtVchDate",
										"ArtVchDate",
										"DocumentDate"
                                            };
                                            
         string[] sDf7   = new String[]{
										"",
										"",
										"",
										"",
										"ProformaInvDate",
										"ProformaInvDate",
										""
                                            };
                                            
      		 string[] sDf8   = new String[]{
										"EmitationDate",
										"DateDoc",
										"",
										"",
										"DocumentDate",
										"DocumentDate",
										"DocumentDate"
                                            };
                                            
         string[] sDf9   = new String[]{
										"Maturity",
										"Maturity",
										"",
										"",
										"Maturity",
										"Maturity",
										"DocumentDate"
                                            };                                            
                                            
		// A table number outside 1 to 7 throws IndexOutOfRangeException here.
		string sTableNme = sTableName[nPayRecTable - 1];
		string sFieldName = string.Empty;
		string sQueryStr = string.Empty;
		
		// Fields 1 to 5 map to UserFieldDateTime1 to UserFieldDateTime5 on the document row.
		if (IsValueInInterval(nArg1, 1, 5))	 
			sFieldName = string.Format("UserFieldDateTime{0}", nArg1);
		else if (nArg1 == 6)
			sFieldName = sDf6[nPayRecTable - 1];
		else if (nArg1 == 7)
			sFieldName = sDf7[nPayRecTable - 1];
		else if (nArg1 == 8)
			sFieldName = sDf8[nPayRecTable - 1];
		else if (nArg1 == 9)
			sFieldName = sDf9[nPayRecTable - 1];
		else if (IsValueInInterval(nArg1, 10, 13))
		{
			// For fields 10 to 13 the column belongs to PayRecInvoices: 10 reads ArtVchDate, 11
			// ProformaInvDate, 12 InvoiceDate and 13 Maturity.
			if (nArg1 == 10)
				sFieldName = "ArtVchDate";
			else if (nArg1 == 11)
				sFieldName = "ProformaInvDate";
			else if (nArg1 == 12)
				sFieldName = "InvoiceDate";
			else
				sFieldName = "Maturity";
				
			if (nPayRecTable == 1) 
				sQueryStr = string.Format(@"SELECT pri.{0}
                FROM BankDocuments doc WITH(NOLOCK)
                INNER JOIN PayRecInvDetails det WITH(NOLOCK)
                ON det.BankDocId = doc.IdNumber
                INNER JOIN PayRecInvoices pri WITH(NOLOCK)
                ON det.AccountsId = pri.IdNumber
                WHERE doc.IdNumber = {1} AND det.AccountsId = {2}", sFieldName, nPayRecDoc, nPayRecAccountsID);
			else if (nPayRecTable == 2)  
				sQueryStr = string.Format(@"SELECT pri.{0}
                FROM CashDocuments doc WITH(NOLOCK)
                INNER JOIN PayRecInvDetails det WITH(NOLOCK)
                ON det.CashDocId = doc.IdNumber
                INNER JOIN PayRecInvoices pri WITH(NOLOCK)
                ON det.AccountsId = pri.IdNumber
                WHERE doc.IdNumber = {1} AND det.AccountsId = {2}", sFieldName, nPayRecDoc, nPayRecAccountsID);
			else if (nPayRecTable == 3)  
      {
				// ORIGINPAYRECCONTEXT selects the link column as in PayRecDigitSign: 1 gives
				// AccOffsIncId, 2 gives AccOffsExpId, and anything else throws.
				byte nOrigin = Convert.ToByte(GetFormContext0("ORIGINPAYRECCONTEXT", dexpr, true));
				string sAccOffsIDField;
				if (nOrigin == 1)
				  sAccOffsIDField = "AccOffsIncId";
				else if (nOrigin == 2)
				  sAccOffsIDField = "AccOffsExpId";
				else 
				  throw new Exception(@"Стойността на контекст ""ORIGINPAYRECCONTEXT"" може да бъде само 1 или 2");
					
				sQueryStr = string.Format(@"SELECT pri.{0}
                FROM PayRecOffsets doc WITH(NOLOCK)
                INNER JOIN PayRecInvDetails det WITH(NOLOCK)
                ON det.{1} = doc.IdNumber
                INNER JOIN PayRecInvoices pri WITH(NOLOCK)
                ON det.AccountsId = pri.IdNumber
                WHERE doc.IdNumber = {2} AND det.AccountsId = {3}", sFieldName, sAccOffsIDField, nPayRecDoc, nPayRecAccountsID);
      }
			else if (nPayRecTable == 4)  
				sQueryStr = string.Format(@"SELECT pri.{0}
                FROM ProvisedInvoices doc WITH(NOLOCK)
                INNER JOIN PayRecInvDetails det WITH(NOLOCK)
                ON det.ProvisedReceiptId = doc.IdNumber
                INNER JOIN PayRecInvoices pri WITH(NOLOCK)
                ON det.AccountsId = pri.IdNumber
                WHERE doc.IdNumber = {1} AND det.AccountsId = {2}", sFieldName, nPayRecDoc, nPayRecAccountsID);
			else if (nPayRecTable == 5)  
			{				
				// PayRecCreation is read directly by IdNumber. Field 12 maps to its DocumentDate
				// instead of InvoiceDate.
				if (nArg1 == 10)
					sFieldName = "ArtVchDate";
				else if (nArg1 == 11)
					sFieldName = "ProformaInvDate";
				else if (nArg1 == 12)
					sFieldName = "DocumentDate";
				else
					sFieldName = "Maturity";
					
				sQueryStr = string.Format(@"SELECT {0}
                FROM PayRecCreation WITh (NOLOCK)
                WHERE IdNumber = {1}", sFieldName, nPayRecDoc);
      }
			else if (nPayRecTable == 6) 
				sQueryStr = string.Format(@"SELECT pri.{0}
                FROM PayRecTransfer doc WITH(NOLOCK)
                INNER JOIN PayRecInvDetails det WITH(NOLOCK)
                ON det.PayRecTransferId = doc.IdNumber
                INNER JOIN PayRecInvoices pri WITH(NOLOCK)
                ON det.AccountsId = pri.IdNumber
                WHERE doc.IdNumber = {1} AND det.AccountsId = {2}", sFieldName, nPayRecDoc, nPayRecAccountsID);
			else if (nPayRecTable == 7) 
				sQueryStr = string.Format(@"SELECT pri.{0}
                FROM PayRecClosing doc WITH(NOLOCK)
                INNER JOIN PayRecInvDetails det WITH(NOLOCK)
                ON det.PayRecClosingId = doc.IdNumber
                INNER JOIN PayRecInvoices pri WITH(NOLOCK)
                ON det.AccountsId = pri.IdNumber
                WHERE doc.IdNumber = {1} AND det.AccountsId = {2}", sFieldName, nPayRecDoc, nPayRecAccountsID);
		}
    
		// Fields 1 to 9 replace the query with a single-row read of the document table. Field 10
		// passes neither check and runs the join query built above directly.
		if (IsValueInInterval(nArg1, 1, 9))
		{
			// An empty column for fields 1 to 9 returns an empty string at once, so no date is
			// formatted.
			if (sFieldName == string.Empty)
			{
				dexpr.Result = string.Empty;
			  return;
      }
      
      sQueryStr = string.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE IdNumber = {2}", sFieldName, sTableNme, nPayRecDoc);
    }
    else if (IsValueInInterval(nArg1, 11, 13))
    {
			// For 11 to 13, an empty query text also returns an empty string instead of calling
			// ValueDBDate.
			if (string.IsNullOrEmpty(sQueryStr))
			{
				dexpr.Result = string.Empty;
			  return;
      }
		}	
		// The date from ValueDBDate is formatted as day.month.year with two-digit day and month.
		dexpr.Result = ValueDBDate(dexpr.Handle, sQueryStr, dexpr.ExprWord, true).ToString("dd.MM.yyyy");
		// ExprWord.IsNull is checked after the query. When it is set, the formatted text is
		// replaced by an empty string.
		if (dexpr.ExprWord.IsNull)
		  dexpr.Result = string.Empty;
       }
		   else if (!IsValueInInterval(nArg1, 1, 13)) 
			   throw new System.Exception(string.Format(ParseConstants.S_InvalidParamValue, nArg1, "ARGA", dexpr.ExprWord.Name));
     }
     
     /// <summary>
     /// PayRecDirection> Връща стойността на направление или контрагент
     ///   от документа за плащане/получаване според името на функцията
     /// </summary>
     /// <param name="Expr"></param>
     /// <param name="ParserState"></param>
	   public static void _PayRecDirections(TExpression Expr, TParserState ParserState)
	   {
		   // Returns a direction or partner id for the document. The column is chosen from the
		   // expression word's name rather than from an argument.
		   TDBNativeExpression dexpr = (TDBNativeExpression)Expr;
		    // Only the calculate state does anything. Other states leave the expression untouched.
		    if (ParserState == TParserState.psCalculate)
		    {
            // Both context values are unboxed with a direct (int) cast, unlike the Convert.ToInt32
            // calls in the sign methods.
            int nPayRecDoc = (int)GetFormContext0(@"PAYRECDOCCONTEXT", dexpr, true);
            int nPayRecTable = (int)GetFormContext0("PAYRECTABLECONTEXT", dexpr, true);

            // This list has eight entries. Position 7 is CurrencyRevaluation and position 8 is
            // PayRecClosing, so numbers 7 and 8 here do not mean the same tables as in the sign
            // methods.
            string[] sTableName = new String[]{ 
                                                "BankDocuments",
                                                "CashDocuments",
                                                "PayRecOffsets",
                                                "ProvisedInvoices",
                                                "PayRecCreation",
                                                "PayRecTransfer",
                                                "CurrencyRevaluation",
                                                "PayRecClosing"
                                                };
												
            string sTableNme = sTableName[nPayRecTable - 1];
			
			// Partner and accountable person are read from the linked PayRecInvoices row for
			// context values 4 and 7, and the document id is replaced by that row's id, looked
			// up in the document's own table (ProvisedInvoices or CurrencyRevaluation).
			if ((nPayRecTable == 4 || nPayRecTable == 7)
					&& (dexpr.ExprWord.Name.Equals("PRPartHO", StringComparison.OrdinalIgnoreCase)
							|| dexpr.ExprWord.Name.Equals("PRPartner", StringComparison.OrdinalIgnoreCase)
							|| dexpr.ExprWord.Name.Equals("PRAccPers", StringComparison.OrdinalIgnoreCase)))
			{
				// Example: table 4 and document 15 run "SELECT PayRecInvId FROM ProvisedInvoices
				// WITH (NOLOCK) WHERE IdNumber = 15". The id found replaces nPayRecDoc, so the
				// final query reads PayRecInvoices.
				string sQueryStrx = "SELECT PayRecInvId FROM " + sTableNme + " WITH (NOLOCK) WHERE IdNumber = " + nPayRecDoc;
				nPayRecDoc = ValueDBINT(dexpr.Handle, sQueryStrx, dexpr.ExprWord, true);	
				sTableNme = "PayRecInvoices";					
			}
			
			
            // sMapping holds comma-separated KEY=Column pairs with upper-case keys. The word name
            // is upper-cased before the lookup, so matching ignores the case the word was written
            // in.
            string sMapping = @"
          PRPARTHO=PartnerHeadOffice,
          PRPARTNER=Partner,
          PRACCPERS=Employee,
          PRACT=DirActivity,
          PRSEC=DirSection,
          PRSTORE=DirStore,
          PREMPL=DirEmployee,
          PRTRMN=DirTransportMean,
          PRCNE=DirComercialNet,
          PRCCE=DirCostCenter,
          PRORD=DirOrder";
            // The value returned for the upper-cased word name becomes the column in the final
            // SELECT. For example, PRSec gives DirSection.
            string sField2Search = GetValueFromKeyValueString(sMapping, dexpr.ExprWord.Name.ToUpper(), 0);
			// The employee column differs by table. Tables 4 and 7 read AccountablePerson from
			// PayRecInvoices, tables 5 and 6 read DirEmployee, and the rest keep Employee.
			if (sField2Search.Equals("Employee", StringComparison.OrdinalIgnoreCase))
			{
				if (nPayRecTable == 4 || nPayRecTable == 7)
					sField2Search = "AccountablePerson";
				else if (IsValueInInterval(nPayRecTable, 5, 6))
					sField2Search = "DirEmployee";
			}
			
            // Example: PRAct, table 1 and document 9 give "SELECT DirActivity FROM BankDocuments
            // WITH (NOLOCK) WHERE IdNumber = 9".
            string sQueryStr = string.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE IdNumber = {2}", sField2Search, sTableNme, nPayRecDoc); 
            // PRSTORE and PRCNE are read as integers through ValueDBINT. Every other word is read
            // as a double through ValueToDBFLT8.
            if (dexpr.ExprWord.Name.Equals("PRSTORE", StringComparison.OrdinalIgnoreCase)
                || dexpr.ExprWord.Name.Equals("PRCNE", StringComparison.OrdinalIgnoreCase))
                dexpr.Result = ValueDBINT(dexpr.Handle, sQueryStr, dexpr.ExprWord, true);
            else
                dexpr.Result = ValueToDBFLT8(dexpr.Handle, sQueryStr, dexpr.ExprWord, true);
		} 
     }
     
     /// <summary>
     /// PRPType> Функция за проверка на типа на контрагента
     ///  PRPType(ARG1, ARG2)
     /// </summary>
     /// <param name="Expr"></param>
     /// <param name="ParserState"></param>
	   public static void _PRPTYPE(TExpression Expr, TParserState ParserState)
	   {		   
		   // Tests whether the partner of the document has a given partner-type flag. Argument 1
		   // selects which partner to take, and argument 2 selects which flag to test.
		   TDBNativeExpression dexpr = (TDBNativeExpression)Expr;
		    if (ParserState == TParserState.psCalculate)
		    {
                // docID starts as the document id and may later be replaced by a linked invoice
                // id. nKindPayDoc selects the source table.
                int docID = (int)GetFormContext0("PAYRECDOCCONTEXT", dexpr, true);
                int nKindPayDoc = Convert.ToInt32(GetFormContext0("KINDPAYDOCCONTEXT", dexpr, true));
                // For most kinds, nArg1 = 1 selects PartnerHeadOffice and any other value selects
                // the plain partner column. Kinds 16 and 22 also use nArg1 to choose the source
                // row.
                int nArg1 = (int)Expr.GetValues(0); 
                int nArg2 = (int)Expr.GetValues(1);
                string sField = string.Empty;
                string sTableName = string.Empty;
                string sPartnerField = string.Empty;
                string sQueryStr = string.Empty;
                
                // Kinds 1 to 9 and 19 to 20 read BankDocuments, and kinds 10 to 11 read
                // CashDocuments, both directly by the document id.
                if(IsValueInInterval(nKindPayDoc, 1, 9) || IsValueInInterval(nKindPayDoc, 19, 20))
                {
						      sTableName = "BankDocuments";
						      sPartnerField = nArg1 == 1 ? "PartnerHeadOffice" : "Partner";
                }
                else
                    if (IsValueInInterval(nKindPayDoc, 10, 11))
                    {
						      sTableName = "CashDocuments";
						      sPartnerField = nArg1 == 1 ? "PartnerHeadOffice" : "Partner";
					      }
                    else
                        if (IsValueInInterval(nKindPayDoc, 12, 13))
                        {
                            // Kinds 12 and 13 set the integer 0 as the result and return without
                            // any query.
                            dexpr.Result = 0;
                            return;
                        }
                        else
                            if (IsValueInInterval(nKindPayDoc, 14, 15))
                            {
						        // For revaluations the id in context is replaced by the linked
						        // invoice id, which is fetched in the step that runs sQueryStr.
						        sQueryStr = string.Format(@"SELECT PayRecInvId FROM CurrencyRevaluation WITH(NOLOCK) WHERE IdNumber = {0}", docID);
						        sTableName = "PayRecInvoices";
                                // PayRecInvoices stores the non-head partner in PartnerHead, so
                                // invoice-based kinds use that column instead of Partner.
                                sPartnerField = nArg1 == 1 ? "PartnerHeadOffice" : "PartnerHead";
                            }
                            else
								if (nKindPayDoc == 16)
								{
							        // Kind 16 uses an offset with two invoice links. nArg1 1 or 2
							        // follows PeyRecIncId, and 3 or 4 follows PeyRecExpId.
							        switch (nArg1)
							        {
									    case 1:
									    case 2:
										    sField = "PeyRecIncId";
										    break;
									    default:
										    sField = "PeyRecExpId";
										    break;
							        }
							        sQueryStr = string.Format(@"SELECT {0} FROM PayRecOffsets WITH(NOLOCK) WHERE IdNumber = {1}", sField, docID);
							        sTableName = "PayRecInvoices";
							        // Then nArg1 1 or 3 reads PartnerHeadOffice, and 2 or 4 reads
							        // PartnerHead. For example, nArg1 = 3 gives the head office of
							        // the PeyRecExpId invoice.
							        switch (nArg1)
							        {
									    case 1:
									    case 3:
										    sPartnerField = "PartnerHeadOffice";
										    break;
									    default:
										    sPartnerField = "PartnerHead";
										    break;
							        }
                                }                                
                                else
									if (IsValueInInterval(nKindPayDoc, 17, 18))
									{
							            // Kinds 17 and 18 follow ProvisedInvoices.PayRecInvId to
							            // the invoice, in the same way as kinds 14 and 15 do
							            // through CurrencyRevaluation.
							            sQueryStr = string.Format(@"SELECT PayRecInvId FROM ProvisedInvoices WITH(NOLOCK) WHERE IdNumber = {0}", docID);
							            sTableName = "PayRecInvoices";
                                        sPartnerField = nArg1 == 1 ? "PartnerHeadOffice" : "PartnerHead";
                                    }
                                    else
                                        if (nKindPayDoc == 21)
                                        {
                                            sTableName = "PayRecCreation";
                                            sPartnerField = nArg1 == 1 ? "PartnerHeadOffice" : "Partner";
                                        }
                                        else
                                            if (nKindPayDoc == 22)
                                            {
												// Kind 22: nArg1 1 or 2 reads the PayRecTransfer row
												// itself, while 3 or 4 follows its AccountsId to
												// PayRecInvoices. In both cases, 1 and 3 read
												// PartnerHeadOffice and 2 and 4 read Partner.
												sPartnerField = ((1 == nArg1 || 3 == nArg1) ? "PartnerHeadOffice" : "Partner");
							                    if (IsValueInInterval(nArg1, 1, 2))
							                        sTableName = "PayRecTransfer";
							                    else
							                    {
									                sQueryStr = string.Format(@"SELECT AccountsId FROM PayRecTransfer WITH(NOLOCK) WHERE IdNumber = {0}", docID);
                                                    sTableName = "PayRecInvoices";
							                    }
                                            }
                                            else
                                            if (nKindPayDoc == 23)
							                {
							                    sTableName = "PayRecClosing";
                                                sPartnerField = nArg1 == 1 ? "PartnerHeadOffice" : "Partner";
                                            }

				  
				// sQueryStr holds a query only for the kinds that go through an invoice, and its
				// result becomes the id used in the partner query.
				if(sQueryStr!=string.Empty)
           docID = ValueDBINT(dexpr.Handle, sQueryStr, dexpr.ExprWord, true);
				  
				// Example: kind 10, nArg1 = 2 and document 5 give "SELECT Partner FROM
				// CashDocuments WITH (NOLOCK) WHERE IdNumber = 5".
				sQueryStr = string.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE IdNumber = {2}", sPartnerField, sTableName, docID);
				// The partner id is read as a double and then formatted into the Partners query
				// below.
				double partner = ValueToDBFLT8(dexpr.Handle, sQueryStr, dexpr.ExprWord, true);	
				
				// nArg2 selects the flag column, from 1 for PartnerTypeSupplier to 11 for
				// PartnerTypeLeaseHold. The parse-time check limits it to 1 to 11, so every
				// allowed value has a case here.
				switch(nArg2)
				{
				case 1:
					sField = "PartnerTypeSupplier";
					break;
				case 2:
					sField = "PartnerTypeCustomer";
					break;
				case 3:
					sField = "PartnerTypeSuppCons";
					break;
				case 4:
					sField = "PartnerTypeCustCons";
					break;
				case 5:
					sField = "PartnerTypeDealer";
					break;
				case 6:
					sField = "PartnerTypeMediator";
					break;
				case 7:
					sField = "PartnerTypeRemFirm";
					break;
				case 8:
					sField = "PartnerTypeLessor";
					break;
				case 9:
					sField = "PartnerTypeTenant";
					break;
				case 10:
					sField = "PartnerTypeLeaseFrom";
					break;
				case 11:
					sField = "PartnerTypeLeaseHold";
					break;
				}
				// Example: nArg2 = 2 reads CAST(PartnerTypeCustomer AS INT) from the Partners row
				// whose Partner matches the id found above.
				sQueryStr = string.Format("SELECT CAST({0} AS INT) FROM Partners WITH (NOLOCK) WHERE Partner = {1}", sField, partner);	
				int type = ValueDBINT(dexpr.Handle, sQueryStr, dexpr.ExprWord, true);	
				
				// The result is true only when the cast flag equals 1. Any other value gives
				// false.
				dexpr.Result = (type == 1);          
               }
            else
            {
               // Outside calculation, both arguments must have a type compatible with integer
               // before their values are range-checked.
               CommonProcs.CompatibileTypes(dexpr.ExprWord, TExprValueType.evtInteger, dexpr.GetExprValueTypes(0));
               CommonProcs.CompatibileTypes(dexpr.ExprWord, TExprValueType.evtInteger, dexpr.GetExprValueTypes(1));
            
               int nArg1 = (int)Expr.GetValues(0);
               int nArg2 = (int)Expr.GetValues(1);
            
               // At parse time arg1 must be 1 to 4 and arg2 must be 1 to 11; execution
               // relies on these ranges.
               if (!IsValueInInterval(nArg1, 1, 4))
                  throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, nArg1, "ARGA", dexpr.ExprWord.Name));
               if (!IsValueInInterval(nArg2, 1, 11))
                  throw new Exception(string.Format(ParseConstants.S_InvalidParamValue, nArg2, "ARGB", dexpr.ExprWord.Name));
            }
        }
        
        
     /// <summary>
     /// DARPR> Проверява дали четирите аргумента съвпадат със стойностите от контекста на формата
     ///  DARPR(ARG1, ARG2, ARG3, ARG4)
     /// </summary>
     /// <param name="Expr"></param>
     /// <param name="ParserState"></param>
	   public static void _DARPR(TExpression Expr, TParserState ParserState)
	   {
		   // Compares four integer arguments with four values taken from the form context.
		   TDBNativeExpression dexpr = (TDBNativeExpression)Expr;
		   if(ParserState == TParserState.psCalculate)
       {
         // GetFormContext2 returns an object array, and its first four elements are unboxed as
         // int. The result is true only when all four match their arguments in order, and the &&
         // chain stops at the first mismatch.
         object[] argValues = (object[])GetFormContext2(dexpr, true);
         dexpr.Result = ((int)Expr.GetValues(0) == (int)argValues[0]
										&& (int)Expr.GetValues(1) == (int)argValues[1]
										&& (int)Expr.GetValues(2) == (int)argValues[2]
										&& (int)Expr.GetValues(3) == (int)argValues[3]
										);
		   }
		   else
		   {
		     // At parse time each of the four arguments is checked for integer compatibility. No
		     // range is enforced here.
		     CommonProcs.CompatibileTypes(dexpr.ExprWord, TExprValueType.evtInteger, dexpr.GetExprValueTypes(0));
		     CommonProcs.CompatibileTypes(dexpr.ExprWord, TExprValueType.evtInteger, dexpr.GetExprValueTypes(1));
		     CommonProcs.CompatibileTypes(dexpr.ExprWord, TExprValueType.evtInteger, dexpr.GetExprValueTypes(2));
		     CommonProcs.CompatibileTypes(dexpr.ExprWord, TExprValueType.evtInteger, dexpr.GetExprValueTypes(3));
       }
     }
     
     
     /// <summary>
     /// PayRecInv> Връща вида на плащането, респондента, фактурата или признака за авансова фактура
     ///  'PRIKPR','PRIKResp','PRIKInv','PRIAdvInv'
     /// </summary>
     /// <param name="Expr"></param>
     /// <param name="ParserState"></param>
	   public static void _PayRecInv(TExpression Expr, TParserState ParserState)
	   {
		   // Reads one column of the PayRecInvoices row whose id comes from PAYRECINVOICESCONTEXT,
		   // with the column chosen by the word's name.
		   TDBNativeExpression dexpr = (TDBNativeExpression)Expr;
		    if (ParserState == TParserState.psCalculate)
		    {
		        // docID is the IdNumber of the PayRecInvoices row to read.
		        int docID = (int)GetFormContext0("PAYRECINVOICESCONTEXT", dexpr, true);
				
				string sField;
				// Names are compared ignoring case. PRIKPR, PRIKResp and PRIKInv read their kind
				// columns cast to INT, and PRIAdvInv reads AdvanceInvoice.
				if (dexpr.ExprWord.Name.Equals("PRIKPR", StringComparison.OrdinalIgnoreCase))
					sField = "CAST(KindPeyRec AS INT)";
				else if (dexpr.ExprWord.Name.Equals("PRIKResp", StringComparison.OrdinalIgnoreCase))
					sField = "CAST(KindRespondent AS INT)";
				else if (dexpr.ExprWord.Name.Equals("PRIKInv", StringComparison.OrdinalIgnoreCase))
					sField = "CAST(KindInvoice AS INT)";
				else if (dexpr.ExprWord.Name.Equals("PRIAdvInv", StringComparison.OrdinalIgnoreCase))
					sField = "AdvanceInvoice";
				else
					sField = string.Empty;
					
				string sQueryStr = string.Format("SELECT {0} FROM PayRecInvoices WITH (NOLOCK) WHERE IdNumber = {1}", sField, docID);
				// AdvanceInvoice is read through ValueDBBIT. The three integer-cast columns are
				// read through ValueDBINT.
				if (dexpr.ExprWord.Name.Equals("PRIAdvInv", StringComparison.OrdinalIgnoreCase))
				  dexpr.Result =  ValueDBBIT(dexpr.Handle, sQueryStr, dexpr.ExprWord, true);
				else
				  dexpr.Result = ValueDBINT(dexpr.Handle, sQueryStr, dexpr.ExprWord, true);
            }
        }
     }
}
