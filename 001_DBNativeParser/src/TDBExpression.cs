/*
 * Adds a parameter collection and a parser reference to an expression; SetParams installs a
 * collection by reference, assigning Params refills that collection with clones, and ParseSQL
 * passes SQL text to it.
 */
namespace DBNativeParser
{
  /// <summary>
  /// TDBExpression类
  /// </summary>
  public class TDBExpression : TExpression
  {
    /// <summary>
    /// 私有变量声明区
    /// </summary>
    private TDBExprParams FParams;
    private TDBExprParser FParser;

    /// <summary>
    /// 保护方法定义区
    /// </summary>
    protected internal void SetParams(TDBExprParams AParams)
    {
      FParams = AParams;
    }

    /// <summary>
    /// 属性定义区
    /// </summary>
    public TDBExprParams Params
    {
      get
      {
        return FParams;
      }
      set
      {
        // Needs FParams set first via SetParams; the existing collection is cleared and refilled,
        // not replaced.
        FParams.Clear();
        for (int j = 0; j < value.Count; j++)
        {
          FParams.AddParam(value.GetItem(j).Clone());
        }
      }
    }

    public TDBExprParser Parser
    {
      get
      {
        return FParser;
      }
      set
      {
        FParser = value;
      }
    }

    /// <summary>
    /// 构造方法定义区
    /// </summary>
    public TDBExpression(TExpression ARoot, TExpressionParser AExpressionParser) :
      base(ARoot, AExpressionParser)
    {
    }

    public string ParseSQL(string SQL)
    {
      // The SQL handling itself is done by the parameter collection.
      return Params.ParseSQL(SQL);
    }
  }
}
