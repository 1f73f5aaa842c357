using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Reflection;
using Xunit;

public class SqlServerStandInTests
{
    [Fact]
    public void FormulaWordReadsTheSampleRows()
    {
        using (var db = new StandInDatabase("stubs/SqlServerStandIn/sample.sql"))
            Assert.Equal("250.5", db.Evaluate("SumSDH", "502", "PSDH5BIdNumber", new SqlInt32(1001)));
    }

    [Fact]
    public void FailingQueryComesBackAsSqlException()
    {
        // The sample database has no AccDocumentsHead table.
        using (var db = new StandInDatabase("stubs/SqlServerStandIn/sample.sql"))
        {
            var e = Assert.Throws<TargetInvocationException>(() => db.Evaluate("DOCMONTH", "221", "ACCDOCCONTEXT", new SqlInt32(555)));
            // 208 is SQL Server's error number for an invalid object name.
            Assert.Equal(208, Assert.IsType<SqlException>(e.InnerException).Number);
        }
    }
}
