/*
 * Checks the word registry and the formula checker without any database. The first test pins the
 * word count and samples the enabled flag, group and tag of single words. The second test pairs
 * each group code with one formula and checks it under groups "1;code". It collects every failure,
 * so one run reports them all. It then requires every group found in the registry to appear in
 * that table, and confirms that a word is refused outside its own group.
 */
using System.Collections.Generic;
using System.Linq;
using DBNativeParser;
using MSSQLFunc;
using Xunit;

public class ExprWordsTests
{
  [Fact]
  public void RegistersEveryWord()
  {
    Dictionary<string, TExprWord> words = ExprWords.GetExprWordList();
    // Adding or removing a registered word changes this count, so it must be updated with the
    // registry.
    Assert.Equal(958, words.Count);
    // Only VarArrayOf and EvaluateExpr are registered disabled; the three-argument form enables.
    Assert.False(words["VarArrayOf"].Enabled);
    Assert.True(words["MGKOR2D"].Enabled);
    Assert.Equal("204", words["MGKOR2D"].Group);
    // The tag is a fixed number per word, so a renumbering shows up here.
    Assert.Equal(5216, words["SDHDCS"].Tag);
  }

  // One formula of every group code; each is checked (not calculated) with its group and group "1".
  private static readonly string[] GroupFormulas =
  {
    "1", "1 + 2", "2", "CURDATE",
    "111", "VHSDO", "112", "VRSDO",
    "200", "DT", "201", "GNS(3, 1)", "202", "MGOD(3, 1)", "203", "PKOR('501', '401')",
    "204", "MPKOR(3, '501', '401')", "205", "AP(1, 'DT')", "206", "NP(1, 'CT')", "207", "VK('BNB', 1, 1, 1)",
    "208", "D1", "209", "ANE(1)", "210", "BAL(2024, 3, 1, 10)", "211", "OBW('501', 2024, 3, 1)",
    "212", "PGLK(2024, 3, '501', 401)", "213", "TCA(1, 1)", "214", "SUM(1, 1)", "215", "DNOS", "216", "TBAL(1)",
    "217", "TOPR(1)", "218", "TOPP(1, 1)", "219", "TOSK(1, 1)", "220", "TKOL(1)", "221", "FOLDERMONTH",
    "222", "ARGFC", "223", "ARGND", "224", "LIST(1)", "230", "GNSfn(1, 1)", "231", "MGODfn(1, 1, 1)", "232", "P1",
    "233", "MonthAAD", "234", "MonthRF",
    "401", "Reval", "402", "AMR2BY", "403", "CReval", "404", "CExpRes", "405", "TAmSum", "406", "VUR",
    "407", "CVUR", "408", "StockNum", "409", "DateActMotion", "410", "NCAFN(1)", "411", "NCAFLT(1)",
    "412", "NCADATE(1)",
    "501", "QntSDR", "502", "VKSDH", "503", "Price1Inv", "504", "CoefM(1)", "505", "FNE(1, 1, [1, 2])",
    "506", "CMS(1, 1, 'A1')", "507", "SDHFST", "508", "SDNumber", "509", "STODateSign(1)", "510", "DAR(1, 1, 1)",
    "600", "CURPRICELIST", "601", "MFC", "602", "SDC", "603", "DSumRab(1, 1, 0, 1, 0, '01.01.2024')",
    "604", "FSumRab(1, 1, 0, 1, 0, '01.01.2024')", "605", "PriceBPL(1)", "606", "DPriceBPL(1, '01.01.2024')",
    "607", "FPriceBPL(1, '01.01.2024')", "608", "PricePL(1)", "609", "DPricePL(1, '01.01.2024')",
    "610", "FPricePL(1, '01.01.2024')", "611", "SDCM(1, 1)", "612", "MKO", "613", "MODOTS(0, 12, 1)",
    "614", "DMOOTS(0, 12, 1, '01.01.2024')", "615", "MKDO", "616", "DMKO('01.01.2024')", "617", "AHSMZ",
    "618", "ARSMZ", "619", "IHSMZ", "620", "IRSMZ", "621", "SumRab(1, 1, 0, 1, 0)", "622", "PTO1", "623", "STO1",
    "624", "ORPRB1", "625", "PromoPrice('01.01.2024')", "626", "BPLCol(1)", "627", "KOTS", "628", "SumWithoutVAT",
    "629", "PFN(1)", "630", "KFAK", "631", "SRQntSDR", "632", "FQntSDR", "633", "InvDigitSign(1)",
    "634", "InvDateSign(1)", "635", "TOOTS(1)", "636", "CTC", "637", "PAVIH", "638", "DSTORE(1)", "639", "IHSPAMO",
    "640", "IHLCNC", "641", "StoreSum",
    "801", "SAHSMZ", "802", "SARSMZ", "803", "SIHSMZ", "804", "SIRSMZ", "805", "SSRPRC", "806", "SKRow(1)",
    "807", "SPAVIH", "808", "SDSTORE(1)", "809", "SIHSPAMO", "810", "SINVDIGITSIGN(1)", "811", "SINVDATESIGN(1)",
    "901", "PRDOCSUM", "902", "PRDOCRT", "903", "PRIDSMO", "904", "PRISSMO", "905", "PayRecDigitSign(1)",
    "906", "PayRecDateSign(1)", "907", "PRPartHO", "908", "DARPR(1, 1, 1, 1)", "909", "PRIKPR",
    "910", "CASHACCPNS(3, '')", "911", "PayRecFNE(1, 1, 1, [2, 5])",
    "1001", "SCElKol(2024, 3, 1.5, 2, 10, 1, 1)",
  };

  /// <summary>
  /// Returns the checker's message, where an empty string means the formula passed; the formula is
  /// never calculated.
  /// </summary>
  private static string Check(string Formula, string Groups)
  {
    TDBNativeExprParser parser = TDBNativeExprParser.GetDBNativeExprParser(Formula, Groups);
    // The full registry is attached to this parser before the check, so the words in the formula
    // are looked up in it.
    TDBNativeExprParser.SetExprWordList(parser, ExprWords.GetExprWordList());
    return TDBNativeExprParser.CheckExprParser(parser);
  }

  [Fact]
  public void ChecksOneFormulaOfEveryGroupWithoutADatabase()
  {
    List<string> failed = new List<string>();
    // The table alternates group code and formula, hence the step of two and the read at i + 1.
    for (int i = 0; i < GroupFormulas.Length; i += 2)
    {
      string message = Check(GroupFormulas[i + 1], "1;" + GroupFormulas[i]);
      // Any non-empty message counts as a failure, stored with its group and formula for the
      // assertion text.
      if (message != string.Empty)
        failed.Add(GroupFormulas[i] + " " + GroupFormulas[i + 1] + ": " + message);
    }
    Assert.True(failed.Count == 0, string.Join("\n", failed));
    // Even indices hold the group codes.
    IEnumerable<string> covered = GroupFormulas.Where((s, i) => i % 2 == 0);
    // Except leaves each registry group that has no formula in the table, so a new group fails
    // here until a pair is added.
    Assert.Empty(ExprWords.GetExprWordList().Values.Select(w => w.Group).Distinct().Except(covered));
    // VHSDO belongs to group 111 in the table above, so under groups "1;112" it is refused with
    // the invalid-operator message.
    Assert.Equal(string.Format(ParseConstants.SInvalidOperator, "VHSDO"), Check("VHSDO + 1", "1;112"));
  }
}
