/*
 * Describes every word the parser can meet with a single class: a name, a kind, a value type, and
 * either a stored value or an evaluation procedure with an argument count and a priority.
 * Constants, variables and punctuation use the stored value; functions and operators use the
 * procedure. The typed subclasses only choose which of the two base constructors runs and with
 * which value type. TExpression nodes later read the word's EvaluateProc, or its Value when there
 * is no procedure. Clone gives a shallow copy, so copies share the delegates and the referenced
 * value object.
 */
namespace DBNativeParser
{
  /// <summary>Descriptor of a word: a constant, a variable, a function, an operator or punctuation</summary>
  public class TExprWord
  {
    private string FName;
    protected TExprType FExprType = TExprType.etUnknown;
    protected TExprValueType FExprValueType = TExprValueType.evtUnknown;
    /// <summary>
    /// This is the number of arguments a function takes. Syntax shows a negative count as "(...)",
    /// meaning any number, and shows zero as the bare name.
    /// </summary>
    protected int FArgumentCount;
    /// <summary>
    /// A nonzero priority makes the word an operator at construction; zero leaves it a function.
    /// </summary>
    protected ushort FPriority;
    protected TEvaluateProc FEvaluateProc;
    protected TEvaluateArgumentFunc FEvaluateArgumentFunc;
    /// <summary>
    /// TExpression.EvaluateExpression copies this value into the node's Result whenever the word
    /// has no EvaluateProc.
    /// </summary>
    protected object FValue;

    public TExprWord(string AName)
    {
      FName = AName;
      // A new word starts in the empty group and enabled.
      Group = string.Empty;
      Enabled = true;
    }

    /// <summary>
    /// This constructor is for valued words. It sets no procedure, so evaluation falls back to the
    /// stored value.
    /// </summary>
    protected TExprWord(string AName, TExprType AExprType, TExprValueType AExprValueType, object AValue) : this(AName)
    {
      FExprType = AExprType;
      FExprValueType = AExprValueType;
      FValue = AValue;
    }

    protected TExprWord(string AName, TExprValueType AExprValueType, TEvaluateProc AEvaluateProc, int AArgumentCount,
      ushort APriority, TEvaluateArgumentFunc AEvaluateArgumentFunc) : this(AName)
    {
      // A function registered with a priority is used as an operator.
      FExprType = APriority > 0 ? TExprType.etOperator : TExprType.etFunction;
      FExprValueType = AExprValueType;
      FEvaluateProc = AEvaluateProc;
      FArgumentCount = AArgumentCount;
      FPriority = APriority;
      FEvaluateArgumentFunc = AEvaluateArgumentFunc;
    }

    public string Name { get { return FName; } }
    public TExprType ExprType { get { return FExprType; } }
    public TExprType GetExprType() { return FExprType; }
    public TExprValueType ExprValueType { get { return FExprValueType; } }
    public int ArgumentCount { get { return FArgumentCount; } }
    public ushort Priority { get { return FPriority; } }
    public TEvaluateProc EvaluateProc { get { return FEvaluateProc; } }
    public TEvaluateArgumentFunc EvaluateArgumentFunc { get { return FEvaluateArgumentFunc; } }

    /// <summary>Only variables can take a value through the parser</summary>
    public bool CanModify { get { return FExprType == TExprType.etVariable; } }

    /// <summary>
    /// The setter works for every kind of word. CanModify is only a flag that callers can read;
    /// this setter does not check it.
    /// </summary>
    public object Value
    {
      get { return FValue; }
      set { FValue = value; }
    }

    public string Group { get; set; }
    public int Tag { get; set; }
    public bool Enabled { get; set; }
    /// <summary>
    /// IsNull is kept apart from Value: storing null in Value does not set it.
    /// </summary>
    public bool IsNull { get; set; }

    /// <summary>The call form of the word: its name, and for a function its arguments</summary>
    public string Syntax
    {
      get
      {
        // Operators and constants land here too, because only etFunction words with arguments get
        // a bracketed form.
        if (FExprType != TExprType.etFunction || FArgumentCount == 0)
          return FName;
        if (FArgumentCount < 0)
          return FName + "(...)";
        // For a function named "F" with 2 arguments, the parts are x1 and x2, giving "F(x1, x2)".
        string[] args = new string[FArgumentCount];
        for (int i = 0; i < FArgumentCount; i++)
          args[i] = "x" + (i + 1);
        return FName + "(" + string.Join(", ", args) + ")";
      }
    }

    public TExprWord Clone()
    {
      // MemberwiseClone keeps the runtime subclass and copies the fields. The clone shares the
      // delegates and the object held in Value, but assigning Value on the clone leaves the
      // original unchanged.
      return (TExprWord)MemberwiseClone();
    }
  }

  public class TVariantFunction : TExprWord
  {
    public TVariantFunction(string AName, TEvaluateProc AEvaluateProc, int AArgumentCount = 0, ushort APriority = 0,
      TEvaluateArgumentFunc AEvaluateArgumentFunc = null, TExprAxsioms AAxsioms = default(TExprAxsioms)) :
      base(AName, TExprValueType.evtVariant, AEvaluateProc, AArgumentCount, APriority, AEvaluateArgumentFunc) { }
    /// <summary>
    /// This overload passes priority 0, so the words it makes are always etFunction.
    /// </summary>
    public TVariantFunction(string AName, TEvaluateProc AEvaluateProc, int AArgumentCount,
      TEvaluateArgumentFunc AEvaluateArgumentFunc) : this(AName, AEvaluateProc, AArgumentCount, 0, AEvaluateArgumentFunc) { }
  }

  public class TExtendedFunction : TExprWord
  {
    public TExtendedFunction(string AName, TEvaluateProc AEvaluateProc, int AArgumentCount = 0, ushort APriority = 0,
      TEvaluateArgumentFunc AEvaluateArgumentFunc = null) :
      base(AName, TExprValueType.evtExtended, AEvaluateProc, AArgumentCount, APriority, AEvaluateArgumentFunc) { }
    public TExtendedFunction(string AName, TEvaluateProc AEvaluateProc, int AArgumentCount,
      TEvaluateArgumentFunc AEvaluateArgumentFunc) : this(AName, AEvaluateProc, AArgumentCount, 0, AEvaluateArgumentFunc) { }
  }

  public class TIntegerFunction : TExprWord
  {
    public TIntegerFunction(string AName, TEvaluateProc AEvaluateProc, int AArgumentCount = 0, ushort APriority = 0,
      TEvaluateArgumentFunc AEvaluateArgumentFunc = null) :
      base(AName, TExprValueType.evtInteger, AEvaluateProc, AArgumentCount, APriority, AEvaluateArgumentFunc) { }
    public TIntegerFunction(string AName, TEvaluateProc AEvaluateProc, int AArgumentCount,
      TEvaluateArgumentFunc AEvaluateArgumentFunc) : this(AName, AEvaluateProc, AArgumentCount, 0, AEvaluateArgumentFunc) { }
  }

  public class TBooleanFunction : TExprWord
  {
    public TBooleanFunction(string AName, TEvaluateProc AEvaluateProc, int AArgumentCount = 0, ushort APriority = 0,
      TEvaluateArgumentFunc AEvaluateArgumentFunc = null) :
      base(AName, TExprValueType.evtBoolean, AEvaluateProc, AArgumentCount, APriority, AEvaluateArgumentFunc) { }
    public TBooleanFunction(string AName, TEvaluateProc AEvaluateProc, int AArgumentCount,
      TEvaluateArgumentFunc AEvaluateArgumentFunc) : this(AName, AEvaluateProc, AArgumentCount, 0, AEvaluateArgumentFunc) { }
  }

  public class TStringFunction : TExprWord
  {
    /// <summary>
    /// TStringFunction has no priority or argument-check parameter, so it always makes an
    /// etFunction with no EvaluateArgumentFunc.
    /// </summary>
    public TStringFunction(string AName, TEvaluateProc AEvaluateProc, int AArgumentCount = 0) :
      base(AName, TExprValueType.evtString, AEvaluateProc, AArgumentCount, 0, null) { }
  }

  public class TVarArrayFunction : TExprWord
  {
    /// <summary>
    /// Unlike the other function classes, the argument count has no default here and must be given.
    /// </summary>
    public TVarArrayFunction(string AName, TEvaluateProc AEvaluateProc, int AArgumentCount,
      TEvaluateArgumentFunc AEvaluateArgumentFunc = null) :
      base(AName, TExprValueType.evtVarArray, AEvaluateProc, AArgumentCount, 0, AEvaluateArgumentFunc) { }
  }

  /// <summary>
  /// The constant classes set etConstant and store the boxed value. Since they have no procedure,
  /// evaluation yields that value in either pass.
  /// </summary>
  public class TBooleanConstant : TExprWord
  {
    public TBooleanConstant(string AName, bool value, object AData = null) :
      base(AName, TExprType.etConstant, TExprValueType.evtBoolean, value) { }
  }

  public class TIntegerConstant : TExprWord
  {
    public TIntegerConstant(string AName, int AValue, bool AIsHex = false, object AData = null) :
      base(AName, TExprType.etConstant, TExprValueType.evtInteger, AValue) { }
  }

  public class TExtendedConstant : TExprWord
  {
    public TExtendedConstant(string AName, double AValue, object AData = null) :
      base(AName, TExprType.etConstant, TExprValueType.evtExtended, AValue) { }
  }

  public class TStringConstant : TExprWord
  {
    public TStringConstant(string AName, string AValue, object AData = null) :
      base(AName, TExprType.etConstant, TExprValueType.evtString, AValue) { }
  }

  public class TCharConstant : TExprWord
  {
    public TCharConstant(string AName, char AValue, object AData = null) :
      base(AName, TExprType.etConstant, TExprValueType.evtChar, AValue) { }
  }

  public class TVariantConstant : TExprWord
  {
    public TVariantConstant(string AName, object AValue, object AData = null) :
      base(AName, TExprType.etConstant, TExprValueType.evtVariant, AValue) { }
  }

  /// <summary>
  /// TDBExprParser.AddAutoDeclare builds this word from the param's Value at declare time. A later
  /// AddNameValueParam that replaces the param's value with another object is therefore not seen by
  /// a word already made.
  /// </summary>
  public class TVariantVariable : TExprWord
  {
    public TVariantVariable(string AName, object AValue, object AData = null) :
      base(AName, TExprType.etVariable, TExprValueType.evtVariant, AValue) { }
  }

  public class TBooleanVariable : TExprWord
  {
    public TBooleanVariable(string AName, bool AValue, object AData = null) :
      base(AName, TExprType.etVariable, TExprValueType.evtBoolean, AValue) { }
  }

  public class TIntegerVariable : TExprWord
  {
    public TIntegerVariable(string AName, int AValue, bool AIsHex = false, object AData = null) :
      base(AName, TExprType.etVariable, TExprValueType.evtInteger, AValue) { }
  }

  public class TExtendedVariable : TExprWord
  {
    public TExtendedVariable(string AName, double AValue, object AData = null) :
      base(AName, TExprType.etVariable, TExprValueType.evtExtended, AValue) { }
  }

  public class TStringVariable : TExprWord
  {
    public TStringVariable(string AName, string AValue, object AData = null) :
      base(AName, TExprType.etVariable, TExprValueType.evtString, AValue) { }
  }

  /// <summary>
  /// The bracket, comma and reserved words carry evtNone and a null value. They mark structure for
  /// the parser and give no result of their own.
  /// </summary>
  public class TLeftRoundBracket : TExprWord
  {
    public TLeftRoundBracket(string AName, object AData = null) :
      base(AName, TExprType.etLeftRoundBracket, TExprValueType.evtNone, null) { }
  }

  public class TRightRoundBracket : TExprWord
  {
    public TRightRoundBracket(string AName, object AData = null) :
      base(AName, TExprType.etRightRoundBracket, TExprValueType.evtNone, null) { }
  }

  public class TLeftSquareBracket : TExprWord
  {
    public TLeftSquareBracket(string AName, object AData = null) :
      base(AName, TExprType.etLeftSquareBracket, TExprValueType.evtNone, null) { }
  }

  public class TRightSquareBracket : TExprWord
  {
    public TRightSquareBracket(string AName, object AData = null) :
      base(AName, TExprType.etRightSquareBracket, TExprValueType.evtNone, null) { }
  }

  public class TComma : TExprWord
  {
    public TComma(string AName, object AData = null) :
      base(AName, TExprType.etComma, TExprValueType.evtNone, null) { }
  }

  public class TReserved : TExprWord
  {
    public TReserved(string AName, object AData = null) :
      base(AName, TExprType.etReserved, TExprValueType.evtNone, null) { }
  }
}
