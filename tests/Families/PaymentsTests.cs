using System;
using System.Data.SqlTypes;
using System.Reflection;
using Xunit;

public class PaymentsTests
{
  const string Seed = "stubs/SqlServerStandIn/seeds/payments.sql";

  [Fact]
  public void PaymentWordsReadTheDocumentsInvoicesAndAccountStates()
  {
    using (var db = new StandInDatabase(Seed))
    {
      // Kind 10 is a cash document: its AccAmount; kind 23 (closing) has no CPRDOCBSUM2 column.
      Assert.Equal("500", db.Evaluate("PRDOCSUM", "901", "KINDPAYDOCCONTEXT", new SqlByte(10), "PAYRECDOCCONTEXT", new SqlInt32(300)));
      Assert.Equal("0", db.Evaluate("CPRDOCBSUM2", "901", "KINDPAYDOCCONTEXT", new SqlByte(23), "PAYRECDOCCONTEXT", new SqlInt32(300)));
      // Table 2 is CashDocuments: 3 reads UserFieldFloat3, 13 the number of the invoice linked through its detail.
      Assert.Equal("2.5", db.Evaluate("PayRecDigitSign(3)", "1;905", "PAYRECDOCCONTEXT", new SqlInt32(300), "PAYRECTABLECONTEXT", new SqlInt32(2)));
      Assert.Equal("7001", db.Evaluate("PayRecDigitSign(13)", "1;905", "PAYRECDOCCONTEXT", new SqlInt32(300),
        "PAYRECTABLECONTEXT", new SqlInt32(2), "PAYRECINVDETACCOUNTSIDCONTEXT", new SqlInt32(50)));
      // End of March: account 1 ends at 120 (10 March), account 2 at 70 (1 March); 3 is excluded.
      Assert.Equal("190", db.Evaluate("CASHACCSLS(3, '1-3#3')", "1;910"));
      // Cash document 300 has FreeNom2 = 15 and ElFreeNom2 = 7.
      Assert.Equal("True", db.Evaluate("PayRecFNE(711, 2, 15, [5, 7])", "1;911", "FNEPAYABLERECEIVABLECONTEXT", new SqlInt32(300)));
      Assert.Equal("False", db.Evaluate("PayRecFNE(711, 2, 15, [5])", "1;911", "FNEPAYABLERECEIVABLECONTEXT", new SqlInt32(300)));
      // 744: provised invoice 400 links invoice 51, whose partner 901 has ElFrNomNumber1 = 7.
      Assert.Equal("True", db.Evaluate("FNE(744, 5, [7])", "1;505", "FNEPAYABLERECEIVABLECONTEXT", new SqlInt32(400)));
      // Table 7 is the currency revaluation 400, linked to invoice 50 with partner 900.
      Assert.Equal("900", db.Evaluate("PRPartner", "907", "PAYRECDOCCONTEXT", new SqlInt32(400), "PAYRECTABLECONTEXT", new SqlInt32(7)));
    }
  }

  [Fact]
  public void BeginningBalanceReadsTheFirstOfTheMonthDayFirst()
  {
    // The words send '01.3.2024': a day-first login (dmy) reads it as 1 March. Account 1 then has
    // its 15 February end balance (80), account 2 its 1 March begin balance (50).
    using (var db = new StandInDatabase(Seed))
    {
      Assert.Equal("130", ClrProceduresTests.Evaluate(db.ConnectionString + ";Current Language=Bulgarian", "CASHACCPNS(3, '1-3#3')", "1;910"));
      // Under the English default (mdy) it is 3 January, before every state row.
      Assert.Equal("0", db.Evaluate("CASHACCPNS(3, '1-3#3')", "1;910"));
    }
    using (var db = new StandInDatabase("ABCDEFGHIJKLMNOP", new[] { Seed }))
      Assert.Equal("От името на базата данни не може да се извлече годината: \"ABCDEFGHIJKLMNOP\"",
        Assert.Throws<TargetInvocationException>(() => db.Evaluate("CASHACCPNS(3, '')", "1;910")).InnerException.Message);
  }

  [Theory]
  [InlineData("", "1190")]
  [InlineData("2,3", "1070")]
  [InlineData("#2", "1120")]
  public void CodeListsIncludeAndExcludeCashAccounts(string codes, string expected)
  {
    using (var db = new StandInDatabase(Seed))
      Assert.Equal(expected, db.Evaluate("CASHACCSLS(3, '" + codes + "')", "1;910"));
  }

  [Fact]
  public void InvoiceSumsTakeTheMonthOrEveryMonthUpToIt()
  {
    using (var db = new StandInDatabase(Seed))
    {
      // Settled (status 3) details of kind 10 cash documents: 120 due in March, 30 in January.
      Assert.Equal("120.0000", db.Evaluate("MSUMPRINV(3, 10, '', '', '')", "1;910"));
      Assert.Equal("150.0000", db.Evaluate("YSUMPRINV(3, 10, '', '', '')", "1;910"));
      Assert.Equal("30.0000", db.Evaluate("YSUMPRINV(3, 10, '2', '', '')", "1;910"));
    }
  }
}
