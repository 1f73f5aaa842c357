/*
 * Static helpers for an expression parser. They sort boxed values into TExprValueType, decide
 * which value types a parameter accepts, raise EExpressionParser with formatted messages, name
 * enum values for those messages and scan text into words. The scanners share one convention: each
 * takes a start index by ref, reads from it and leaves it just past what it read. Constant arrays
 * are parsed in a fixed order: _TryStrToConstantArray splits the text with ReadWord and turns each
 * word into a TExprWord. It then validates the sequence with CheckConstantArray and only then
 * builds nested object arrays with MakeConstantArray, while VarArrayToStr formats such arrays back
 * to bracketed text. Number scanning and number parsing both follow the current culture's decimal
 * separator.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace DBNativeParser
{
    public class CommonProcs
    {
        /// <summary>
        /// Tests the runtime type in a fixed order and returns the first match: bool, the eight
        /// integral types, float/double/decimal, a one-character string, any other string, then
        /// null. So "a" gives evtChar while "ab" gives evtString. A boxed char is not a string, so
        /// it matches nothing and yields evtUnknown, as does any other object.
        /// </summary>
        public static TExprValueType ExprValueType(object Value)
        {
            if (Value is bool)
                return TExprValueType.evtBoolean;
            else if (Value is byte || Value is sbyte || Value is short || Value is ushort ||
                     Value is int || Value is uint || Value is long || Value is ulong)
                return TExprValueType.evtInteger;
            else if (Value is float || Value is double || Value is decimal)
                return TExprValueType.evtExtended;
            else if (IsCharValue(Value))
                return TExprValueType.evtChar;
            else if (Value is string)
                return TExprValueType.evtString;
            else if (Value == null)
                return TExprValueType.evtVariant;
            else
                return TExprValueType.evtUnknown;
        }

        /// <summary>
        /// Turns the text of one literal into a nameless constant word. Text starting with StrChar
        /// is taken as quote, content, quote: exactly three characters give a char constant, and
        /// anything longer gives a string constant of the characters between the first and last,
        /// taken as is, so doubled quotes must be resolved beforehand. Other text is tried as
        /// HexChar-prefixed hex, then as an int, then as a double, and otherwise raises
        /// EExpressionParser. The text must be non-empty, since its first character is read
        /// unconditionally.
        /// </summary>
        public static TExprWord ExprWordBasicConstant(string Value)
        {
            if (Value[0] == ParseConstants.StrChar)
            {
                if (Value.Length == 3)
                    return new TCharConstant(string.Empty, Value[1], null);
                else
                    return new TStringConstant(string.Empty, Value.Substring(1, Value.Length - 2), null);
            }
            else
            {
                int n;
                // Hex is tried first because only it accepts the HexChar prefix. int comes before
                // double, so "7" becomes integer 7 rather than 7.0, while "1.5" or "1e3" fail the
                // int parse and become doubles.
                if (TryStrToHex(Value, out n))
                    return new TIntegerConstant(string.Empty, n, true, null);
                else if (int.TryParse(Value, out n))
                    return new TIntegerConstant(string.Empty, n, false, null);
                else
                {
                    double f;
                    // double.TryParse follows the current culture, the same one ReadConstant uses
                    // to find the decimal separator.
                    if (double.TryParse(Value, out f))
                        return new TExtendedConstant(string.Empty, f, null);
                    else
                        throw new EExpressionParser(string.Format(ParseConstants.SUnknownDataType, Value));
                }
            }
        }

        public static bool IsBooleanValue(object Value)
        {
            return (Value is bool);
        }

        /// <summary>
        /// Only a string of length one counts; a boxed char does not.
        /// </summary>
        public static bool IsCharValue(object Value)
        {
            return IsStringValue(Value) && (((string)Value).Length == 1);
        }

        /// <summary>
        /// Integers count as floats too, in line with IsCompatibileTypes letting an evtExtended
        /// parameter take an evtInteger value.
        /// </summary>
        public static bool IsFloatValue(object Value)
        {
            return IsIntegerValue(Value) ||
                   (Value is float) ||
                   (Value is double) ||
                   (Value is decimal);
        }

        /// <summary>
        /// Covers the eight integral CLR types, signed and unsigned, the same set ExprValueType
        /// maps to evtInteger.
        /// </summary>
        public static bool IsIntegerValue(object Value)
        {
            return (Value is byte) || (Value is sbyte) || (Value is short) || (Value is ushort) ||
                   (Value is int) || (Value is uint) || (Value is long) || (Value is ulong);
        }

        public static bool IsStringValue(object Value)
        {
            return (Value is string);
        }

        /// <summary>
        /// Any Array qualifies, whatever its element type.
        /// </summary>
        public static bool IsVarArrayValue(object Value)
        {
            return (Value is Array);
        }

        /// <summary>
        /// null stands for a variant value here, matching ExprValueType.
        /// </summary>
        public static bool IsVariantValue(object Value)
        {
            return (Value == null);
        }

        /// <summary>
        /// The first character must be a letter or underscore and the rest letters, digits or
        /// underscores; char.IsLetter accepts any Unicode letter, not just ASCII. "_a1" passes,
        /// while "1a" and "a-b" fail. An empty name throws, because the first character is read
        /// before any length check.
        /// </summary>
        public static bool IsValidIdent(string AName)
        {
            char ch = AName[0];
            if (!char.IsLetter(ch) && (ch != '_'))
                return false;
            for (int i = 1; i < AName.Length; i++)
                if (!(char.IsLetterOrDigit(AName[i]) || (AName[i] == '_')))
                    return false;
            return true;
        }

        /// <summary>
        /// Raises EExpressionParser when IsCompatibileTypes rejects the pair and returns quietly
        /// otherwise. An operator word gets the shorter message naming only the operator; any other
        /// word gets a message with both type names, its kind name and its own name.
        /// </summary>
        public static void CompatibileTypes(TExprWord ExprWord, TExprValueType ParamType,
                                            TExprValueType ValueType)
        {
            if (!IsCompatibileTypes(ParamType, ValueType))
            {
                if (ExprWord.ExprType == TExprType.etOperator)
                    throw new EExpressionParser(string.Format(ParseConstants.SInCompatibileOperator,
                      ExprWord.Name));
                else
                    throw new EExpressionParser(string.Format(ParseConstants.SInCompatibile,
                      ExprValueTypeName(ParamType), ExprValueTypeName(ValueType),
                      ExprTypeName(ExprWord.GetExprType()), ExprWord.Name));
            }

        }

        /// <summary>
        /// Gives the zero value for a type, boxed as the CLR type the other helpers map it to: int
        /// 0, double 0.0, char 0 and an empty string. The value-less types give null, and so does
        /// evtNone through the default branch.
        /// </summary>
        public static object ExprInitialValue(TExprValueType ExprValueType)
        {
            switch (ExprValueType)
            {
                case TExprValueType.evtUnknown:
                case TExprValueType.evtVariant:
                case TExprValueType.evtVarArray:
                    return null;
                case TExprValueType.evtBoolean:
                    return false;
                case TExprValueType.evtInteger:
                    return 0;
                case TExprValueType.evtExtended:
                    return 0.0;
                case TExprValueType.evtChar:
                    return (char)0;
                case TExprValueType.evtString:
                    return string.Empty;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Display names for word kinds, used in error messages; kinds not listed give an empty
        /// string.
        /// </summary>
        public static string ExprTypeName(TExprType ExprType)
        {
            switch (ExprType)
            {
                case TExprType.etConstant:
                    return ParseConstants.SConstant;
                case TExprType.etVariable:
                    return ParseConstants.SVariable;
                case TExprType.etFunction:
                    return ParseConstants.SFunction;
                case TExprType.etOperator:
                    return ParseConstants.SOperator;
                case TExprType.etLeftRoundBracket:
                    return ParseConstants.SLeftRoundBracket;
                case TExprType.etRightRoundBracket:
                    return ParseConstants.SRightRoundBracket;
                case TExprType.etLeftSquareBracket:
                    return ParseConstants.SLeftSquareBracket;
                case TExprType.etRightSquareBracket:
                    return ParseConstants.SRightSquareBracket;
                case TExprType.etComma:
                    return ParseConstants.SComma;
                case TExprType.etReserved:
                    return ParseConstants.SReserved;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Display names for value types in error messages; anything not listed is named as
        /// unknown.
        /// </summary>
        public static string ExprValueTypeName(TExprValueType ExprValueType)
        {
            switch (ExprValueType)
            {
                case TExprValueType.evtUnknown:
                    return ParseConstants.SevtUnknown;
                case TExprValueType.evtBoolean:
                    return ParseConstants.SevtBoolean;
                case TExprValueType.evtChar:
                    return ParseConstants.SevtChar;
                case TExprValueType.evtExtended:
                    return ParseConstants.SevtExtended;
                case TExprValueType.evtInteger:
                    return ParseConstants.SevtInteger;
                case TExprValueType.evtNone:
                    return ParseConstants.SevtNone;
                case TExprValueType.evtString:
                    return ParseConstants.SevtString;
                case TExprValueType.evtVariant:
                    return ParseConstants.SevtVariant;
                case TExprValueType.evtVarArray:
                    return ParseConstants.SevtVarArray;
                default:
                    return ParseConstants.SevtUnknown;
            }
        }

        /// <summary>
        /// Decides whether a value of ValueType may be passed where ParamType is expected. An
        /// evtExtended parameter also takes integers and an evtString parameter also takes chars,
        /// but not the reverse: an integer parameter rejects an extended value and a char parameter
        /// rejects a string. evtNone matches only itself, evtUnknown matches nothing, and a variant
        /// parameter takes anything but unknown and none. The remaining types need an exact match
        /// or a variant value.
        /// </summary>
        public static bool IsCompatibileTypes(TExprValueType ParamType, TExprValueType ValueType)
        {
            switch (ParamType)
            {
                case TExprValueType.evtExtended:
                    return (new[] { TExprValueType.evtExtended, TExprValueType.evtInteger,
                                    TExprValueType.evtVariant })
                      .Contains(ValueType);
                case TExprValueType.evtNone:
                    return ValueType == TExprValueType.evtNone;
                case TExprValueType.evtString:
                    return (new[] { TExprValueType.evtChar, TExprValueType.evtString,
                                    TExprValueType.evtVariant })
                      .Contains(ValueType);
                case TExprValueType.evtUnknown:
                    return false;
                case TExprValueType.evtVariant:
                    return ValueType != TExprValueType.evtUnknown &&
                           ValueType != TExprValueType.evtNone;
                default:
                    return ValueType == ParamType || ValueType == TExprValueType.evtVariant;
            }
        }

        /// <summary>
        /// Reads the separator anew on each call, so the same text can scan differently under
        /// another culture; under a culture whose separator is a comma, "1,5" reads as one number.
        /// </summary>
        public static char GetDecimalChar()
        {
            return System.Globalization.CultureInfo.CurrentCulture.NumberFormat.
              NumberDecimalSeparator[0];
        }

        /// <summary>
        /// Reads a number starting at StartPos, returns its text and moves StartPos just past it.
        /// The digit test is char.IsNumber, which also accepts non-ASCII numeric characters; in hex
        /// mode the characters listed in ParseConstants.AF_Array count as digits too. Decimal mode
        /// also takes one decimal separator with the digits after it, then an exponent letter e or
        /// E with an optional sign and digits. With a period separator, "12.5e-3+" read from 0
        /// returns "12.5e-3" and leaves StartPos at 7. In hex mode, with no digit at StartPos the
        /// result is empty and StartPos is unchanged.
        /// </summary>
        public static string ReadConstant(string s, ref int StartPos, bool IsHex)
        {
            int i = StartPos;
            int l = s.Length;

            while ((i < l) && (char.IsNumber(s[i]) || (IsHex && IsElementInAMultitude<char>(s[i], ParseConstants.AF_Array))))
                i++;

            // The fraction and exponent parts apply only to decimal numbers; the nested if binds
            // the whole block to !IsHex.
            if (!IsHex)
                if (i < l)
                {
                    // Only the current culture's separator is taken, and at most once.
                    if (s[i] == GetDecimalChar())
                    {
                        i++;
                        while ((i < l) && char.IsNumber(s[i]))
                            i++;
                    }
                    // The exponent letter is consumed even when no digits follow, so "2e" is read
                    // as one word.
                    if ((i < l) && ((s[i] == 'e') || (s[i] == 'E')))
                    {
                        i++;
                        if ((i < l) && ((s[i] == '+') || (s[i] == '-')))
                            i++;
                        while ((i < l) && char.IsNumber(s[i]))
                            i++;
                    }
                }
            string s1 = s.Substring(StartPos, i - StartPos);
            StartPos = i;
            return s1;
        }

        /// <summary>
        /// Called with StartPos just after an opening StrChar. A StrChar followed by another
        /// StrChar is an escaped quote, and both are skipped; any other StrChar ends the literal
        /// and is included in the result. A StrChar that is the last character of s is included as
        /// well, and with no closing quote the scan runs to the end of s. With Q for StrChar,
        /// QabQQcQx read from index 1 returns abQQcQ and sets StartPos to 7.
        /// </summary>
        public static string ReadStrConstant(string s, ref int StartPos)
        {
            bool IsScanEnd = false;
            int i = StartPos;
            int l = s.Length;

            while ((i < l) && !IsScanEnd)
            {
                if ((s[i] == ParseConstants.StrChar) && ((i + 1) < l))
                {
                    IsScanEnd = !(s[i + 1] == ParseConstants.StrChar);
                    if (!IsScanEnd) i++;
                }
                i++;
            }
            string s1 = s.Substring(StartPos, i - StartPos);
            StartPos = i;
            return s1;
        }

        /// <summary>
        /// Reads the next word of s from StartPos. It skips spaces, moves StartPos to the word's
        /// first character, chooses the word's kind from that character, and returns the trimmed
        /// text with StartPos left just past it. IsConstant is cleared first and set only for hex,
        /// string and number literals. If only spaces remain, the result is empty and StartPos ends
        /// at the length of s, which lets callers loop until StartPos reaches the end.
        /// </summary>
        public static string ReadWord(string s, ref int StartPos, ref bool IsConstant)
        {
            IsConstant = false;
            int l = s.Length;

            int i = StartPos;
            while ((i < l) && (s[i] == ' '))
                i++;
            StartPos = i;

            if (i < l)
            {
                // HexChar starts a hex literal; the prefix is stepped over before the digits are
                // read but stays in the returned word.
                if (s[i] == ParseConstants.HexChar)
                {
                    i++;
                    ReadConstant(s, ref i, true);
                    IsConstant = true;
                }
                else if (s[i] == GetDecimalChar())
                    ReadConstant(s, ref i, false);
                else if (s[i] == ParseConstants.StrChar)
                {
                    // The opening quote is stepped over for ReadStrConstant but kept in the
                    // returned word, so the word runs from quote to closing quote.
                    i++;
                    ReadStrConstant(s, ref i);
                    IsConstant = true;
                }
                else if (char.IsLetter(s[i]) || (s[i] == '_'))
                {
                    // Identifiers and keywords such as the boolean and null words are read here as
                    // runs of letters, digits and underscores.
                    while ((i < l) && (char.IsLetterOrDigit(s[i]) || (s[i] == '_')))
                        i++;
                }
                else if (char.IsNumber(s[i]))
                {
                    ReadConstant(s, ref i, false);
                    IsConstant = true;
                }
                else if ((s[i] == ParseConstants.LessChar) || (s[i] == ParseConstants.GreaterChar))
                {
                    // LessChar or GreaterChar may take one more LessChar, GreaterChar or
                    // EqualChar, so two-character comparison operators come back as a single word;
                    // a third such character starts the next word.
                    if (i < l) i++;
                    if ((i < l) && ((s[i] == ParseConstants.LessChar) || (s[i] == ParseConstants.GreaterChar) ||
                        (s[i] == ParseConstants.EqualChar)))
                        i++;
                }
                else
                    i++;
            }
            // Any other character, such as a bracket or a comma, is a one-character word. Only
            // spaces are skipped above, so a tab comes back from that branch as a one-character
            // word that Trim turns into an empty string, while StartPos still advances past it.
            string s1 = s.Substring(StartPos, i - StartPos).Trim();
            StartPos = i;
            return s1;
        }

        #region "Internal work with constant array"

        /// <summary>
        /// Checks constant array
        /// </summary>
        private static bool CheckConstantArray(List<TExprWord> ExprList, bool IsTry)
        {
            // Checks a word list for the shape of a constant array and returns true if it fits;
            // with IsTry set, each failure returns false instead of raising EExpressionParser. The
            // list must open with a square bracket, every adjacent pair of words must be allowed,
            // and the brackets must balance at the end.
            bool Result = false;

            // Check [ in the first place
            if ((ExprList.Count == 0) || (ExprList[0].ExprType != TExprType.etLeftSquareBracket))
            {
                if (IsTry)
                    return Result;
                else
                    throw new EExpressionParser(ParseConstants.SInvalidVarArrayValue);
            }

            // Bracket depth, updated for the current word before its pair with the next word is
            // checked. Only the final depth is tested, so [1],[2] passes even though its first
            // bracket closes early.
            int lvl = 0;

            for (int i = 0; i < ExprList.Count; i++)
            {
                TExprType ExprType = ExprList[i].ExprType;
                switch (ExprType)
                {
                    case TExprType.etLeftSquareBracket:
                        lvl++;
                        break;
                    case TExprType.etRightSquareBracket:
                        lvl--;
                        break;
                }

                // Each word is paired with the next one; the last word has no pair and only counts
                // toward the depth.
                if (i + 1 < ExprList.Count)
                {
                    TExprType NextType = ExprList[i + 1].ExprType;
                    // Check constant1 constant2
                    if ((ExprType == TExprType.etConstant) && (NextType == TExprType.etConstant))
                    {
                        // Two constants in a row are reported as a missing comma before the
                        // second.
                        if (IsTry)
                            return Result;
                        else
                            throw new EExpressionParser(string.Format(
                              ParseConstants.SExpectedError, ParseConstants.SComma,
                              ExprList[i + 1].Name));
                    }

                    // Check constant operator
                    if (ExprType == TExprType.etConstant)
                    {
                        if (NextType == TExprType.etOperator)
                        {
                            if (IsTry)
                                return Result;
                            else
                                throw new EExpressionParser(string.Format(
                                  ParseConstants.SExpectedError, ParseConstants.SComma,
                                  ExprList[i + 1].Name));
                        }
                    }

                    // Check types: basic constant by unary operator
                    TExprValueType NextValueType = ExprList[i + 1].ExprValueType;
                    // An operator may prefix only a numeric constant. Followed by a boolean,
                    // string or variant constant it fails, and the message reports that constant's
                    // type as incompatible with evtExtended.
                    bool IsVal = !(
                      (ExprType == TExprType.etOperator) && (NextType == TExprType.etConstant) &&
                      (new[] { TExprValueType.evtBoolean, TExprValueType.evtString,
                         TExprValueType.evtVariant }).Contains(NextValueType));
                    if (!IsVal)
                    {
                        if (IsTry)
                            return Result;
                        else
                            throw new EExpressionParser(string.Format(ParseConstants.SInCompatibile,
                              ExprValueTypeName(TExprValueType.evtExtended),
                              ExprValueTypeName(NextValueType),
                              ExprTypeName(ExprList[i + 1].ExprType), ExprList[i + 1].Name));
                    }

                    // Check [ comma
                    bool Expected = (
                      // Check [,
                      ((ExprType != TExprType.etLeftSquareBracket) || (NextType != TExprType.etComma)) &&
                      // Check ,] or ,,
                      ((ExprType != TExprType.etComma) ||
                       ((NextType != TExprType.etRightSquareBracket) &&
                        (NextType != TExprType.etComma))) &&
                      // Check operator followed by , [ or ]
                      ((ExprType != TExprType.etOperator) ||
                       ((NextType != TExprType.etComma) &&
                        (NextType != TExprType.etLeftSquareBracket) &&
                        (NextType != TExprType.etRightSquareBracket))));
                    // This rejects [ followed by a comma, a comma followed by ] or another comma,
                    // and an operator followed by a comma or either bracket. So [,1], [1,] and
                    // [1,,2] all fail, while a comma may still be followed by an operator.
                    if (!Expected)
                    {
                        if (IsTry)
                            return Result;
                        else
                            throw new EExpressionParser(string.Format(ParseConstants.SExpectedError,
                              ParseConstants.SConstant, ExprList[i + 1].Name));
                    }

                    // check ] [
                    bool Valid = (
                      (ExprType != TExprType.etRightSquareBracket) ||
                      ((NextType != TExprType.etLeftSquareBracket) &&
                       (NextType != TExprType.etOperator) &&
                       (NextType != TExprType.etConstant))) &&

                               ((ExprType != TExprType.etConstant) ||
                                (NextType != TExprType.etLeftSquareBracket));
                    // A closing bracket may not be followed by an opening bracket, an operator or
                    // a constant, and a constant may not be followed by an opening bracket. Both
                    // are reported as a missing comma, so [1][2] and [1[2]] fail.
                    if (!Valid)
                    {
                        if (IsTry)
                            return Result;
                        else
                            throw new EExpressionParser(string.Format(ParseConstants.SExpectedError,
                              ParseConstants.SComma, ExprList[i + 1].Name));
                    }
                }
            }

            // check lvl
            if (lvl != 0)
            {
                // An unbalanced list such as [[1] fails here.
                if (IsTry)
                    return Result;
                else
                    throw new EExpressionParser(ParseConstants.SLeftRightSquareBracket);
            }

            return true;
        }

        /// <summary>
        /// Erases extra brackets
        /// </summary>
        private static void EraseExtraBrackets(List<TExprWord> ExprList)
        {
            // Removes one outer pair of square brackets, and only when the opening bracket at
            // index 0 is matched by the list's last word. [[1],[2]] loses one layer to become
            // [1],[2], but [1],[2] stays as it is because its first bracket closes at index 2.
            // Only one layer goes per call; MakeConstantArray strips deeper layers through its
            // recursion. An empty list is left alone.
            if (ExprList.Count > 0)
            {
                if (ExprList[0].ExprType == TExprType.etLeftSquareBracket)
                {
                    int lvl = 1;
                    int j = 1;
                    while ((j < ExprList.Count) && (lvl > 0))
                    {
                        switch (ExprList[j].ExprType)
                        {
                            case TExprType.etLeftSquareBracket:
                                lvl++;
                                break;
                            case TExprType.etRightSquareBracket:
                                lvl--;
                                break;
                        }
                        j++;
                    }

                    // The loop stops as soon as the depth returns to zero, so j equals Count only
                    // when the matching bracket is the last word.
                    if ((lvl == 0) && (j == ExprList.Count) &&
                        (ExprList[j - 1].ExprType == TExprType.etRightSquareBracket))
                    {
                        ExprList.RemoveAt(0);
                        ExprList.RemoveAt(ExprList.Count - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Makes constant array.
        /// </summary>
        private static object[] MakeConstantArray(List<TExprWord> ExprList, string NegativeStr)
        {

            // Max count of elements
            int i, lvl, count, mult, j, Start;
            // Builds the value of a checked word list. After outer brackets are removed, top-level
            // constants become elements in order, and each bracketed group becomes an element
            // holding the result of a recursive call. An empty list gives null, so [] yields null
            // and [[]] yields an array holding one null. [1,[2,3]] gives {1, {2, 3}}, and [1],[2]
            // gives {{1}, {2}}.
            List<TExprWord> NewList;
            TExprType ExprType;
            TExprValueType ValueType;

            EraseExtraBrackets(ExprList);
            if (ExprList.Count == 0)
                return null;

            // A single remaining word is returned as a one-element array of its value without
            // checking its kind, so [5] gives {5}.
            if (ExprList.Count == 1)
            {
                return new object[] { ExprList[0].Value };
            }

            i = 0;
            lvl = 0;
            count = 0;
            mult = 1;
            // Sized to the word count, which bounds the number of elements, and trimmed to the
            // filled elements at the end.
            object[] Arr = new object[ExprList.Count];
            while (i < ExprList.Count)
            {
                ExprType = ExprList[i].ExprType;
                switch (ExprType)
                {
                    case TExprType.etLeftSquareBracket:
                        lvl++;
                        break;
                    case TExprType.etRightSquareBracket:
                        lvl--;
                        break;
                }
                // make array of the basic constants
                if (lvl == 0)
                {
                    if (ExprType == TExprType.etConstant)
                    {
                        Arr[count] = ExprList[i].Value;
                        // A sign set by preceding operators named NegativeStr, matched ignoring
                        // case, is applied here. The multiplier is -1 after an odd number of them,
                        // so two in a row cancel. It scales only integer and extended values and
                        // is reset after any constant.
                        if (mult != 1)
                        {
                            ValueType = ExprList[i].ExprValueType;
                            if (ValueType == TExprValueType.evtInteger)
                                Arr[count] = (int)Arr[count] * mult;
                            else if (ValueType == TExprValueType.evtExtended)
                                Arr[count] = (double)Arr[count] * mult;
                            mult = 1;
                        }
                        count++;
                    }
                    else if ((ExprType == TExprType.etOperator) &&
                             (string.Compare(ExprList[i].Name, NegativeStr, true) == 0))
                        mult = -mult;
                    // Any word at depth zero that is neither a constant nor a NegativeStr
                    // operator, such as a comma, is passed over.
                    i++;
                }
                else if (ExprType == TExprType.etLeftSquareBracket)
                {
                    // if recursive constat array then make the new array
                    Start = i;
                    // A group runs from its opening bracket up to and including the word that
                    // brings the depth back to zero. The depth counter is shared with the outer
                    // loop and is zero again after the scan.
                    i++;
                    while ((i < ExprList.Count) && (lvl > 0))
                    {
                        switch (ExprList[i].ExprType)
                        {
                            case TExprType.etLeftSquareBracket:
                                lvl++;
                                break;
                            case TExprType.etRightSquareBracket:
                                lvl--;
                                break;
                        }
                        i++;
                    }

                    NewList = new List<TExprWord>();
                    for (j = Start; j <= i - 1; j++)
                        NewList.Add(ExprList[j]);

                    // The group still carries its brackets, which the recursive call strips with
                    // EraseExtraBrackets.
                    Arr[count] = MakeConstantArray(NewList, NegativeStr);
                    count++;
                }
            }

            Array.Resize(ref Arr, count);
            return Arr;
        }

        /// <summary>
        /// Work procedure for TryStrToConstantArray and StrToConstantArray.
        /// </summary>
        private static bool _TryStrToConstantArray(string s, out object[] Value, bool IsTry,
                                                   string PositiveStr, string NegativeStr)
        {
            // Shared body of the throwing and non-throwing conversions. With IsTry set, an
            // unrecognised word or a failed shape check returns false instead of raising
            // EExpressionParser. Value stays null unless the check passes, and stays null for [].
            bool Result = false;
            int StartPos = 0;
            int l = s.Length;
            bool IsConstant = false;
            List<TExprWord> ExprList = new List<TExprWord>();
            string SWord;

            Value = null;

            // Each word becomes one TExprWord. Literals go through ExprWordBasicConstant, and
            // square brackets and a word led by CommaChar become punctuation words. Words equal to
            // PositiveStr or NegativeStr, compared case-sensitively, become one-argument functions
            // with a no-op evaluator. NullStr and VEmptyStr, compared ignoring case, become null
            // variant constants, and text that bool.TryParse accepts becomes a boolean constant.
            while (StartPos < l)
            {
                // IsConstant doubles as the out variable of bool.TryParse further down; ReadWord
                // clears it again on each call.
                SWord = ReadWord(s, ref StartPos, ref IsConstant);
                // Trailing spaces give an empty word, which adds nothing.
                if (SWord == string.Empty)
                    continue;
                // Define TExprWord
                if (IsConstant)
                {
                    // A string literal is unescaped and rewrapped in single StrChar characters so
                    // that ExprWordBasicConstant, which only cuts off the first and last
                    // character, receives the final text; a one-character result becomes a char
                    // constant.
                    if (SWord[0] == ParseConstants.StrChar)
                        SWord = ParseConstants.StrChar + StrConstantToValue(SWord) +
                                ParseConstants.StrChar;
                    else if (SWord[0] == ParseConstants.HexChar)
                    {
                        // A hex literal is rewritten as decimal text so that it becomes an
                        // ordinary integer constant: HexChar followed by FF becomes "255", and a
                        // bare HexChar becomes "0". Parsing hex into int turns FFFFFFFF into -1.
                        SWord = SWord.Substring(1, SWord.Length - 1);
                        if (SWord.Length == 0)
                            SWord = "0";
                        else
                            SWord = int.Parse(SWord, System.Globalization.NumberStyles.HexNumber).ToString();
                    }
                    ExprList.Add(ExprWordBasicConstant(SWord));
                }
                else if (SWord == "[")
                    ExprList.Add(new TLeftSquareBracket("[", null));
                else if (SWord == "]")
                    ExprList.Add(new TRightSquareBracket("]", null));
                else if (SWord[0] == ParseConstants.CommaChar)
                    ExprList.Add(new TComma(ParseConstants.CommaChar.ToString(), null));
                else if (SWord == PositiveStr)
                    ExprList.Add(new TVariantFunction(PositiveStr, new TEvaluateProc(EmptyEvaluateProc),
                      1, 1, null, default(TExprAxsioms)));
                else if (SWord == NegativeStr)
                    ExprList.Add(new TVariantFunction(NegativeStr, new TEvaluateProc(EmptyEvaluateProc),
                      1, 1, null, default(TExprAxsioms)));
                else if (string.Compare(SWord, ParseConstants.NullStr, true) == 0)
                    ExprList.Add(new TVariantConstant(ParseConstants.NullStr, null, null));
                else if (string.Compare(SWord, ParseConstants.VEmptyStr, true) == 0)
                    ExprList.Add(new TVariantConstant(ParseConstants.VEmptyStr, null, null));
                else if (bool.TryParse(SWord, out IsConstant))
                    ExprList.Add(new TBooleanConstant(SWord, IsConstant, null));
                else
                {
                    // Any other word, such as an identifier or an operator symbol that is neither
                    // sign word, is rejected.
                    if (IsTry)
                        return Result;
                    else
                        throw new EExpressionParser(string.Format(ParseConstants.SNonDefineExprWord, SWord));
                }
            }

            // The word list is built completely before validation, so a word-level error is
            // reported before any shape error.
            Result = CheckConstantArray(ExprList, IsTry);
            if (Result)
                Value = MakeConstantArray(ExprList, NegativeStr);
            return Result;
        }
        #endregion

        /// <summary>
        /// Converts a string constant as a value to the value string.
        /// </summary>
        public static string StrConstantToValue(string s)
        {
            // The input must include both enclosing StrChar characters; the text between them is
            // returned with each doubled StrChar reduced to one. With Q for StrChar, QitQQsQ gives
            // itQs. A lone StrChar inside, input shorter than two characters, or input not
            // enclosed raises EExpressionParser.
            bool Good = true;
            int i = 1;
            int l = s.Length;
            StringBuilder Result = new StringBuilder(string.Empty);
            // The loop reads up to, but not including, the last character, which is the closing
            // quote.
            while (!(i + 1 >= l) && Good)
            {
                if (s[i] == ParseConstants.StrChar)
                {
                    // A lone quote inside the literal ends the scan and makes the string invalid.
                    // The i + 2 < l test keeps a doubled quote from using up the closing quote.
                    Good = (i + 2 < l) && (s[i + 1] == ParseConstants.StrChar);
                    if (Good)
                        i++;
                }
                Result.Append(s[i]);
                i++;
            }
            // The enclosing quotes are tested only after the scan; for QQ the loop does not run
            // and the result is empty.
            Good = Good && (l >= 2) && (s[0] == ParseConstants.StrChar) &&
                   (s[l - 1] == ParseConstants.StrChar);
            if (!Good)
                throw new EExpressionParser(ParseConstants.SInvalidString);
            return Result.ToString();
        }

        /// <summary>
        /// Converts a string s to the constat array.
        /// </summary>
        public static object[] StrToConstantArray(string s, string PositiveStr, string NegativeStr)
        {
            // Throwing form: malformed text raises EExpressionParser, and valid text gives the
            // nested array, or null for [].
            object[] Result;
            _TryStrToConstantArray(s, out Result, false, PositiveStr, NegativeStr);
            return Result;
        }

        /// <summary>
        /// Converts a string value to the constant.
        /// </summary>
        public static string StrValueToConstant(string s)
        {
            // Inverse of StrConstantToValue: doubles each StrChar and wraps the text in StrChar.
            // With Q for StrChar, itQs becomes QitQQsQ and converts back unchanged, and an empty
            // string gives QQ.
            StringBuilder Result = new StringBuilder(string.Empty);

            for (int i = 0; i < s.Length; i++)
            {
                Result.Append(s[i]);
                if (s[i] == ParseConstants.StrChar)
                    Result.Append(ParseConstants.StrChar);
            }
            Result.Insert(0, ParseConstants.StrChar);
            Result.Append(ParseConstants.StrChar);

            return Result.ToString();
        }

        /// <summary>
        /// Converts a string constant as a value to the value string.
        /// </summary>
        public static bool TryStrConstantToValue(string s, out string Value)
        {
            // Unescapes well-formed input like StrConstantToValue, but reports failure by
            // returning false with Value set to empty instead of by an exception.
            bool Result = true;
            StringBuilder Res = new StringBuilder(string.Empty);
            int i = 1;
            int l = s.Length;

            while (i < l - 1)
            {
                if (s[i] == ParseConstants.StrChar)
                {
                    Result = (i + 2 < l) && (s[i + 1] == ParseConstants.StrChar);
                    if (Result)
                        i++;
                }
                Res.Append(s[i]);
                i++;
            }
            Result = Result && (l >= 2) && (s[0] == ParseConstants.StrChar) && (s[l - 1] == ParseConstants.StrChar);
            if (Result)
                Value = Res.ToString();
            else
                Value = string.Empty;
            return Result;
        }

        /// <summary>
        /// Converts a string s to the constat array.
        /// </summary>
        public static bool TryStrToConstantArray(string s, out object[] Value, string PositiveStr, string NegativeStr)
        {
            // Non-throwing form: returns false, with Value null, when a word is not recognised or
            // the words do not form a valid constant array.
            return _TryStrToConstantArray(s, out Value, true, PositiveStr, NegativeStr);
        }

        /// <summary>
        /// Accepts only text starting with HexChar; the rest is parsed as hexadecimal into an int.
        /// A bare HexChar succeeds with 0, and empty or unprefixed text fails with 0. HexChar
        /// followed by 7FFFFFFF gives int.MaxValue, while FFFFFFFF gives -1 because the digits fill
        /// the 32-bit pattern. A null format provider means the current culture.
        /// </summary>
        public static bool TryStrToHex(string s, out int Value)
        {
            bool Result;
            Value = 0;
            int l = s.Length;

            if ((l == 0) || (s[0] != ParseConstants.HexChar))
                Result = false;
            else if (l == 1)
                Result = true;
            else
                Result = int.TryParse(s.Substring(1, l - 1), System.Globalization.NumberStyles.HexNumber,
                  null, out Value);
            return Result;
        }

        /// <summary>
        /// Formats a value as bracketed text. Each array element is prefixed with CommaChar and a
        /// space and nested arrays are formatted recursively. Strings are wrapped in StrChar as
        /// they are, null becomes NullStr, and anything else uses ToString. A non-array value is
        /// wrapped the same way, so 5 gives [5], and an empty array gives []. When CommaChar is a
        /// comma, {1, 2, {3}} gives [1, 2, [3]]. An Array value must be an object[], since it is
        /// cast to one.
        /// </summary>
        public static string VarArrayToStr(object Value)
        {
            StringBuilder Result = new StringBuilder(string.Empty);
            object[] Arr;

            if (Value is Array)
            {
                Arr = (object[])Value;
                for (int i = 0; i < Arr.GetLength(0); i++)
                {
                    Result.Append(ParseConstants.CommaChar + " ");
                    if (Arr[i] is Array)
                        Result.Append(VarArrayToStr(Arr[i]));
                    else if (Arr[i] is string)
                        Result.Append(ParseConstants.StrChar + (string)Arr[i] + ParseConstants.StrChar);
                    else if (Arr[i] == null)
                        Result.Append(ParseConstants.NullStr);
                    else
                        Result.Append(Arr[i].ToString());
                }
            }
            else if (Value is string)
                Result.Append(ParseConstants.StrChar + (string)Value + ParseConstants.StrChar);
            else if (Value == null)
                Result.Append(ParseConstants.NullStr);
            else
                Result.Append(Value.ToString());

            // Removes the CommaChar and space written before the first element.
            if ((Result.Length > 1) && (Result[0] == ParseConstants.CommaChar))
                Result.Remove(0, 2);
            return '[' + Result.ToString() + ']';
        }

        /// <summary>
        /// No-op evaluator for the PositiveStr and NegativeStr words built in
        /// _TryStrToConstantArray.
        /// </summary>
        public static void EmptyEvaluateProc(TExpression Expr, TParserState AParserState)
        {
        }

        /// <summary>
        /// Linear search that asks each member to compare itself with Element. An Element that is
        /// not IComparable, including null, gives false without searching. ReadConstant uses it to
        /// test hex digit characters against ParseConstants.AF_Array.
        /// </summary>
        public static bool IsElementInAMultitude<T>(T Element, T[] Multitude)
        {
            if (Element is IComparable)
            {
                foreach (T Member in Multitude)
                    if ((Member as IComparable).CompareTo(Element) == 0)
                        return true;
            }
            return false;
        }
    }
}
