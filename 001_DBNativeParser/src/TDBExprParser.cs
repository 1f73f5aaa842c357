namespace DBNativeParser
{
  /// <summary>Parser whose formulas read named values: every node shares the parser's Params</summary>
  public class TDBExprParser : TExpressionParser
  {
    private readonly TDBExprParams FParams = new TDBExprParams();

    public TDBExprParser()
    {
      // A name that is not a word is looked up among the Params.
      AutoDeclare = true;
    }

    public TDBExprParams Params { get { return FParams; } }

    /// <summary>
    /// A registered value is also a name that the formula can use, null included; any other
    /// unknown name is an error, as in TExpressionParser.
    /// </summary>
    protected override TExprWord AddAutoDeclare(string AName)
    {
      TDBExprParam param = FParams.FindParam(AName);
      if (param == null)
        throw new EExpressionParser(string.Format(ParseConstants.SInvalidOperator, AName));
      return new TVariantVariable(AName, param.Value, null);
    }

    protected override TExpression CreateExpression()
    {
      TDBExpression expr = new TDBExpression(RootExpr, this);
      InitExpression(expr);
      return expr;
    }

    protected void InitExpression(TDBExpression Expr)
    {
      Expr.SetParams(FParams);
      Expr.Parser = this;
    }
  }
}
