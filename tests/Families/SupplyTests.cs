using System.Data.SqlTypes;
using System.Reflection;
using DBNativeParser;
using Xunit;

// The supply words (groups 801-811) through xp_evaluate against the stand-in with the rows of
// seeds/supply.sql: invoice 5 (number 3001) with voucher 10, invoice 6 without a voucher, voucher 11
// without an invoice.
public class SupplyTests
{
  const string Seed = "stubs/SqlServerStandIn/seeds/supply.sql";

  [Fact]
  public void SupplyWordsReadTheSeededRows()
  {
    using (var db = new StandInDatabase(Seed))
    {
      Assert.Equal("120", db.Evaluate("SIHSP", "803", "SUPPLYINVOICEHEADCONTEXT", new SqlInt32(5)));
      // Quantity 12 / Numerator 4.
      Assert.Equal("3", db.Evaluate("SARQNT", "802", "SUPPLYARTVCHHEADCONTEXT", new SqlInt32(10), "SUPPLYARTVCHROWSCONTEXT", new SqlInt32(1)));
      Assert.Equal("75.25", db.Evaluate("SSRSUM", "805", "SUPPLIESHEADCONTEXT", new SqlInt32(20), "SUPPLIESROWSCONTEXT", new SqlInt32(1)));
      // Row 1 has its own kind; row 2 has none and takes the head's.
      Assert.Equal("1", db.Evaluate("KindTC", "806", "KindTCKindDocCONTEXT", new SqlInt32(2), "GroupEIdNumberCONTEXT", new SqlInt32(5), "GroupERowNumberCONTEXT", new SqlInt32(1)));
      Assert.Equal("2", db.Evaluate("KindTC", "806", "KindTCKindDocCONTEXT", new SqlInt32(2), "GroupEIdNumberCONTEXT", new SqlInt32(5), "GroupERowNumberCONTEXT", new SqlInt32(2)));
      Assert.Equal("True", db.Evaluate("SPAVIH", "807", "SUPPLYINVOICEHEADCONTEXT", new SqlInt32(5)));
      Assert.Equal("False", db.Evaluate("SPAVIH", "807", "SUPPLYINVOICEHEADCONTEXT", new SqlInt32(6)));
      // The invoice number, read directly for the invoice and through InvoiceId for voucher 10.
      Assert.Equal("3001", db.Evaluate("SINVDIGITSIGN(1)", "1;810", "SUPPINVDIGITSIGNCONTEXT", new SqlString("[5, 1, 1]")));
      Assert.Equal("3001", db.Evaluate("SINVDIGITSIGN(1)", "1;810", "SUPPINVDIGITSIGNCONTEXT", new SqlString("[10, 1, 2]")));
    }
  }

  [Fact]
  public void MissingHeadContextGivesZero()
  {
    using (var db = new StandInDatabase(Seed))
      Assert.Equal("0", db.Evaluate("SIHSP", "803"));
  }

  [Fact]
  public void VoucherWithoutInvoiceHasNoInvoiceNumber()
  {
    using (var db = new StandInDatabase(Seed))
    {
      var e = Assert.Throws<TargetInvocationException>(() => db.Evaluate("SINVDIGITSIGN(1)", "1;810", "SUPPINVDIGITSIGNCONTEXT", new SqlString("[11, 1, 2]")));
      Assert.Equal(string.Format(ParseConstants.S_RecordNotFound, "SINVDIGITSIGN"), e.InnerException.Message);
    }
  }
}
