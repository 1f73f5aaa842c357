using System.Data.SqlTypes;
using System.Reflection;
using DBNativeParser;
using Xunit;

public class FixedAssetsTests
{
  const string Seed = "stubs/SqlServerStandIn/seeds/fixedassets.sql";

  static string Eval(StandInDatabase db, string formula, string groups, int number, byte fromState)
  {
    // The second argument lists word groups separated by ";". In these tests group 1 sits beside
    // the word's own group whenever the formula has an operator or a call.
    return db.Evaluate(formula, groups, "StateNCANumber", new SqlInt32(number), "FromStateNCA", new SqlByte(fromState));
  }

  [Fact]
  public void FixedAssetWordsReadTheStateRecord()
  {
    using (var db = new StandInDatabase(Seed))
    {
      Assert.Equal("15000", Eval(db, "VUR", "406", 42, 1));
      Assert.Equal("330", Eval(db, "AMRAY", "401", 42, 1));
      Assert.Equal("11000", Eval(db, "AmSum", "406", 42, 1));
      Assert.Equal("5", Eval(db, "NCADocMonth", "408", 42, 1));
      Assert.Equal("05.03.2024", Eval(db, "DateActMotion", "409", 42, 1));
      Assert.Equal(string.Format(ParseConstants.S_RecordNotFound, "VUR"),
        Assert.Throws<TargetInvocationException>(() => Eval(db, "VUR", "406", 43, 1)).InnerException.Message);
    }
  }

  [Fact]
  public void FromStateNCAZeroReadsTheDocumentTables()
  {
    // One tinyint context serves both handlers in one formula.
    using (var db = new StandInDatabase(Seed))
    {
      // With state 1 the same words give 15000 - 11000 = 4000. Getting 2500 here shows that state
      // 0 reads different stored values.
      Assert.Equal("2500", Eval(db, "VUR - AmSum", "1;406", 42, 0));
      Assert.Equal("630", Eval(db, "AMRAY", "401", 42, 0));
      Assert.Equal("11", Eval(db, "NCADocMonth", "408", 42, 0));
    }
  }

  [Fact]
  public void PeriodWordsSumOrPickTheMonthColumns()
  {
    // The constant period is 3: AMRBM adds the year start, the revaluation and months 1 to 2.
    using (var db = new StandInDatabase(Seed))
    {
      Assert.Equal("1260", Eval(db, "AMRBM", "401", 42, 1));
      Assert.Equal("110", Eval(db, "AMR(2)", "1;401", 42, 1));
      // AMR accepts 2 but rejects 13. The message names the offending value and the function.
      Assert.Equal(string.Format(ParseConstants.S_InvalidParamValue, 13, "ARGA", "AMR"),
        Assert.Throws<TargetInvocationException>(() => Eval(db, "AMR(13)", "1;401", 42, 1)).InnerException.Message);
    }
  }
}
