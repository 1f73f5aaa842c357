/*
 * Defines the shared vocabulary of the expression parser: the kinds of words and value types, the
 * parser passes, the delegate shapes through which words are evaluated and auto-declared, two
 * exception types, and the fixed characters and message texts. The message texts that contain {n}
 * slots are composite format strings for string.Format. TDBExprParser, for instance, fills
 * SInvalidOperator with an unknown name.
 */
using System;

namespace DBNativeParser
{
  /// <summary>Kind of a word in the expression</summary>
  public enum TExprType
  {
    /// <summary>
    /// etOperator is also given to any function word registered with a nonzero priority by the
    /// TExprWord constructor, so operators and functions share one descriptor shape.
    /// </summary>
    etUnknown, etConstant, etVariable, etFunction, etOperator, etLeftRoundBracket, etRightRoundBracket,
    etLeftSquareBracket, etRightSquareBracket, etComma, etReserved
  }

  /// <summary>Type of the value a word gives</summary>
  public enum TExprValueType
  {
    /// <summary>
    /// evtVariant is the type of the names TDBExprParser declares from its Params, whose value may
    /// be any object or null. evtNone is the type of bracket, comma and reserved words, which carry
    /// a null value.
    /// </summary>
    evtUnknown, evtNone, evtBoolean, evtInteger, evtExtended, evtChar, evtString, evtVariant, evtVarArray
  }

  /// <summary>Pass of the parser: none, the check pass or the calculate pass</summary>
  public enum TParserState { psNone, psCheck, psCalculate }

  /// <summary>Bracket kind met first by NextOperator</summary>
  public enum TBracketType { btNone, btRound, btSquare }

  /// <summary>Properties of an operator; no member is used yet</summary>
  public enum TExprAxsioms { eaNone }

  /// <summary>
  /// TExpression.EvaluateExpression passes the node itself and the current pass, and it does not
  /// set the node's Result when a procedure exists. The procedure must therefore store the value it
  /// wants in Result.
  /// </summary>
  public delegate void TEvaluateProc(TExpression Expr, TParserState ParserState);
  public delegate bool TEvaluateArgumentFunc(TExpression Expr, int ArgNumber);
  public delegate bool TParseProc(TExpression Expr, TParserState State);
  public delegate TExprWord TAutoDeclareEvent(string AName);

  /// <summary>Error of parsing or checking an expression</summary>
  public class EExpressionParser : Exception
  {
    /// <summary>
    /// TDBNativeExprParser.CheckExprParser catches this exception, like any other, and returns its
    /// Message as the error text.
    /// </summary>
    public EExpressionParser(string message) : base(message) { }
  }

  /// <summary>Early stop of the parse walk</summary>
  public class EAbort : Exception
  {
    public EAbort(string message) : base(message) { }
  }

  /// <summary>Characters, names and messages of the parser</summary>
  public static class ParseConstants
  {
    public const char StrChar = '\'';
    public const char HexChar = '$';
    public const char CommaChar = ',';
    public const char LessChar = '<';
    public const char GreaterChar = '>';
    public const char EqualChar = '=';
    public static readonly char[] AF_Array = "ABCDEFabcdef".ToCharArray();
    public static readonly char[] Exponent_Array = { 'e', 'E' };
    public static readonly char[] PlusMinusSigns_Array = { '+', '-' };

    public const string NullStr = "NULL";
    public const string VEmptyStr = "Unassigned";
    /// <summary>
    /// A .NET custom date format: two-digit day, two-digit month and four-digit year, separated by
    /// dots, with the day first.
    /// </summary>
    public const string CommonDateFormat = "dd.MM.yyyy";
    public const double cMinValForDevide = 1e-10;

    public const string SOperator = "operator";
    public const string SComma = "comma";
    public const string SConstant = "constant";
    public const string SVariable = "variable";
    public const string SFunction = "function";
    public const string SExpression = "expression";
    public const string SGroup = "group";
    public const string SReserved = "reserved word";
    public const string SLeftRoundBracket = "'('";
    public const string SRightRoundBracket = "')'";
    public const string SLeftSquareBracket = "'['";
    public const string SRightSquareBracket = "']'";

    /// <summary>
    /// Holds one display text for each TExprValueType member, in the same order as the enum.
    /// </summary>
    public const string SevtUnknown = "Unknown";
    public const string SevtNone = "None";
    public const string SevtBoolean = "Boolean";
    public const string SevtInteger = "Integer";
    public const string SevtExtended = "Extended";
    public const string SevtChar = "Char";
    public const string SevtString = "String";
    public const string SevtVariant = "Variant";
    public const string SevtVarArray = "VarArray";

    public const string SEmptyBracket = "Operator expected between two operands";
    public const string SExpectedOperator = "Operand expected";
    public const string SSyntaxError = "Syntax error";
    public const string SLeftRightRoundBracket = "Unbalanced round brackets";
    public const string SLeftRightSquareBracket = "Unbalanced square brackets";
    public const string SInvalidString = "Invalid string constant";
    public const string SInvalidVarArrayValue = "Invalid array constant";
    public const string rErrIncompatible = "Incompatible types";

    /// <summary>
    /// This format has two slots. For example, string.Format(SExpectedError, SOperator, SComma)
    /// gives "operator expected but comma found".
    /// </summary>
    public const string SExpectedError = "{0} expected but {1} found";
    public const string SInvalidArgumentCount = "Invalid number of arguments of '{0}'";
    public const string SInvalidOperator = "Unknown or not allowed word '{0}'";
    public const string SNonDefineVariable = "Variable '{0}' is not defined";
    public const string SNonDefineExprWord = "Word '{0}' is not defined";
    public const string SDuplicateName = "Duplicate name '{0}'";
    public const string SUnknownDataType = "Unknown data type of '{0}'";
    public const string SInCompatibileOperator = "Incompatible types of operator '{0}'";
    public const string SInvalidName = "Invalid name '{0}' of {1}";
    /// <summary>
    /// This format has four slots. For example, filling it with SevtString, SevtInteger, SFunction
    /// and "X" gives "Incompatible types: String expected but Integer found in function 'X'".
    /// </summary>
    public const string SInCompatibile = "Incompatible types: {0} expected but {1} found in {2} '{3}'";
    public const string S_InvalidParamValue = "Invalid value '{0}' of {1} in '{2}'";
    public const string S_InvalidVar = "Invalid value '{0}' of {1} in context '{2}'";
    public const string S_VarCountErr = "Context '{0}' needs {1} values but has {2}";
    public const string S_RecordNotFound = "Record not found for '{0}'";
    public const string S_RecordNotFoundT = "Record of {0} not found for '{1}'";
    public const string S_TooManyArgs = "Too many arguments of '{0}'";
    public const string S_InvalidIno = "Invalid argument {0} ('{1}') of '{2}'";
    public const string rErrInvContext = "Invalid context '{0}': {1}";
    public const string rInvalidConcept = "Invalid concept '{0}'";
  }
}
