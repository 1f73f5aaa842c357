using System;
using System.IO;
using System.Linq;
using SqlServerStandIn;

/// <summary>
/// Starts the SQL Server stand-in on a free port with seed scripts of the repository (paths from
/// its root) and evaluates formulas through xp_evaluate against it, as the example host does.
/// </summary>
public sealed class StandInDatabase : IDisposable
{
  public const string DatabaseName = "ABCDEFGHIJKLMNOP2024";
  private readonly Server FServer;

  public StandInDatabase(params string[] seedFiles) : this(DatabaseName, seedFiles) { }

  public StandInDatabase(string database, string[] seedFiles)
  {
    string root = AppDomain.CurrentDomain.BaseDirectory;
    while (!File.Exists(Path.Combine(root, "DBNativeParser.slnx")))
      root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
    FServer = new Server(string.Join("\n", seedFiles.Select(f => File.ReadAllText(Path.Combine(root, f)))), database);
    FServer.Start(0);
    ConnectionString = "Data Source=127.0.0.1," + FServer.Port + ";Initial Catalog=" + database +
      ";User ID=sa;Password=x";
  }

  public string ConnectionString { get; private set; }

  public string Evaluate(string formula, string groups, params object[] contexts)
  {
    return ClrProceduresTests.Evaluate(ConnectionString, formula, groups, contexts);
  }

  public void Dispose()
  {
    FServer.Dispose();
  }
}
