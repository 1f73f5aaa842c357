/*
 * Implements expression-parser word handlers for date values, a case-insensitive key lookup in
 * comma-separated "key=value" strings, and access to the shared ExprWordList dictionary. Each
 * handler either computes a Result or, outside the calculate state, checks argument types.
 */
using System;
using DBNativeParser;
using System.Collections.Generic;
using System.Data.SqlTypes;

namespace MSSQLFunc
{
    public partial class ExprWords
    {
        #region Date and Time Functions
        public static void _LASTDATE(TExpression Expr, TParserState ParserState)
        {
            TDBNativeExpression cExpression = (TDBNativeExpression)Expr;
            // Outside the calculate state, only a single argument is type-checked against integer.
            if (ParserState == TParserState.psCalculate)
            {
                int _month;
                // With no argument the current month is used, and the year is always the current
                // year.
                if (cExpression.Count == 0)
                    _month = DateTime.Today.Month;
                else
                    _month = (int)cExpression.GetValues(0);

                cExpression.Result = __LastDate(_month, DateTime.Today.Year);
            }
            else if (cExpression.Count == 1)
                CommonProcs.CompatibileTypes(cExpression.ExprWord, TExprValueType.evtInteger, cExpression.GetExprValueTypes(0));
        }

        public static void _CURYEAR(TExpression Expr, TParserState ParserState)
        {
            ((TDBNativeExpression)Expr).Result = DateTime.Today.Year;
        }
        #endregion Date and Time Functions

        /// <summary>
        /// Retrieval value from key-value formatted string.
        /// For example value of Password form string "user id=sa,password=examplePassword,data source=db.example,..."
        /// </summary>
        private static string GetValueFromKeyValueString(string source, string key, int startIndex)
        {
            string cSearchValue = key + "=";

            int i = source.IndexOf(cSearchValue, startIndex, StringComparison.OrdinalIgnoreCase);

            // A missing key yields an empty string, not null.
            if (i == -1)
                return string.Empty;

            // A match preceded by a letter or digit belongs to a longer key, so the search resumes
            // after it; searching "id" in "user id=sa,uid=x,id=y" skips "uid=" and returns "y".
            if ((i > 0) && char.IsLetterOrDigit(source[i - 1]))
                return GetValueFromKeyValueString(source, key, i + cSearchValue.Length);

            // The value runs to the next comma or the string's end, untrimmed.
            int e = source.IndexOf(',', i + 1);

            if (e == -1)
                return source.Substring(i + cSearchValue.Length);
            else
                return source.Substring(i + cSearchValue.Length, (e - (i + cSearchValue.Length)));
        }

        public static Dictionary<string, TExprWord> GetExprWordList()
        {
            // Returns the shared dictionary itself, so callers' changes affect every user.
            return ExprWordList;
        }

        private static void AddExprWord(TExprWord ExprWord, string Group, int Tag, bool Enabled = true)
        {
            // A duplicate Name makes Dictionary.Add throw before the properties below are set.
            ExprWordList.Add(ExprWord.Name, ExprWord);
            ExprWord.Enabled = Enabled;
            ExprWord.Group = Group;
            ExprWord.Tag = Tag;
        }
    }
}
