using System;
using System.Data.SqlTypes;
using System.Globalization;
using System.Reflection;
using DBNativeParser;
using Xunit;

// The price, rebate and sales words (groups 600-641) through xp_evaluate against the stand-in.
public class PricesTests
{
  const string Seed = "stubs/SqlServerStandIn/seeds/prices.sql";

  [Fact]
  public void PriceRebateAndSalesWordsReadTheSeededRows()
  {
    using (var db = new StandInDatabase(Seed))
    {
      Assert.Equal("12.5", db.Evaluate("MFC", "601", "MATERIALSTOCKSCONTEXT", new SqlInt32(77)));
      Assert.Equal("1200", db.Evaluate("IHSP", "619", "INVOICESHEADCONTEXT", new SqlInt32(900)));
      // Price2 9 * NUMERATOR 4 / measure numerator 2.
      Assert.Equal("18", db.Evaluate("PriceBPL(2)", "1;605", "BASEPRICELISTCONTEXT", new SqlInt32(7), "NUMERATOR", new SqlInt32(4)));
      // 10 March 2024 (dmy): the price of 1 March, 12 / 2.
      Assert.Equal("6", db.Evaluate("DPriceBPL(1, '10.03.2024')", "1;606", "BASEPRICELISTCONTEXT", new SqlInt32(7)));
      // Serial number 8 has a later date (20 March); 7 keeps its price of 1 March.
      Assert.Equal("6", db.Evaluate("DPriceBPL(1, '25.03.2024')", "1;606", "BASEPRICELISTCONTEXT", new SqlInt32(7)));
      Assert.Equal("7", db.Evaluate("DPricePL(1, '25.03.2024')", "1;609", "PRICELISTSDATESCONTEXT", new SqlInt32(7)));
      Assert.Equal("4.5", db.Evaluate("SMDC(1)", "1;611", "SDCMCONTEXT", new SqlString("77")));
      // This month's sum without VAT of partner 300 is 45; the first step above it (50) gives 3.
      Assert.Equal("3", db.Evaluate("SumRab(5, 1, 0, 1, 0)", "1;621", "QUANTITYRABATROWSCONTEXT", new SqlInt32(300)));
      // Head office 300 with its branch: 545 this month against 500 a year ago, growth 45; quantity 80 against 20.
      Assert.Equal("3", db.Evaluate("SumIncRab(5, 1, 0, 1, -12, 11)", "1;621", "QUANTITYRABATROWSCONTEXT", new SqlInt32(300)));
      Assert.Equal("5", db.Evaluate("QntIncRab(5, 1, 0, 1, -12, 11)", "1;621", "QUANTITYRABATROWSCONTEXT", new SqlInt32(300)));
      // Without a date, AssortRab has no price lists of a date to compare with.
      Exception e = Assert.Throws<TargetInvocationException>(() => db.Evaluate("AssortRab(5, 0, 1, 2, 0)", "1;621", "QUANTITYRABATROWSCONTEXT", new SqlInt32(300)));
      Assert.Equal(string.Format(ParseConstants.S_InvalidParamValue, 2, "\"база за сравнение\" (ARGD)", "AssortRab"), e.InnerException.Message);
      // Quantity 60 reaches the step of 100, price column 3: 8 * 4 / 2.
      Assert.Equal("16", db.Evaluate("KOPL", "612", "KOPLCONTEXT", new SqlString("[60, 5, 7]"), "NUMERATOR", new SqlInt32(4)));
      // Quantity 60 of rebate 6 reaches the step of 80 (column 2), not the one of 200 listed first.
      Assert.Equal("4.5", db.Evaluate("KOPL", "612", "KOPLCONTEXT", new SqlString("[60, 6, 7]")));
      // The second turnover, 3000, falls in the band up to 5000.
      Assert.Equal("4", db.Evaluate("TOOTS(1)", "1;635", "TOOTSCONTEXT", new SqlString("[100, 3000, 7000]")));
      // Partner 300's own list in March, the list for all partners in May.
      Assert.Equal("8.5", db.Evaluate("PromoPrice('15.03.2024')", "1;625", "PROMOPRICECONTEXT", new SqlString("[7, 300]")));
      Assert.Equal("9.5", db.Evaluate("PromoPrice('15.05.2024')", "1;625", "PROMOPRICECONTEXT", new SqlString("[7, 300]")));
      Assert.Equal("True", db.Evaluate("PAVIH", "637", "INVOICESHEADCONTEXT", new SqlInt32(900)));
      Assert.Equal("2.5", db.Evaluate("SumWithoutVAT", "628", "SUMWITHOUTVATCONTEXT", new SqlString("2,5")));
      // Integer arguments; this month's rebated turnover 42 in the 1 March band up to 100.
      Assert.Equal("4", db.Evaluate("MODOTS(0, 1, 0)", "1;613", "MODOTSCONTEXT", new SqlInt32(300),
        "DOCDATECONTEXT", new SqlString("15.03.2024")));
      // The second turnover, 42, in the same band.
      Assert.Equal("4", db.Evaluate("DTOOTS(1)", "1;635", "DTOOTSCONTEXT", new SqlString("[100, 42, 7000]"),
        "DOCDATECONTEXT", new SqlString("15.03.2024")));
      // Invoice 901's 50 falls in the band up to 1000.
      Assert.Equal("2", db.Evaluate("IOTS(0)", "1;627", "IOTSCONTEXT", new SqlInt32(901)));
      // Partner 302's turnover 32.5: the band up to 1000 (column 1, 10 / 2), and the 1 March band
      // up to 40 with serial number 7's price of 1 March (12 / 2).
      Assert.Equal("2", db.Evaluate("MOOTS(0, 1, 0)", "1;627", "MOOTSCONTEXT", new SqlInt32(302)));
      Assert.Equal("5", db.Evaluate("SOPL(0, 1, 0)", "1;612", "SOPLCONTEXT", new SqlString("[302, 7]")));
      Assert.Equal("6", db.Evaluate("SODPL(0, 1, 0)", "1;613", "SODPLCONTEXT", new SqlString("[302, 7]"),
        "DOCDATECONTEXT", new SqlString("25.03.2024")));
      // A thread whose culture writes decimals with a comma reads 2,5 (and prints it so).
      CultureInfo culture = CultureInfo.CurrentCulture;
      CultureInfo.CurrentCulture = new CultureInfo("bg-BG");
      try
      {
        Assert.Equal("2,5", db.Evaluate("BPLCol(2)", "1;626", "BPLCOLCONTEXT", new SqlString("['1', '2,5', '3', '4', '5', '6', '7', '8', '9', '10']")));
      }
      finally
      {
        CultureInfo.CurrentCulture = culture;
      }
    }
  }

  [Fact]
  public void DateBeforeTheFirstPriceGivesNoPrice()
  {
    using (var db = new StandInDatabase(Seed))
      Assert.Equal("0", db.Evaluate("DPriceBPL(1, '15.01.2024')", "1;606", "BASEPRICELISTCONTEXT", new SqlInt32(7)));
  }

  [Fact]
  public void QuantityBelowTheFirstStepTakesTheFirstStep()
  {
    using (var db = new StandInDatabase(Seed))
      Assert.Equal("1", db.Evaluate("MKO", "612", "MKOCONTEXT", new SqlString("[77, 4]")));
  }

  [Fact]
  public void MissingTurnoverContextIsRefused()
  {
    using (var db = new StandInDatabase(Seed))
    {
      var e = Assert.Throws<TargetInvocationException>(() => db.Evaluate("TOOTS(1)", "1;635"));
      Assert.Equal(string.Format(ParseConstants.S_InvalidVar, "", "TOOTSCONTEXT", "TOOTSCONTEXT"), e.InnerException.Message);
      // KOPL needs quantity, rebate and serial number.
      e = Assert.Throws<TargetInvocationException>(() => db.Evaluate("KOPL", "612", "KOPLCONTEXT", new SqlString("[60, 5]")));
      Assert.Equal(string.Format(ParseConstants.S_VarCountErr, "KOPLCONTEXT", 3, 2), e.InnerException.Message);
    }
  }
}
