// Example host: plays SQL Server's part for one call. It finds the public static procedure named on the
// command line, turns the remaining arguments into its parameter types, calls it and prints the return
// value, every out value, and for a table-valued function each row through <name>_FillRow.
//   SqlHost.exe <procedure> [arguments]     missing trailing arguments are null; an object parameter takes "int:4", "decimal:1.5", "money:..",
//                                            "float:..", "string:..", "bit:1", "datetime:2024-01-31", "tinyint:1" or "null"
using System;
using System.Collections;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using System.Reflection;

static class SqlHost
{
    // The procedure classes the host can call; add one type here to reach another assembly.
    static readonly Type[] Procedures = { typeof(xp_parser.CLR_Procedures), typeof(xp_DalsaZaellaneous.DalsaZaProcedures) };

    static readonly Type[] ObjectTypes = { typeof(SqlInt32), typeof(SqlDecimal), typeof(SqlMoney), typeof(SqlDouble), typeof(SqlString), typeof(SqlBoolean), typeof(SqlDateTime), typeof(SqlByte) };
    static readonly string[] ObjectNames = { "int", "decimal", "money", "float", "string", "bit", "datetime", "tinyint" };

    static int Main(string[] args)
    {
        MethodInfo m = Procedures.Select(t => t.GetMethod(args[0], BindingFlags.Public | BindingFlags.Static)).FirstOrDefault(x => x != null);
        if (m == null) { Console.Error.WriteLine("no procedure " + args[0]); return 2; }
        ParameterInfo[] ps = m.GetParameters();
        object[] values = new object[ps.Length];
        int next = 1;
        for (int i = 0; i < ps.Length; i++)
            if (!ps[i].IsOut && next < args.Length) values[i] = Convert(ps[i].ParameterType, args[next++]);
        object result;
        try { result = m.Invoke(null, values); }
        catch (TargetInvocationException e) { Console.Error.WriteLine("error: " + e.InnerException.Message); return 1; }
        if (result is IEnumerable && !(result is string))
        {
            MethodInfo fill = m.DeclaringType.GetMethod(m.Name + "_FillRow");
            foreach (object row in (IEnumerable)result)
            {
                object[] columns = new object[fill.GetParameters().Length];
                columns[0] = row;
                fill.Invoke(null, columns);
                Console.WriteLine(string.Join("\t", columns.Skip(1).Select(Show)));
            }
        }
        else Console.WriteLine("return = " + Show(result));
        for (int i = 0; i < ps.Length; i++)
            if (ps[i].IsOut) Console.WriteLine(ps[i].Name + " = " + Show(values[i]));
        return 0;
    }

    static object Convert(Type t, string s)
    {
        if (t.IsByRef) t = t.GetElementType();
        if (t == typeof(object))
        {
            if (s == "null") return DBNull.Value;
            int colon = s.IndexOf(':');
            return Convert(ObjectTypes[Array.IndexOf(ObjectNames, s.Substring(0, colon))], s.Substring(colon + 1));
        }
        if (s == "null") return t.IsValueType ? t.GetField("Null").GetValue(null) : null;
        if (t == typeof(string)) return s;
        if (t == typeof(SqlString)) return new SqlString(s);
        if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
        if (t.Namespace == "System.Data.SqlTypes") return t.GetMethod("Parse", new[] { typeof(string) }).Invoke(null, new object[] { s });
        return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    static string Show(object v)
    {
        return v == null || v == DBNull.Value || (v is INullable && ((INullable)v).IsNull) ? "NULL" : v.ToString();
    }
}
