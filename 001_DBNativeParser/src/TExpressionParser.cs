/*
 * Turns the expression text into an evaluated tree in four stages. ReadWord and its constant
 * readers split the text into words, and ParseExpression looks each one up in FExprWords or
 * auto-declares it. CheckExpression folds sign and "not" runs and rejects bad neighbours and
 * unbalanced brackets. MakeExpressionTree splits the list at a top-level operator found by
 * NextOperator and IsRootOper and recurses into operands and function arguments. CheckArguments
 * then walks the tree depth first and sets FState around each evaluation, while CheckNameGroups
 * validates the group list stored in FGroups.
 */
namespace DBNativeParser
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>Parser for expression</summary>
  public partial class TExpressionParser
  {
    /// <summary>
    /// CheckExpression treats a "+" or "-" as unary at the start of the list or after a word of one
    /// of these types.
    /// </summary>
    private static readonly TExprType[] Comma_LeftRBr_LeftSqBr_Oper_Array =
      new TExprType[] { TExprType.etComma, TExprType.etLeftRoundBracket, TExprType.etLeftSquareBracket,
        TExprType.etOperator };

    private bool FAutoDeclare;
    private string FExpression;
    private Dictionary<string, TExprWord> FExprWords;
    /// <summary>
    /// Set after a completed ParseProcess; while it is set, CheckArguments skips the argument
    /// counts and the check-state evaluation.
    /// </summary>
    private bool FChecked;
    private char FGroupSeparator;
    private string FGroups;
    /// <summary>
    /// Holds psCheck or psCalculate only around a node's EvaluateExpression and the callback, and
    /// psNone otherwise.
    /// </summary>
    private TParserState FState;
    private TExpression FRootExpr;
    private TAutoDeclareEvent FOnAutoDeclare;

    private string CheckNameGroups(string value)
    {
      int i;
      char[] sList;
      bool found;
      char ch;
      char[] delimiters;

      // An empty or blank string means no group restriction and skips validation. Only the trimmed
      // text is stored.
      if (value.Trim() == String.Empty)
        return String.Empty;

      found = false;
      sList = value.Trim().ToCharArray();
      i = 0;

      delimiters = new char[] { this.FGroupSeparator, ' ', '\r', '\n' };

      // Each pass reads one name, and found says a name has been read since the last separator.
      // "A;B" and "A; B" pass; ";A" and "A;;B" fail because a group is expected before the
      // separator, "A;" fails because a separator ends the text, and "A B" fails because one name
      // follows another with no separator.
      do
      {
        ch = sList[i];

        if (found && !CommonProcs.IsElementInAMultitude<char>(ch, delimiters))
          throw new EExpressionParser(String.Format(ParseConstants.SExpectedError,
            ("'" + this.FGroupSeparator + "'"),
            ("'" + ch + "'")));


        // Stops at a delimiter or at the last char, which keeps i in range for the separator
        // checks below.
        while (i < sList.Length - 1 && !CommonProcs.IsElementInAMultitude<char>(ch, delimiters))
        {
          i++;
          ch = sList[i];
          found = true;
        }

        if (ch == this.FGroupSeparator)
        {
          if (!found)
            throw new EExpressionParser(String.Format(ParseConstants.SExpectedError,
              ParseConstants.SGroup,
              ("'" + this.FGroupSeparator + "'")));

          if (i == sList.Length - 1)
            throw new EExpressionParser(String.Format(ParseConstants.SExpectedError,
              ParseConstants.SGroup,
              "'#0'"));

          found = false;
        }

        i++;

      } while (i < sList.Length);

      return value.Trim();
    }

    /// <summary>
    /// J enters at the first digit (for hex, just past the prefix) and leaves just past the number,
    /// so "12" read from J=0 ends with J=2. Hex takes only digits and the AF_Array letters. A
    /// decimal number may add a fraction after the GetDecimalChar char and an exponent with an
    /// optional sign, each only if its leading char is present. IsConstant is set even if nothing
    /// is read.
    /// </summary>
    private void ReadConstant(bool IsHex, String Expr, ref bool IsConstant, ref int J, int Len)
    {
      IsConstant = true;

      while (J < Len && (char.IsDigit(Expr[J]) || IsHex && CommonProcs.IsElementInAMultitude<char>(Expr[J],
        ParseConstants.AF_Array)))
      {
        J = J + 1;
      }

      if (!IsHex && J < Len)
      {

        // ReadWord also calls this when the text starts with the decimal char; the digit loop then
        // reads nothing and only the fraction is taken.
        if (Expr[J] == CommonProcs.GetDecimalChar())
        {
          J = J + 1;

          while (J < Len && char.IsDigit(Expr[J]))
            J = J + 1;
        }

        if (J < Len && CommonProcs.IsElementInAMultitude<char>(Expr[J], ParseConstants.Exponent_Array))
        {
          J = J + 1;

          if (J < Len && CommonProcs.IsElementInAMultitude<char>(Expr[J], ParseConstants.PlusMinusSigns_Array))
            J = J + 1;

          while (J < Len && char.IsDigit(Expr[J]))
            J = J + 1;
        }
      }
    }

    /// <summary>
    /// J enters just past the opening quote. A doubled quote is an escaped quote and is stepped
    /// over as a pair; a quote followed by anything else closes the string, and J stops just past
    /// it. For 'ab'+1 the scan ends at J=4, so the word is 'ab'. A quote that is the last char of
    /// the text is not tested as a closer, and an unclosed string takes the rest of the text;
    /// either way J ends at Len.
    /// </summary>
    private void ReadStrConstant(String Expr, ref bool IsConstant, ref int J, int Len)
    {
      bool found = false;

      IsConstant = true;

      while (J < Len && !found)
      {
        if (Expr[J] == ParseConstants.StrChar && J + 1 < Len)
        {
          found = Expr[J + 1] != ParseConstants.StrChar;

          if (!found)
            J = J + 1;
        }

        J = J + 1;
      }
    }

    private String ReadWord(String Expr, ref bool IsConstant, ref int J, ref int I, int Len)
    {
      IsConstant = false;
      J = I;

      while (J < Len && Expr[J] == ' ')
        J = J + 1;

      I = J;

      if (J < Len)
      {
        if (Expr[J] == ParseConstants.HexChar)
        {
          J = J + 1;
          ReadConstant(true, Expr, ref IsConstant, ref J, Len);
        }
        else if (Expr[J] == CommonProcs.GetDecimalChar())
        {
          ReadConstant(false, Expr, ref IsConstant, ref J, Len);
        }
        else if (Expr[J] == ParseConstants.StrChar)
        {
          J = J + 1;
          ReadStrConstant(Expr, ref IsConstant, ref J, Len);
        }
        else if (char.IsLetter(Expr[J]) || Expr[J] == '_')
        {
          while (J < Len && (char.IsLetterOrDigit(Expr[J]) || Expr[J] == '_'))
            J = J + 1;
        }
        else if (char.IsDigit(Expr[J]))
        {
          ReadConstant(false, Expr, ref IsConstant, ref J, Len);
        }
        else if (Expr[J] == ParseConstants.LessChar || Expr[J] == ParseConstants.GreaterChar)
        {
          if (J < Len)
            J = J + 1;

          // "<=", ">=" and "<>" come out as one word, and so do pairs such as ">>", which
          // ParseExpression rejects unless that name is registered.
          if (J < Len &&
              (Expr[J] == ParseConstants.LessChar ||
              Expr[J] == ParseConstants.GreaterChar ||
              Expr[J] == ParseConstants.EqualChar))
          {
            J = J + 1;
          }
        }
        else
        {
          J = J + 1;
        }
      }

      String S = Expr.Substring(I, J - I).Trim();

      I = J;
      return S;
    }

    /// <summary>
    /// Works post-order: each node's arguments are checked and evaluated before the node itself, so
    /// a node can use its arguments' results.
    /// </summary>
    private void CheckArguments(TExpression Expr, TParseProc ProcessFunc, bool IsCalculate)
    {
      bool calculate;
      bool terminate;

      if (Expr != null)
      {
        // Counts are checked only on an unchecked pass, and ArgumentCount -1 accepts any number of
        // arguments.
        if (!FChecked)
        {
          // проверка количества аргументов
          if (Expr.ExprWord.ArgumentCount != -1 && Expr.ExprWord.ArgumentCount != Expr.Count)
            throw new EExpressionParser(String.Format(ParseConstants.SInvalidArgumentCount, Expr.ExprWord.Name));
        }

        calculate = IsCalculate;
        terminate = false;

        for (int I = 0; I < Expr.Count; I++)
        {
          CheckArguments(Expr.GetArguments(I), ProcessFunc, calculate);

          // After child I, the word's callback (IfThen has one) may turn calculation off for the
          // children that follow; the node itself still uses IsCalculate.
          if (IsCalculate && Expr.ExprWord.EvaluateArgumentFunc != null)
            calculate = Expr.ExprWord.EvaluateArgumentFunc(Expr, I);
        }

        if (!FChecked)
        {
          FState = TParserState.psCheck;

          // State reads FState, so the node sees psCheck here and psCalculate in the block below.
          Expr.EvaluateExpression(State);

          if (ProcessFunc != null)
            terminate = ProcessFunc(Expr, State);

          FState = TParserState.psNone;

          // When the callback returns true, EAbort is thrown and ParseProcess catches it to end
          // the walk.
          if (ProcessFunc != null && terminate)
            throw new EAbort(typeof(EAbort).Name);
        }

        if (IsCalculate)
        {
          FState = TParserState.psCalculate;

          Expr.EvaluateExpression(State);

          if (ProcessFunc != null)
            terminate = ProcessFunc(Expr, State);

          FState = TParserState.psNone;

          if (ProcessFunc != null && terminate)
            throw new EAbort(typeof(EAbort).Name);
        }
      }
    }

    private void CheckExpression(List<TExprWord> ExprList)
    {
      int I = 0;
      int Bracket = 0;
      int Square = 0;

      TExprWord Curr;
      TExprType ExprType;
      TExprType NextType;

      int Sign;
      int N;

      while (I < ExprList.Count)
      {
        Curr = ExprList[I];
        if (Curr.ExprType == TExprType.etLeftRoundBracket) // "("
          Bracket++;
        else if (Curr.ExprType == TExprType.etRightRoundBracket) // ")"
          Bracket--;
        else if (Curr.ExprType == TExprType.etLeftSquareBracket) // "["
          Square++;
        else if (Curr.ExprType == TExprType.etRightSquareBracket) // "]"
          Square--;

        // A run of signs becomes one sign: each "-" flips it, so "- - +" gives +1 with N=3, and
        // the two words after the first are removed.
        if (Curr.Name == "-" || Curr.Name == "+")
        {
          if (Curr.Name == "+")
            Sign = 1;
          else
            Sign = -1;

          N = 1;
          while ((I + N < ExprList.Count) &&
                 (ExprList[I + N].Name == "-" || ExprList[I + N].Name == "+"))
          {
            if (ExprList[I + N].Name == "-")
              Sign = -Sign;

            N++;
          }

          if (N > 1)
          {
            N--;
            while (N > 0)
            {
              ExprList.RemoveAt(I + 1);
              N--;
            }
          }

          // After folding, the sign is unary at the start of the list or after a comma, opening
          // bracket or operator, and binary otherwise: "a - -b" becomes "a + b", while "( -b"
          // becomes "( @- b".
          if (I == 0 || I > 0 && CommonProcs.IsElementInAMultitude<TExprType>(ExprList[I - 1].ExprType,
                Comma_LeftRBr_LeftSqBr_Oper_Array))
          {
            if (Sign == 1)
              ExprList[I] = FExprWords["@+"];
            else
              ExprList[I] = FExprWords["@-"];
          }
          else
          {
            if (Sign == 1)
              ExprList[I] = FExprWords["+"];
            else
              ExprList[I] = FExprWords["-"];
          }
        }

        // An odd run of "not" keeps one and an even run drops them all: with three, Sign ends at
        // -1 and two are removed; with two followed by an operand, both go.
        if (ExprList[I].Name == "not")
        {
          Sign = -1;

          N = 1;
          while (I + N < ExprList.Count && ExprList[I + N].Name == "not")
          {
            Sign = -Sign;
            N++;
          }

          if (Sign == 1)
          {
            // When an even run ends the list, two are kept instead, so ExprList[I] below stays in
            // range.
            if (!(I + N < ExprList.Count))
              N = N - 2;
          }
          else if (Sign == -1)
          {
            N = N - 1;
          }

          while (N > 0)
          {
            ExprList.RemoveAt(I);
            N--;
          }

          // A removed even run leaves the following word at I, which is checked in turn.
          if (ExprList[I].Name != "not")
            continue;
        }

        // процесс контроля выражения
        ExprType = ExprList[I].ExprType;

        if (I + 1 < ExprList.Count)
          NextType = ExprList[I + 1].ExprType;
        else
          NextType = TExprType.etUnknown;

        // The tests below reject bad neighbours: two operands in a row, "()" not after a function,
        // a closing bracket followed by an opening one or an operand, "[)", an operand then a
        // function, a function then an operand or another function, a comma with nothing before
        // it, and a comma just before a closing bracket.
        if ((ExprType == TExprType.etConstant || ExprType == TExprType.etVariable) && I + 1 < ExprList.Count &&
            (NextType == TExprType.etConstant || NextType == TExprType.etVariable))
        {
          throw new EExpressionParser(ParseConstants.SEmptyBracket);
        }

        // Empty round brackets are allowed only straight after a function word, as in a call with
        // no arguments.
        if (ExprType == TExprType.etLeftRoundBracket && I + 1 < ExprList.Count && NextType == TExprType.etRightRoundBracket && (I <= 0 || ExprList[I - 1].ExprType != TExprType.etFunction))
        {
          throw new EExpressionParser(String.Format(ParseConstants.SExpectedError, ParseConstants.SOperator,
            ExprList[I + 1].Name));
        }

        if (ExprType == TExprType.etRightRoundBracket && I + 1 < ExprList.Count &&
            (NextType == TExprType.etLeftRoundBracket || NextType == TExprType.etLeftSquareBracket))
        {
          throw new EExpressionParser(String.Format(ParseConstants.SExpectedError, ParseConstants.SOperator,
            ExprList[I + 1].Name));
        }

        if (ExprType == TExprType.etRightSquareBracket && I + 1 < ExprList.Count &&
            (NextType == TExprType.etLeftSquareBracket || NextType == TExprType.etLeftRoundBracket))
        {
          throw new EExpressionParser(String.Format(ParseConstants.SExpectedError, ParseConstants.SOperator,
            ExprList[I + 1].Name));
        }

        if (ExprType == TExprType.etLeftSquareBracket && I + 1 < ExprList.Count &&
            NextType == TExprType.etRightRoundBracket)
        {
          throw new EExpressionParser(String.Format(ParseConstants.SExpectedError, ParseConstants.SOperator,
            ExprList[I + 1].Name));
        }

        if (ExprType == TExprType.etRightRoundBracket && I + 1 < ExprList.Count &&
            (NextType == TExprType.etConstant ||
                NextType == TExprType.etVariable ||
                NextType == TExprType.etFunction))
        {
          throw new EExpressionParser(String.Format(ParseConstants.SExpectedError, ParseConstants.SOperator,
            ExprList[I + 1].Name));
        }

        if ((ExprType == TExprType.etConstant || ExprType == TExprType.etVariable) && I + 1 < ExprList.Count &&
            NextType == TExprType.etFunction)
        {
          throw new EExpressionParser(String.Format(ParseConstants.SExpectedError, ParseConstants.SOperator,
            ExprList[I + 1].Name));
        }

        if (ExprType == TExprType.etFunction && I + 1 < ExprList.Count && (NextType == TExprType.etConstant ||
            NextType == TExprType.etVariable))
        {
          throw new EExpressionParser(String.Format(ParseConstants.SExpectedError, ParseConstants.SOperator,
            ExprList[I].Name));
        }

        if (ExprType == TExprType.etFunction && I + 1 < ExprList.Count && NextType == TExprType.etFunction)
        {
          throw new EExpressionParser(String.Format(ParseConstants.SExpectedError, ParseConstants.SOperator,
            ExprList[I + 1].Name));
        }

        if ((ExprType == TExprType.etLeftRoundBracket || ExprType == TExprType.etLeftSquareBracket ||
            ExprType == TExprType.etComma) && I + 1 < ExprList.Count && NextType == TExprType.etComma)
        {
          throw new EExpressionParser(String.Format(ParseConstants.SExpectedError, ParseConstants.SExpression,
            ExprList[I + 1].Name));
        }

        if (ExprType == TExprType.etComma && I + 1 < ExprList.Count &&
            (NextType == TExprType.etRightRoundBracket ||
                NextType == TExprType.etRightSquareBracket))
        {
          throw new EExpressionParser(String.Format(ParseConstants.SExpectedError, ParseConstants.SExpression,
            ExprList[I + 1].Name));
        }

        I = I + 1;
      }

      // Only the totals are compared here, so each kind of bracket must open as often as it
      // closes.
      if (Bracket != 0)
        throw new EExpressionParser(ParseConstants.SLeftRightRoundBracket);

      if (Square != 0)
        throw new EExpressionParser(ParseConstants.SLeftRightSquareBracket);
    }

    /// <summary>
    /// Lexes Expr word by word. Constants go into both lists, registered words go only into
    /// ExprList once they pass the group test, and unknown names are auto-declared when
    /// FAutoDeclare is set and rejected otherwise.
    /// </summary>
    private void ParseExpression(List<TExprWord> ExprList, List<TExprWord> ConstList, String Expr)
    {
      String S;
      TExprWord ExprWord;
      bool IsConstant = false;

      int I = 0;
      int J = 0;
      int Len = Expr.Length;

      while (I < Len)
      {
        S = ReadWord(Expr, ref IsConstant, ref J, ref I, Len);

        if (IsConstant)
        {
          // A string token is normalized through StrConstantToValue and wrapped in quotes again
          // before its constant word is made.
          if (S[0] == ParseConstants.StrChar)
            S = ParseConstants.StrChar + CommonProcs.StrConstantToValue(S) + ParseConstants.StrChar;

          ExprWord = ExprWordConstant(S);
          ExprList.Add(ExprWord);
          ConstList.Add(ExprWord);
        }
        else if (S != String.Empty)
        {
          if (FExprWords.TryGetValue(S, out ExprWord))
          {
            // A registered word outside the active groups is reported as an invalid operator, just
            // like an unknown one.
            if (!IsExistGroup(ExprWord.Group))
              throw new EExpressionParser(String.Format(ParseConstants.SInvalidOperator, S));

            ExprList.Add(ExprWord);
          }
          else if (FAutoDeclare)
          {
            if (CommonProcs.IsValidIdent(S))
            {
              ExprWord = AddAutoDeclare(S);
              ExprList.Add(ExprWord);
              ConstList.Add(ExprWord);
            }
            else
              throw new EExpressionParser(String.Format(ParseConstants.SInvalidName, S, ParseConstants.SVariable));
          }
          else
            throw new EExpressionParser(String.Format(ParseConstants.SInvalidOperator, S));
        }
      }
    }

    /// <summary>
    /// Each loop pass makes a node for the next top-level operator from OldIndx, and the node built
    /// so far becomes its first argument, so operators chain from left to right. For "a * b + c",
    /// where "+" has the higher Priority number, the first pass builds "*" over a and b and stops
    /// its right side at "+"; the second pass builds "+" over that node and c.
    /// </summary>
    private TExpression MakeExpressionTree(ref List<TExprWord> ExprList)
    {
      int OldIndx = 0;
      int I = 0;
      TExpression Expr = null;
      TExprWord ExprWord = null;

      try
      {
        while (I < ExprList.Count)
        {
          TExpression Arg = CreateExpression();

          try
          {
            if (Expr != null)
              Arg.AddArgument(Expr);

            Expr = Arg;

            // Outer brackets and an empty argument list are removed before each search, so "(a)"
            // reduces to a leaf.
            EraseExtraBrackets(ExprList);
            EraseFunctionBrackets(ExprList);

            if (ExprList.Count == 1)
            {
              Expr.ExprWord = ExprList[0];
              return Expr;
            }

            I = NextOperator(OldIndx, ExprList);

            // Several words with no top-level operator between them cannot form a node.
            if (I == ExprList.Count)
              throw new EExpressionParser(ParseConstants.SSyntaxError);

            if (IsRootOper(I, ExprList))
            {
              ExprWord = ExprList[I];
              Expr.ExprWord = ExprWord;
            }
            else
            {
              throw new EExpressionParser(String.Format(ParseConstants.SInvalidOperator, ExprList[I].Name));
            }

            // A function's arguments are the bracketed list after it, split only at commas
            // directly inside its own round brackets (c1 1, c2 0); each part becomes a subtree.
            if (ExprWord.ExprType == TExprType.etFunction)
            {
              I = I + 1;
              OldIndx = I;

              int c1, c2;
              if (ExprList[I].ExprType == TExprType.etLeftRoundBracket)
                c1 = 1;
              else
                c1 = 0;

              c2 = 0;

              while (I < ExprList.Count - 1 && c1 != 0)
              {
                I = I + 1;

                if (ExprList[I].ExprType == TExprType.etLeftRoundBracket)
                  c1++;
                else if (ExprList[I].ExprType == TExprType.etLeftSquareBracket)
                  c2++;
                else if (ExprList[I].ExprType == TExprType.etComma)
                {
                  if (c1 == 1 && c2 == 0)
                  {
                    TExprWord Word;
                    List<TExprWord> ArgWords = new List<TExprWord>();

                    // An argument written as [..] is rebuilt as VarArrayOf(..), so it becomes a
                    // call that builds an array.
                    if ((ExprList[OldIndx + 1].ExprType == TExprType.etLeftSquareBracket) &&
                        (ExprList[I - 1].ExprType == TExprType.etRightSquareBracket))
                    {
                      if (FExprWords.TryGetValue("VarArrayOf", out Word))
                        ArgWords.Add(Word);

                      if (FExprWords.TryGetValue("(", out Word))
                        ArgWords.Add(Word);

                      for (int j = OldIndx + 2; j <= I - 2; j++)
                        ArgWords.Add(ExprList[j]);

                      if (FExprWords.TryGetValue(")", out Word))
                        ArgWords.Add(Word);
                    }
                    else
                    {
                      for (int j = OldIndx + 1; j <= I - 1; j++)
                        ArgWords.Add(ExprList[j]);
                    }

                    Expr.AddArgument(MakeExpressionTree(ref ArgWords));
                    OldIndx = I;
                  }
                }
                else if (ExprList[I].ExprType == TExprType.etRightRoundBracket)
                  c1--;
                else if (ExprList[I].ExprType == TExprType.etRightSquareBracket)
                  c2--;
              }

              if (OldIndx == I)
              {
                continue;
              }

              // The words after the last comma, up to the closing bracket, form the final
              // argument.
              TExprWord Word1;
              List<TExprWord> LastArgWords = new List<TExprWord>();

              if ((ExprList[OldIndx + 1].ExprType == TExprType.etLeftSquareBracket) &&
                  (ExprList[I - 1].ExprType == TExprType.etRightSquareBracket))
              {
                if (FExprWords.TryGetValue("VarArrayOf", out Word1))
                  LastArgWords.Add(Word1);

                if (FExprWords.TryGetValue("(", out Word1))
                  LastArgWords.Add(Word1);

                for (int j = OldIndx + 2; j <= I - 2; j++)
                  LastArgWords.Add(ExprList[j]);

                if (FExprWords.TryGetValue(")", out Word1))
                  LastArgWords.Add(Word1);
              }
              else
              {
                for (int j = OldIndx + 1; j <= I - 1; j++)
                  LastArgWords.Add(ExprList[j]);
              }

              Expr.AddArgument(MakeExpressionTree(ref LastArgWords));
            }
            else if ((I - OldIndx) > 0)
            {
              // The words before the operator, present only on the first pass, are its left
              // operand; a unary operator with words before it is an error.
              if (ExprWord.ArgumentCount == 1 && ExprWord.ExprType == TExprType.etOperator)
                throw new EExpressionParser(ParseConstants.SExpectedOperator);

              List<TExprWord> LeftWords = new List<TExprWord>();

              for (int j = 0; j <= I - 1; j++)
                LeftWords.Add(ExprList[j]);

              Expr.AddArgument(MakeExpressionTree(ref LeftWords));
            }

            OldIndx = I + 1;

            // The right operand runs over operators whose Priority is lower than the current
            // word's and stops at the first one with an equal or higher value, so operators of
            // equal priority group from the left.
            do
            {
              I = NextOperator(I + 1, ExprList);
            } while (!(I >= ExprList.Count || ExprList[I].Priority >= ExprWord.Priority));

            // An empty right side is an error only for a unary operator.
            if (I != OldIndx)
            {
              List<TExprWord> RightWords = new List<TExprWord>();

              for (int j = OldIndx; j <= I - 1; j++)
                RightWords.Add(ExprList[j]);

              Expr.AddArgument(MakeExpressionTree(ref RightWords));
            }
            else if (ExprWord.ExprType == TExprType.etOperator && ExprWord.ArgumentCount == 1)
              throw new EExpressionParser(ParseConstants.SExpectedOperator);

            OldIndx = I;
          }
          catch (Exception e)
          {
            Expr = null;
            throw e;
          }
        }
      }
      finally
      {
        // Clears the caller's list variable through the ref parameter, whether or not the build
        // succeeded.
        ExprList = null;
      }

      return Expr;
    }

    /// <summary>
    /// A word with a positive ArgumentCount can head a node. A word with -1 can do so only when "("
    /// follows and, after any further "(", the next word is not ")": "Max ( 1 )" qualifies, "Max (
    /// )" does not. Any other count gives false.
    /// </summary>
    private bool IsRootOper(int ACurrOper, List<TExprWord> ExprList)
    {
      bool Result = ExprList[ACurrOper].ArgumentCount > 0;

      if (!Result && ExprList[ACurrOper].ArgumentCount == -1)
      {
        ACurrOper++;

        if (ACurrOper >= ExprList.Count || ExprList[ACurrOper].ExprType != TExprType.etLeftRoundBracket)
          return Result;

        ACurrOper++;

        while (ACurrOper != ExprList.Count && ExprList[ACurrOper].ExprType == TExprType.etLeftRoundBracket)
          ACurrOper++;

        Result = ACurrOper < ExprList.Count && ExprList[ACurrOper].ExprType != TExprType.etRightRoundBracket;
      }

      return Result;
    }

    private void EraseExtraBrackets(List<TExprWord> ExprList)
    {
      if (ExprList.Count > 0 && ExprList[0].ExprType == TExprType.etLeftRoundBracket)
      {
        int Br = 1;
        int I = 1;

        for (; I < ExprList.Count && Br > 0; I++)
        {
          if (ExprList[I].ExprType == TExprType.etLeftRoundBracket)
            Br++;
          else if (ExprList[I].ExprType == TExprType.etRightRoundBracket)
            Br--;
        }

        if (Br == 0 && I == ExprList.Count && ExprList[I - 1].ExprType == TExprType.etRightRoundBracket)
        {
          ExprList.RemoveAt(0);
          ExprList.RemoveAt(ExprList.Count - 1);
          EraseExtraBrackets(ExprList);
        }
      }
    }

    /// <summary>
    /// Drops "( )" after a leading function that IsRootOper rejects, such as one with a -1 count
    /// and nothing between the brackets, so "F ( )" becomes the single word "F".
    /// </summary>
    private void EraseFunctionBrackets(List<TExprWord> ExprList)
    {
      if (ExprList[0].ExprType == TExprType.etFunction && !IsRootOper(0, ExprList) && 2 < ExprList.Count &&
          ExprList[1].ExprType == TExprType.etLeftRoundBracket && ExprList[2].ExprType == TExprType.etRightRoundBracket)
      {
        ExprList.RemoveAt(1);
        ExprList.RemoveAt(1);
      }
    }

    /// <summary>
    /// Returns the index of the first word from ACurrOper that IsRootOper accepts outside brackets,
    /// or ExprList.Count if there is none. Only the kind of bracket met first sets the depth V that
    /// hides operators; the other kind is just counted, and a syntax error is raised if it is
    /// unbalanced when the scan stops. For "(a+b)*c" from 0, "+" lies at depth 1 and is skipped,
    /// ")" brings V back to 0, and "*" at index 5 is returned.
    /// </summary>
    private int NextOperator(int ACurrOper, List<TExprWord> ExprList)
    {
      TBracketType LBrkType = TBracketType.btNone;
      int V = 0;
      int Br = 0;
      int Q = 0;
      int I = ACurrOper;

      while (I < ExprList.Count && (V > 0 || !IsRootOper(I, ExprList)))
      {
        if (ExprList[I].ExprType == TExprType.etLeftRoundBracket)
          Br++;
        else if (ExprList[I].ExprType == TExprType.etRightRoundBracket)
          Br--;
        else if (ExprList[I].ExprType == TExprType.etLeftSquareBracket)
          Q++;
        else if (ExprList[I].ExprType == TExprType.etRightSquareBracket)
          Q--;

        if (LBrkType == TBracketType.btNone)
        {
          if (Br != 0)
            LBrkType = TBracketType.btRound;
          else if (Q != 0)
            LBrkType = TBracketType.btSquare;
        }

        if (LBrkType == TBracketType.btRound)
          V = Br;
        else if (LBrkType == TBracketType.btSquare)
          V = Q;

        I = I + 1;
      }

      if (LBrkType == TBracketType.btRound)
      {
        if (Q != 0)
          throw new EExpressionParser(ParseConstants.SSyntaxError);
      }
      else if (LBrkType == TBracketType.btSquare && Br != 0)
        throw new EExpressionParser(ParseConstants.SSyntaxError);

      return I;
    }
  }
}
