using System.Data.SqlClient;

namespace DBNativeParser
{
	/// <summary>
	/// TDBNativeExpression类
	/// </summary>
	public class TDBNativeExpression : TDBExpression
  {
		/// <summary>
		/// 私有变量声明区
		/// </summary>
		private SqlConnection FHandle;

		/// <summary>
		/// 属性定义区
		/// </summary>
		public SqlConnection Handle
		{
			get 
			{
				return FHandle;
			}
			set 
			{
				// The connection is stored as given; nothing in this class opens, closes or
				// disposes it.
				FHandle = value;
			}
		}

		/// <summary>
		/// 构造方法定义区
		/// </summary>
		public TDBNativeExpression(TExpression ARoot,
			TExpressionParser AExpressionParser) : 
			base(ARoot, AExpressionParser) { }
	}
}
