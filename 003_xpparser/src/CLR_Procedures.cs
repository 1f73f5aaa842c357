/*
 * Exposes an expression parser to SQL Server as CLR stored procedures and a table-valued function.
 * Callers either evaluate a formula in one shot with xp_evaluate, which builds and disposes its
 * own parser, or take a handle from xp_getparser, evaluate repeatedly through xp_evaluateparser
 * and release it with xp_freeparser. That handle is the key into the static ParsersList, shared by
 * every caller of these procedures. Both evaluate procedures feed up to 80 name/value pairs
 * through RecognizeContext, which turns SQL values into parser parameters and ends the list at the
 * first blank name by throwing EEndOfContextsList. xp_exprcheck validates a formula, and
 * xp_exprword lists the enabled expression words of chosen groups.
 */
using System;
using System.Data.SqlTypes;
using System.Collections;
using System.Data.SqlClient;
using System.Collections.Generic;

using Microsoft.SqlServer.Server;

using DBNativeParser;
using MSSQLFunc;

namespace xp_parser
{
  public class CLR_Procedures
  {
    #region Parser procedures

    /// <summary>
    /// Static, so it outlives a single call and is reached by every session. Each entry maps a
    /// handle returned by xp_getparser to its parser and owning SPID, and stays until xp_freeparser
    /// removes it; xp_evaluateparser looks parsers up here by that handle.
    /// </summary>
    private static readonly Dictionary<int, SPID_DBNativeExprParser_Pair> ParsersList = new Dictionary<int, SPID_DBNativeExprParser_Pair>();

    /// <summary>
    /// Records which SPID created a parser, so that xp_freeparser called with handle 0 can find and
    /// dispose every parser of that SPID.
    /// </summary>
    private class SPID_DBNativeExprParser_Pair
    {
      public int SPID;
      public TDBNativeExprParser DBNativeExprParser;

      public SPID_DBNativeExprParser_Pair(int SPID, TDBNativeExprParser DBNativeExprParser)
      {
        this.SPID = SPID;
        this.DBNativeExprParser = DBNativeExprParser;
      }
    }

    /// <summary>
    /// Registers one name/value pair as a parser parameter, choosing how by the runtime type name
    /// of the value. A null or empty name throws EEndOfContextsList, which both evaluate procedures
    /// catch to stop reading pairs, so the first blank name ends the list and any later pairs are
    /// ignored.
    /// </summary>
    private static void RecognizeContext(TDBNativeExprParser DBNativeExprParser, string context_name, object context_value)
    {
      // Thrown before the try block, so reaching the end of the list sends no pipe message.
      if (string.IsNullOrEmpty(context_name))
        throw new EEndOfContextsList();
      try
      {
        // Matching on the type name string means only the SQL types listed below are converted;
        // each is unwrapped with .Value before registration.
        switch (context_value.GetType().Name)
        {
          case "SqlBoolean":
            DBNativeExprParser.Params.AddNameValueParam(context_name, ((SqlBoolean) context_value).Value);
            break;
          case "SqlByte":
            DBNativeExprParser.Params.AddNameValueParam(context_name, ((SqlByte) context_value).Value);
            break;
          case "SqlInt16":
            // SqlInt16 is widened to int, so a smallint 7 is registered as int 7; SqlByte and
            // SqlInt32 pass their own unwrapped values.
            DBNativeExprParser.Params.AddNameValueParam(context_name, (int) ((SqlInt16) context_value).Value);
            break;
          case "SqlInt32":
            DBNativeExprParser.Params.AddNameValueParam(context_name, ((SqlInt32) context_value).Value);
            break;
          case "SqlMoney":
            DBNativeExprParser.Params.AddNameValueParam(context_name, ((SqlMoney) context_value).Value);
            break;
          case "SqlDecimal":
            DBNativeExprParser.Params.AddNameValueParam(context_name, ((SqlDecimal) context_value).Value);
            break;
          case "SqlSingle":
            // SqlSingle is widened to double, the same type SqlDouble registers, so a real 1.5
            // arrives as double 1.5.
            DBNativeExprParser.Params.AddNameValueParam(context_name, (double) ((SqlSingle) context_value).Value);
            break;
          case "SqlDouble":
            DBNativeExprParser.Params.AddNameValueParam(context_name, ((SqlDouble) context_value).Value);
            break;
          case "SqlString":
            // Strings go through AddStringParam on the parser itself rather than
            // Params.AddNameValueParam, and are converted with ToString instead of .Value.
            DBNativeExprParser.AddStringParam(context_name, context_value.ToString());
            break;
          // A DBNull value still registers the name, with a null value.
          case "DBNull":
            DBNativeExprParser.Params.AddNameValueParam(context_name, null);
            break;
          // An unrecognised type only sends a message to the client and adds no parameter;
          // processing continues with the next pair.
          default:
            SqlContext.Pipe.Send(string.Format("Type of {0} not recognized ----> {1}", context_name, context_value.GetType().Name));
            break;
        }
      }
      catch (Exception)
      {
        // Tells the client which name failed before rethrowing. A non-empty name with a null value
        // also ends up here, because GetType on null throws.
        SqlContext.Pipe.Send(string.Format("Exception for Context = '{0}'", context_name));
        throw;
      }
    }

    /// <summary>
    /// Creates a parser bound to the context connection, stores it in ParsersList and hands its key
    /// back through Parser. A Parser of 0 is how a caller can tell that creation failed.
    /// </summary>
    [SqlProcedure]
    public static int xp_getparser(int SPID, string DBName, out int Parser)
    {
      Parser = 0;
      SqlConnection DBProxy = null;
      try
      {
        // The connection is passed to the parser and stays referenced by it after this call
        // returns; it is disposed here only on failure.
        DBProxy = new SqlConnection("context connection=true");
        TDBNativeExprParser DBNativeExprParser = new TDBNativeExprParser(DBProxy);
        // The hash code serves as the dictionary key, so Add throws if two live parsers share one.
        // That exception, like any other failure here, is swallowed: the connection is disposed
        // and Parser is set back to 0.
        Parser = DBNativeExprParser.GetHashCode();
        lock (ParsersList)
          ParsersList.Add(Parser, new SPID_DBNativeExprParser_Pair(SPID, DBNativeExprParser));
      }
      catch (Exception e)
      {
        // DBProxy is still null only if the SqlConnection constructor itself threw.
        if (DBProxy != null)
          DBProxy.Dispose();
        Parser = 0;
      }
      // The return value is 0 whether or not a parser was created, so callers must check Parser.
      return 0;
    }

    /// <summary>
    /// Releases parsers. A non-zero Parser removes and disposes that one entry, while 0 removes and
    /// disposes every parser recorded for SPID. All errors are swallowed and 0 is returned, so an
    /// unknown handle, which makes the indexer throw KeyNotFoundException, has no visible effect.
    /// </summary>
    [SqlProcedure]
    public static int xp_freeparser(int SPID, string DBName, int Parser)
    {
      try
      {
        // Sessions share ParsersList, so every use of it holds its lock.
        lock (ParsersList)
        {
          // A handle of 0, which is also what xp_getparser reports on failure, selects the
          // per-SPID branch below.
          if (Parser != 0)
          {
            // The entry is read before removal so its parser's Handle can still be disposed once
            // it has left the dictionary.
            TDBNativeExprParser DBNativeExprParser = ParsersList[Parser].DBNativeExprParser;
            ParsersList.Remove(Parser);
            DBNativeExprParser.Handle.Dispose();
          }
          else
          {
            // Keys are collected first and removed after the loop, because removing from a
            // Dictionary while enumerating it throws InvalidOperationException. Example: if SPID
            // 55 owns handles 10 and 20 and SPID 60 owns 30, both of 55's parsers are disposed in
            // the loop and then removed, leaving only 30.
            List<int> ParserList = new List<int>();
            foreach (KeyValuePair<int, SPID_DBNativeExprParser_Pair> kvp in ParsersList)
            {
              if (kvp.Value.SPID == SPID)
              {
                ParserList.Add(kvp.Key);
                TDBNativeExprParser DBNativeExprParser = kvp.Value.DBNativeExprParser;
                DBNativeExprParser.Handle.Dispose();
              }
            }
            foreach (int KeyParser in ParserList)
            {
              ParsersList.Remove(KeyParser);
            }
          }
        }
      }
      catch (Exception e)
      {
      }
      return 0;
    }

    /// <summary>
    /// Validates a formula against the given groups and the shared expression word list. It returns
    /// 0 when the check reports no error text; otherwise it raises an exception so the message
    /// reaches the SQL caller.
    /// </summary>
    [SqlProcedure]
    public static int xp_exprcheck(string Formula, string Groups)
    {
      // GetDBNativeExprParser builds the parser from the formula and groups, and the word list is
      // attached before CheckExprParser runs.
      TDBNativeExprParser DBNativeExprParser = TDBNativeExprParser.GetDBNativeExprParser(Formula, Groups);
      TDBNativeExprParser.SetExprWordList(DBNativeExprParser, ExprWords.GetExprWordList());
      // A null or empty result counts as success.
      string ExprError = TDBNativeExprParser.CheckExprParser(DBNativeExprParser);
      if (!string.IsNullOrEmpty(ExprError))
      {
        // The message is wrapped in $$$ markers, so an error text X is raised as $$$X$$$.
        ExprError = string.Format("$$${0}$$$", ExprError);
        throw new Exception(ExprError);
      }
      return 0;
    }

    /// <summary>
    /// Table-valued function: SQL Server enumerates the returned object and calls
    /// xp_exprword_FillRow once per element to build a row shaped by TableDefinition.
    /// </summary>
    [SqlFunction
    (
     DataAccess = DataAccessKind.Read, FillRowMethodName = "xp_exprword_FillRow", TableDefinition = "ExprName nvarchar(50), ExprGroup nvarchar(10), ExprSyntax nvarchar(100), ExprType int, ExprValueType int, ExprTag int"
    )]
    public static IEnumerable xp_exprword(string Groups, char Delimiter)
    {
      // Enumerating a Dictionary yields KeyValuePair<string, TExprWord> items, which is the
      // element type FillRow casts to.
      Dictionary<string, TExprWord> DictionaryOfExprWord = new Dictionary<string, TExprWord>();
      foreach (KeyValuePair<string, TExprWord> kvp in ExprWords.ExprWordList)
      {
        TExprWord ExprWord = kvp.Value;
        // Groups is split again for every word. Empty entries are dropped, so with Delimiter ';'
        // the text A;;B yields A and B.
        string[] GroupsArray = Groups.Split(new char[] { Delimiter }, StringSplitOptions.RemoveEmptyEntries);
        List<string> EnableGroups = new List<string>();
        EnableGroups.InsertRange(0, GroupsArray);
        // A word is kept only when it is enabled and its Group equals one of the listed names
        // exactly; List.Contains uses default string equality, which is case-sensitive.
        if (ExprWord.Enabled && EnableGroups.Contains(ExprWord.Group))
        {
          DictionaryOfExprWord.Add(kvp.Key, kvp.Value);
        }
      }
      // Holds only the matching words; if no group matches it is empty and the function returns no
      // rows.
      return DictionaryOfExprWord;
    }

    /// <summary>
    /// Fills one output row; the out parameters must follow the column order given in
    /// TableDefinition.
    /// </summary>
    public static void xp_exprword_FillRow(object element, out string ExprName, out string ExprGroup, out string ExprSyntax, out int ExprType, out int ExprValueType, out int ExprTag)
    {
      // SQL Server passes back the elements of the dictionary returned by xp_exprword, so this
      // cast matches that enumeration.
      KeyValuePair<string, TExprWord> kvp = (KeyValuePair<string, TExprWord>) element;
      ExprName = kvp.Key;
      TExprWord ExprWord = kvp.Value;
      ExprGroup = ExprWord.Group;
      ExprSyntax = ExprWord.Syntax;
      // Enum values are cast to int to fit the int columns.
      ExprType = (int) ExprWord.ExprType;
      ExprValueType = (int) ExprWord.ExprValueType;
      ExprTag = ExprWord.Tag;
    }

    /// <summary>
    /// One-shot evaluation: builds a fresh parser, registers up to 80 named context values,
    /// evaluates formula and returns the text through formula_result. The connection is disposed at
    /// the end, and failures surface to the caller as exceptions.
    /// </summary>
    [SqlProcedure]
    public static int xp_evaluate
    (
      string db_name, string formula, string groups, out string formula_result,
      string context1_name, object context1_value, string context2_name, object context2_value, string context3_name, object context3_value, string context4_name, object context4_value, string context5_name, object context5_value, string context6_name, object context6_value, string context7_name, object context7_value, string context8_name, object context8_value, string context9_name, object context9_value, string context10_name, object context10_value,
      string context11_name, object context11_value, string context12_name, object context12_value, string context13_name, object context13_value, string context14_name, object context14_value, string context15_name, object context15_value, string context16_name, object context16_value, string context17_name, object context17_value, string context18_name, object context18_value, string context19_name, object context19_value, string context20_name, object context20_value,
      string context21_name, object context21_value, string context22_name, object context22_value, string context23_name, object context23_value, string context24_name, object context24_value, string context25_name, object context25_value, string context26_name, object context26_value, string context27_name, object context27_value, string context28_name, object context28_value, string context29_name, object context29_value, string context30_name, object context30_value,
      string context31_name, object context31_value, string context32_name, object context32_value, string context33_name, object context33_value, string context34_name, object context34_value, string context35_name, object context35_value, string context36_name, object context36_value, string context37_name, object context37_value, string context38_name, object context38_value, string context39_name, object context39_value, string context40_name, object context40_value,
      string context41_name, object context41_value, string context42_name, object context42_value, string context43_name, object context43_value, string context44_name, object context44_value, string context45_name, object context45_value, string context46_name, object context46_value, string context47_name, object context47_value, string context48_name, object context48_value, string context49_name, object context49_value, string context50_name, object context50_value,
      string context51_name, object context51_value, string context52_name, object context52_value, string context53_name, object context53_value, string context54_name, object context54_value, string context55_name, object context55_value, string context56_name, object context56_value, string context57_name, object context57_value, string context58_name, object context58_value, string context59_name, object context59_value, string context60_name, object context60_value,

      string context61_name, object context61_value, string context62_name, object context62_value, string context63_name, object context63_value, string context64_name, object context64_value, string context65_name, object context65_value, string context66_name, object context66_value, string context67_name, object context67_value, string context68_name, object context68_value, string context69_name, object context69_value, string context70_name, object context70_value,
      string context71_name, object context71_value, string context72_name, object context72_value, string context73_name, object context73_value, string context74_name, object context74_value, string context75_name, object context75_value, string context76_name, object context76_value, string context77_name, object context77_value, string context78_name, object context78_value, string context79_name, object context79_value, string context80_name, object context80_value
    )
    {
      // Assigned first because an out parameter must be set before the method returns normally.
      formula_result = string.Empty;
      SqlConnection DBProxy;
      // Inside SQL Server the context connection is used; outside it, db_name is taken as a full
      // connection string, not as a database name.
      if (SqlContext.IsAvailable)
        DBProxy = new SqlConnection("context connection=true");
      else
        DBProxy = new SqlConnection(db_name);
      TDBNativeExprParser DBNativeExprParser = new TDBNativeExprParser(DBProxy);
      // The parser is told that groups are separated by ';', so the groups argument is expected in
      // that form, such as A;B.
      DBNativeExprParser.GroupSeparator = ';';
      DBNativeExprParser.Groups = groups;
      // GetExprWordList supplies the same word source that xp_exprcheck attaches through
      // SetExprWordList.
      DBNativeExprParser.ExprWords = ExprWords.GetExprWordList();
      try
      {
        // Pairs are handled in order, and the first null or empty name throws EEndOfContextsList,
        // skipping the rest. Example: with names set for pairs 1 to 3 and pair 4 blank, exactly
        // three parameters are registered. Other exceptions are not caught here and leave the
        // procedure.
        RecognizeContext(DBNativeExprParser, context1_name, context1_value);
        RecognizeContext(DBNativeExprParser, context2_name, context2_value);
        RecognizeContext(DBNativeExprParser, context3_name, context3_value);
        RecognizeContext(DBNativeExprParser, context4_name, context4_value);
        RecognizeContext(DBNativeExprParser, context5_name, context5_value);
        RecognizeContext(DBNativeExprParser, context6_name, context6_value);
        RecognizeContext(DBNativeExprParser, context7_name, context7_value);
        RecognizeContext(DBNativeExprParser, context8_name, context8_value);
        RecognizeContext(DBNativeExprParser, context9_name, context9_value);
        RecognizeContext(DBNativeExprParser, context10_name, context10_value);
        RecognizeContext(DBNativeExprParser, context11_name, context11_value);
        RecognizeContext(DBNativeExprParser, context12_name, context12_value);
        RecognizeContext(DBNativeExprParser, context13_name, context13_value);
        RecognizeContext(DBNativeExprParser, context14_name, context14_value);
        RecognizeContext(DBNativeExprParser, context15_name, context15_value);
        RecognizeContext(DBNativeExprParser, context16_name, context16_value);
        RecognizeContext(DBNativeExprParser, context17_name, context17_value);
        RecognizeContext(DBNativeExprParser, context18_name, context18_value);
        RecognizeContext(DBNativeExprParser, context19_name, context19_value);
        RecognizeContext(DBNativeExprParser, context20_name, context20_value);
        RecognizeContext(DBNativeExprParser, context21_name, context21_value);
        RecognizeContext(DBNativeExprParser, context22_name, context22_value);
        RecognizeContext(DBNativeExprParser, context23_name, context23_value);
        RecognizeContext(DBNativeExprParser, context24_name, context24_value);
        RecognizeContext(DBNativeExprParser, context25_name, context25_value);
        RecognizeContext(DBNativeExprParser, context26_name, context26_value);
        RecognizeContext(DBNativeExprParser, context27_name, context27_value);
        RecognizeContext(DBNativeExprParser, context28_name, context28_value);
        RecognizeContext(DBNativeExprParser, context29_name, context29_value);
        RecognizeContext(DBNativeExprParser, context30_name, context30_value);
        RecognizeContext(DBNativeExprParser, context31_name, context31_value);
        RecognizeContext(DBNativeExprParser, context32_name, context32_value);
        RecognizeContext(DBNativeExprParser, context33_name, context33_value);
        RecognizeContext(DBNativeExprParser, context34_name, context34_value);
        RecognizeContext(DBNativeExprParser, context35_name, context35_value);
        RecognizeContext(DBNativeExprParser, context36_name, context36_value);
        RecognizeContext(DBNativeExprParser, context37_name, context37_value);
        RecognizeContext(DBNativeExprParser, context38_name, context38_value);
        RecognizeContext(DBNativeExprParser, context39_name, context39_value);
        RecognizeContext(DBNativeExprParser, context40_name, context40_value);
        RecognizeContext(DBNativeExprParser, context41_name, context41_value);
        RecognizeContext(DBNativeExprParser, context42_name, context42_value);
        RecognizeContext(DBNativeExprParser, context43_name, context43_value);
        RecognizeContext(DBNativeExprParser, context44_name, context44_value);
        RecognizeContext(DBNativeExprParser, context45_name, context45_value);
        RecognizeContext(DBNativeExprParser, context46_name, context46_value);
        RecognizeContext(DBNativeExprParser, context47_name, context47_value);
        RecognizeContext(DBNativeExprParser, context48_name, context48_value);
        RecognizeContext(DBNativeExprParser, context49_name, context49_value);
        RecognizeContext(DBNativeExprParser, context50_name, context50_value);
        RecognizeContext(DBNativeExprParser, context51_name, context51_value);
        RecognizeContext(DBNativeExprParser, context52_name, context52_value);
        RecognizeContext(DBNativeExprParser, context53_name, context53_value);
        RecognizeContext(DBNativeExprParser, context54_name, context54_value);
        RecognizeContext(DBNativeExprParser, context55_name, context55_value);
        RecognizeContext(DBNativeExprParser, context56_name, context56_value);
        RecognizeContext(DBNativeExprParser, context57_name, context57_value);
        RecognizeContext(DBNativeExprParser, context58_name, context58_value);
        RecognizeContext(DBNativeExprParser, context59_name, context59_value);
        RecognizeContext(DBNativeExprParser, context60_name, context60_value);
        RecognizeContext(DBNativeExprParser, context61_name, context61_value);
        RecognizeContext(DBNativeExprParser, context62_name, context62_value);
        RecognizeContext(DBNativeExprParser, context63_name, context63_value);
        RecognizeContext(DBNativeExprParser, context64_name, context64_value);
        RecognizeContext(DBNativeExprParser, context65_name, context65_value);
        RecognizeContext(DBNativeExprParser, context66_name, context66_value);
        RecognizeContext(DBNativeExprParser, context67_name, context67_value);
        RecognizeContext(DBNativeExprParser, context68_name, context68_value);
        RecognizeContext(DBNativeExprParser, context69_name, context69_value);
        RecognizeContext(DBNativeExprParser, context70_name, context70_value);
        RecognizeContext(DBNativeExprParser, context71_name, context71_value);
        RecognizeContext(DBNativeExprParser, context72_name, context72_value);
        RecognizeContext(DBNativeExprParser, context73_name, context73_value);
        RecognizeContext(DBNativeExprParser, context74_name, context74_value);
        RecognizeContext(DBNativeExprParser, context75_name, context75_value);
        RecognizeContext(DBNativeExprParser, context76_name, context76_value);
        RecognizeContext(DBNativeExprParser, context77_name, context77_value);
        RecognizeContext(DBNativeExprParser, context78_name, context78_value);
        RecognizeContext(DBNativeExprParser, context79_name, context79_value);
        RecognizeContext(DBNativeExprParser, context80_name, context80_value);
      }
      catch (EEndOfContextsList)
      { }
      // The expression is set only after every parameter is registered, and reading GetAsString
      // then produces the result text. The parser is not cached, so its connection is disposed.
      try
      {
        DBNativeExprParser.Expression = formula;
        formula_result = DBNativeExprParser.GetAsString;
      }
      finally
      {
        DBProxy.Dispose();
      }
      return 0;
    }

    /// <summary>
    /// Sentinel exception used only for flow control: RecognizeContext throws it at the first blank
    /// name, and both evaluate procedures catch it to end parameter registration.
    /// </summary>
    private class EEndOfContextsList : Exception
    {
    }

    /// <summary>
    /// Same evaluation as xp_evaluate, but on a cached parser from xp_getparser identified by
    /// parser. Its connection stays with the parser and is not disposed here; xp_freeparser
    /// releases it.
    /// </summary>
    [SqlProcedure]
    public static int xp_evaluateparser
    (
      Int32 parser, string db_name, string formula, string groups, out string formula_result,
      string context1_name, object context1_value, string context2_name, object context2_value, string context3_name, object context3_value, string context4_name, object context4_value, string context5_name, object context5_value, string context6_name, object context6_value, string context7_name, object context7_value, string context8_name, object context8_value, string context9_name, object context9_value, string context10_name, object context10_value,
      string context11_name, object context11_value, string context12_name, object context12_value, string context13_name, object context13_value, string context14_name, object context14_value, string context15_name, object context15_value, string context16_name, object context16_value, string context17_name, object context17_value, string context18_name, object context18_value, string context19_name, object context19_value, string context20_name, object context20_value,
      string context21_name, object context21_value, string context22_name, object context22_value, string context23_name, object context23_value, string context24_name, object context24_value, string context25_name, object context25_value, string context26_name, object context26_value, string context27_name, object context27_value, string context28_name, object context28_value, string context29_name, object context29_value, string context30_name, object context30_value,
      string context31_name, object context31_value, string context32_name, object context32_value, string context33_name, object context33_value, string context34_name, object context34_value, string context35_name, object context35_value, string context36_name, object context36_value, string context37_name, object context37_value, string context38_name, object context38_value, string context39_name, object context39_value, string context40_name, object context40_value,
      string context41_name, object context41_value, string context42_name, object context42_value, string context43_name, object context43_value, string context44_name, object context44_value, string context45_name, object context45_value, string context46_name, object context46_value, string context47_name, object context47_value, string context48_name, object context48_value, string context49_name, object context49_value, string context50_name, object context50_value,
      string context51_name, object context51_value, string context52_name, object context52_value, string context53_name, object context53_value, string context54_name, object context54_value, string context55_name, object context55_value, string context56_name, object context56_value, string context57_name, object context57_value, string context58_name, object context58_value, string context59_name, object context59_value, string context60_name, object context60_value,
      string context61_name, object context61_value, string context62_name, object context62_value, string context63_name, object context63_value, string context64_name, object context64_value, string context65_name, object context65_value, string context66_name, object context66_value, string context67_name, object context67_value, string context68_name, object context68_value, string context69_name, object context69_value, string context70_name, object context70_value,
      string context71_name, object context71_value, string context72_name, object context72_value, string context73_name, object context73_value, string context74_name, object context74_value, string context75_name, object context75_value, string context76_name, object context76_value, string context77_name, object context77_value, string context78_name, object context78_value, string context79_name, object context79_value, string context80_name, object context80_value
    )
    {
      formula_result = string.Empty;
      TDBNativeExprParser DBNativeExprParser;
      // The lock covers only the lookup; an unknown handle throws KeyNotFoundException out of the
      // procedure to the caller.
      lock (ParsersList)
        DBNativeExprParser = ParsersList[parser].DBNativeExprParser;
      // Separator, groups and word list are assigned on every call, so each evaluation uses the
      // groups passed in this call.
      DBNativeExprParser.GroupSeparator = ';';
      DBNativeExprParser.Groups = groups;
      DBNativeExprParser.ExprWords = ExprWords.GetExprWordList();
      try
      {
        // As in xp_evaluate, the first blank name ends registration and later pairs are skipped.
        RecognizeContext(DBNativeExprParser, context1_name, context1_value);
        RecognizeContext(DBNativeExprParser, context2_name, context2_value);
        RecognizeContext(DBNativeExprParser, context3_name, context3_value);
        RecognizeContext(DBNativeExprParser, context4_name, context4_value);
        RecognizeContext(DBNativeExprParser, context5_name, context5_value);
        RecognizeContext(DBNativeExprParser, context6_name, context6_value);
        RecognizeContext(DBNativeExprParser, context7_name, context7_value);
        RecognizeContext(DBNativeExprParser, context8_name, context8_value);
        RecognizeContext(DBNativeExprParser, context9_name, context9_value);
        RecognizeContext(DBNativeExprParser, context10_name, context10_value);
        RecognizeContext(DBNativeExprParser, context11_name, context11_value);
        RecognizeContext(DBNativeExprParser, context12_name, context12_value);
        RecognizeContext(DBNativeExprParser, context13_name, context13_value);
        RecognizeContext(DBNativeExprParser, context14_name, context14_value);
        RecognizeContext(DBNativeExprParser, context15_name, context15_value);
        RecognizeContext(DBNativeExprParser, context16_name, context16_value);
        RecognizeContext(DBNativeExprParser, context17_name, context17_value);
        RecognizeContext(DBNativeExprParser, context18_name, context18_value);
        RecognizeContext(DBNativeExprParser, context19_name, context19_value);
        RecognizeContext(DBNativeExprParser, context20_name, context20_value);
        RecognizeContext(DBNativeExprParser, context21_name, context21_value);
        RecognizeContext(DBNativeExprParser, context22_name, context22_value);
        RecognizeContext(DBNativeExprParser, context23_name, context23_value);
        RecognizeContext(DBNativeExprParser, context24_name, context24_value);
        RecognizeContext(DBNativeExprParser, context25_name, context25_value);
        RecognizeContext(DBNativeExprParser, context26_name, context26_value);
        RecognizeContext(DBNativeExprParser, context27_name, context27_value);
        RecognizeContext(DBNativeExprParser, context28_name, context28_value);
        RecognizeContext(DBNativeExprParser, context29_name, context29_value);
        RecognizeContext(DBNativeExprParser, context30_name, context30_value);
        RecognizeContext(DBNativeExprParser, context31_name, context31_value);
        RecognizeContext(DBNativeExprParser, context32_name, context32_value);
        RecognizeContext(DBNativeExprParser, context33_name, context33_value);
        RecognizeContext(DBNativeExprParser, context34_name, context34_value);
        RecognizeContext(DBNativeExprParser, context35_name, context35_value);
        RecognizeContext(DBNativeExprParser, context36_name, context36_value);
        RecognizeContext(DBNativeExprParser, context37_name, context37_value);
        RecognizeContext(DBNativeExprParser, context38_name, context38_value);
        RecognizeContext(DBNativeExprParser, context39_name, context39_value);
        RecognizeContext(DBNativeExprParser, context40_name, context40_value);
        RecognizeContext(DBNativeExprParser, context41_name, context41_value);
        RecognizeContext(DBNativeExprParser, context42_name, context42_value);
        RecognizeContext(DBNativeExprParser, context43_name, context43_value);
        RecognizeContext(DBNativeExprParser, context44_name, context44_value);
        RecognizeContext(DBNativeExprParser, context45_name, context45_value);
        RecognizeContext(DBNativeExprParser, context46_name, context46_value);
        RecognizeContext(DBNativeExprParser, context47_name, context47_value);
        RecognizeContext(DBNativeExprParser, context48_name, context48_value);
        RecognizeContext(DBNativeExprParser, context49_name, context49_value);
        RecognizeContext(DBNativeExprParser, context50_name, context50_value);
        RecognizeContext(DBNativeExprParser, context51_name, context51_value);
        RecognizeContext(DBNativeExprParser, context52_name, context52_value);
        RecognizeContext(DBNativeExprParser, context53_name, context53_value);
        RecognizeContext(DBNativeExprParser, context54_name, context54_value);
        RecognizeContext(DBNativeExprParser, context55_name, context55_value);
        RecognizeContext(DBNativeExprParser, context56_name, context56_value);
        RecognizeContext(DBNativeExprParser, context57_name, context57_value);
        RecognizeContext(DBNativeExprParser, context58_name, context58_value);
        RecognizeContext(DBNativeExprParser, context59_name, context59_value);
        RecognizeContext(DBNativeExprParser, context60_name, context60_value);
        RecognizeContext(DBNativeExprParser, context61_name, context61_value);
        RecognizeContext(DBNativeExprParser, context62_name, context62_value);
        RecognizeContext(DBNativeExprParser, context63_name, context63_value);
        RecognizeContext(DBNativeExprParser, context64_name, context64_value);
        RecognizeContext(DBNativeExprParser, context65_name, context65_value);
        RecognizeContext(DBNativeExprParser, context66_name, context66_value);
        RecognizeContext(DBNativeExprParser, context67_name, context67_value);
        RecognizeContext(DBNativeExprParser, context68_name, context68_value);
        RecognizeContext(DBNativeExprParser, context69_name, context69_value);
        RecognizeContext(DBNativeExprParser, context70_name, context70_value);
        RecognizeContext(DBNativeExprParser, context71_name, context71_value);
        RecognizeContext(DBNativeExprParser, context72_name, context72_value);
        RecognizeContext(DBNativeExprParser, context73_name, context73_value);
        RecognizeContext(DBNativeExprParser, context74_name, context74_value);
        RecognizeContext(DBNativeExprParser, context75_name, context75_value);
        RecognizeContext(DBNativeExprParser, context76_name, context76_value);
        RecognizeContext(DBNativeExprParser, context77_name, context77_value);
        RecognizeContext(DBNativeExprParser, context78_name, context78_value);
        RecognizeContext(DBNativeExprParser, context79_name, context79_value);
        RecognizeContext(DBNativeExprParser, context80_name, context80_value);
      }
      catch (EEndOfContextsList)
      { }
      // The expression is set only after the parameters are registered, then GetAsString produces
      // the result. No finally block disposes anything, because the parser and its connection
      // remain in ParsersList.
      DBNativeExprParser.Expression = formula;
      formula_result = DBNativeExprParser.GetAsString;
      return 0;
    }

    #endregion
  }
}
