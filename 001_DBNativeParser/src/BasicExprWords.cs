/*
 * Built-in operators and functions for an expression parser, each a static handler that takes a
 * TExpression and a TParserState. In the psCalculate state a handler reads its argument values
 * through GetValues and stores the answer in Expr.Result. In any other state it only checks
 * argument types through CommonProcs.CompatibileTypes, and a few handlers also check the argument
 * count, throwing EExpressionParser. Numeric handlers work in double when any operand is a double
 * or float and in decimal otherwise, then use the two private helpers to turn whole results into
 * int. The _Param methods return a bool per argument number, using argument 0's Result, which must
 * already be set.
 */
using System;

namespace DBNativeParser
{
    /// <summary>
    /// Builtin Basic Expression functions
    /// </summary>
    public class BasicExprWords
    {
      /// <summary>
      /// Returns a boxed int when the double is exactly whole and fits in an int, otherwise the
      /// double unchanged. Convert.ToInt32 rounds to the nearest value, so the equality check is
      /// what rejects fractions: 5.0 gives int 5, while 5.5 rounds to 6, fails the check and comes
      /// back as 5.5. A value such as 3e10, or NaN, makes Convert throw OverflowException, which is
      /// caught so the double is returned.
      /// </summary>
      private static object TryDoubleToInt32(double value)
      {
        try
        {
          int intValue = Convert.ToInt32(value);
          if (value.Equals((double)intValue))
            return intValue;
          else
            return value;
        }
        catch (Exception)
        {
          return value;
        }
      }

      /// <summary>
      /// Decimal counterpart of TryDoubleToInt32. Decimal.ToInt32 truncates toward zero, and
      /// decimal equality ignores scale, so 7.00m gives int 7 while 7.25m truncates to 7, fails the
      /// check and stays 7.25m. Values outside int range throw OverflowException, which is caught
      /// so the decimal is returned.
      /// </summary>
      private static object TryDecimalToInt32(decimal value)
      {
        try
        {
          int intValue = Decimal.ToInt32(value);
          if (value.Equals((decimal)intValue))
            return intValue;
          else
            return value;
        }
        catch (Exception)
        {
          return value;
        }
      }

      /// <summary>
      /// Builtin Expr.Words[varArrayOf]
      /// </summary>
      public static void _VarArrayOf(TExpression Expr, TParserState AParserState)
      {
        // Only the calculate state does work here. In the check state this word accepts any count
        // and any argument types.
        if (AParserState == TParserState.psCalculate)
        {
          // No arguments gives an empty array rather than null.
          if (Expr.Count <= 0)
            Expr.Result = new object[0];
          else
          {
            // The one-argument branch gives the same array the general loop would build.
            if (Expr.Count == 1)
              Expr.Result = new object[]{Expr.GetValues(0)};
            else
            {
              // The array keeps the arguments in order: element i holds argument i.
              object[] arr = new object[Expr.Count];
              for (int i = 0; i < Expr.Count; ++i)
                arr[i] = Expr.GetValues(i);
              Expr.Result = arr;
            }
          }
        }
      }

      /// <summary>
      /// Builtin Expr.Words [EvaluateExpr]
      /// </summary>
      public static void _EvaluateExpr(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          // One argument passes its value through unchanged. Zero arguments gives null.
          if (Expr.Count == 1)
            Expr.Result = Expr.GetValues(0);
          else
            Expr.Result = null;
        }
        else
        {
          // The check state rejects any count other than 0 or 1. The message is
          // SInvalidArgumentCount formatted with the word's Name.
          if ((Expr.Count != 0) && (Expr.Count != 1))
            throw new EExpressionParser(string.Format(ParseConstants.SInvalidArgumentCount, Expr.ExprWord.Name));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Positive]
      /// </summary>
      public static void _Positive(TExpression Expr, TParserState AParserState)
      {
        // The value is returned as it is, with no conversion, so an int stays an int and a decimal
        // stays a decimal. The check state only requires the argument to be compatible with
        // evtExtended.
        if (AParserState == TParserState.psCalculate)
          Expr.Result = Expr.GetValues(0);
        else
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
      }

      /// <summary>
      /// Builtin Expr.Words[Negative]
      /// </summary>
      public static void _Negative(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object data = Expr.GetValues(0);
          // Double and float are both negated as double, so a float argument comes back as a
          // double.
          if (data is double || data is float)
          {
            Expr.Result = -Convert.ToDouble(data);
          }
          else
            if (data is decimal)
            {
              // use decimal
              Expr.Result = -Convert.ToDecimal(data);
            }
            else
              // use integer
            {
              // Any value that is not double, float or decimal is converted with Convert.ToInt32.
              // A null therefore gives 0, and a long outside int range throws OverflowException.
              Expr.Result = -Convert.ToInt32(data);
            }
        }
        else
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
      }

      /// <summary>
      /// Builtin Expr.Words[Addition]
      /// </summary>
      public static void _Addition(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object Arg0 = Expr.GetValues(0);
          object Arg1 = Expr.GetValues(1);

          // A double or float on either side makes the whole sum double. For example, int 1 plus
          // double 0.5 is added as 1.0 + 0.5.
          if (Arg0 is double || Arg0 is float || Arg1 is double || Arg1 is float)
          {
            double argA = Convert.ToDouble(Arg0);
            double argB = Convert.ToDouble(Arg1);
            // Rounding to 8 decimal places removes binary noise before the whole-number check. For
            // example, 0.1 + 0.2 is 0.30000000000000004 and becomes 0.3, and 1.5 + 2.5 gives 4.0,
            // which TryDoubleToInt32 returns as int 4.
            double res = Math.Round((argA + argB), 8);
            Expr.Result = TryDoubleToInt32(res);
          }
          else
          {
            // Ints, decimals and nulls are added in decimal. Convert.ToDecimal turns null into 0,
            // so null + 3 gives 3m, which is returned as int 3. A sum outside the decimal range
            // throws OverflowException.
            decimal dres = Decimal.Add(Convert.ToDecimal(Arg0), Convert.ToDecimal(Arg1));
            Expr.Result = TryDecimalToInt32(dres);
          }
        }
      else
        {
          // Both operands must be compatible with evtExtended. No argument count is checked here.
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Subtraction]
      /// </summary>
      public static void _Subtraction(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object Arg0 = Expr.GetValues(0);
          object Arg1 = Expr.GetValues(1);

          // The type choice is the same as in _Addition: any double or float operand makes the
          // subtraction double.
          if (Arg0 is double || Arg0 is float || Arg1 is double || Arg1 is float)
          {
            double argA = Convert.ToDouble(Arg0);
            double argB = Convert.ToDouble(Arg1);
            // Rounding matters here too. For example, 5.3 - 0.3 is slightly below 5 in binary,
            // rounds to 5.0 and becomes int 5.
            double res = Math.Round((argA - argB), 8);
            Expr.Result = TryDoubleToInt32(res);
          }
          else
          {
            // In the decimal branch a null operand counts as 0. For example, 10m - 2.5m gives 7.5m
            // and stays decimal.
            decimal dres = Decimal.Subtract(Convert.ToDecimal(Arg0), Convert.ToDecimal(Arg1));
            Expr.Result = TryDecimalToInt32(dres);
          }
        }
        else
        {
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Multiplication]
      /// </summary>
      public static void _Multiplication(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object Arg0 = Expr.GetValues(0);
          object Arg1 = Expr.GetValues(1);

          // A null on either side short-circuits to int 0 before any conversion, unlike _Addition,
          // where null counts as 0 in the sum.
          if ((Arg0 == null) || (Arg1 == null))
            Expr.Result = 0;
          else
          {
            if (Arg0 is double || Arg0 is float || Arg1 is double || Arg1 is float)
            {
              double argA = Convert.ToDouble(Arg0);
              double argB = Convert.ToDouble(Arg1);
              // The double product is not rounded, unlike in addition. 2.5 * 4 gives 10.0, which
              // becomes int 10, but 0.1 * 3 stays 0.30000000000000004.
              Expr.Result = TryDoubleToInt32(argA * argB);
            }
            else
            {
              // Decimal multiplication keeps exact scale. For example, 2.5m * 4 gives 10.0m, which
              // becomes int 10.
              decimal mres = Decimal.Multiply(Convert.ToDecimal(Arg0), Convert.ToDecimal(Arg1));
              Expr.Result = TryDecimalToInt32(mres);
            }
          }
        }
        else
        {
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Real Division]
      /// </summary>
      public static void _RealDivision(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object Arg0 = Expr.GetValues(0);
          object Arg1 = Expr.GetValues(1);

          // A null operand gives 0.0. In the calculate state the result is always a double: 6 / 3
          // gives 2.0, not int 2.
          if ((Arg0 == null) || (Arg1 == null))
            Expr.Result = 0.0;
          else
          {
            double argA = Convert.ToDouble(Arg0);
            double argB = Convert.ToDouble(Arg1);
            // A divisor whose magnitude is below 1e-8 gives 0.0 instead of infinity or NaN. Both 1
            // / 0 and 1 / 1e-9 yield 0.0.
            if (Math.Abs(argB) < 1.0E-8)
              Expr.Result = 0.0;
            else
              Expr.Result = argA / argB;
          }
        }
        else
        {
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Integer Division]
      /// </summary>
      public static void _IntegerDivision(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          // Both values must be boxed ints, since unboxing a long or double throws
          // InvalidCastException. C# integer division truncates toward zero, so -7 / 2 gives -3,
          // and a zero divisor throws DivideByZeroException.
          Expr.Result = (int)Expr.GetValues(0) / (int)Expr.GetValues(1);
        }
        else
        {
          // Both operands must be compatible with evtInteger, a tighter rule than the evtExtended
          // used by the other arithmetic words.
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtInteger, Expr.GetExprValueTypes(0));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtInteger, Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Remainder]
      /// </summary>
      public static void _Remainder(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          int remainder;
          // Math.DivRem gives a remainder with the sign of the dividend: -7 and 2 give -1, while 7
          // and -2 give 1. Both values must be boxed ints, and a zero divisor throws
          // DivideByZeroException.
          Math.DivRem((int)Expr.GetValues(0), (int)Expr.GetValues(1), out remainder);
          Expr.Result = remainder;
        }
        else
        {
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtInteger, Expr.GetExprValueTypes(0));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtInteger, Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Not]
      /// </summary>
      public static void _Not(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          // The value must be a boxed bool. Unboxing a null throws NullReferenceException, and any
          // other type throws InvalidCastException.
          Expr.Result = !((bool)Expr.GetValues(0));
        }
        else
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtBoolean, Expr.GetExprValueTypes(0));
      }

      /// <summary>
      /// Builtin Expr.Words[And]
      /// </summary>
      public static void _And(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          // Both operands are unboxed here, so both must already be bool values. The conditional
          // on the next lines equals Arg0 && Arg1.
          bool Arg0 = (bool)Expr.GetValues(0);
          bool Arg1 = (bool)Expr.GetValues(1);

          Expr.Result = (Arg0 ? Arg1 : false);
        }
        else
        {
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtBoolean, Expr.GetExprValueTypes(0));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtBoolean, Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Or]
      /// </summary>
      public static void _Or(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          bool Arg0 = (bool)Expr.GetValues(0);
          bool Arg1 = (bool)Expr.GetValues(1);

          // Returns true when either operand is true, the same as Arg0 || Arg1.
          Expr.Result = (Arg0 ? true : Arg1);
        }
        else
        {
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtBoolean, Expr.GetExprValueTypes(0));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtBoolean, Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Xor]
      /// </summary>
      public static void _Xor(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          bool Arg0 = (bool)Expr.GetValues(0);
          bool Arg1 = (bool)Expr.GetValues(1);

          // True only when exactly one operand is true. For example, true and false give true, and
          // true and true give false.
          Expr.Result = (Arg0 ^ Arg1);
        }
        else
        {
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtBoolean, Expr.GetExprValueTypes(0));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtBoolean, Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Equality]
      /// </summary>
      public static void _Equality(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object Arg0 = Expr.GetValues(0);
          object Arg1 = Expr.GetValues(1);

          // A null on either side gives false, so even null = null is false.
          if ((Arg0 == null) || (Arg1 == null))
          {
            Expr.Result = false;
          }
          else
            if (Arg0 is double || Arg0 is float || Arg1 is double || Arg1 is float)
            {
              double argA = Convert.ToDouble(Arg0);
              double argB = Convert.ToDouble(Arg1);
              Expr.Result = argA.Equals(argB);
            }
            else
              if (Arg0 is char || Arg0 is string || Arg1 is char || Arg1 is string)
              {
                string argA = Arg0.ToString();
                string argB = Arg1.ToString();
                Expr.Result = argA.Equals(argB, StringComparison.OrdinalIgnoreCase);
              }
              else
              {
                // The remaining types compare as decimals, which ignore scale, so int 3 = 3.00m is
                // true. Bools convert to 1 or 0, so true = true compares 1 with 1.
                decimal argA = Convert.ToDecimal(Arg0);
                decimal argB = Convert.ToDecimal(Arg1);
                Expr.Result = argA.Equals(argB);
              }
        }
        else
        {
          // With an integer left operand, the right only needs to be compatible with evtExtended,
          // so an int can be compared with a real. Otherwise the right must be compatible with the
          // left's type.
          if (Expr.GetExprValueTypes(0) == TExprValueType.evtInteger)
            CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(1));
          else
            CommonProcs.CompatibileTypes(Expr.ExprWord, Expr.GetExprValueTypes(0), Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Inequality]
      /// </summary>
      public static void _Inequality(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object Arg0 = Expr.GetValues(0);
          object Arg1 = Expr.GetValues(1);

          // A null on either side gives false here as well, so with a null operand both = and <>
          // give false.
          if ((Arg0 == null) || (Arg1 == null))
          {
            Expr.Result = false;
          }
          else
            if (Arg0 is double || Arg0 is float || Arg1 is double || Arg1 is float)
            {
              double argA = Convert.ToDouble(Arg0);
              double argB = Convert.ToDouble(Arg1);
              Expr.Result = !(argA.Equals(argB));
            }
            else
              if (Arg0 is char || Arg0 is string || Arg1 is char || Arg1 is string)
              {
                string argA = Arg0.ToString();
                string argB = Arg1.ToString();
                Expr.Result = !(argA.Equals(argB, StringComparison.OrdinalIgnoreCase));
              }
              else
              {
                decimal argA = Convert.ToDecimal(Arg0);
                decimal argB = Convert.ToDecimal(Arg1);
                Expr.Result = !(argA.Equals(argB));
              }
        }
        else
        {
          if (Expr.GetExprValueTypes(0) == TExprValueType.evtInteger)
            CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(1));
          else
            CommonProcs.CompatibileTypes(Expr.ExprWord, Expr.GetExprValueTypes(0), Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Less]
      /// </summary>
      public static void _Less(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object Arg0 = Expr.GetValues(0);
          object Arg1 = Expr.GetValues(1);

          // The same null rule as equality applies: a null operand makes the comparison false.
          if ((Arg0 == null) || (Arg1 == null))
          {
            Expr.Result = false;
          }
          else
            if (Arg0 is double || Arg0 is float || Arg1 is double || Arg1 is float)
            {
              double argA = Convert.ToDouble(Arg0);
              double argB = Convert.ToDouble(Arg1);
              Expr.Result = argA.CompareTo(argB) < 0;
            }
            else
            {
              decimal argA = Convert.ToDecimal(Arg0);
              decimal argB = Convert.ToDecimal(Arg1);
              Expr.Result = argA.CompareTo(argB) < 0;
            }
        }
        else
        {
          if (Expr.GetExprValueTypes(0) == TExprValueType.evtInteger)
            CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(1));
          else
            CommonProcs.CompatibileTypes(Expr.ExprWord, Expr.GetExprValueTypes(0), Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Greater]
      /// </summary>
      public static void _Greater(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object Arg0 = Expr.GetValues(0);
          object Arg1 = Expr.GetValues(1);

          if ((Arg0 == null) || (Arg1 == null))
          {
            Expr.Result = false;
          }
          else
            if (Arg0 is double || Arg0 is float || Arg1 is double || Arg1 is float)
            {
              double argA = Convert.ToDouble(Arg0);
              double argB = Convert.ToDouble(Arg1);
              Expr.Result = argA.CompareTo(argB) > 0;
            }
            else
              if (Arg0 is DateTime || Arg1 is DateTime)
              {
                // A new DateTimeFormatInfo carries culture-independent settings with the short
                // date pattern replaced. Convert.ToDateTime returns a DateTime operand unchanged
                // and parses a string operand with this provider.
                System.Globalization.DateTimeFormatInfo dtfi = new System.Globalization.DateTimeFormatInfo();
                dtfi.ShortDatePattern = "dd.MM.yyyy hh:mm:ss";

                DateTime argA = Convert.ToDateTime(Arg0, dtfi);
                DateTime argB = Convert.ToDateTime(Arg1, dtfi);
                // True only when the first moment is strictly later than the second.
                Expr.Result = argA > argB;
              }
              else
              {
                decimal argA = Convert.ToDecimal(Arg0);
                decimal argB = Convert.ToDecimal(Arg1);
                Expr.Result = argA.CompareTo(argB) > 0;
              }
        }
        else
        {
          if (Expr.GetExprValueTypes(0) == TExprValueType.evtInteger)
            CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(1));
          else
            CommonProcs.CompatibileTypes(Expr.ExprWord, Expr.GetExprValueTypes(0), Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[LessOrEqual]
      /// </summary>
      public static void _LessOrEqual(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object Arg0 = Expr.GetValues(0);
          object Arg1 = Expr.GetValues(1);

          if ((Arg0 == null) || (Arg1 == null))
          {
            Expr.Result = false;
          }
          else
            if (Arg0 is double || Arg0 is float || Arg1 is double || Arg1 is float)
            {
              double argA = Convert.ToDouble(Arg0);
              double argB = Convert.ToDouble(Arg1);
              // The result includes equality. For example, 2 <= 2.0 compares as doubles and is
              // true, and a null operand still gives false.
              Expr.Result = argA.CompareTo(argB) <= 0;
            }
            else
            {
              decimal argA = Convert.ToDecimal(Arg0);
              decimal argB = Convert.ToDecimal(Arg1);
              Expr.Result = argA.CompareTo(argB) <= 0;
            }
        }
        else
        {
          if (Expr.GetExprValueTypes(0) == TExprValueType.evtInteger)
            CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(1));
          else
            CommonProcs.CompatibileTypes(Expr.ExprWord, Expr.GetExprValueTypes(0), Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[GreaterOrEqual]
      /// </summary>
      public static void _GreaterOrEqual(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object Arg0 = Expr.GetValues(0);
          object Arg1 = Expr.GetValues(1);

          if ((Arg0 == null) || (Arg1 == null))
          {
            Expr.Result = false;
          }
          else
            if (Arg0 is double || Arg0 is float || Arg1 is double || Arg1 is float)
            {
              double argA = Convert.ToDouble(Arg0);
              double argB = Convert.ToDouble(Arg1);
              // Mirrors _LessOrEqual with the comparison reversed. For example, 3m >= 3 compares
              // equal decimals and is true.
              Expr.Result = argA.CompareTo(argB) >= 0;
            }
            else
            {
              decimal argA = Convert.ToDecimal(Arg0);
              decimal argB = Convert.ToDecimal(Arg1);
              Expr.Result = argA.CompareTo(argB) >= 0;
            }
        }
        else
        {
          if (Expr.GetExprValueTypes(0) == TExprValueType.evtInteger)
            CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(1));
          else
            CommonProcs.CompatibileTypes(Expr.ExprWord, Expr.GetExprValueTypes(0), Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Abs]
      /// </summary>
      public static void _Abs(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object value = Expr.GetValues(0);
          // A null gives int 0.
          if (value == null)
            Expr.Result = 0;
          else
            if (value is double || value is float)
            {
              // Whole results become int: -3.0 gives int 3, while -2.5 gives 2.5 as a double.
              double res = Math.Abs(Convert.ToDouble(value));
              Expr.Result = TryDoubleToInt32(res);
            }
            else
            {
              // Ints and decimals go through decimal. For example, int -4 gives 4m, which is
              // returned as int 4.
              decimal mres = Math.Abs(Convert.ToDecimal(value));
              Expr.Result = TryDecimalToInt32(mres);
            }
        }
        else
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
      }

      /// <summary>
      /// Builtin Expr.Words[Ceil]
      /// </summary>
      public static void _Ceil(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object value = Expr.GetValues(0);
          // There is no null check. A null falls into the decimal branch, where Convert.ToDecimal
          // makes it 0, so the result is int 0.
          if (value is double || value is float)
          {
            // Ceiling rounds toward positive infinity: 2.1 gives int 3, and -2.1 gives int -2.
            double res = Math.Ceiling(Convert.ToDouble(value));
            Expr.Result = TryDoubleToInt32(res);
          }
          else
          {
            decimal mres = Math.Ceiling(Convert.ToDecimal(value));
            Expr.Result = TryDecimalToInt32(mres);
          }
        }
        else
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
      }

      /// <summary>
      /// Builtin Expr.Words[Floor]
      /// </summary>
      public static void _Floor(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object value = Expr.GetValues(0);
          if (value is double || value is float)
          {
            // Floor rounds toward negative infinity: 2.9 gives int 2, and -2.1 gives int -3.
            double res = Math.Floor(Convert.ToDouble(value));
            Expr.Result = TryDoubleToInt32(res);
          }
          else
          {
            decimal mres = Math.Floor(Convert.ToDecimal(value));
            Expr.Result = TryDecimalToInt32(mres);
          }
        }
        else
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
      }

      /// <summary>
      /// Builtin Expr.Words[Frac]
      /// </summary>
      public static void _Frac(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object value = Expr.GetValues(0);
          if (value is double || value is float)
          {
            double val = Convert.ToDouble(value);
            // Subtracting the floor keeps a finite result in the range [0, 1) even for negatives.
            // For example, -2.25 - (-3) gives 0.75. The result stays double, so 5.0 gives 0.0.
            Expr.Result = val - Math.Floor(val);
          }
          else
          {
            // Ints and decimals give a decimal fraction, not an int. For example, int 5 gives 0m,
            // and 1.75m gives 0.75m.
            decimal mval = Convert.ToDecimal(value);
            Expr.Result = mval - Math.Floor(mval);
          }
        }
        else
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
      }

      /// <summary>
      /// Builtin Expr.Words[IfThen]
      /// </summary>
      public static void _IfThen(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          // The condition must be a boxed bool. Only the selected branch value is read here. With
          // no else-branch a false condition gives null.
          if ((bool)Expr.GetValues(0))
            Expr.Result = Expr.GetValues(1);
          else if (Expr.Count == 3)
            Expr.Result = Expr.GetValues(2);
          else
            Expr.Result = null;
        }
        else
        {
          // IfThen takes a condition and a then-value, with an optional else-value. Any other
          // count throws EExpressionParser.
          if ((Expr.Count != 3) && (Expr.Count != 2))
            throw new EExpressionParser(string.Format(ParseConstants.SInvalidArgumentCount,
              Expr.ExprWord.Name));

          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtBoolean, Expr.GetExprValueTypes(0));
          // The branch types are compared only when an else-value exists. An integer then-value
          // accepts any else-value compatible with evtExtended, so IfThen(c, 1, 2.5) passes the
          // check.
          if (Expr.Count == 3)
          {
            if (Expr.GetExprValueTypes(1) == TExprValueType.evtInteger)
              CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(2));
            else
              CommonProcs.CompatibileTypes(Expr.ExprWord, Expr.GetExprValueTypes(1), Expr.GetExprValueTypes(2));
          }
        }
      }

      /// <summary>
      /// Builtin Expr.Words[InRange]
      /// </summary>
      public static void _InRange(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object Arg0 = Expr.GetValues(0);
          object Arg1 = Expr.GetValues(1);
          object Arg2 = Expr.GetValues(2);

          // A double or float in any of the three positions makes all three compare as doubles.
          if (Arg0 is double || Arg0 is float ||
            Arg1 is double || Arg1 is float || Arg2 is double || Arg2 is float)
          {
            double argA = Convert.ToDouble(Arg0);
            double argB = Convert.ToDouble(Arg1);
            double argC = Convert.ToDouble(Arg2);
            // Both bounds are inclusive, with Arg1 as the low bound and Arg2 as the high bound.
            // For example, InRange(5, 1, 5) is true, and a low bound above the high bound makes
            // the result false for every value.
            Expr.Result = argA.CompareTo(argB) >= 0 && (argA.CompareTo(argC) <= 0);
          }
          else
          {
            // In the decimal branch a null converts to 0. For example, InRange(null, 0, 10) is
            // true.
            decimal argA = Convert.ToDecimal(Arg0);
            decimal argB = Convert.ToDecimal(Arg1);
            decimal argC = Convert.ToDecimal(Arg2);
            Expr.Result = argA.CompareTo(argB) >= 0 && (argA.CompareTo(argC) <= 0);
          }
        }
        else
        {
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(1));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(2));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Int]
      /// </summary>
      public static void _Int(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object value = Expr.GetValues(0);
          if (value is double || value is float)
          {
            double dres = Convert.ToDouble(value);
            // Truncation goes toward zero: -2.7 gives int -2. A whole value beyond int range, such
            // as 3e10, stays a double.
            Expr.Result = TryDoubleToInt32(Math.Truncate(dres));
          }
          else
            if (value is decimal)
            {
              decimal dres = Convert.ToDecimal(value);
              Expr.Result = TryDecimalToInt32(Math.Truncate(dres));
            }
            else
            {
              // Other values use Convert.ToInt32, so a null gives 0, numeric text is parsed, and a
              // long outside int range throws OverflowException.
              Expr.Result = Convert.ToInt32(value);
            }
        }
        else
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
      }

      /// <summary>
      /// Builtin Expr.Words[Max]
      /// </summary>
      public static void _Max(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          if (Expr.Count > 0)
          {
            // Every argument is converted to double, so the result is a double even for int
            // arguments: Max(1, 2) gives 2.0. A null argument counts as 0.0.
            double result = Convert.ToDouble(Expr.GetValues(0));
            for (int i = 1; i < Expr.Count; ++i)
            {
              double val = Convert.ToDouble(Expr.GetValues(i));
              if (val > result)
                result = val;
            }
            Expr.Result = result;
          }
          else
            Expr.Result = 0;
        }
        else
          for (int i = 0; i < Expr.Count; ++i)
            CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(i));
      }

      /// <summary>
      /// Builtin Expr.Words[Mean]
      /// </summary>
      public static void _Mean(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          if (Expr.Count > 0)
          {
            double result = 0;
            for (int i = 0; i < Expr.Count; ++i)
              result += Convert.ToDouble(Expr.GetValues(i));

            // The sum is divided by the argument count, so Mean(1, 2) gives 1.5. The Count > 0
            // guard avoids a 0/0 NaN, and no arguments gives int 0 instead.
            Expr.Result = result / Expr.Count;
          }
          else
            Expr.Result = 0;
        }
        else
          for (int i = 0; i < Expr.Count; ++i)
            CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(i));
      }

      /// <summary>
      /// Builtin Expr.Words[Min]
      /// </summary>
      public static void _Min(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          if (Expr.Count > 0)
          {
            // Works like _Max with the comparison reversed. For example, Min(3, 1.5, 2) gives 1.5,
            // and a null argument counts as 0.0.
            double result = Convert.ToDouble(Expr.GetValues(0));
            for (int i = 1; i < Expr.Count; ++i)
            {
              double val = Convert.ToDouble(Expr.GetValues(i));
              if (val < result)
                result = val;
            }
            Expr.Result = result;
          }
          else
            Expr.Result = 0;
        }
        else
          for (int i = 0; i < Expr.Count; ++i)
            CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(i));
      }

      /// <summary>
      /// Builtin Expr.Words[Power]
      /// </summary>
      public static void _Power(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          double mantis = Convert.ToDouble(Expr.GetValues(0));
          double exponent = Convert.ToDouble(Expr.GetValues(1));
          // The result is always a double, with no int narrowing: Power(2, 3) gives 8.0. A
          // negative base with a fractional exponent gives NaN.
          Expr.Result = Math.Pow(mantis, exponent);
        }
        else
        {
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Round]
      /// </summary>
      public static void _Round(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          object value = Expr.GetValues(0);
          if (value is double || value is float)
          {
            double dres = Convert.ToDouble(value);
            // AwayFromZero rounds halves outward: 2.5 gives 3 and -2.5 gives -3, where the default
            // rounding would give 2 and -2. Whole results come back as int.
            Expr.Result = TryDoubleToInt32(Math.Round(dres, MidpointRounding.AwayFromZero));
          }
          else
          {
            decimal dres = Convert.ToDecimal(value);
            // The decimal branch rounds halves outward too: 2.5m gives int 3. Ints pass through as
            // the same int.
            Expr.Result =
              TryDecimalToInt32(Math.Round(dres, MidpointRounding.AwayFromZero));
          }
        }
        else
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
      }

      /// <summary>
      /// Builtin Expr.Words[Copy]
      /// </summary>
      public static void _Copy(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          // The casts require a boxed string and two boxed ints.
          string str = (string)Expr.GetValues(0);
          int index = (int)Expr.GetValues(1);
          int size = (int)Expr.GetValues(2);
          // The index is 1-based, hence the -1. For example, Copy("abcdef", 2, 3) becomes
          // Substring(1, 3), which is "bcd". An index of 0, or a size past the end, throws
          // ArgumentOutOfRangeException.
          Expr.Result = str.Substring(index - 1, size);
        }
        else
        {
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtString, Expr.GetExprValueTypes(0));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtInteger, Expr.GetExprValueTypes(1));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtInteger, Expr.GetExprValueTypes(2));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[Length]
      /// </summary>
      public static void _Length(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          string str = (string)Expr.GetValues(0);
          // The value must be a string. A null throws NullReferenceException when Length is read.
          Expr.Result = str.Length;
        }
        else
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtString, Expr.GetExprValueTypes(0));
      }

      /// <summary>
      /// Builtin Expr.Words[DaysBetween]
      /// </summary>
      public static void _DaysBetween(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          // Both arguments must be strings, which DateTime.Parse reads using the current culture.
          // Text it cannot read throws FormatException.
          DateTime dA = DateTime.Parse((string)Expr.GetValues(0));
          DateTime dB = DateTime.Parse((string)Expr.GetValues(1));
          TimeSpan t = dB.Subtract(dA);
          // The count is the second date minus the first in whole days, truncated toward zero. A
          // gap of 36 hours gives 1, and the same gap in reverse gives -1.
          Expr.Result = t.Days;
        }
        else
        {
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtString, Expr.GetExprValueTypes(0));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtString, Expr.GetExprValueTypes(1));
        }
      }

      /// <summary>
      /// Builtin Expr.Words[SameValue]
      /// </summary>
      public static void _SameValue(TExpression Expr, TParserState AParserState)
      {
        if (AParserState == TParserState.psCalculate)
        {
          // The argument count is checked in the calculate state here, not in the check state, so
          // a wrong count only fails at evaluation time.
          if ((Expr.Count != 2) && (Expr.Count != 3))
            throw new EExpressionParser(string.Format(ParseConstants.SInvalidArgumentCount, Expr.ExprWord.Name));

          double a = Convert.ToDouble(Expr.GetValues(0));
          double b = Convert.ToDouble(Expr.GetValues(1));
          // With two arguments the comparison is exact double equality, so 0.1 + 0.2 and 0.3 are
          // not the same.
          if (Expr.Count == 2)
            Expr.Result = a.Equals(b);
          else
          {
            double epsilon = Convert.ToDouble(Expr.GetValues(2));
            // With a tolerance the bound is inclusive. For example, a = 1.0, b = 1.05 and epsilon
            // = 0.1 give 0.05 <= 0.1, which is true.
            double ab = Math.Abs(a - b);
            Expr.Result = ab <= epsilon;
          }
        }
        else
        {
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(0));
          CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(1));
          // The third argument is type-checked only when it is present.
          if (Expr.Count == 3)
            CommonProcs.CompatibileTypes(Expr.ExprWord, TExprValueType.evtExtended, Expr.GetExprValueTypes(2));
        }
      }

      /// <summary>
      /// Builtin function and And short circuit
      /// </summary>
      public static bool _ParamAnd(TExpression Expr, int ArgNumber)
      {
        // Returns false only for argument 0, and only when its Result is boolean false or integer
        // 0. Every other argument number returns true. The method reads argument 0's Result, so
        // that value must be set before the call.
        if (
          (ArgNumber == 0) &&
          (
            ((Expr.GetExprValueTypes(0) == TExprValueType.evtBoolean) && (!(bool)(Expr.GetArguments(0).Result))) ||
            ((Expr.GetExprValueTypes(0) == TExprValueType.evtInteger) && (((int)(Expr.GetArguments(0).Result)) == 0))
          )
         )
          return false;
        else
          return true;
      }

      /// <summary>
      /// Builtin function Or short circuit
      /// </summary>
      public static bool _ParamOr(TExpression Expr, int ArgNumber)
      {
        // Returns false only for argument 0 when it is boolean true. An integer argument 0 always
        // gives true here, unlike in _ParamAnd.
        if ((ArgNumber == 0) && (Expr.GetExprValueTypes(0) == TExprValueType.evtBoolean) && ((bool)(Expr.GetArguments(0).Result)))
          return false;
        else
          return true;
      }

      /// <summary>
      /// Builtin function IfThen short circuit
      /// </summary>
      public static bool _ParamIfThen(TExpression Expr, int ArgNumber)
      {
        // Both branches unbox argument 0's Result, so it must already hold a bool. A true
        // condition gives true for 0 and false for 1, and a false condition gives the reverse.
        switch (ArgNumber)
        {
          case 0:
            return (bool)Expr.GetArguments(0).Result;
          case 1:
            return !((bool)Expr.GetArguments(0).Result);
          default:
            // Argument numbers from 2 upward always return true.
            return true;
        }
      }
    }
}
