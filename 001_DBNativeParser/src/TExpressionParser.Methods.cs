/*
 * Exposes an expression evaluator built around one case-insensitive dictionary of named words:
 * brackets, operators, functions, constants and variables. FillExprWords seeds the dictionary in
 * the constructor, and Add, AddConstant, AddVariable and the Remove methods change it later.
 * Reading Value or any As... property runs ParseProcess, which lexes Expression, validates and
 * rewrites the word list, builds a TExpression tree, walks it and returns the root's result.
 * FChecked records a finished pass, so later passes skip the argument-count check and the
 * check-state evaluation; changing Expression or removing a word clears it. Groups limits which
 * grouped words an expression may use.
 */
namespace DBNativeParser
{
  using System;
  using System.Collections.Generic;

  /// <summary>Parser for expression</summary>
  public partial class TExpressionParser
  {
    /// <summary>Общесистемная <c>функция</c> авто обявления.</summary>
    /// <param name="AName">Имя выражения.</param>
    /// <returns>Пустое выражение</returns>
    protected virtual TExprWord AddAutoDeclare(String AName)
    {
      // ParseExpression calls this for an unknown identifier when AutoDeclare is on. A handler, if
      // set, supplies the word; otherwise a variant variable holding null is made. Nothing here
      // adds the word to the dictionary, so a later parse meets the name as unknown again.
      if (FOnAutoDeclare != null)
        return FOnAutoDeclare(AName);
      else
        return new TVariantVariable(AName, null, null);
    }

    /// <summary>Создаёт выражение</summary>
    /// <returns>Новое выражение</returns>
    protected virtual TExpression CreateExpression()
    {
      // MakeExpressionTree calls this once for every node it builds; the node receives FRootExpr
      // and this parser.
      return new TExpression(this.FRootExpr, this);
    }

    /// <summary>Создаёт константу</summary>
    /// <param name="Value">Вычисляемое значение</param>
    /// <returns>Тип выражения TExprWord</returns>
    protected virtual TExprWord ExprWordConstant(String Value)
    {
      // Receives a lexed constant token (digits, hex-prefixed digits or a quoted string);
      // ParseExpression puts the resulting word in both its word list and its constant list.
      return CommonProcs.ExprWordBasicConstant(Value);
    }

    /// <summary>Регистрация определённых операторов</summary>
    protected virtual void FillExprWords()
    {
      // Names are unique regardless of case, so a later Add of any of these names, such as "DIV"
      // or "true", fails as a duplicate. VarArrayOf is also the word MakeExpressionTree inserts
      // for a square-bracketed argument.
      Add(new TVarArrayFunction("VarArrayOf", BasicExprWords._VarArrayOf, -1, null));
      Add(new TLeftRoundBracket("(", null));
      Add(new TRightRoundBracket(")", null));
      Add(new TLeftSquareBracket("[", null));
      Add(new TRightSquareBracket("]", null));
      Add(new TComma(ParseConstants.CommaChar.ToString(), null));

      // The hex prefix, the string quote and the space are reserved as names, so no constant,
      // variable or function can be added under them.
      Add(new TReserved(ParseConstants.HexChar.ToString(), null));
      Add(new TReserved(ParseConstants.StrChar.ToString(), null));
      Add(new TReserved(" ", null));

      // ReadWord cannot produce the names "@+" and "@-". They appear only when CheckExpression
      // puts them in place of a "+" or "-" that starts the list or follows a comma, an opening
      // bracket or an operator.
      Add(new TVariantFunction("@+", BasicExprWords._Positive, 1, 1, null));
      Add(new TVariantFunction("@-", BasicExprWords._Negative, 1, 1, null));

      // CheckExpression looks up "+" and "-" by name when it folds sign runs, so that indexer
      // lookup throws if either is removed.
      Add(new TVariantFunction("+", BasicExprWords._Addition, 2, 4, null));
      Add(new TVariantFunction("-", BasicExprWords._Subtraction, 2, 4, null));

      Add(new TExtendedFunction("*", BasicExprWords._Multiplication, 2, 3, null));
      Add(new TExtendedFunction("/", BasicExprWords._RealDivision, 2, 3, null));
      Add(new TIntegerFunction("div", BasicExprWords._IntegerDivision, 2, 3, null));
      Add(new TIntegerFunction("mod", BasicExprWords._Remainder, 2, 3, null));

      Add(new TVariantFunction("not", BasicExprWords._Not, 1, 2, null));
      Add(new TVariantFunction("and", BasicExprWords._And, 2, 3, null));
      Add(new TVariantFunction("or", BasicExprWords._Or, 2, 4, null));
      Add(new TVariantFunction("xor", BasicExprWords._Xor, 2, 4, null));

      Add(new TBooleanFunction("=", BasicExprWords._Equality, 2, 5, null));
      Add(new TBooleanFunction("<>", BasicExprWords._Inequality, 2, 5, null));
      Add(new TBooleanFunction("<", BasicExprWords._Less, 2, 5, null));
      Add(new TBooleanFunction(">", BasicExprWords._Greater, 2, 5, null));
      Add(new TBooleanFunction("<=", BasicExprWords._LessOrEqual, 2, 5, null));
      Add(new TBooleanFunction(">=", BasicExprWords._GreaterOrEqual, 2, 5, null));

      Add(new TBooleanConstant("False", false, null));
      Add(new TBooleanConstant("True", true, null));

      Add(new TExtendedFunction("Abs", BasicExprWords._Abs, 1, null));
      Add(new TIntegerFunction("Ceil", BasicExprWords._Ceil, 1, null));
      Add(new TIntegerFunction("Floor", BasicExprWords._Floor, 1, null));
      Add(new TExtendedFunction("Frac", BasicExprWords._Frac, 1, null));
      // IfThen carries an argument callback. CheckArguments calls it after each argument to decide
      // whether the next argument is calculated.
      Add(new TVariantFunction("IfThen", BasicExprWords._IfThen, -1, BasicExprWords._ParamIfThen));
      Add(new TBooleanFunction("InRange", BasicExprWords._InRange, 3, null));
      Add(new TIntegerFunction("Int", BasicExprWords._Int, 1, null));
      Add(new TExtendedFunction("Max", BasicExprWords._Max, -1, null));
      Add(new TExtendedFunction("Mean", BasicExprWords._Mean, -1, null));
      Add(new TExtendedFunction("Min", BasicExprWords._Min, -1, null));
      Add(new TExtendedFunction("Power", BasicExprWords._Power, 2, null));
      Add(new TIntegerFunction("Round", BasicExprWords._Round, 1, null));
    }

    /// <summary>Проверка контроля группы выражения</summary>
    /// <param name="Group">Имя</param>
    /// <returns>false - нет такого имени, true - имя существует</returns>
    protected bool IsExistGroup(String Group)
    {
      // The word is allowed when there is no group filter or the word has no group. Otherwise
      // FGroups is split on the separator, spaces and line breaks, and the word's group must equal
      // one part, ignoring case.
      bool Result = (FGroups == String.Empty) || (Group == String.Empty);

      if (Result)
        return Result;

      int I = 0;
      int L = FGroups.Length;
      int J;
      char ch;
      char[] delimiters;

      delimiters = new char[] { this.FGroupSeparator, ' ', '\r', '\n' };

      // Example with groups "Math;Logic" and group "logic": the first pass reads "Math" (J=0, I=4,
      // no match), the second sees ';' at once and only steps past it, and the third reads "Logic"
      // and matches.
      do
      {
        J = I;
        ch = FGroups[I];

        while (I < L && !CommonProcs.IsElementInAMultitude<char>(ch, delimiters))
        {
          I++;

          if (I < L)
            ch = FGroups[I];
        }

        if (I != J)
          Result = String.Compare(FGroups.Substring(J, I - J), Group, true) == 0;

        if (I < L && I == J)
          I++;
      } while (I < L && !Result);

      return Result;
    }

    /// <summary>Return the root expression</summary>
    protected TExpression RootExpr
    {
      get
      {
        return FRootExpr;
      }
    }

    /// <summary>Состояние процесса разбора</summary>
    public TParserState State
    {
      get
      {
        return FState;
      }
    }

    /// <summary>TExpressionParser constructor</summary>
    public TExpressionParser()
    {
      FGroupSeparator = ';';
      FAutoDeclare = false;

      // Keys compare case-insensitively under the current culture, so "AND" and "and" name the
      // same word.
      FExprWords = new Dictionary<String, TExprWord>(StringComparer.CurrentCultureIgnoreCase);
      FillExprWords();
    }

    /// <summary>Resupinate GetExprWordItems(...).</summary>
    /// <param name="AName">Word for search</param>
    /// <returns>Expr StringInstanceList</returns>
    public TExprWord GetExprWordItems(String AName)
    {
      TExprWord ExprWord;

      // The registered instance itself is returned, so changes made through it affect later
      // parses.
      if (FExprWords.TryGetValue(AName, out ExprWord))
        return ExprWord;
      else
        throw new EExpressionParser(String.Format(ParseConstants.SNonDefineVariable, AName));
    }

    /// <summary>Косвенный вызов SetExprWordItems(...).</summary>
    /// <param name="AName">Слово для поиска</param>
    /// <param name="AValue">Устанавливаемое выражение</param>
    public void SetExprWordItems(String AName, TExprWord AValue)
    {
      // Only an existing name can be replaced. A clone of AValue is stored under AName, whatever
      // the clone's own Name is.
      if (FExprWords.ContainsKey(AName))
        FExprWords[AName] = AValue.Clone();
      else
        throw new EExpressionParser(String.Format(ParseConstants.SNonDefineVariable, AName));
    }

    /// <summary>Resupinate GetValues(...).</summary>
    /// <param name="AName">Word for search</param>
    /// <returns>Variable value</returns>
    public Object GetExprWordValues(String AName)
    {
      // Reads the stored word's Value directly; the expression is not parsed.
      return GetExprWordItems(AName).Value;
    }

    /// <summary>Resupinate SetValues(...).</summary>
    /// <param name="AName">Word for search</param>
    /// <param name="AValue">Setting value</param>
    public void SetExprWordValues(String AName, Object AValue)
    {
      TExprWord exprWord;

      // Words whose CanModify is false fail with the same not-defined message as unknown names.
      if (FExprWords.TryGetValue(AName, out exprWord) && exprWord.CanModify)
        exprWord.Value = AValue;
      else
        throw new EExpressionParser(String.Format(ParseConstants.SNonDefineVariable, AName));
    }

    /// <summary>Add to registration ExprWord</summary>
    /// <param name="ExprWord">Registered descriptor</param>
    /// <returns>Returns the number of added description operation</returns>
    public int Add(TExprWord ExprWord)
    {
      try
      {
        // Dictionary.Add throws ArgumentException on a duplicate key (case ignored), and that is
        // rethrown as the parser's duplicate-name error. The returned number is the entry count
        // minus one.
        FExprWords.Add(ExprWord.Name, ExprWord);
        return FExprWords.Count - 1;
      }
      catch (ArgumentException)
      {
        throw new EExpressionParser(String.Format(ParseConstants.SDuplicateName, ExprWord.Name));
      }
    }

    /// <summary>Добавляет константу</summary>
    /// <param name="AName">Имя константы</param>
    /// <param name="AValue">Значение чем приндежит константа</param>
    public virtual void AddConstant(String AName, Object AValue)
    {
      TExprWord ExprWord;

      // The value is tested as boolean, then integer, then floating point; anything none of these
      // accept is cast to String.
      if (CommonProcs.IsBooleanValue(AValue))
        ExprWord = new TBooleanConstant(AName, (bool)AValue, null);
      else if (CommonProcs.IsIntegerValue(AValue))
        ExprWord = new TIntegerConstant(AName, (int)AValue, false, null);
      else if (CommonProcs.IsFloatValue(AValue))
        ExprWord = new TExtendedConstant(AName, (double)AValue, null);
      else
        ExprWord = new TStringConstant(AName, (String)AValue, null);

      // Add raises the duplicate-name error if the name is taken, including by built-in words such
      // as "True" or "Max".
      Add(ExprWord);
    }

    /// <summary>Добавляет переменную</summary>
    /// <param name="AName">Имя переменной</param>
    /// <param name="AValue">Значение чем приндежит переменная</param>
    public virtual void AddVariable(String AName, Object AValue)
    {
      TExprWord ExprWord;

      if (CommonProcs.IsBooleanValue(AValue))
        ExprWord = new TBooleanVariable(AName, (bool)AValue, null);
      else if (CommonProcs.IsIntegerValue(AValue))
        ExprWord = new TIntegerVariable(AName, (int)AValue, false, null);
      else if (CommonProcs.IsFloatValue(AValue))
        ExprWord = new TExtendedVariable(AName, (double)AValue, null);
      else
        ExprWord = new TStringVariable(AName, (String)AValue, null);

      Add(ExprWord);
    }

    /// <summary>Контроль выражения</summary>
    public void Check()
    {
      // After a successful pass, Check does nothing until Expression changes, a word is removed or
      // Checked is reset.
      if (FChecked)
        return;

      // Runs a check-only pass: lexing, validation, tree building and a walk with no calculation.
      ParseProcess(null, false);
    }

    /// <summary>Записывает в List выражение в инфиксной нотации</summary>
    /// <param name="List">Возвращаемый список</param>
    public void InfixExprWords(List<TExprWord> List)
    {
      List<TExprWord> ExprList;
      List<TExprWord> ConstList;

      ExprList = new List<TExprWord>();
      ConstList = new List<TExprWord>();
      // Check validates fully first, so an invalid expression throws before anything is added to
      // List.
      Check();

      // This list is only lexed and never goes through CheckExpression, so sign and "not" runs
      // keep their source form and "+"/"-" stay binary words. Clones are appended to the caller's
      // list, which is not cleared first.
      ParseExpression(ExprList, ConstList, FExpression);

      for (int I = 0; I < ExprList.Count; I++)
      {
        List.Add(ExprList[I].Clone());
      }
    }

    /// <summary>Главный процесс разбора выражений.</summary>
    /// <param name="ParseProc">Функция обратного вызова</param>
    /// <param name="Calculate">Вычислять - true, синтаксический разбор - false</param>
    /// <returns>Результат вычисления или nil</returns>
    public Object ParseProcess(TParseProc ParseProc, bool Calculate)
    {
      List<TExprWord> ExprList;
      List<TExprWord> ConstList;

      Object Result = null;

      ExprList = new List<TExprWord>();
      ConstList = new List<TExprWord>();

      // Lexing and validation run on every call, even when FChecked is set; only the per-node
      // checks in CheckArguments are skipped.
      ParseExpression(ExprList, ConstList, FExpression);
      CheckExpression(ExprList);

      FRootExpr = null;

      try
      {
        // An empty expression gives an empty list, so the tree is null and the result is null.
        FRootExpr = MakeExpressionTree(ref ExprList);

        if (FRootExpr != null)
        {
          // EAbort is thrown when the callback asks to stop. It ends the walk without an error
          // and, when calculating, the root's result is still read.
          try { CheckArguments(FRootExpr, ParseProc, Calculate); }
          catch (EAbort) { }

          if (Calculate)
            Result = FRootExpr.Result;
        }
      }
      finally
      {
        // The root is held only while the tree is built and walked.
        FRootExpr = null;
      }

      // Reached only when no exception escaped; a pass stopped by the callback still counts as
      // checked.
      FChecked = true;

      return Result;
    }

    /// <summary>Удаление описателя выражения</summary>
    /// <param name="AName">Имя выражения</param>
    public void RemoveExpr(String AName)
    {
      if (FExprWords.Remove(AName))
        FChecked = false;
      else
        throw new EExpressionParser(String.Format(ParseConstants.SNonDefineExprWord, AName));
    }

    /// <summary>Удаление описателя константы</summary>
    /// <param name="AName">Имя константы</param>
    public void RemoveConst(String AName)
    {
      TExprWord exprWord;

      if (FExprWords.TryGetValue(AName, out exprWord))
      {
        // A name that exists but is not a constant stays in place, yet FChecked is still cleared.
        if (exprWord.ExprType == TExprType.etConstant)
          FExprWords.Remove(AName);
      }
      else
        throw new EExpressionParser(String.Format(ParseConstants.SNonDefineVariable, AName));

      FChecked = false;
    }

    /// <summary>Удаление описателя</summary>
    /// <param name="AName">Имя выражения</param>
    public void Remove(String AName)
    {
      if (FExprWords.Remove(AName))
        FChecked = false;
      else
        throw new EExpressionParser(String.Format(ParseConstants.SNonDefineVariable, AName));
    }

    /// <summary>Value as Boolean</summary>
    public bool AsBoolean
    {
      get
      {
        // Each As... property parses and calculates the whole expression again. The cast unboxes,
        // so the result must already be of exactly that type.
        return (bool)Value;
      }
    }

    /// <summary>Value as Double</summary>
    public double AsDouble
    {
      get
      {
        return (double)Value;
      }
    }

    /// <summary>Value as Integer</summary>
    /// <value>new Integer value</value>
    public int GetAsInteger
    {
      get
      {
        return (int)Value;
      }
    }

    /// <summary>Value as String</summary>
    /// <value>new String value</value>
    public String GetAsString
    {
      get
      {
        Object Result = Value;

        if (Result == null)
          return null;
        else if (Result is Array)
          return CommonProcs.VarArrayToStr(Result);
        else if (Result is Double)
        {
          // Doubles print with up to nine decimals and no trailing zeros, using the current
          // culture: 2.5 gives "2.5", 1/3 gives "0.333333333" and 3.0 gives "3".
          return ((double)Result).ToString("0.#########");
        }
        else
          return Result.ToString();
      }
    }

    /// <summary>If the metod exist true will be AutoDeclare</summary>
    public bool AutoDeclare
    {
      get
      {
        return FAutoDeclare;
      }
      set
      {
        FAutoDeclare = value;
      }
    }

    /// <summary>Проверка выражения на контроль</summary>
    public bool Checked
    {
      get
      {
        return FChecked;
      }
      set
      {
        FChecked = value;
      }
    }

    /// <summary>Строка выражения для вычисления</summary>
    public string Expression
    {
      get
      {
        return FExpression;
      }
      set
      {
        // Only a real change clears FChecked; assigning the same text keeps the previous check.
        if (FExpression != value)
        {
          FExpression = value;
          FChecked = false;
        }
      }
    }

    /// <summary>Коэллекция операторов и функций</summary>
    public Dictionary<string, TExprWord> ExprWords
    {
      get
      {
        return FExprWords;
      }
      set
      {
        // A copy is taken with the parser's case-insensitive comparer, and null or the current
        // instance itself is ignored. The copy constructor throws if the source holds keys that
        // differ only in case.
        if (value != null && !FExprWords.Equals(value))
          this.FExprWords = new Dictionary<String, TExprWord>(value, StringComparer.CurrentCultureIgnoreCase);
      }
    }

    /// <summary>Группы выражений по которым будет выполнятся вычисление</summary>
    public string Groups
    {
      get
      {
        return FGroups;
      }
      set
      {
        // CheckNameGroups validates and trims the new text and throws on a malformed list before
        // FGroups is assigned.
        if (FGroups != value)
          FGroups = CheckNameGroups(value);
      }
    }

    /// <summary> Разделитель групп</summary>
    public char GroupSeparator
    {
      get
      {
        return FGroupSeparator;
      }
      set
      {
        // Changing the separator rewrites the stored list (for ',' "A;B" becomes "A,B") and
        // validates it again through Groups. If that fails, the old separator is restored and the
        // error is rethrown.
        char OldVal = FGroupSeparator;

        if (OldVal != value)
        {
          string S = FGroups;

          if (S != null)
            S = S.Replace(OldVal, value);

          try
          {
            FGroupSeparator = value;
            Groups = S;
          }
          catch (Exception e)
          {
            FGroupSeparator = OldVal;
            throw e;
          }
        }
      }
    }

    /// <summary>Результат вычисления выражения</summary>
    public Object Value
    {
      get
      {
        // Nothing is cached: every read runs the full parse and calculation.
        return ParseProcess(null, true);
      }
    }

    /// <summary>Связывает объекты с методом</summary>
    public TAutoDeclareEvent OnAutoDeclare
    {
      get
      {
        return this.FOnAutoDeclare;
      }
      set
      {
        this.FOnAutoDeclare = value;
      }
    }
  }
}
