using System.Data.SqlTypes;
using Xunit;

public class VatBudgetTests
{
  [Fact]
  public void VatRecordWordsReadTheHeadAndTheRowInContext()
  {
    using (var db = new StandInDatabase("stubs/SqlServerStandIn/seeds/vat.sql"))
    {
      Assert.Equal("200", db.Evaluate("VHSD", "111", "VATRECORDSHEADCONTEXT", new SqlInt32(1234)));
      // Reads row 2 of head 1234.
      Assert.Equal("150", db.Evaluate("VRSD", "112",
        "VATRECORDSHEADCONTEXT", new SqlInt32(1234), "VATRECORDSROWSCONTEXT", new SqlInt32(2)));
    }
  }

  [Fact]
  public void BudgetWordsReadPlannedAndCorrectedAmountsAndTheFirstMonth()
  {
    using (var db = new StandInDatabase("stubs/SqlServerStandIn/seeds/budget.sql"))
    {
      // This word takes no context; the seeded parameter alone fixes the month.
      Assert.Equal("4", db.Evaluate("BUDMONTH", "1001"));
      Assert.Equal("300", db.Evaluate("SCElKol(2024, 1, 10, 20, 7, 1, 3)", "1;1001"));
      // Only the sixth argument differs from the line above, and it moves the result from 300 to
      // 320.5.
      Assert.Equal("320.5", db.Evaluate("SCElKol(2024, 1, 10, 20, 7, 2, 3)", "1;1001"));
    }
    // An empty parameter value means the budget year starts in month 1.
    using (var db = new StandInDatabase("stubs/SqlServerStandIn/seeds/budget.sql", "stubs/SqlServerStandIn/seeds/budget-empty.sql"))
      Assert.Equal("1", db.Evaluate("BUDMONTH", "1001"));
  }
}
