/*
 * Expression-word handlers that run only in the calculate state. Each one reads a context value
 * from the current form, validates it, builds a single-column SELECT against store-document,
 * partner, currency, restaurant, material or service tables, and stores the scalar in
 * MyExpr.Result. Missing context or a zero key gives 0 or null without a query. Malformed values
 * throw with ParseConstants messages. Several handlers split a delimited context string into
 * fields with __DecodeANPRxOutput and check the field count before indexing. __CalcARGAB is a
 * standalone helper that counts a month range back from the current month.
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
    /// <summary>
    /// Looks up one column of the current StoreDocumentsHead row. The column is chosen by a
    /// three-letter code embedded in the expression word's name. Outside the calculate state it
    /// does nothing.
    /// </summary>
    public static void _InvGroup_J(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MyExpr = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        String eWord  = ConceptTools_UpStr(MyExpr.ExprWord.Name.Trim());
      // Takes the characters at indexes 3 to 5 of the trimmed, uppercased name. A name shorter
      // than six characters makes Substring throw ArgumentOutOfRangeException.
      String CodeInv = eWord.Substring(3,3);

      string CodeName = string.Empty;
      if (CodeInv == "FST") CodeName = "FromStore";
      if (CodeInv == "KDI") CodeName = "KindDocInventory";
      if (CodeInv == "KOP") CodeName = "KindOperation";
      if (CodeInv == "DST") CodeName = "InStore";
      if (CodeInv == "DSE") CodeName = "Section";
      if (CodeInv == "DDL") CodeName = "Deliverer";
      if (CodeInv == "DCS") CodeName = "Customer";
      if (CodeInv == "DEM") CodeName = "Employee";
      if (CodeInv == "DTM") CodeName = "TransportMeans";
      if (CodeInv == "DAC") CodeName = "Activity";
      if (CodeInv == "DCC") CodeName = "CostCenter";
      if (CodeInv == "PIV") CodeName = "ParticipInInvoice";

      String TableName = "StoreDocumentsHead";
      // The StoreDocumentsHead form context is the document's IdNumber; null means there is no
      // current document, so the result is 0.
      Object Num = GetFormContext(TableName, MyExpr, true);
      if (Num == null)
      {
          MyExpr.Result = 0;
          return;
      }

      String NumS = Num.ToString().Trim();

      // The id is pasted straight into the SQL text, so it must pass the integer check first.
      if (!ConceptTools_IsInteger(NumS))
        throw new Exception(String.Format(ParseConstants.S_InvalidVar, NumS, "IdNumber", GetFormContextName(TableName)));

      // An id of "0" is treated as no document, and no query runs.
      if (NumS == "0")
      {
          MyExpr.Result = 0;
          return;
      }

      String SQL = String.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE IdNumber = {2}",
      CodeName, TableName, NumS);

      // The result type follows the code. FST, KDI, KOP and DST are read as int, PIV as bit, and
      // every other code through ValueToDBFLT8 as a float.
      if (CodeInv == "FST" || CodeInv == "KDI" || CodeInv == "KOP" || CodeInv == "DST")
          MyExpr.Result = ValueDBINT(MyExpr.Handle, SQL, MyExpr.ExprWord, true);
      else
      {
          if(CodeInv == "PIV")
              MyExpr.Result = ValueDBBIT(MyExpr.Handle, SQL,MyExpr.ExprWord, true);
          else
              MyExpr.Result = ValueToDBFLT8(MyExpr.Handle, SQL, MyExpr.ExprWord, true);
      }
    }
  }


  /// <summary>
  /// Reads a number column of the current store document. A word named exactly SDNUMBER gets
  /// NumberDoc, and any other name falls back to ReportNumber.
  /// </summary>
  public static void _InvNumbers(TExpression Expr, TParserState ParserState)
  {
    TDBNativeExpression MyExpr = (TDBNativeExpression)Expr;

    if (ParserState == TParserState.psCalculate )
    {
      string eWord  = MyExpr.ExprWord.Name.Trim().ToUpper();

      String CodeNumber;
      if (eWord == "SDNUMBER")
          CodeNumber = "NumberDoc";
      else
          CodeNumber = "ReportNumber";

      // The id is not inserted here. The query keeps the :STOREDOCUMENTSHEADCONTEXT placeholder
      // and goes through MyExpr.ParseSQL before ValueDBINT runs it.
      String SQL = String.Format("SELECT {0} FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = :STOREDOCUMENTSHEADCONTEXT", CodeNumber);

      MyExpr.Result = ValueDBINT(MyExpr.Handle, MyExpr.ParseSQL(SQL), MyExpr.ExprWord, true);
    }
  }

  /// <summary>
  /// Returns one date column of the current store document as dd.MM.yyyy text, or an empty string
  /// when the word is flagged null.
  /// </summary>
  public static void _InvDateSigns(TExpression Expr, TParserState ParserState)
  {
    TDBNativeExpression MyExpr = (TDBNativeExpression)Expr;

    if (ParserState == TParserState.psCalculate)
    {
      String[] DataSigns = {"DocumentDate","DateOnStore", "ConfirmFromAccount",
                            "CreatedOn","StoreDocDate1","StoreDocDate2","StoreDocDate3"};

      // The first argument is a 1-based index into DataSigns: 1 gives DocumentDate and 7 gives
      // StoreDocDate3. Any value outside 1..7 throws IndexOutOfRangeException.
      int sEnum = (int)MyExpr.GetValues(0);
      String SQL = String.Format("SELECT {0} FROM StoreDocumentsHead WITH (NOLOCK) WHERE IdNumber = :STOREDOCUMENTSHEADCONTEXT", DataSigns[sEnum-1]);

      MyExpr.Result = ValueDBDate(MyExpr.Handle, MyExpr.ParseSQL(SQL), MyExpr.ExprWord, true).ToString("dd.MM.yyyy");
      // When ExprWord.IsNull is set after the read, the formatted date is replaced by an empty
      // string.
      if (MyExpr.ExprWord.IsNull)
        MyExpr.Result = String.Empty;
    }
  }

    //Ценова листа по Партньор
    public static void _CurPriceList(TExpression Expr, TParserState ParserState)
    {
        // Reads a partner's price-list number. The form context is a delimited string with at
        // least three fields: a numeric code, a respondent flag (0 or 1) and a source flag (0 or
        // 1).
        if (ParserState == TParserState.psCalculate)
        {
            TDBNativeExpression MyExpr = (TDBNativeExpression)Expr;

            Object A = GetFormContext2(Expr, true);

            if (A == null)
            {
                MyExpr.Result = 0;
                return;
            }

            char ch = ' ';
            List<String> E = new List<string>();

            // Парсва входния стринг и връща списък
            Int32 i = __DecodeANPRxOutput(A, ref ch, ref E);

            // The field count is checked before E is indexed, so fewer than three fields throw a
            // count error rather than an index error.
            if (i < 3)
                throw new Exception(String.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Expr), 3, i));

            if (!ConceptTools_IsNumeric(E[0].Trim()))
                throw new Exception(String.Format(ParseConstants.S_InvalidVar, E[0], "код", GetFormContext2Name(Expr)));

            if (E[1].Trim() != "0" && E[1].Trim() != "1")
                throw new Exception(String.Format(ParseConstants.S_InvalidVar, E[1], "Respondent", GetFormContext2Name(Expr)));

            if (E[2].Trim() != "0" && E[2].Trim() != "1")
                throw new Exception(String.Format(ParseConstants.S_InvalidVar, E[2], "източник", GetFormContext2Name(Expr)));

            // Code "0" means no partner is selected; the result is 0 and no query runs.
            if (E[0].Trim() == "0")
            {
                MyExpr.Result = 0;
                return;
            }


            String SQLC = " SELECT {0} FROM ";

            // Only when both flags are "0" is the code looked up in ComercialNet by Code. Every
            // other flag combination reads Partners by Partner.
            if (E[2] == "0" && E[1] == "0") SQLC += " ComercialNet WITH (NOLOCK) WHERE Code = {1}";
            else SQLC += " Partners  WITH (NOLOCK) WHERE Partner = {1}";

            // A word named CURPRICELIST selects PriceList; any other word name selects
            // BasePriceNumber.
            SQLC = String.Format(SQLC,  (ConceptTools_UpStr(MyExpr.ExprWord.Name.Trim()) == "CURPRICELIST" ? "PriceList" : "BasePriceNumber"), E[0]); 

            SqlDataAdapter DA = new SqlDataAdapter(SQLC, MyExpr.Handle);
            DataSet DS = new DataSet();                                      
            // The shared connection is opened only if it is not already open, and it stays open
            // afterwards.
            if (MyExpr.Handle.State != ConnectionState.Open) MyExpr.Handle.Open();   
            DA.Fill(DS, "ResultTable");
            DataTable DT = DS.Tables[0];
            
            // No row, or a DBNull value, gives 0. An Int32 is used directly; any other type goes
            // through ToString and Int32.Parse.
            if (DT.Rows.Count > 0)
            {
                DataRow DR = DT.Rows[0];
                Object V1 = DR[0];
                if (V1 is DBNull) 
                    MyExpr.Result = 0;
                else
                {
                    if (V1 is Int32)
                       MyExpr.Result = (Int32)V1;
                    else
                        MyExpr.Result = Int32.Parse(V1.ToString());
                }
            }
            else
            {
                MyExpr.Result = 0;
            }
        }
    }


    // Ресторант
    public static void _RestPriceList(TExpression Expr, TParserState ParserState)
    {
        // Resolves a restaurant's price list from the own-object context. That context is a
        // delimited string of at least a numeric header id and a source number 1, 2 or 3.
        if (ParserState == TParserState.psCalculate)
        {
            TDBNativeExpression MyExpr = (TDBNativeExpression)Expr;

            Object A = GetFormContext0("OWNOBJECTCONTEXT", Expr, true); // returns a Delimited-string

            if (A == null)
            {
                MyExpr.Result = 0;
                return;
            }
            

            char ch = ' ';
            List<String> E = new List<string>();
            //Парсва входния стринг и връща списъка
            Int32 i = __DecodeANPRxOutput(A, ref ch, ref E);

            if (i < 2) 
                throw new Exception(String.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Expr), 2, i));

            if (!ConceptTools_IsNumeric(E[0].Trim())) 
                throw new Exception(String.Format(ParseConstants.S_InvalidVar, E[0], "код", GetFormContext2Name(Expr)));

            if (E[1].Trim() != "1" && E[1].Trim() != "2" && E[1].Trim() != "3")
                throw new Exception(String.Format(ParseConstants.S_InvalidVar, E[1], "източник", GetFormContext2Name(Expr)));

            // Both fields have already passed validation. Convert.ToInt32 is given the untrimmed
            // strings.
            Int32 TC = Convert.ToInt32(E[0]);
            Int32 TS = Convert.ToInt32(E[1]);

            // An id of 0 or source 1 yields 0 without a query, so only sources 2 and 3 reach the
            // database.
            if (TC == 0 || TS == 1)
            {
                MyExpr.Result = 0;
                return;
            }

            String  SQLC = @"
          SELECT PriceList
          FROM Restaurants WITH (NOLOCK)
          WHERE Code = (SELECT Restaurant FROM {0} WITH(NOLOCK) WHERE IdNumber = {1})";

            // Source 2 reads the header from ArticleVchHead and source 3 from InvoicesHead. The
            // inner SELECT finds the header's Restaurant, and the outer one returns that
            // restaurant's PriceList. Example: fields "15" and "3" read InvoicesHead row 15.
            SQLC = String.Format(SQLC, TS == 2 ? "ArticleVchHead" : "InvoicesHead", TC);

            MyExpr.Result = ValueDBINT(MyExpr.Handle, SQLC, MyExpr.ExprWord, true);
        }
    }

    // Код на валута
    public static void _CurCurrency(TExpression Expr, TParserState ParserState)
    {
        // Reads one setting of a RabatPricesAlgoritm row. The form context is a single integer
        // code, and the word name picks the column.
        if (ParserState == TParserState.psCalculate)
        {
            TDBNativeExpression MyExpr = (TDBNativeExpression)Expr;
            Object A = GetFormContext2(Expr, true);
            
            if (A == null)
            {
                MyExpr.Result = 0;
                return;
            }

            String Code = A.ToString().Trim();

            if (!ConceptTools_IsInteger(Code))
                throw new Exception(String.Format(ParseConstants.S_InvalidVar, Code, "код", GetFormContext2Name(Expr)));

            if (Code.Trim() == "0")
            {
                MyExpr.Result = 0;
                return;
            }

            String SQLC = " SELECT ";

            // CURCURRENCY maps to KindCurrency, CURBANK to Bank and CURNUMRATE to NumberRate.
            if (ConceptTools_UpStr(MyExpr.ExprWord.Name.Trim()) == "CURCURRENCY") SQLC += "KindCurrency";
            else if (ConceptTools_UpStr(MyExpr.ExprWord.Name.Trim()) == "CURBANK") SQLC += "Bank";
            else if (ConceptTools_UpStr(MyExpr.ExprWord.Name.Trim()) == "CURNUMRATE") SQLC += "NumberRate";

            SQLC += " FROM RabatPricesAlgoritm  WITH (NOLOCK) WHERE Code= " + Code;

            SqlDataAdapter DA = new SqlDataAdapter(SQLC, MyExpr.Handle);
            DataSet DS = new DataSet();
            if (MyExpr.Handle.State != ConnectionState.Open)
                MyExpr.Handle.Open();
            DA.Fill(DS, "ResultTable");
            DataTable DT = DS.Tables[0];

            if (DT.Rows.Count > 0)
            {
                DataRow DR = DT.Rows[0];
                Object V1 = DR[0];
                if (V1 is DBNull) MyExpr.Result = 0;
                else
                {
                    if (V1 is Int32)
                        MyExpr.Result = (Int32)V1;
                    else
                        MyExpr.Result = Int32.Parse(V1.ToString());
                }
            }
            else
            {
                MyExpr.Result = 0;
            }
        }
    }

    /// <summary>
    /// Returns the KindCurrency1, KindCurrency2 or KindCurrency3 column of a material or service.
    /// Expr is cast before the state check because the non-calculate branch uses it to check that
    /// argument 0 is integer-compatible.
    /// </summary>
    public static void _CURRMS(TExpression Expr, TParserState ParserState)
    {
      TDBNativeExpression MyExpr = (TDBNativeExpression)Expr;

      if (ParserState == TParserState.psCalculate)
      {
        Object A = GetFormContext2(Expr, true);
        if (A == null)
        {
            MyExpr.Result = 0;
            return;
        }

        // The first argument chooses the column number and must be 1 to 3; anything else throws
        // before the context is decoded.
        int CurNum = (int)MyExpr.GetValues(0);
        if (CurNum < 1 || CurNum > 3) throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, CurNum, "CURNUM", MyExpr.ExprWord.Name));

        char ch = ' ';
        List<String> E = new List<string>();
        int i = __DecodeANPRxOutput(A, ref ch, ref E);

        if (i < 2)
            throw new Exception(String.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Expr), 2, i));

        if (!ConceptTools_IsInteger(E[0].Trim()))
            throw new Exception(String.Format(ParseConstants.S_InvalidVar, E[0], "таблица-източник", GetFormContext2Name(Expr)));

        if (!ConceptTools_IsInteger(E[1].Trim()))
            throw new Exception(String.Format(ParseConstants.S_InvalidVar, E[1], "код", GetFormContext2Name(Expr)));


        if (E[1].Trim() == "0")
        {
            MyExpr.Result = 0;
            return;
        }

        String SQLC = "SELECT KindCurrency" + CurNum.ToString() + " FROM ";

        // Source "0" reads MaterialStocks by IdNumber, and any other integer reads Services by
        // Code. Example: fields "1" and "42" with CurNum 2 select KindCurrency2 from Services
        // where Code = 42.
        if (E[0].Trim() == "0") SQLC += " MaterialStocks WITH (NOLOCK) WHERE IdNumber = " + E[1].Trim();
        else SQLC += " Services WITH (NOLOCK) WHERE Code = " + E[1].Trim();


        SqlDataAdapter DA = new SqlDataAdapter(SQLC, MyExpr.Handle);
        DataSet DS = new DataSet();
        if (MyExpr.Handle.State != ConnectionState.Open) MyExpr.Handle.Open();
        DA.Fill(DS, "ResultTable");
        DataTable DT = DS.Tables[0];

        if (DT.Rows.Count > 0)
        {
            DataRow DR = DT.Rows[0];
            Object V1 = DR[0];
            if (V1 is DBNull) MyExpr.Result = 0;
            else
            {
                if (V1 is Int32)
                    MyExpr.Result = (Int32)V1;
                else
                    MyExpr.Result = Int32.Parse(V1.ToString());
            }
        }
        else
        {
            MyExpr.Result = 0;
        }
      }
      else
        CommonProcs.CompatibileTypes(MyExpr.ExprWord, TExprValueType.evtInteger, MyExpr.GetExprValueTypes(0));
    }

    /// <summary>
    /// Converts the form's date context to text without any database access. Quotes are stripped
    /// and dots become dashes, so dd.MM.yyyy text turns into dd-MM-yyyy. A null context gives a
    /// null result.
    /// </summary>
    public static void _DOCDATE(TExpression Expr, TParserState ParserState)
    {
      if (ParserState == TParserState.psCalculate)
      {
        TDBNativeExpression MyExpr = (TDBNativeExpression)Expr;
        Object A = GetFormContext2(Expr, true);
        if (A == null)
          MyExpr.Result = null;
        else
        {
          String NDate = ConceptTools_StripQuotes(A.ToString());
          NDate = NDate.Replace(".", "-");
          MyExpr.Result = NDate;
        }
      }
    }

    // функция ОБЕКТ  - НЕ е НУЛЕВ!!!
    public static void _OwnObject(TExpression Expr, TParserState ParserState)
    {
        // Reads EPrivateObject as an int from one of three header tables.
        if (ParserState == TParserState.psCalculate)
        {
            TDBNativeExpression MyExpr = (TDBNativeExpression)Expr;
            String[] Tables = { "OfferHead", "ArticleVchHead", "InvoicesHead" };

            Object ofs = GetFormContext0("OWNOBJECTCONTEXT", Expr, true);

            if (ofs == null)
                MyExpr.Result = null;
            else
            {
                // The own-object context must be an object array of the form [id, table index]. A
                // non-array context leaves Result unchanged, and an array of another element type
                // fails the Object[] cast.
                if (ofs is Array)
                {
                    Object[] VAL1 = (Object[])(ofs);
                    int f1 = Convert.ToInt32(VAL1[0]);
                    byte f2 = Convert.ToByte(VAL1[1]);

                    // The table index is 1-based: 1 is OfferHead, 2 is ArticleVchHead and 3 is
                    // InvoicesHead.
                    String SQL = String.Format("SELECT CAST(EPrivateObject AS INT) FROM {0} WITH (NOLOCK) WHERE IdNumber = {1}",
                                               Tables[f2 - 1], f1);
                    MyExpr.Result = ValueDBINT(MyExpr.Handle, SQL, MyExpr.ExprWord, true);
                }
            }
        }
    }

    // функции  на мат ц /материали , услуги/
    public static void ResolveItemPriceOrTax(TExpression Expr, TParserState ParserState)
    {
        // Resolves a price, rate or tax for a material or service. The word name's first letter
        // chooses the source, M for MaterialStocks or S for Services, and the rest chooses the
        // column.
        if (ParserState == TParserState.psCalculate)
        {
            TDBNativeExpression MyExpr = (TDBNativeExpression)Expr;
            string W = ConceptTools_UpStr(MyExpr.ExprWord.Name).Trim();
            // An empty word name makes W[0] throw.
            Char MS = Char.ToUpper(W[0]);
            W = W.Substring(1, W.Length - 1);
            // ExistField 0 means the selected column is the answer. Values 1 to 3 mean the column
            // holds a group code that must be resolved in a second lookup table.
            Int32 ExistField = 0;

            String SQL = "SELECT ";

            switch (W)
            {
                case "FC": SQL += "FixedPrice "; break;
                case "DC": SQL += "Price1 "; break;
                case "PCD": SQL += "Price2 "; break;
                case "PCE": SQL += "Price3 "; break;
                case "OTS": SQL += "Rabat "; break;
                case "NAD": SQL += "OverRate "; break;
                case "SA": SQL += "ExciseSum "; break;
                case "ST": SQL += "StateTax "; break;
                case "DDS": ExistField = 1; SQL += "FiscalGroup "; break;  //Фискална група
                case "AKP":
                // AKP and AKS both read the item's excise group. They differ only in the second
                // query: AKP returns the percentage, AKS the fixed sum.
                case "AKS": ExistField = 2; SQL += (MS == 'M' ? "ExciseGroup " : "ExciseGruop"); break;  //Групиране на акцизни стоки
                case "MIT": ExistField = 3; SQL += "DutyGroup "; break;  //Митническа група
            }

            SQL += " FROM ";

            Object ofs = null;

            switch (MS)
            {
                case 'M':
                    SQL += "MaterialStocks ";
                    ofs = GetFormContext("MaterialStocks", Expr, true);
                    break;
                case 'S':
                    SQL += "Services ";
                    ofs = GetFormContext("Services", Expr, true);
                    break;
            }

            if (ofs == null)
            {
                MyExpr.Result = 0;
                return;
            }

            // The context is unboxed as Int32, so it must be a boxed int; any other numeric type
            // throws InvalidCastException.
            Int32 f1 = (Int32)ofs;
            if (f1 == 0)
            {
                MyExpr.Result = 0;
                return;
            }

            SQL += "  WITH (NOLOCK) WHERE ";

            switch (MS)
            {
                case 'M': SQL += " IdNumber = " + f1.ToString(); break;
                case 'S': SQL += " Code = " + f1.ToString(); break;
            }

            Int32 FiscalGroup = 0;
            Int16 ExciseGroup = 0;
            Int16 DutyGroup = 0;

            switch (ExistField)
            {
                case 0:
                    // Direct columns return here. Grouped codes fall through so their group value
                    // can be resolved below.
                    MyExpr.Result = ValueToDBFLT8(MyExpr.Handle, SQL, MyExpr.ExprWord, false);
                    return;
                case 1:
                    FiscalGroup = ValueDBINT(MyExpr.Handle, SQL, MyExpr.ExprWord, false);
                    break;
                case 2:
                    ExciseGroup = (Int16)ValueDBINT(MyExpr.Handle, SQL, MyExpr.ExprWord, false);
                    break;
                case 3:
                    DutyGroup = (Int16)ValueDBINT(MyExpr.Handle, SQL, MyExpr.ExprWord, false);
                    break;
            }

            // Example: word SDDS gives MS 'S' and W "DDS". FiscalGroup is read from the Services
            // row, then PercentVAT is read from FiscalGroups for that code.
            if (ExistField > 0)
            {
                switch (ExistField)
                {
                    case 1:  SQL = " SELECT PercentVAT FROM FiscalGroups WITH (NOLOCK) WHERE Code = " + FiscalGroup.ToString(); break;
                    case 2:
                        if (W == "AKP") SQL = " SELECT PercentExcises FROM Excises WITH (NOLOCK) WHERE Code = " + ExciseGroup.ToString();
                        else SQL = " SELECT CAST(SumExcises AS FLOAT) FROM Excises WITH (NOLOCK) WHERE Code =  " + ExciseGroup.ToString();
                        break;
                    case 3: SQL = " SELECT PercentDuty FROM Duties WITH (NOLOCK) WHERE Code = " + DutyGroup.ToString(); break;
                }
                MyExpr.Result = ValueToDBFLT8(MyExpr.Handle, SQL, MyExpr.ExprWord, false);
            }
        }
    }

    /// <summary>
    /// Returns a physical measure of the current material: gross or net weight, waste or volume.
    /// </summary>
    public static void _MInv(TExpression Expr, TParserState ParserState)
    {
        if (ParserState == TParserState.psCalculate)
        {
            TDBNativeExpression MyExpr = (TDBNativeExpression)Expr;
            string W = ConceptTools_UpStr(MyExpr.ExprWord.Name).Trim();
            String Col = "";

            switch (W)
            {
                case "MGRWINV": Col = "GrossWeight"; break;
                case "MNTWINV": Col = "NetWeight"; break;
                case "MWSTINV": Col = "Waste"; break;
                case "MVOLINV": Col = "Volume"; break;
                // Unknown word names give 0 before the form context is read.
                default: MyExpr.Result = 0; return;
            }

            Object F1 = GetFormContext("MaterialStocks", Expr, true);

            // Convert.ToDecimal tests for zero across numeric types. The following unboxing still
            // requires the context to be a boxed Int32.
            if (F1 == null || Convert.ToDecimal(F1) == 0)
            {
                MyExpr.Result = 0;
                return;
            }

            Int32 f1 = (Int32)F1;

            MyExpr.Result = ValueToDBFLT8(MyExpr.Handle,
              String.Format("SELECT {0} FROM MaterialStocks WITH (NOLOCK) WHERE IdNumber = {1}", Col, f1),
              MyExpr.ExprWord, true);
        }
    }

    // Доставка - фукнция

    public static void ResolveServicePrice(TExpression Expr, TParserState ParserState)
    {
        // Returns a quantity-dependent service price. The context is a delimited string of at
        // least three fields: an integer service code, Quantity1 and Quantity2.
        if (ParserState == TParserState.psCalculate)
        {
            TDBNativeExpression MyExpr = (TDBNativeExpression)Expr;

            Object A = GetFormContext2(Expr, true);

            if (A == null)
            {
                MyExpr.Result = 0;
                return;
            }

            char ch = ' ';
            List<String> E = new List<string>();

            // Парсва входния стринг и връща списък
            Int32 i = __DecodeANPRxOutput(A, ref ch, ref E);

            if (i < 3)
                throw new Exception(String.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Expr), 4, i));

            if (!ConceptTools_IsInteger(E[0].Trim()))
                throw new Exception(String.Format(ParseConstants.S_InvalidVar, E[0], "код", GetFormContext2Name(Expr)));

            if (!ConceptTools_IsNumeric(E[1].Trim()))
                throw new Exception(String.Format(ParseConstants.S_InvalidVar, E[1], "Quantity1", GetFormContext2Name(Expr)));
        
            if (!ConceptTools_IsNumeric(E[2].Trim())) 
                throw new Exception(String.Format(ParseConstants.S_InvalidVar, E[2], "Quantity2", GetFormContext2Name(Expr)));

            if(E[0].Trim() == "0")
            {
                MyExpr.Result = 0;
                return;
            }

            String SQL = "SELECT FromTable FROM Services WITH (NOLOCK) WHERE Code = " + E[0];

            // The Services.FromTable bit decides whether prices come from ServicePrices. When it
            // is false, the result is 0.
            Boolean TA = ValueDBBIT(MyExpr.Handle, SQL, MyExpr.ExprWord, false);

            if (!TA) MyExpr.Result = 0;
            else
            {
                // Takes the lowest Price among the service's ServicePrices rows where Quantity2 ≥
                // E[2] and Quantity1 ≥ E[1]. Example: fields "7", "10" and "20" give the minimum
                // price over rows for service 7 with Quantity2 ≥ 20 and Quantity1 ≥ 10.
                SQL = String.Format(" SELECT MIN(Price) AS S1 FROM (SELECT Price, Quantity1 FROM ServicePrices WITH (NOLOCK)  WHERE Service = {0} AND Quantity2 >= {1} ) AS X1 WHERE Quantity1 >= {2} ",  E[0],E[2], E[1]);

                MyExpr.Result = ValueToDBFLT8(MyExpr.Handle, SQL, MyExpr.ExprWord, false);
            }
        }       
    }


    /// <summary>
    /// Computes a month range counted back from the current month through four ref outputs.
    /// Year2/Month2 is the end of the range and Year1/Month1 the start.
    /// </summary>
    public static void __CalcARGAB(int arga, int argb, ref int FromYear1, ref int FromMonth1, ref int FromYear2, ref int FromMonth2)
    {
        int Year = DateTime.Now.Year;
        int Month = DateTime.Now.Month;

        int i;

        // Only a negative arga moves the end back, by |arga| months; zero or a positive arga
        // leaves the end at the current month. Each step wraps from month 1 to month 12 of the
        // previous year.
        if (arga < 0)
        {
            for (i = 1; i <= Math.Abs(arga); i++)
            {
                Month--;
                if (Month == 0)
                {
                    Year--;
                    Month = 12;
                }
            }
        }
        FromYear2 = Year;
        FromMonth2 = Month;

        // An argb above 1 moves the start argb - 1 months before the end; argb ≤ 1 makes the start
        // equal the end. Example: current month 3 with arga -2 and argb 3 gives an end of month 1
        // and a start of month 11 of the previous year.
        if (argb - 1 > 0)
        {
            for (i = 1; i < Math.Abs(argb); i++)
            {
                Month--;
                if (Month == 0)
                {
                    Year--;
                    Month = 12;
                }
            }
        }

        FromYear1 = Year;
        FromMonth1 = Month;
    }

  }
}
