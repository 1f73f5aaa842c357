/*
 * Implements expression words for a parser; each one reads values from form contexts and
 * expression arguments, builds an SQL Server query and stores the single value it returns in the
 * expression's Result. Every handler casts the expression to TDBNativeExpression and then branches
 * on the parser state. In psCalculate it reads context variables through GetFormContext0,
 * GetFormContext2 or GetFormContext, splices them into the query text and runs it on the
 * expression's Handle connection through ValueDBINT, ValueToDBFLT8, ValueDBDate or a data adapter.
 * In any other state only some handlers act, checking argument types with
 * CommonProcs.CompatibileTypes and sometimes an argument range. When one word name stands for
 * several columns, the column is looked up by that name in a comma-separated key=value string.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using DBNativeParser;

namespace MSSQLFunc
{
			public partial class ExprWords
			{								
				#region Специални думи от клас: Цикли
				// TOOTS, DTOOTS, KDTOOTS
				public static void _TOOTS(TExpression Expr, TParserState ParserState)
				{
					// The cast throws InvalidCastException if the parser passes any other
					// TExpression subtype; every handler below relies on the same cast.
					TDBNativeExpression _Expr = (TDBNativeExpression)Expr;
					// The branches below compare against upper-case literals, so the name is
					// trimmed and upper-cased first. Any name other than TOOTS or DTOOTS, such as
					// KDTOOTS, falls into the last branch.
					String SName = ConceptTools_UpStr(_Expr.ExprWord.Name.Trim());
					
					// Only psCalculate touches the database; every other state runs the argument
					// type checks in the else branch.
					if(ParserState == TParserState.psCalculate)
					{
						// TOOTS and DTOOTS take the turnover index as argument 0. KDTOOTS takes a
						// date string as argument 0 and the index as argument 1, which matches the
						// type checks in the else branch. For example, KDTOOTS(x, 3) reads
						// argument 1 and gets 3.
						int idx = SName == "TOOTS" || SName == "DTOOTS" ? 0 : 1;
						// This is an unboxing cast, so the argument value must be a boxed int; any
						// other boxed type throws InvalidCastException.
						int TOOTS_Idx = (int)_Expr.GetValues(idx);
						// Only indexes 0 through 7 are accepted, because the index selects an
						// element of the context array read below.
						if(TOOTS_Idx < 0 || TOOTS_Idx > 7)
							throw new  Exception(String.Format(ParseConstants.S_InvalidParamValue, TOOTS_Idx, "вид оборот", _Expr.ExprWord.Name));
						
						// The context must be an array. It is later cast to object[], so an array
						// of another element type fails that cast.
						object ContextVar = GetFormContext2(Expr, true);
						String TOOTS_TAG = String.Empty;
						if(ContextVar ==null || !(ContextVar is Array))								
							throw new  Exception(String.Format(ParseConstants.S_InvalidVar, ContextVar, "TOOTSCONTEXT", GetFormContext2Name(Expr)));	
						// в общия ланцюжог намирам посочения вид оборот
						object[] TI = (object[])ContextVar;
						// If the array has fewer than TOOTS_Idx + 1 elements, this throws
						// IndexOutOfRangeException. The tag is placed unquoted into the WHERE
						// clause as a number, which is why it must pass the numeric check that
						// follows.
						TOOTS_TAG = TI[TOOTS_Idx].ToString().Trim();
						// проверка на стойност
						if(!ConceptTools_IsNumeric(TOOTS_TAG))
							throw new  Exception(String.Format(ParseConstants.S_InvalidVar, TOOTS_TAG, "TOOTSCONTEXT", GetFormContext2Name(Expr)));

						// SQL
						String DtFiltr = String.Empty;
						// Only DTOOTS uses the document date. If that context is missing, the
						// result is 0 and no query is run.
						if(SName == "DTOOTS")
						{
							ContextVar = GetFormContext0("DOCDATECONTEXT", Expr, true);
							if(ContextVar == null)
							{
								_Expr.Result = 0;
								return;
							}
							// Quotes are stripped here because the value is wrapped again in
							// single quotes in the DTOOTS query, with any apostrophes doubled.
							DtFiltr = ConceptTools_StripQuotes(ContextVar.ToString());						
						}
						
						// подсигуряване формат на дата
						string SQL = "SET DATEFORMAT dmy ";
						// SET DATEFORMAT dmy makes SQL Server read date strings as day-month-year.
						// Each variant returns the Rabat of the row with the smallest ToValue that
						// is at least the tag. For example, with a tag of 1500 and rows whose
						// ToValue is 1000, 2000 and 5000, the ascending ORDER BY with TOP 1
						// returns the 2000 row. DTOOTS restricts the search to the latest
						// AvailableFromDate not after the document date; KDTOOTS restricts it to
						// the date given in argument 0.
						if(SName == "TOOTS")
							SQL += " SELECT TOP 1 Rabat FROM RabatOnMakedTurnover WITH (NOLOCK) WHERE ToValue >= " + TOOTS_TAG + " ORDER BY ToValue ";
						else
						if(SName == "DTOOTS")
							SQL += " SELECT TOP 1 Rabat FROM RabatOMTurnoverDates WITH (NOLOCK) WHERE ToValue >= " + TOOTS_TAG + " AND AvailableFromDate = "
									+ "(SELECT MAX(AvailableFromDate) FROM RabatOMTurnoverDates WITH (NOLOCK) WHERE "
							        + " AvailableFromDate <= '"+DtFiltr.Replace("'", "''")+"' )" + " ORDER BY ToValue "; 
						else
							SQL += " SELECT TOP 1 Rabat FROM RabatOMTurnoverDates WITH (NOLOCK) WHERE ToValue >= " + TOOTS_TAG + " AND AvailableFromDate = CAST(" + 
							ConceptTools_Qx(_Expr.GetValues(0)) + " AS DATETIME) " + "  ORDER BY ToValue ";
						
						// The Rabat value is returned as a double; when no row matches, the result
						// depends on ValueToDBFLT8.
						_Expr.Result = ValueToDBFLT8(_Expr.Handle, SQL, _Expr.ExprWord, false);
						
					}
					else
					{
						// проверка за типове
						if(SName == "TOOTS" || SName == "DTOOTS")
						{
							// чернова компилация
							CommonProcs.CompatibileTypes(_Expr.ExprWord, TExprValueType.evtInteger, _Expr.GetExprValueTypes(0));
						}
						else
						{
							// For KDTOOTS, argument 0 must be compatible with string (the date)
							// and argument 1 with integer (the index).
							CommonProcs.CompatibileTypes(_Expr.ExprWord, TExprValueType.evtString, _Expr.GetExprValueTypes(0));
							CommonProcs.CompatibileTypes(_Expr.ExprWord, TExprValueType.evtInteger, _Expr.GetExprValueTypes(1));
						}
					}
				}

				// CTC
				public static void ReadCtcContext(TExpression Expr, TParserState ParserState)
				{
					// CTC does no work outside psCalculate. In psCalculate it returns the
					// CTCCONTEXT value as it is, with no conversion or query.
					if(ParserState == TParserState.psCalculate)
					{						
						TDBNativeExpression _Expr = (TDBNativeExpression)Expr;										
						_Expr.Result = GetFormContext0("CTCCONTEXT", Expr, true);
					}					
				}

				// PAVIH
				public static void _PAVIH(TExpression Expr, TParserState ParserState)
				{
					if(ParserState == TParserState.psCalculate)
					{						
						// The :INVOICESHEADCONTEXT placeholder in the query text is left to
						// _Expr.Params.ParseSQL to fill before ValueDBINT runs the query.
						TDBNativeExpression _Expr = (TDBNativeExpression)Expr;							
						
						// SQL
						int Ret = ValueDBINT(_Expr.Handle, _Expr.Params.ParseSQL("SELECT CASE WHEN EXISTS (SELECT IdNumber FROM ArticleVchHead WITH (NOLOCK)                          " +
                         						"WHERE InvoiceIdNumber = :INVOICESHEADCONTEXT) THEN 1" +
                      						    "       ELSE 0 END"), _Expr.ExprWord, true);
						// Result is a bool. It is true only when the CASE returns 1, that is, when
						// at least one ArticleVchHead row has the current invoice id in
						// InvoiceIdNumber.
						_Expr.Result = Ret == 1; 												
					}					
				}
						
				// DSTORE, DSEC, DEMPL, DORD, DACT, DCCE, DCNE, DCACC
				public static void _Group638(TExpression Expr, TParserState ParserState)
				{
					// The cast runs before the state check because Attr is read in both states.
					TDBNativeExpression _Expr = (TDBNativeExpression)Expr;
					// Maps each word name to the column expression it reads. DCACC is cast to INT
					// in SQL so that it can be read with ValueDBINT below.
					const string Attr2DB = "DSTORE=DirStore,\r\n                       " +
                       						"DSEC=DirSection,\r\n                       " +
                       						"DEMPL=DirEmployee,\r\n                       " + 
                       						"DORD=DirOrder,\r\n                       " +
                       						"DACT=DirActivity,\r\n                       " +
                       						"DCCE=DirCostCenter,\r\n                       " +
                       						"DCNE=DirComercialNet, \r\n                       " +
                       						"DCACC=CAST(DirCashAccount AS INT)";
					
					// The first argument chooses the source header table. Its range (1 or 2) is
					// checked only in the draft-compilation branch.
					int Attr = (int)_Expr.GetValues(0);
					
					if(ParserState == TParserState.psCalculate)
					{
						// Both variables are assigned in either branch of the if that follows, so
						// they are always set before the query is built.
						int HeadID;
						String SrcTable;
						// Attr 1 reads from ArticleVchHead using the ARTICLEVCHHEADCONTEXT id. Any
						// other value reads from InvoicesHead using INVOICESHEADCONTEXT, because
						// psCalculate does not check the range again.
						if(Attr == 1)
						{
							// An unboxing cast: a null context throws NullReferenceException, and
							// a context boxed as a type other than int throws
							// InvalidCastException.
							HeadID = (int)GetFormContext0("ARTICLEVCHHEADCONTEXT", Expr, true);	
							SrcTable = "ArticleVchHead";
						}
						else
						{
							HeadID = (int)GetFormContext0("INVOICESHEADCONTEXT", Expr, true);
							SrcTable = "InvoicesHead";
						}
						// The lookup key is the trimmed word name as written. The integer check
						// below compares names case-insensitively.
						String ColName = GetValueFromKeyValueString(Attr2DB, _Expr.ExprWord.Name.Trim(), 0);
						// For example, DEMPL with Attr 2 and an invoice id of 42 gives "SELECT
						// DirEmployee FROM InvoicesHead WITH (NOLOCK) WHERE IdNumber = 42".
						string SQL = String.Format("SELECT {0} FROM {1} WITH (NOLOCK) WHERE IdNumber = {2}", ColName, SrcTable, HeadID);
						// DSTORE, DCNE and DCACC produce an int result; every other word in this
						// group produces a double.
						if(_Expr.ExprWord.Name.Equals("DSTORE", StringComparison.OrdinalIgnoreCase)
                 						|| _Expr.ExprWord.Name.Equals("DCNE", StringComparison.OrdinalIgnoreCase)
                 						|| _Expr.ExprWord.Name.Equals("DCACC", StringComparison.OrdinalIgnoreCase))
              				_Expr.Result = ValueDBINT(_Expr.Handle, SQL, _Expr.ExprWord, true);
              			else
              				_Expr.Result = ValueToDBFLT8(_Expr.Handle, SQL, _Expr.ExprWord, true);
					}
					else
					{
						// чернова компилация
						CommonProcs.CompatibileTypes(_Expr.ExprWord, TExprValueType.evtInteger, _Expr.GetExprValueTypes(0));
						// Outside psCalculate the argument must be integer-compatible and equal to
						// 1 or 2; any other value is reported as an invalid parameter.
						if(Attr < 1 || Attr > 2)
							throw new Exception(String.Format(ParseConstants.S_InvalidParamValue, Attr, "ARGA", _Expr.ExprWord.Name));								
					}
				}
				
				// IHSPAMO, IHSKAMO, IHSCPAMO, IHSCKAMO
				public static void _Group639(TExpression Expr, TParserState ParserState)
				{									
					// Outside psCalculate this handler does nothing, so its words get no argument
					// type checks.
					if(ParserState == TParserState.psCalculate)
					{						
						TDBNativeExpression _Expr = (TDBNativeExpression)Expr;
						double AdvanceId = Convert.ToDouble(GetFormContext0("ADVANCEINVOICENUMBERCONTEXT", Expr, true));
						double QuotInvNumber = Convert.ToDouble(GetFormContext0("PROFORMAINVNUMBERCONTEXT", Expr, true));
														
						// Maps each word to its column in InvoicesAdvRelations.
						const string Attr2DB = "IHSPAMO=CloseDialWithoutVAT,\r\n                       " +
                       						   "IHSKAMO=ClosedAdvanceSum,\r\n                       " +
                       						   "IHSCPAMO=CCloseDialWithoutVAT,\r\n                       " +
                       						   "IHSCKAMO=CClosedAdvanceSum";
					
						String ColName = GetValueFromKeyValueString(Attr2DB, _Expr.ExprWord.Name.Trim(), 0);
						// Both doubles are formatted with the current culture. Whole numbers such
						// as 105 print without a decimal part, giving a clause like
						// "AdvanceInvoiceNumber = 105".
						string SQL = String.Format("SELECT {0} FROM InvoicesAdvRelations WITH (NOLOCK) WHERE AdvanceInvoiceNumber = {1} AND ProformaInvNumber = {2}", ColName, AdvanceId, QuotInvNumber);
						// All four columns are read as doubles.
						_Expr.Result = ValueToDBFLT8(_Expr.Handle, SQL, _Expr.ExprWord, true);
					}					
				}

				// IHLCNC, IHLCCP, IHLCPP, IHLCMP
				public static void _InvoiceLeaseContract(TExpression Expr, TParserState ParserState)
				{
					if(ParserState == TParserState.psCalculate)
					{						
						TDBNativeExpression _Expr = (TDBNativeExpression)Expr;
						// An unboxing cast, so INVOICESHEADCONTEXT must hold a boxed int; a null
						// value throws.
						int _InvoiceId = (int)GetFormContext0("INVOICESHEADCONTEXT", Expr, true);
						// IHLCCP is cast to INT in SQL so that it can be read with ValueDBINT
						// below.
						const string Attr2DB = "IHLCNC=ContractNumber,\r\n                       " +
                       						   "IHLCCP=CAST(CountPayments AS INT),\r\n                       " +
                       						   "IHLCPP=PrimaryPayment,\r\n                       " +
                       						   "IHLCMP=MonthPayment";					
						String ColName = GetValueFromKeyValueString(Attr2DB, _Expr.ExprWord.Name.Trim(), 0);
						string SQL = String.Format("SELECT {0} FROM InvoiceLeaseContract WITH (NOLOCK) WHERE InvoiceId = {1}", ColName, _InvoiceId);
						// The contract number and the count of payments produce int results; the
						// primary and monthly payments produce doubles.
						if(_Expr.ExprWord.Name.Equals("IHLCNC", StringComparison.OrdinalIgnoreCase) 
                     					|| _Expr.ExprWord.Name.Equals("IHLCCP", StringComparison.OrdinalIgnoreCase))
              				_Expr.Result = ValueDBINT(_Expr.Handle, SQL, _Expr.ExprWord, true);
              			else
              				_Expr.Result = ValueToDBFLT8(_Expr.Handle, SQL, _Expr.ExprWord, true);
					}					
				}
				

				// StoreSum
				public static void _StoreSum(TExpression Expr, TParserState ParserState)
				{									
					if(ParserState == TParserState.psCalculate)
					{						
						TDBNativeExpression _Expr = (TDBNativeExpression)Expr;					
						// The context must be an object[] with at least three boxed ints: the
						// document id, the row number and a flag.
						object[] Vals = (object[])GetFormContext0("INVDIGITSIGNCONTEXT", Expr, true);
						int InvoiceArtVchId = (int)Vals[0];
						int InvoiceArtVchRowNumber = (int)Vals[1];
						bool IsNodeI = (int)Vals[2] == 1;						
						string SQL;
						// A flag of 1 reads from the invoice table; any other flag reads from the
						// article voucher table.
						if(IsNodeI)
							SQL = "SELECT MaterialSum FROM WInvoicesSuppValues WHERE InvoiceId = {0} AND InvoiceRowNumber = {1}";
						else
							SQL = "SELECT MaterialSum FROM WArtVchSuppValues WHERE ArticleVoucherId = {0} AND ArtVchNumberRow = {1}";
						// For example, Vals {12, 3, 0} gives "SELECT MaterialSum FROM
						// WArtVchSuppValues WHERE ArticleVoucherId = 12 AND ArtVchNumberRow = 3".
						SQL = String.Format(SQL, InvoiceArtVchId, InvoiceArtVchRowNumber);
						_Expr.Result = ValueToDBFLT8(_Expr.Handle, SQL, _Expr.ExprWord, true);
					}					
				}
				#endregion
				
				#region Специални думи от клас: GLOB запитвания
				// PFN, PINT, PFLT, PHOUR, PDH, PDATE, PSTR
				// SFN, SFLT, SHOUR, SDH, SDATE, SSTR
				// MFN, MFLT, MHOUR, MDH, MDATE, MSTR
				public static void _GroupY(TExpression Expr, TParserState ParserState)
				{
					TDBNativeExpression _Expr = (TDBNativeExpression)Expr;
					String SName = ConceptTools_UpStr(_Expr.ExprWord.Name.Trim());
					// The first letter selects the source table: P for Partners, S for Stores and
					// M for MaterialStocks. SName[0] throws if the trimmed name is empty.
					char ND = Char.ToUpper(SName[0]);
					
					// For example "PINT" keeps 'P' as the table letter and leaves "INT" as the field kind.
					SName = SName.Substring(1, SName.Length-1).ToUpper();
					// Outside psCalculate the only check is that argument 0 is integer-compatible;
					// the index range is checked only when the value is calculated.
					if(ParserState == TParserState.psCalculate)
					{
						// The index is used to build the column name before it is range-checked.
						// The query is not run until after the check below.
						int idx = (int)_Expr.GetValues(0);
						// Most field kinds allow indexes 1..5; PFN and MFN allow 1..20.
						byte numFields = 5;
						// default atribute
						String ExprKW = String.Empty;
						int NodeType = 0; // 0 - Partners, 1 - Stores, 2 - MaterialStocks				
						// филтриране на параметрите - типове и вид на елементите
						switch(ND)
						{
							// клиенти, поставчици
							// константа от N-x реда
							case 'P': // PFN, PINT, PFLT, PHOUR, PDH, PDATE, PSTR
							{
								// For partners, PFLT is shifted by five, so PFLT 1..5 reads
								// UserField6..UserField10, while PINT 1..5 reads
								// UserField1..UserField5. HOUR, DH and DATE all read the same
								// UserFieldDateTime column and differ only in how the result is
								// shaped. An unrecognized kind leaves the column name empty.
								switch(SName)
								{
									case "INT":
										ExprKW = "UserField" + idx.ToString();
										break;
									case "FLT":
										ExprKW = "UserField" + (idx+5).ToString();
										break;
									case "FN":
										ExprKW = "ElFrNomNumber" + idx.ToString();
										numFields = 20;
										break;
									case "HOUR":
									case "DH":
									case "DATE":
										ExprKW = "UserFieldDateTime" + idx.ToString();
										break;
									case "STR":
										ExprKW = "UserFieldStr" + idx.ToString();
										break;
									default:
										break;										
										
								}
								NodeType = 0;
							}
							break;
							
							// склад
							// поле: нечислови
							case 'S': // SFN, SFLT, SHOUR, SDH, SDATE, SSTR
							{
								// For stores, numFields is never raised, so SFN accepts only
								// indexes 1..5.
								switch(SName)
								{
									case "FN":
										ExprKW = "StoreFrNom" + idx.ToString();
										break;
									case "FLT":
										ExprKW = "StoreF" + idx.ToString();
										break;
									case "HOUR":
									case "DH":
									case "DATE":
										ExprKW = "StoreD" + idx.ToString();
										break;
									case "STR":
										ExprKW = "StoreT" + idx.ToString();
										break;
									default:
										break;										
								}								
								NodeType = 1;
							}
							break;

                            // артикули
                            // поле: числови
                            case 'M': // MFN, MFLT, MHOUR, MDH, MDATE, MSTR
                                {
                                    switch (SName)
                                    {
                                        case "FN":
                                            // Article FN indexes 1..5 map to fixed columns, and
                                            // 6..20 map to ElUserField plus the index. For
                                            // example, idx 4 gives ElKindMaterial and idx 7 gives
                                            // ElUserField7.
                                            switch (idx)
                                            {
                                                case 1:
                                                    ExprKW = "ElStatNumber";
                                                    break;
                                                case 2:
                                                    ExprKW = "ElUserField4";
                                                    break;
                                                case 3:
                                                    ExprKW = "ElUserField5";
                                                    break;
                                                case 4:
                                                    ExprKW = "ElKindMaterial";
                                                    break;
                                                case 5:
                                                    ExprKW = "ElUserField3";
                                                    break;
                                                default:
                                                    ExprKW = "ElUserField" + idx.ToString();
                                                    break;
                                            }
                                            numFields = 20;
                                            break;
                                        case "INT":
                                            ExprKW = "UserField" + idx.ToString();
                                            break;
                                        case "FLT":
                                            ExprKW = "UserFieldFloat" + idx.ToString();
                                            numFields = 5;
                                            break;
                                        case "HOUR":
                                        case "DH":
                                        case "DATE":
                                            ExprKW = "UserFieldDateTime" + idx.ToString();
                                            break;
                                        case "STR":
                                            ExprKW = "UserFieldStr" + idx.ToString();
                                            break;
                                        default:
                                            break;
                                    }
                                    NodeType = 2;
                                }
                                break;
						}							
						
						// параметри
						String[] TableName = new string[] {"Partners", "Stores", "MaterialStocks"};
						// TableName and IndName are parallel arrays indexed by NodeType. For
						// example, an S word reads Stores and filters on Code.
						String[] IndName = new string[] {"Partner", "Code", "IdNumber"};
						
						// идентификатора на обекта
						object CntxID = GetFormContext(TableName[NodeType], Expr, true);
					    // A missing object id yields a default that matches the field kind: 0 for
					    // FN, INT and FLT, DateTime.MinValue for dates and an empty string for
					    // STR. This happens before the range check, so an out-of-range index
					    // raises no error in this case.
					    if(CntxID == null)
					    {	
					    	switch(SName)
							{
            							case "FN":
            							case "INT":
            							case "FLT":
            								_Expr.Result = 0;
                                			return;
                       				case "HOUR":
                        			case "DH":                        								
                        			case "DATE": 
                            			_Expr.Result = DateTime.MinValue;
                            			return;	
                       				case "STR": 
                            			_Expr.Result = String.Empty;
                            			return;
                            		default:
                            			break;
                    		}
					    }
					    
						// The id is placed unquoted into the WHERE clause, so it must pass the
						// numeric check that follows.
						String CodeID = CntxID.ToString();
						// проверка на което и да е число
						if(!ConceptTools_IsNumeric(CodeID))
							throw new  Exception(String.Format(ParseConstants.S_InvalidVar, CodeID, IndName[NodeType], GetFormContextName(TableName[NodeType])));		
						
						// проверка на диапазон
						if(idx < 1 || idx > numFields)
							throw new  Exception(String.Format(ParseConstants.S_InvalidParamValue, idx, "ARGA", _Expr.ExprWord.Name));				    	

						// тип за резултат
						char ValueType = ' '; 													// F - флоат, I - цяло, D - дата, S - стринг, '' - грешка
						// The result type depends only on the field kind, so FN and INT are both
						// read as integers whatever the table.
						switch(SName) // филтер според тип
						{		
            					case "FN":
            					case "INT":    // по-малка цяло число                    						
                        			ValueType = 'I';
                        			break;
                    			case "FLT":    // флоат                    						
                        			ValueType = 'F';
                        			break;
            					case "HOUR":   // време
                        		case "DH":     // дата с час
                        		case "DATE":   // дата
                        			ValueType = 'D';
                        			break;
                        		case "STR":    // стринг                			
                            		ValueType = 'S';
                            		break;
							default:
                            	break;
                    	}
						// ключова дума 
						string ColName = ExprKW;

						const string _SE =  " SET DATEFORMAT dmy  ";           
   						// For example, PFLT with idx 2 and partner 100 gives " SET DATEFORMAT dmy
   						// SELECT UserField7 FROM Partners WITH (NOLOCK) WHERE Partner = 100".
   						string SQL = _SE + " SELECT " + ColName + " FROM " + TableName[NodeType] + " WITH (NOLOCK) WHERE " + IndName[NodeType] + " = " + CodeID;  
						
						switch(ValueType)
						{
							// целочислено запитване
							case 'I': 
								_Expr.Result = ValueDBINT(_Expr.Handle, SQL, _Expr.ExprWord, false);
								break;
							
							// флоат запитване				
							case 'F':
								_Expr.Result = ValueToDBFLT8(_Expr.Handle, SQL, _Expr.ExprWord, false);
								break;
							
							// дата запитване
							case 'D':
								// The date is read once and then shaped by kind: HOUR gives a
								// TimeSpan for the time of day, DH gives the full DateTime, and
								// DATE gives a string formatted with CommonDateFormat. Result
								// therefore holds a different type for each of the three.
								DateTime DBDate = ValueDBDate(_Expr.Handle, SQL, _Expr.ExprWord, false);
								switch(SName)
								{
                    				case "HOUR":
                        				_Expr.Result = DBDate.TimeOfDay;
                        				break;
                    				case "DH":
                        				_Expr.Result = DBDate;
                        				break;
                    				case "DATE":                        					
                        				_Expr.Result = DBDate.Date.ToString(ParseConstants.CommonDateFormat);
                        				break;
                        			default:
                        				break;
                   				}
								break;
							
							// стринг запитване
							case 'S':
								// Strings are read through a data adapter rather than a shared
								// helper. No row, or a DBNull value, leaves the result as an empty
								// string.
								SqlDataAdapter _DataAdapter;          
        						String StrValueFromDB = String.Empty; 
        						_DataAdapter = new SqlDataAdapter(SQL, _Expr.Handle);
        						DataSet _DataSet = new DataSet();
        								
        						// The connection is opened here if needed and is not closed
        						// afterwards.
        						if(_Expr.Handle.State != ConnectionState.Open)        						
        							_Expr.Handle.Open();
        						_DataAdapter.Fill(_DataSet, "ResultTable");
        								
        						// Fill on a new DataSet creates only ResultTable, so Tables[0] is
        						// that table.
        						DataTable _Table = _DataSet.Tables[0];                        						
        						if (_Table.Rows.Count > 0)
        						{
        							DataRow GetStrRow = _Table.Rows[0];  
        							object ValueFromDB = GetStrRow[0];
        							if (ValueFromDB is DBNull == false)
        							{
        								// A non-string column value is turned into text with
        								// ToString, so its format follows that type's default
        								// formatting.
        								if(ValueFromDB is string)
        									StrValueFromDB = (string)ValueFromDB;
        								else
        									StrValueFromDB = ValueFromDB.ToString();	            									
        							}
        						}
								
        						_Expr.Result = StrValueFromDB;
								break;
						}
					}
					else
					{
						// чернова компилация
						CommonProcs.CompatibileTypes(_Expr.ExprWord, TExprValueType.evtInteger, _Expr.GetExprValueTypes(0));
					}	
				}

				// PKP
				public static void _GroupY_1(TExpression Expr, TParserState ParserState)
				{
					if(ParserState == TParserState.psCalculate)
					{
						TDBNativeExpression _Expr = (TDBNativeExpression)Expr;
						// идентификатора на обекта
						object CntxID = GetFormContext("Partners", Expr, true);
                        // A missing partner gives a null result here, whereas the _GroupY words
                        // return a typed default.
                        if (CntxID == null)
                            _Expr.Result = null;
                        else
						{							
							// The partner id is placed unquoted into the query, so it must be
							// numeric.
							String CodeID = CntxID.ToString();
							// проверка на което и да е число
							if(!ConceptTools_IsNumeric(CodeID))
								throw new  Exception(String.Format(ParseConstants.S_InvalidVar, CodeID, "Partners", GetFormContextName("Partners")));	
							
							// SQL
							string SQL = " SELECT CAST(KindPartner AS INT) FROM Partners WITH (NOLOCK) WHERE Partner = "  + CodeID;							
							// изпълнение на запитването
							_Expr.Result = ValueDBINT(_Expr.Handle, SQL, _Expr.ExprWord, true);
						}					
					}					
				}
				
				// TABL
				public static void _GroupY_2(TExpression Expr, TParserState ParserState)
				{
					if(ParserState == TParserState.psCalculate)
					{						
						TDBNativeExpression _Expr = (TDBNativeExpression)Expr;
						// The argument must be a boxed int, which is unboxed first and then
						// narrowed to short.
						short FilterRab = (short)(int)_Expr.GetValues(0);
						// The quantity is parsed with the current culture, then formatted into the
						// SQL with a '.' decimal separator.
						double Quan = double.Parse(_Expr.GetValues(1).ToString());
																		
						// For example, group 3 and quantity 2.5 give "... WHERE QuantityRabat = 3
						// AND Quantity >= 2.5 ORDER BY Quantity". That returns the Rabat of the
						// smallest quantity threshold that is at least 2.5.
						string SQL = String.Format(System.Globalization.CultureInfo.InvariantCulture, "SELECT TOP 1 Rabat FROM QuantityRabatsRows WHERE QuantityRabat = {0} AND Quantity >= {1}  ORDER BY Quantity ", FilterRab, Quan);
						_Expr.Result = ValueToDBFLT8(_Expr.Handle, SQL, _Expr.ExprWord, true);													
					}					
				}
				
				// MKDO, DMKO
				public static void GetDatedQuantityRebate(TExpression Expr, TParserState ParserState)
				{
					TDBNativeExpression _Expr = (TDBNativeExpression)Expr;
					String SName = ConceptTools_UpStr(_Expr.ExprWord.Name.Trim());
					// Outside psCalculate only DMKO checks its argument, which must be
					// string-compatible; MKDO has nothing to check.
					if(ParserState == TParserState.psCalculate)
					{
						// A null context gives a result of 0 and no query.
						object ContextVar = GetFormContext2(Expr, true);
						if(ContextVar ==null)
						{								
							_Expr.Result = 0;
							return;
						}
						else
						{			
							// ако няма коефициент на изчисляване
							object TempV = GetFormContext0("NUMERATOR", Expr, true);
							// A missing NUMERATOR counts as 1, and a NUMERATOR of exactly "0"
							// gives a result of 0 without any query.
							if(TempV == null)	
								TempV = 1;	
							string Numerator = TempV.ToString().Trim();
							if(Numerator.Trim() == "0")
							{
								_Expr.Result = 0;
								return;						
							}
							// проверка на стойност							
							if(!ConceptTools_IsNumeric(Numerator))
								throw new  Exception(String.Format(ParseConstants.S_InvalidVar, Numerator, "коефициент", "NUMERATOR"));	
							int Num = 0;						
							if(!int.TryParse(Numerator, out Num))
								Num = 1;
							
							// декодиране променливите
							List<string> Params = new List<string>();
							char ResultType = ' ';
							// __DecodeANPRxOutput fills Params from the context and returns how
							// many it found. At least two are needed: Params[0] is the quantity
							// and Params[1] is the rebate group, both placed unquoted into the
							// query after the numeric checks.
							int paramsCount = __DecodeANPRxOutput(ContextVar, ref ResultType, ref Params);
							// проверки на останалите променливи
							if(paramsCount < 2)
								throw new  Exception(String.Format(ParseConstants.S_VarCountErr, GetFormContext2Name(Expr), 2, paramsCount));	
							if(!ConceptTools_IsNumeric(Params[0].Trim()))
								throw new  Exception(String.Format(ParseConstants.S_InvalidVar, Params[0], "Invoices.Quantity", GetFormContext2Name(Expr)));	
							if(!ConceptTools_IsNumeric(Params[1].Trim()))
								throw new  Exception(String.Format(ParseConstants.S_InvalidVar, Params[1], "MaterialStocks.QuantityRabat", GetFormContext2Name(Expr)));	
							
							// SQL							
							String DtFiltr = String.Empty;
							// MKDO takes its date from DOCDATECONTEXT and gives 0 if that is
							// missing; DMKO takes the date from argument 0.
							if(SName == "MKDO")
							{
								ContextVar = GetFormContext0("DOCDATECONTEXT", Expr, true);
								if(ContextVar == null)
								{
									_Expr.Result = 0;
									return;
								}
								DtFiltr = ConceptTools_StripQuotes(ContextVar.ToString());						
							}
		
							// Dots become dashes, so a dd.mm.yyyy string becomes dd-mm-yyyy, which
							// SQL Server still reads as day-month-year under SET DATEFORMAT dmy.
							// DMKO leaves DtFiltr empty, so this has no effect for it.
							DtFiltr = DtFiltr.Replace(".", "-");
							//  подсигуряване формат на дата
							String SQL = " SET DATEFORMAT dmy  ";
							// Both words filter on the rebate group and a minimum quantity. MKDO
							// also keeps only rows dated at the latest AvailableFromDate not after
							// the document date, taken from rows that meet the same quantity and
							// group filters. DMKO keeps only rows whose AvailableFromDate equals
							// argument 0 cast to DATETIME.
							SQL += "SELECT TOP 1 Rabat FROM QntRabatDatesRows WITH (NOLOCK)  WHERE Quantity >= " + Params[0].Trim() +
							       " AND QuantityRabat = " + Params[1].Trim();
							if(SName == "MKDO")
								SQL += " AND AvailableFromDate = (SELECT TOP 1 AvailableFromDate FROM QntRabatDatesRows WITH (NOLOCK) WHERE Quantity >= " + Params[0].Trim() +
							       " AND QuantityRabat = " + Params[1].Trim() + " AND " +
							        " AvailableFromDate <= '" + DtFiltr.Replace("'", "''") + "' " + " ORDER BY AvailableFromDate DESC) ";							       
							else
								SQL += " AND AvailableFromDate = CAST(" + ConceptTools_Qx(_Expr.GetValues(0)) + " AS DATETIME) ";
							
							// The Rabat value is read as a double, and 0 is stored as the result
							// when the value is 0.
							double Retval = ValueToDBFLT8(_Expr.Handle, SQL, _Expr.ExprWord, false);
							if(Retval != 0)
								_Expr.Result = Retval;
							else
								_Expr.Result = 0;						
						}
					}
					else
					{
						// проверка за типове
						if(SName == "DMKO")
						{
							// чернова компилация
							CommonProcs.CompatibileTypes(_Expr.ExprWord, TExprValueType.evtString, _Expr.GetExprValueTypes(0));
						}

					}
				}
				#endregion
		}			
}
