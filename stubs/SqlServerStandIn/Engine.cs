// Stand-in for SQL Server, used only to run the project here: runs the T-SQL the words send on an
// in-memory SQLite database filled from a seed script, rewriting only what SQLite lacks, and types
// the result columns as SQL Server would (declared column types, CAST/CONVERT targets, value types).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public enum Kind { Int, SmallInt, TinyInt, BigInt, Bit, Float, Decimal, Money, DateTime, NVarChar }

    public sealed class Col
    {
        public string Name;
        public Kind Kind;
        public int Precision = 18, Scale;
        public Col(Kind kind) { Kind = kind; }

        // Maps a SQL Server type name ("decimal(15,2)", "nvarchar(50)", "money"...) to a column type.
        public static Col Parse(string decl)
        {
            if (string.IsNullOrWhiteSpace(decl)) return null;
            Match m = Regex.Match(decl.Trim().ToLowerInvariant(), @"^(\w+?)(_real)?\s*(?:\(\s*(\d+|max)\s*(?:,\s*(\d+)\s*)?\))?$");
            if (!m.Success) return null;
            switch (m.Groups[1].Value)
            {
                case "int": case "integer": return new Col(Kind.Int);
                case "smallint": return new Col(Kind.SmallInt);
                case "tinyint": return new Col(Kind.TinyInt);
                case "bigint": return new Col(Kind.BigInt);
                case "bit": return new Col(Kind.Bit);
                // In this stub real is read as an 8-byte float. In SQL Server, real is a 4-byte
                // float(24), so this stub returns more digits than SQL Server does.
                case "float": case "real": case "double": return new Col(Kind.Float);
                // Here smallmoney gets money's precision of 19, while in SQL Server smallmoney is
                // a narrower type with precision 10.
                case "money": case "smallmoney": return new Col(Kind.Money) { Precision = 19, Scale = 4 };
                case "decimal": case "numeric":
                    return new Col(Kind.Decimal)
                    {
                        Precision = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 18,
                        Scale = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 0
                    };
                // In this stub date and datetime2 both become datetime, so a date keeps a time
                // part. In SQL Server, date has no time, and datetime2 goes below the year 1753
                // that ParseDate accepts.
                case "datetime": case "smalldatetime": case "date": case "datetime2": return new Col(Kind.DateTime);
                case "nvarchar": case "varchar": case "nchar": case "char": case "text": case "ntext": case "sysname":
                    return new Col(Kind.NVarChar);
            }
            return null;
        }
    }

    public sealed class Result
    {
        public List<Col> Columns;          // null when the statement returns no rows
        public List<object[]> Rows;
        public long? Count;                // rows returned or changed; null for SET/DDL
        public int ErrorNumber;            // 0 when no error
        public string ErrorMessage;
    }

    public sealed class SqlError : Exception
    {
        public readonly int Number;
        public SqlError(int number, string message) : base(message) { Number = number; }
    }

    public sealed class Session
    {
        [ThreadStatic] public static Session Current;
        public string Database, Language = "";
        public string DateFormat = "mdy";
        // Date order of the login language: us_english (the default) reads mdy, the others dmy.
        public void Reset()
        {
            // In this stub every non-English language reads dmy. SQL Server takes each language's
            // order from its language table, where some languages, such as Japanese, use ymd.
            DateFormat = Language == "" || Language.Equals("us_english", StringComparison.OrdinalIgnoreCase)
                || Language.Equals("english", StringComparison.OrdinalIgnoreCase) ? "mdy" : "dmy";
        }
    }

    public sealed class Engine : IDisposable
    {
        const RegexOptions I = RegexOptions.IgnoreCase;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly SqliteConnection db;
        Dictionary<string, Col> schema;

        static Engine()
        {
            foreach (Type t in new[] { typeof(FDbName), typeof(FGetDate), typeof(FYear), typeof(FMonth), typeof(FDay),
                typeof(FToDateTime), typeof(FToStr), typeof(FLen), typeof(FLimitDate) })
                SqliteFunction.RegisterFunction(t);
        }

        public Engine(string seedSql, string database)
        {
            db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            var s = new Session { Database = database };
            s.Reset();
            foreach (Result r in Run(s, seedSql, null, null))
                if (r.ErrorNumber != 0) throw new InvalidOperationException("seed: " + r.ErrorMessage);
        }

        public void Dispose() { db.Dispose(); }

        // Runs a batch (or the statement of sp_executesql with its declarations "@a int,@b money" and
        // values) statement by statement; the first error ends the batch, as SQL Server does for the errors seen here.
        public List<Result> Run(Session s, string text, string decls, List<KeyValuePair<string, object>> pars)
        {
            var results = new List<Result>();
            var lits = new List<string>();
            string masked = Mask(text, lits);
            lock (this)
            {
                Session.Current = s;
                foreach (string piece in Regex.Split(masked, @";|^\s*GO\s*$", RegexOptions.Multiline | I))
                {
                    string st = piece;
                    Match m;
                    // In this stub, SET options other than DATEFORMAT are dropped without effect;
                    // SQL Server applies them.
                    while ((m = Regex.Match(st, @"^\s*SET\s+(\w+)\s+(\w+)\s*", I)).Success)
                    {
                        if (m.Groups[1].Value.Equals("DATEFORMAT", StringComparison.OrdinalIgnoreCase))
                            s.DateFormat = m.Groups[2].Value.ToLowerInvariant();
                        st = st.Substring(m.Length);
                    }
                    if (st.Trim().Length == 0) continue;
                    try { results.Add(RunOne(st, lits, pars, decls)); }
                    catch (Exception ex)
                    {
                        SqlError e = ex as SqlError ?? MapError(ex);
                        results.Add(new Result { ErrorNumber = e.Number, ErrorMessage = e.Message });
                        break;
                    }
                }
            }
            return results;
        }

        Result RunOne(string st, List<string> lits, List<KeyValuePair<string, object>> pars, string decls)
        {
            string first = Regex.Match(st, @"^\s*(\w+)").Groups[1].Value.ToUpperInvariant();
            List<Col> hints = SelectHints(st, decls);
            string sql = Restore(Translate(st, pars), lits);
            using (SqliteCommand cmd = db.CreateCommand())
            {
                cmd.CommandText = sql;
                if (pars != null)
                    foreach (var p in pars) cmd.Parameters.Add(new SqliteParameter(p.Key, ToSqlite(p.Value)));
                pending = null;
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    if (first == "CREATE" || first == "DROP" || first == "ALTER") schema = null;
                    if (pending != null) throw pending;
                    if (r.FieldCount == 0)
                        return new Result { Count = first == "INSERT" || first == "UPDATE" || first == "DELETE" ? r.RecordsAffected : (long?)null };
                    var res = new Result { Columns = new List<Col>(), Rows = new List<object[]>() };
                    while (r.Read())
                    {
                        var row = new object[r.FieldCount];
                        r.GetValues(row);
                        res.Rows.Add(row);
                    }
                    if (pending != null) throw pending;
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        Col c = Col.Parse(r.GetDataTypeName(i)) ?? (hints != null && i < hints.Count ? hints[i] : null) ?? RuntimeType(res.Rows, i);
                        string name = r.GetName(i);
                        // Here a name that is not a plain identifier becomes empty, so an alias
                        // such as [Total Sum] is lost; SQL Server returns it as the column name.
                        c.Name = Regex.IsMatch(name, @"^[A-Za-z_]\w*$") && name.ToUpperInvariant() != "NULL" ? name : "";
                        res.Columns.Add(c);
                        foreach (object[] row in res.Rows) row[i] = ToClr(row[i], c);
                    }
                    res.Count = res.Rows.Count;
                    return res;
                }
            }
        }

        // ---- T-SQL to SQLite ----

        // Replaces string literals by \x01n\x01 (kept in lits) and drops comments, so the rewrites below
        // only see code.
        static string Mask(string text, List<string> lits)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '-' && i + 1 < text.Length && text[i + 1] == '-') { while (i < text.Length && text[i] != '\n') i++; sb.Append('\n'); }
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*') { int e = text.IndexOf("*/", i + 2); i = e < 0 ? text.Length : e + 1; sb.Append(' '); }
                else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < text.Length && text[i + 1] == '\'' && (i == 0 || !char.IsLetterOrDigit(text[i - 1]))))
                {
                    if (c != '\'') i++;
                    var lit = new StringBuilder();
                    for (i++; i < text.Length; i++)
                    {
                        if (text[i] == '\'') { if (i + 1 < text.Length && text[i + 1] == '\'') { lit.Append('\''); i++; } else break; }
                        else lit.Append(text[i]);
                    }
                    sb.Append('\x01').Append(lits.Count).Append('\x01');
                    lits.Add(lit.ToString());
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        // Puts the literals back; date texts become the stored form, read in the session's date order.
        static string Restore(string sql, List<string> lits)
        {
            return Regex.Replace(sql, "\x01(\\d+)\x01", m =>
            {
                string v = lits[int.Parse(m.Groups[1].Value)];
                DateTime d;
                // In this stub every literal that reads as a date is rewritten to the stored form,
                // even one used only as text. SQL Server returns such a literal as it was written.
                return "'" + (ParseDate(v, Session.Current.DateFormat, out d) ? Stored(d) : v.Replace("'", "''")) + "'";
            });
        }

        static string Translate(string st, List<KeyValuePair<string, object>> pars)
        {
            st = Regex.Replace(st, @"(\bWITH\s*)?\(\s*NOLOCK\s*\)", " ", I);
            st = Regex.Replace(st, @"(\[dbo\]|\bdbo)\s*\.\s*", "", I);
            st = Regex.Replace(st, @"\bISNULL\s*\(", "IFNULL(", I);
            st = RewriteCasts(st);
            st = RewriteTop(st);
            // Here only a + next to a string literal becomes ||. SQLite adds two text columns
            // joined by + as numbers, while SQL Server concatenates them.
            st = Regex.Replace(st, "(\x01\\d+\x01)\\s*\\+(?!=)", "$1 ||");
            st = Regex.Replace(st, "(?<![-+*/%=<>!])\\+\\s*(\x01\\d+\x01)", "|| $1");
            if (Regex.IsMatch(st, @"^\s*CREATE\s+TABLE\b", I))
            {
                // decimal/money columns get REAL affinity (10.00*3/4 is 7.5, not 7); the name still gives the type.
                st = Regex.Replace(st, @"\b(decimal|numeric|money|smallmoney)\b", "$1_real", I);
                // IDENTITY is removed here, so a column is numbered only when SQLite itself makes
                // it a rowid alias, that is, when it is declared INTEGER PRIMARY KEY. SQL Server
                // numbers every IDENTITY column on insert.
                st = Regex.Replace(st, @"\bIDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)|\(\s*max\s*\)", "", I);
            }
            if (pars != null) // T-SQL parameter names ignore case; SQLite's do not.
                st = Regex.Replace(st, @"@\w+", m =>
                {
                    foreach (var p in pars) if (p.Key.Equals(m.Value, StringComparison.OrdinalIgnoreCase)) return p.Key;
                    return m.Value;
                });
            return st;
        }

        // CAST(x AS t) and CONVERT(t, x[, style]) become SQLite expressions with SQL Server's results.
        static string RewriteCasts(string s)
        {
            Match m;
            int from = 0;
            while ((m = new Regex(@"\b(CAST|CONVERT)\s*\(", I).Match(s, from)).Success)
            {
                int close = Close(s, m.Index + m.Length - 1);
                string inner = s.Substring(m.Index + m.Length, close - m.Index - m.Length), type, expr, style = null;
                if (m.Groups[1].Value.ToUpperInvariant() == "CAST")
                {
                    int a = LastTopAs(inner);
                    expr = inner.Substring(0, a); type = inner.Substring(a + 2);
                }
                else
                {
                    List<string> parts = SplitTop(inner, ',');
                    type = parts[0]; expr = parts[1]; style = parts.Count > 2 ? parts[2].Trim() : null;
                }
                expr = RewriteCasts(expr);
                Col c = Col.Parse(type);
                string rep;
                switch (c == null ? (Kind?)null : c.Kind)
                {
                    case Kind.DateTime: rep = "TODATETIME(" + expr + ", " + (style ?? "NULL") + ")"; break;
                    // In this stub decimal and money become binary REAL rounded to the scale, with
                    // no precision check. SQL Server keeps exact decimals and raises an overflow
                    // error when a value has too many integer digits.
                    case Kind.Decimal: case Kind.Money: rep = "ROUND(CAST(" + expr + " AS REAL), " + c.Scale + ")"; break;
                    // SQLite's CAST to INTEGER takes the leading digits of a text, so '1.5' gives
                    // 1 and 'abc' gives 0. SQL Server raises a conversion error for both.
                    case Kind.Int: case Kind.SmallInt: case Kind.TinyInt: case Kind.BigInt: rep = "CAST(" + expr + " AS INTEGER)"; break;
                    // In SQLite the texts 'true' and 'false' cast to INTEGER 0, so both give 0
                    // here. SQL Server converts the text 'true' to bit 1.
                    case Kind.Bit: rep = "(CAST(" + expr + " AS INTEGER) <> 0)"; break;
                    case Kind.Float: rep = "CAST(" + expr + " AS REAL)"; break;
                    // In this stub the length in varchar(n) is ignored and the whole text is kept.
                    // SQL Server cuts a text to n characters, and to 30 when no length is given.
                    case Kind.NVarChar: rep = style != null ? "TOSTR(" + expr + ", " + style + ")" : "CAST(" + expr + " AS TEXT)"; break;
                    default: rep = "CAST(" + expr + " AS " + type + ")"; break;
                }
                s = s.Substring(0, m.Index) + rep + s.Substring(close + 1);
                from = m.Index + rep.Length;
            }
            return s;
        }

        // SELECT TOP n ... becomes SELECT ... LIMIT n at the end of that SELECT (statement or subquery).
        static string RewriteTop(string s)
        {
            Match m;
            while ((m = Regex.Match(s, @"\bSELECT(\s+DISTINCT)?\s+TOP\s*\(?\s*(\d+)\s*\)?", I)).Success)
            {
                int depth = 0, end = s.Length;
                for (int i = m.Index + m.Length; i < s.Length && end == s.Length; i++)
                    if (s[i] == '(') depth++;
                    else if (s[i] == ')' && depth-- == 0) end = i;
                s = s.Substring(0, m.Index) + "SELECT" + m.Groups[1].Value + " " + s.Substring(m.Index + m.Length, end - m.Index - m.Length)
                    + " LIMIT " + m.Groups[2].Value + " " + s.Substring(end);
            }
            return s;
        }

        static int Close(string s, int open)
        {
            int depth = 0;
            for (int i = open; i < s.Length; i++)
                if (s[i] == '(') depth++;
                else if (s[i] == ')' && --depth == 0) return i;
            throw new SqlError(102, "Incorrect syntax near '('.");
        }

        static List<string> SplitTop(string s, char sep)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < s.Length; i++)
                if (s[i] == '(') depth++;
                else if (s[i] == ')') depth--;
                else if (s[i] == sep && depth == 0) { parts.Add(s.Substring(start, i - start)); start = i + 1; }
            parts.Add(s.Substring(start));
            return parts;
        }

        static int LastTopAs(string s)
        {
            int depth = 0, found = -1;
            for (int i = 0; i < s.Length; i++)
                if (s[i] == '(') depth++;
                else if (s[i] == ')') depth--;
                else if (depth == 0 && string.Compare(s, i, "AS", 0, 2, true) == 0 && !Word(s, i - 1) && !Word(s, i + 2)) found = i;
            if (found < 0) throw new SqlError(102, "Incorrect syntax near 'CAST'.");
            return found;
        }

        static bool Word(string s, int i) { return i >= 0 && i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_'); }

        // ---- result column types ----

        // Types for select-list expressions that carry no declared type: CAST/CONVERT targets,
        // GETDATE(), parameters, and SUM/MAX/MIN (under ISNULL) of a column.
        List<Col> SelectHints(string st, string decls)
        {
            Match m = Regex.Match(st, @"^\s*SELECT\s+(DISTINCT\s+)?(TOP\s*\(?\s*\d+\s*\)?\s+)?", I);
            if (!m.Success) return null;
            string list = st.Substring(m.Length);
            int depth = 0;
            for (int i = 0; i < list.Length; i++)
                if (list[i] == '(') depth++;
                else if (list[i] == ')') depth--;
                else if (depth == 0 && !Word(list, i - 1) && Regex.IsMatch(list.Substring(i, Math.Min(6, list.Length - i)), @"^(FROM|INTO|WHERE|UNION|ORDER)\b", I))
                { list = list.Substring(0, i); break; }
            var hints = new List<Col>();
            foreach (string raw in SplitTop(list, ','))
            {
                string item = raw.Trim();
                if (item == "*" || item.EndsWith(".*")) return null;
                string bare = Regex.Replace(item, @"(?<=\S)\s+(AS\s+)?(\[[^\]]+\]|\w+)$", "", I);
                hints.Add(Hint(bare, decls) ?? Hint(item, decls));
            }
            return hints;
        }

        Col Hint(string e, string decls)
        {
            Match m;
            if (Regex.IsMatch(e, @"^CAST\s*\(", I) && Close(e, e.IndexOf('(')) == e.Length - 1)
            {
                string inner = e.Substring(e.IndexOf('(') + 1, e.Length - e.IndexOf('(') - 2);
                return Col.Parse(inner.Substring(LastTopAs(inner) + 2));
            }
            if (Regex.IsMatch(e, @"^CONVERT\s*\(", I) && Close(e, e.IndexOf('(')) == e.Length - 1)
                return Col.Parse(SplitTop(e.Substring(e.IndexOf('(') + 1), ',')[0]);
            if (Regex.IsMatch(e, @"^GETDATE\s*\(\s*\)$", I)) return new Col(Kind.DateTime);
            if (decls != null && (m = Regex.Match(e, @"^@\w+$")).Success)
                foreach (string d in SplitTop(decls, ','))
                    if ((m = Regex.Match(d.Trim(), @"^(@\w+)\s+(.+?)(\s+OUT(PUT)?)?$", I)).Success && m.Groups[1].Value.Equals(e, StringComparison.OrdinalIgnoreCase))
                        return Col.Parse(m.Groups[2].Value);
            const string column = @"\s*(?:[\w\[\]]+\.)?\[?(\w+)\]?\s*";
            if ((m = Regex.Match(e, @"^(?:(?:ISNULL|COALESCE)\s*\(\s*)?(SUM|MAX|MIN)\s*\(\s*(?:DISTINCT\s+)?" + column + @"\)", I)).Success
                || (m = Regex.Match(e, @"^(?:ISNULL|COALESCE)\s*\(()" + column + ",", I)).Success)
            {
                Col c = ColumnType(m.Groups[2].Value);
                if (c == null || m.Groups[1].Value.ToUpperInvariant() != "SUM") return c;
                if (c.Kind == Kind.SmallInt || c.Kind == Kind.TinyInt) return new Col(Kind.Int);
                if (c.Kind == Kind.Decimal) c.Precision = 38;
                return c;
            }
            return null;
        }

        Col ColumnType(string name)
        {
            if (schema == null)
            {
                schema = new Dictionary<string, Col>(StringComparer.OrdinalIgnoreCase);
                var tables = new List<string>();
                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table'";
                    using (var r = cmd.ExecuteReader()) while (r.Read()) tables.Add(r.GetString(0));
                    foreach (string t in tables)
                    {
                        cmd.CommandText = "PRAGMA table_info(\"" + t + "\")";
                        using (var r = cmd.ExecuteReader())
                            while (r.Read()) if (!schema.ContainsKey(r.GetString(1))) schema[r.GetString(1)] = Col.Parse(r.GetString(2));
                    }
                }
            }
            Col c;
            return schema.TryGetValue(name, out c) && c != null ? Col.Parse(c.Kind == Kind.Decimal ? "decimal(" + c.Precision + "," + c.Scale + ")" : c.Kind.ToString()) : null;
        }

        // Expressions without a declared type or hint: by the values SQLite returned (NULL only: int).
        static Col RuntimeType(List<object[]> rows, int i)
        {
            Kind k = Kind.Int;
            foreach (object[] row in rows)
            {
                object v = row[i];
                if (v is string || v is byte[]) return new Col(Kind.NVarChar);
                if (v is double || v is float) k = Kind.Float;
                else if (v is long && k == Kind.Int && ((long)v > int.MaxValue || (long)v < int.MinValue)) k = Kind.BigInt;
            }
            return new Col(k);
        }

        // Converts a value from SQLite to the CLR type of the column's SQL Server type.
        static object ToClr(object v, Col c)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            try
            {
                switch (c.Kind)
                {
                    case Kind.Int: return Convert.ToInt32(v is double ? Math.Truncate((double)v) : v, Inv);
                    case Kind.SmallInt: return Convert.ToInt16(v is double ? Math.Truncate((double)v) : v, Inv);
                    case Kind.TinyInt: return Convert.ToByte(v is double ? Math.Truncate((double)v) : v, Inv);
                    case Kind.BigInt: return Convert.ToInt64(v is double ? Math.Truncate((double)v) : v, Inv);
                    case Kind.Bit: return v is string ? (object)((string)v == "1" || (string)v != "0" && bool.Parse((string)v)) : Convert.ToDouble(v, Inv) != 0;
                    case Kind.Float: return Convert.ToDouble(v, Inv);
                    case Kind.Decimal: case Kind.Money: return Math.Round(Convert.ToDecimal(v, Inv), c.Scale, MidpointRounding.AwayFromZero);
                    case Kind.DateTime: return ToDate(v, "ymd");
                    default: return v is DateTime ? Stored((DateTime)v) : v is double ? ((double)v).ToString("R", Inv) : Convert.ToString(v, Inv);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                throw new SqlError(245, string.Format("Conversion failed when converting the value '{0}' to data type {1}.", v, c.Kind.ToString().ToLowerInvariant()));
            }
        }

        static object ToSqlite(object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (v is bool) return (bool)v ? 1L : 0L;
            if (v is decimal) return (double)(decimal)v;
            if (v is DateTime) return Stored((DateTime)v);
            DateTime d;
            if (v is string && ParseDate((string)v, Session.Current.DateFormat, out d)) return Stored(d);
            return v;
        }

        static SqlError MapError(Exception ex)
        {
            string msg = ex.Message.Substring(ex.Message.LastIndexOf('\n') + 1);
            Match m;
            if ((m = Regex.Match(msg, @"^no such table: (?:main\.)?(.+)$")).Success) return new SqlError(208, "Invalid object name '" + m.Groups[1].Value + "'.");
            if ((m = Regex.Match(msg, @"^no such column: (.+)$")).Success) return new SqlError(207, "Invalid column name '" + m.Groups[1].Value + "'.");
            if ((m = Regex.Match(msg, @"^near ""(.*)"": syntax error$")).Success) return new SqlError(102, "Incorrect syntax near '" + m.Groups[1].Value + "'.");
            if ((m = Regex.Match(msg, @"^no such function: (.+)$")).Success) return new SqlError(195, "'" + m.Groups[1].Value + "' is not a recognized built-in function name.");
            return new SqlError(50000, msg);
        }

        // ---- dates: stored as text yyyy-MM-dd HH:mm:ss.fff ----

        public static string Stored(DateTime d) { return d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv); }

        // Date texts SQL Server reads: year first (y-m-d), yyyyMMdd, or day and month first in the
        // session's order (dmy or mdy), each with an optional time.
        public static bool ParseDate(string v, string order, out DateTime d)
        {
            d = DateTime.MinValue;
            const string time = @"(?:[ T](\d{1,2}):(\d{1,2})(?::(\d{1,2})(?:[.:](\d{1,3}))?)?)?$";
            Match m = Regex.Match(v.Trim(), @"^(\d{4})[-./]?(\d{1,2})[-./]?(\d{1,2})" + time);
            int y, mo, da;
            // In this stub a year-first text with separators is read as y-m-d in every date order.
            // SQL Server reads it for datetime in the session order, so under dmy it is taken as
            // y-d-m.
            if (m.Success && (m.Groups[2].Length == 2 && m.Groups[3].Length == 2 || v.Trim()[4] < '0' || v.Trim()[4] > '9'))
            { y = int.Parse(m.Groups[1].Value); mo = int.Parse(m.Groups[2].Value); da = int.Parse(m.Groups[3].Value); }
            else if ((m = Regex.Match(v.Trim(), @"^(\d{1,2})[-./](\d{1,2})[-./](\d{4}|\d{2})" + time)).Success)
            {
                int a = int.Parse(m.Groups[1].Value), b = int.Parse(m.Groups[2].Value);
                y = int.Parse(m.Groups[3].Value);
                if (y < 100) y += y < 50 ? 2000 : 1900;
                if (order == "dmy") { da = a; mo = b; } else { mo = a; da = b; }
            }
            else return false;
            if (y < 1753 || mo < 1 || mo > 12 || da < 1 || da > DateTime.DaysInMonth(y, mo)) return false;
            int h = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 0, mi = m.Groups[5].Success ? int.Parse(m.Groups[5].Value) : 0,
                se = m.Groups[6].Success ? int.Parse(m.Groups[6].Value) : 0, ms = m.Groups[7].Success ? int.Parse(m.Groups[7].Value.PadRight(3, '0')) : 0;
            if (h > 23 || mi > 59 || se > 59) return false;
            // In this stub milliseconds are kept exactly, while SQL Server's datetime rounds them
            // to steps of .000, .003 or .007 seconds.
            d = new DateTime(y, mo, da, h, mi, se, ms);
            return true;
        }

        public static DateTime ToDate(object v, string order)
        {
            if (v is DateTime) return (DateTime)v;
            if (v is long || v is double || v is int) return new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v, Inv));
            DateTime d;
            if (ParseDate(Convert.ToString(v, Inv), order, out d)) return d;
            throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
        }

        /// <summary>
        /// This stub knows only these styles. With any other style, TOSTR returns the stored date
        /// text, while SQL Server offers further styles such as 106 or 111.
        /// </summary>
        static readonly Dictionary<int, string> Styles = new Dictionary<int, string>
        {
            { 101, "MM/dd/yyyy" }, { 103, "dd/MM/yyyy" }, { 104, "dd.MM.yyyy" }, { 105, "dd-MM-yyyy" }, { 108, "HH:mm:ss" },
            { 110, "MM-dd-yyyy" }, { 112, "yyyyMMdd" }, { 120, "yyyy-MM-dd HH:mm:ss" }, { 121, "yyyy-MM-dd HH:mm:ss.fff" }, { 23, "yyyy-MM-dd" }
        };

        static string StyleOrder(object style)
        {
            int st = style == null || style is DBNull ? 0 : Convert.ToInt32(style, Inv);
            return st == 103 || st == 104 || st == 105 ? "dmy" : st == 101 || st == 110 ? "mdy" : Session.Current.DateFormat;
        }

        // ---- functions SQLite lacks ----

        // An exception must not cross SQLite's native frames (it leaves the statement locked):
        // the first error is kept and thrown once the statement is done.
        [ThreadStatic] static SqlError pending;

        abstract class Function : SqliteFunction
        {
            protected abstract object Call(object[] a);
            public override object Invoke(object[] a)
            {
                try { return Call(a); }
                catch (Exception e) { pending = pending ?? e as SqlError ?? new SqlError(50000, e.Message); return DBNull.Value; }
            }
        }

        [SqliteFunction(Name = "DB_NAME", Arguments = 0, FuncType = FunctionType.Scalar)]
        class FDbName : Function { protected override object Call(object[] a) { return Session.Current.Database; } }

        [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        class FGetDate : Function { protected override object Call(object[] a) { return Stored(DateTime.Now); } }

        [SqliteFunction(Name = "YEAR", Arguments = 1, FuncType = FunctionType.Scalar)]
        class FYear : Function { protected override object Call(object[] a) { return a[0] is DBNull ? a[0] : ToDate(a[0], Session.Current.DateFormat).Year; } }

        [SqliteFunction(Name = "MONTH", Arguments = 1, FuncType = FunctionType.Scalar)]
        class FMonth : Function { protected override object Call(object[] a) { return a[0] is DBNull ? a[0] : ToDate(a[0], Session.Current.DateFormat).Month; } }

        [SqliteFunction(Name = "DAY", Arguments = 1, FuncType = FunctionType.Scalar)]
        class FDay : Function { protected override object Call(object[] a) { return a[0] is DBNull ? a[0] : ToDate(a[0], Session.Current.DateFormat).Day; } }

        [SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
        class FLen : Function { protected override object Call(object[] a) { return a[0] is DBNull ? a[0] : Convert.ToString(a[0], Inv).TrimEnd(' ').Length; } }

        // CAST/CONVERT to datetime: date texts in the session's order (or the style's), numbers as days since 1900.
        [SqliteFunction(Name = "TODATETIME", Arguments = 2, FuncType = FunctionType.Scalar)]
        class FToDateTime : Function { protected override object Call(object[] a) { return a[0] is DBNull ? a[0] : Stored(ToDate(a[0], StyleOrder(a[1]))); } }

        // CONVERT(varchar, x, style): dates are written in the style, other values as text.
        [SqliteFunction(Name = "TOSTR", Arguments = 2, FuncType = FunctionType.Scalar)]
        class FToStr : Function
        {
            protected override object Call(object[] a)
            {
                DateTime d;
                string f;
                if (a[0] is DBNull) return a[0];
                if (a[0] is string && ParseDate((string)a[0], "ymd", out d) && Styles.TryGetValue(Convert.ToInt32(a[1], Inv), out f)) return d.ToString(f, Inv);
                return Convert.ToString(a[0], Inv);
            }
        }

        // dbo.GetLimitDateInMonthYear(month, 'dd.MM.yyyy'), the database's own function, as its callers
        // (the SLS words: balances "as of" month m) use it: the last day of month m of the accounting
        // year, which is the last four characters of the 20-character database name (else this year),
        // but no later than the limit date of the second argument.
        [SqliteFunction(Name = "GetLimitDateInMonthYear", Arguments = 2, FuncType = FunctionType.Scalar)]
        class FLimitDate : Function
        {
            protected override object Call(object[] a)
            {
                if (a[0] is DBNull) return a[0];
                string name = Session.Current.Database ?? "";
                int year, month = Convert.ToInt32(a[0], Inv);
                if (name.Length != 20 || !int.TryParse(name.Substring(16, 4), out year)) year = DateTime.Today.Year;
                DateTime last = new DateTime(year, month, DateTime.DaysInMonth(year, month)), limit;
                if (!(a[1] is DBNull) && (ParseDate(Convert.ToString(a[1], Inv), "dmy", out limit)) && limit < last) last = limit;
                return Stored(last);
            }
        }
    }
}
