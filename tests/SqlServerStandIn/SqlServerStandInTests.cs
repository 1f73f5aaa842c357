using System;
using System.Data;
using System.Data.SqlClient;
using SqlServerStandIn;
using Xunit;

public class SqlServerStandInTests
{
    const string Seed = @"CREATE TABLE Docs (IdNumber int, DocDate datetime, TotalSum decimal(15,2), Customer nvarchar(50));
        INSERT INTO Docs VALUES (1, '2024-03-01', 10.50, 'A');
        INSERT INTO Docs VALUES (2, '2024-03-05', 20.25, NULL);";

    static SqlConnection Open(Server s)
    {
        var c = new SqlConnection("Data Source=127.0.0.1," + s.Port + ";Initial Catalog=Test;User ID=sa;Password=x;Pooling=false");
        c.Open();
        return c;
    }

    [Fact]
    public void AnswersBatchesAndParameterisedQueries()
    {
        using (var s = new Server(Seed, "Test"))
        {
            s.Start(0);
            using (SqlConnection c = Open(s))
            {
                // Parameterised (sp_executesql) query: a decimal parameter against a decimal column.
                var da = new SqlDataAdapter("SELECT Customer, DocDate FROM Docs WITH (NOLOCK) WHERE TotalSum > @Value", c);
                da.SelectCommand.Parameters.AddWithValue("@Value", 15m);
                var ds = new DataSet();
                da.Fill(ds, "ResultTable");
                Assert.Equal(DBNull.Value, ds.Tables[0].Rows[0][0]);
                Assert.Equal(new DateTime(2024, 3, 5), ds.Tables[0].Rows[0][1]);

                // Batch: under SET DATEFORMAT dmy '04.03.2024' is 4 March; TOP 1 and ISNULL as SQL Server runs them.
                var cmd = new SqlCommand("SET DATEFORMAT dmy SELECT TOP 1 TotalSum * 2, ISNULL(Customer, '-'), TotalSum FROM Docs WHERE DocDate < '04.03.2024' ORDER BY DocDate DESC", c);
                using (SqlDataReader r = cmd.ExecuteReader())
                {
                    Assert.True(r.Read());
                    Assert.Equal(21.0, r.GetValue(0));
                    Assert.Equal("A", r.GetValue(1));
                    Assert.Equal(10.50m, r.GetValue(2));
                    Assert.False(r.Read());
                }
            }
        }
    }

    [Fact]
    public void FormulaWordReadsTheSampleRows()
    {
        using (var db = new StandInDatabase("stubs/SqlServerStandIn/sample.sql"))
            Assert.Equal("250.5", db.Evaluate("SumSDH", "502", "PSDH5BIdNumber", new System.Data.SqlTypes.SqlInt32(1001)));
    }

    [Fact]
    public void FailingQueryThrowsSqlException()
    {
        using (var s = new Server(Seed, "Test"))
        {
            s.Start(0);
            using (SqlConnection c = Open(s))
            {
                SqlException e = Assert.Throws<SqlException>(() => new SqlCommand("SELECT Missing FROM Docs", c).ExecuteScalar());
                Assert.Equal(207, e.Number);
            }
        }
    }
}
