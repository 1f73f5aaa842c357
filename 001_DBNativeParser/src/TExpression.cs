using System.Collections.Generic;

namespace DBNativeParser
{
  /// <summary>Node of the expression tree: a word with its arguments and its result</summary>
  public class TExpression
  {
    private readonly List<TExpression> FArguments = new List<TExpression>();
    private readonly TExpressionParser FParser;

    public TExpression(TExpression ARoot, TExpressionParser AExpressionParser)
    {
      FParser = AExpressionParser;
    }

    public TExprWord ExprWord { get; set; }
    public object Result { get; set; }
    public TExpressionParser Parser { get { return FParser; } }
    public int Count { get { return FArguments.Count; } }

    public TExpression GetArguments(int Index)
    {
      return FArguments[Index];
    }

    public int AddArgument(TExpression Argument)
    {
      FArguments.Add(Argument);
      return FArguments.Count - 1;
    }

    public void ClearArguments()
    {
      FArguments.Clear();
    }

    /// <summary>The result already evaluated for the argument</summary>
    public object GetValues(int Index)
    {
      return FArguments[Index].Result;
    }

    public TExprValueType GetExprValueTypes(int Index)
    {
      return FArguments[Index].ExprWord.ExprValueType;
    }

    /// <summary>
    /// A word with a procedure is handed this node; a constant or variable gives its value in both
    /// passes, because procedures read constant arguments while checking.
    /// </summary>
    public void EvaluateExpression(TParserState State)
    {
      if (ExprWord.EvaluateProc != null)
        ExprWord.EvaluateProc(this, State);
      else
        Result = ExprWord.Value;
    }
  }
}
