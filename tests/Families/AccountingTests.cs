using System;
using System.Data.SqlTypes;
using System.Reflection;
using DBNativeParser;
using Xunit;

// The accounting words (groups 200-234) through xp_evaluate against the stand-in with the rows of
// seeds/accounting.sql: accounting month 3, account 411 (either side) with elements 7 and 8.
public class AccountingTests
{
  const string Seed = "stubs/SqlServerStandIn/seeds/accounting.sql";

  [Fact]
  public void AccountingWordsReadTheSeededRows()
  {
    using (var db = new StandInDatabase(Seed))
    {
      Assert.Equal("3", db.Evaluate("DOCMONTH", "221", "ACCDOCCONTEXT", new SqlInt32(555)));
      Assert.Equal("0", db.Evaluate("DOCMONTH", "221", "ACCDOCCONTEXT", DBNull.Value));
      Assert.Equal("150", db.Evaluate("ASSUM(NULL, S)", "1;208", "DOCUMENTNUMBER", new SqlInt32(555)));
      // InOrder '12' of 411: position 2 is value 2, which a one-value context lacks; no account gives no value.
      Assert.Equal("5", db.Evaluate("AP(1, 'DT')", "1;205", "ACCOUNTDEBIT", new SqlString("411"), "APD", new SqlString("[5]")));
      Assert.Null(db.Evaluate("AP(2, 'DT')", "1;205", "ACCOUNTDEBIT", new SqlString("411"), "APD", new SqlString("[5]")));
      Assert.Null(db.Evaluate("AP(1, 'DT')", "1;205", "ACCOUNTDEBIT", DBNull.Value, "APD", new SqlString("[5]")));
      Assert.Equal("3", db.Evaluate("ACCMONTH", "200"));
      Assert.Equal("2024", db.Evaluate("ACCYEAR", "200"));
      Assert.Equal("1.95", db.Evaluate("VK('2024-03-05', 3, 36, 1)", "1;207"));
      Assert.Equal("100", db.Evaluate("GNS(411, 7)", "1;201"));
      Assert.Equal("5", db.Evaluate("PKOR1C(411, 702)", "1;203"));
      Assert.Equal("70", db.Evaluate("MPKOR(2, 411, 702)", "1;204"));
      Assert.Equal("100", db.Evaluate("FAN(2024, 3, 1, NULL, NULL, 1, 1, NULL, NULL)", "1;210"));
      Assert.Equal("30", db.Evaluate("TCA(2, 1)", "1;213", "TCACONTEXT", new SqlString("[10, 20]")));
      Assert.Equal("0", db.Evaluate("TCA(2, 1)", "1;213", "TCACONTEXT", DBNull.Value));
      // Context values written with a decimal comma.
      Assert.Equal("3.5", db.Evaluate("SUM(1, 2)", "1;214", "SUMCONTEXT", new SqlString("['2,5', '1']")));
      Assert.Equal("2.5", db.Evaluate("TKOL(1)", "1;220", "TKOLCONTEXT", new SqlString("[2, '2,5']")));
      // The AN2 marker skips the InOrder check of its position (411's first position is a number).
      Assert.Equal("D411|AN2", db.Evaluate("ANPRD(411, AN2)", "1;200", "AN2CONTEXT", new SqlString("X")));
    }
  }

  [Fact]
  public void TurnoversAndBalancesFollowSideMonthAndElement()
  {
    using (var db = new StandInDatabase(Seed))
    {
      // Element 8 has a credit opening balance of 60; all of 411 nets to a debit of 40.
      Assert.Equal("0", db.Evaluate("GND(411, 8)", "1;201"));
      Assert.Equal("60", db.Evaluate("GNK(411, 8)", "1;201"));
      Assert.Equal("40", db.Evaluate("GNS(411)", "1;201"));
      Assert.Equal("60", db.Evaluate("GNNK(411)", "1;201"));
      // With month 0, MSLD1 is the debit balance GND1 (24 - 15), not the analytic GNND1 (24).
      Assert.Equal("9", db.Evaluate("GND1(411)", "1;201"));
      Assert.Equal("24", db.Evaluate("GNND1(411)", "1;201"));
      Assert.Equal("9", db.Evaluate("MSLD1(0, 411)", "1;202"));
      // The month alone against months 1 through it.
      Assert.Equal("30", db.Evaluate("POD(411)", "1;201"));
      Assert.Equal("95", db.Evaluate("GOD(411)", "1;201"));
      Assert.Equal("65", db.Evaluate("MGOD(2, 411)", "1;202"));
      Assert.Equal("7", db.Evaluate("GKOR1C(411, 702)", "1;203"));
      // FAN: rows 1 through 2 of column 1; a range end needs one start value.
      Assert.Equal("130", db.Evaluate("FAN(2024, 3, 1, 10, 20, 1, 1, NULL, 2)", "1;210"));
      Exception e = Assert.Throws<TargetInvocationException>(() => db.Evaluate("FAN(2024, 3, 1, NULL, NULL, NULL, 1, NULL, 2)", "1;210"));
      Assert.Equal(string.Format(ParseConstants.S_InvalidParamValue, 2, "ред/колона", "FAN"), e.InnerException.Message);
    }
  }
}
