using System;
using System.Data.SqlTypes;
using Xunit;

public class StoreTests
{
  const string Seed = "stubs/SqlServerStandIn/seeds/store.sql";
  /// <summary>
  /// Shared by all tests, so a change to the seeded document or row numbers must be made here.
  /// </summary>
  static readonly SqlInt32 Doc = new SqlInt32(1001), Row1 = new SqlInt32(1);

  [Fact]
  public void StoreDocumentWordsReadTheSeededDocument()
  {
    using (var db = new StandInDatabase(Seed))
    {
      Assert.Equal("120.4", db.Evaluate("SumSDH", "502", "PSDH5BIdNumber", Doc));
      // Quantity 12 over the measure's numerator 4; price 10 * row numerator 2 / 4.
      Assert.Equal("3", db.Evaluate("QntSDR", "501", "PSDR5AStoreDocId", Doc, "PSDR5ANumberRow", Row1));
      // Traced: price 10 times the row numerator 2 is 20, and 20 over the measure numerator 4
      // gives 5.
      Assert.Equal("5", db.Evaluate("PriceSDR", "501", "PSDR5AStoreDocId", Doc, "PSDR5ANumberRow", Row1));
      Assert.Equal("20", db.Evaluate("VATInv", "503", "PMS5VIdNumber", new SqlInt32(501)));
      Assert.Equal("3", db.Evaluate("SDHFST", "507", "STOREDOCUMENTSHEADCONTEXT", Doc));
      // Digit code 42 padded to 6 digits is 000042, which starts with 0000.
      Assert.Equal("True", db.Evaluate("CMS(2, 901, '0000')", "1;506", "CMSCONTEXT", new SqlString("[1001, 1]")));
      // Row 2's material is of nomenclature 902, by symbol code: ABDX is longer than its ABD.
      Assert.Equal("False", db.Evaluate("CMS(2, 902, 'ABDX')", "1;506", "CMSCONTEXT", new SqlString("[1001, 2]")));
      Assert.Equal("True", db.Evaluate("DAR(1, 2, 3)", "1;510", "DARCONTEXT", new SqlString("[1, 2, 3]")));
      // The row's material 501 has ElStatNumber 7.
      Assert.Equal("True", db.Evaluate("FNE(8, 1, [5, 7])", "1;505", "PSDH5DStoreDocId", Doc, "PSDH5DNumberRow", Row1));
    }
  }

  [Fact]
  public void QuantityOverAZeroNumeratorIsZero()
  {
    // Row 2 is expected to give 0 rather than fail on the division.
    using (var db = new StandInDatabase(Seed))
      Assert.Equal("0", db.Evaluate("QntSDR", "501", "PSDR5AStoreDocId", Doc, "PSDR5ANumberRow", new SqlInt32(2)));
  }

  [Fact]
  public void HeadWordWithoutContextIsZero()
  {
    // DBNull.Value stands for an absent head context, and the word then yields 0 instead of
    // raising.
    using (var db = new StandInDatabase(Seed))
      Assert.Equal("0", db.Evaluate("SDHFST", "507", "STOREDOCUMENTSHEADCONTEXT", DBNull.Value));
  }

  [Fact]
  public void FneWithoutAMatchingValueIsFalse()
  {
    // This is the same row as the matching check, so its ElStatNumber 7 is not among 5 and 6.
    using (var db = new StandInDatabase(Seed))
      Assert.Equal("False", db.Evaluate("FNE(8, 1, [5, 6])", "1;505", "PSDH5DStoreDocId", Doc, "PSDH5DNumberRow", Row1));
  }
}
