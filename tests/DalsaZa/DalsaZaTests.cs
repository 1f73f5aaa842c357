/*
 * Drives the extended procedures of xp_DalsaZaellaneous directly, outside SQL Server. It covers
 * amounts in words, Bulgarian tax and Bulstat numbers, EU membership, record hashes, Telrelio
 * invoice sending, event log reading and password decoding. Procedures named xp_ return 0 on
 * success and hand their result back through an out parameter. Telrelio and the event log are
 * reached through environment variables the tests set.
 */
using System;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;
using xp_DalsaZaellaneous;

public class DalsaZaTests
{
    [Fact]
    public void AmountInWords()
    {
        // The first argument picks the language: 2 gives English, 1 gives Bulgarian. Cents are
        // written as digits after "and".
        Assert.Equal("One thousand two hundred thirty four EUR and 56", DalsaZaProcedures.fn_slovom(2, new SqlMoney(1234.56m), "EUR"));
        Assert.Equal("Хиляда сто двадесет и един BGN", DalsaZaProcedures.fn_slovom(1, new SqlInt32(1121), "BGN"));
        // decimal, numeric and bigint sums are converted too
        Assert.Equal("Twelve EUR and 50", DalsaZaProcedures.fn_slovom(2, new SqlDecimal(12.5m), "EUR"));
        // A whole sum without cents ends in "Only" instead of "and".
        Assert.Equal("Twelve EUR Only", DalsaZaProcedures.fn_slovom(2, new SqlInt64(12), "EUR"));
        string words;
        Assert.Equal(0, DalsaZaProcedures.xp_slovom(2, new SqlDecimal(12.5m), "EUR", out words));
        Assert.Equal("Twelve EUR and 50", words);
    }

    [Theory]
    [InlineData("BG175062401", true)]
    [InlineData("BG175062402", false)]
    [InlineData("", false)]
    public void TaxNumber(string number, bool correct)
    {
        bool ok;
        // The valid number and the same number with its last digit changed from 1 to 2 give
        // opposite results, so the last digit is checked against the rest.
        Assert.Equal(0, DalsaZaProcedures.xp_CheckTaxNumber(number, true, false, false, out ok));
        Assert.Equal(correct, ok);
    }

    [Theory]
    [InlineData("1750624010002", true)]
    [InlineData("175062402", false)]
    [InlineData("", false)]
    [InlineData("750101001", false, true)]
    public void Bulstat(string number, bool correct, bool physical = false)
    {
        bool ok;
        Assert.Equal(0, DalsaZaProcedures.xp_CheckBulstat(number, false, physical, out ok));
        Assert.Equal(correct, ok);
    }

    [Theory]
    [InlineData("XI123456789", true)]
    [InlineData("GB123456789", false)]
    [InlineData("", false)]
    public void EUMember(string number, bool member)
    {
        Assert.Equal(member, DalsaZaProcedures.xp_EUMember(number));
    }

    [Fact]
    public void RecordHash()
    {
        int h1, h2, h3, h4;
        SqlDecimal n = SqlDecimal.Null;
        // SqlDecimal.Null and SqlDateTime.Null fill the unused slots. The four expected ints pin
        // the exact hash, so any change in which fields are hashed, or in their order or format,
        // breaks this assert.
        Assert.Equal(0, DalsaZaProcedures.xp_CalcHashForStoredProc_ADO_Var("ACC-1", 1.5m, n, n, n, n, n, n, 42,
            new DateTime(2024, 3, 5, 13, 45, 0), new DateTime(2024, 3, 6), SqlDateTime.Null, 2.5, SqlDouble.Null, SqlDouble.Null, "X",
            out h1, out h2, out h3, out h4));
        Assert.Equal(new[] { -1146689868, -283421618, 265378101, -26455917 }, new[] { h1, h2, h3, h4 });
    }

    [Fact]
    public void TelrelioInvoice()
    {
        TelrelioStandIn service = TelrelioStandIn.Start(0);
        Environment.SetEnvironmentVariable("TELRELIO_SERVICE_URL", service.Url);
        string res;
        Assert.Equal(0, DalsaZaProcedures.xp_SendTelrelioInvoice(1001, "5,6", "10.50,20", out res));
        Assert.Equal(1, DalsaZaProcedures.xp_SendTelrelioInvoice(1001, "5,6", "10.50", out res));
        Assert.Equal("2 voucher numbers but 1 values", res);
        // an entry that does not parse is reported, not dropped
        Assert.Equal(1, DalsaZaProcedures.xp_SendTelrelioInvoice(1001, "5,6,7x", "10,2o,30", out res));
        // The values list also holds the bad entry "2o", but the error reported is the one for the
        // voucher number.
        Assert.Equal("Invalid voucher number: 7x", res);
        service.Stop();
        Assert.Equal(1, DalsaZaProcedures.xp_SendTelrelioInvoice(1001, "5,6", "10.50,20", out res));
        Assert.Contains("ConnectFailure", res);
    }

    [Fact]
    public void ReadEventLog()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        // The "local:" setting makes Mono keep the event log as files in the temporary directory,
        // which is deleted at the end.
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir);
        foreach (string m in new[] { "!!!Err_Stock below zero #53", "!!Err_Other session #54", "Plain message #53" })
            EventLog.WriteEntry("MSSQL$SQL2005", "Error: 50000 Severity: 16 State: 1 " + m, EventLogEntryType.Error);
        string messages;
        Assert.Equal(0, DalsaZaProcedures.xp_readeventlog(53, out messages));
        // Of the three entries, only the one starting with "!!!" and tagged with session #53 is
        // returned. Its text keeps everything after "State: 1 " up to the tag, including the
        // trailing space, and ends in CRLF.
        Assert.Equal("!!!Err_Stock below zero \r\n", messages);
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void DecodePassword()
    {
        // The encoded text is built from bytes through code page 1251, which maps each byte to one
        // character. The decoding key is the user name passed first.
        string encoded = Encoding.GetEncoding(1251).GetString(new byte[] { 0x96, 0xAD, 0xE2, 0xB9, 0xF4, 0x77, 0xB7, 0x02, 0x27, 0x0E });
        Assert.Equal("secret", DalsaZaProcedures.fn_DecodePass("ADMIN", encoded));
        // Decoded bytes above 127 are read back as code page 1251, the letters the text was stored in.
        encoded = Encoding.GetEncoding(1251).GetString(new byte[] { 0x7C, 0x59, 0x5F, 0x64, 0x5B, 0x86, 0xB6, 0x9B, 0x91, 0xB6 });
        Assert.Equal("квота7", DalsaZaProcedures.fn_DecodePass("GEORGI", encoded));
    }
}
