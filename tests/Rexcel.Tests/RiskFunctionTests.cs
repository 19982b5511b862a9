/*
 * Checks the risk, measure, classification, stress, benchmark, performance, yield, backtest and
 * cash-flow formulas against values recomputed from data/assets.json, read from the test's output
 * folder. F turns short asset names into quoted ids, enters the formula through ApiFixture.Formula
 * and returns the cell grid; Near compares numbers with a relative tolerance of 1e-5, absolute
 * when the expected value is below 1; Fails expects #N/A plus the message ErrorHelper recorded for
 * that cell on Sheet1. Expected values come from the table's price, volatility, usdRate, coupon
 * and history fields, e.g. a position VaR of quantile × volatility × sqrt(horizon / 250) ×
 * quantity × price. Each test writes only to its own cells.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ExcelDna.Integration;
using Ixdaria.Rexcel.Addin.Gui;
using Ixdaria.Rexcel.Common.Config;
using IxdariaApi;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Rexcel.Tests
{
    /// <summary>The risk functions (recco/v2) from formulas, against the stand-in's formulas on its asset table.</summary>
    [Collection("api")]
    public class RiskFunctionTests
    {
        /// <summary>
        /// Standard normal quantiles at 90, 95 and 99 percent, used as VaR multipliers in the
        /// expected values.
        /// </summary>
        private const double Z90 = 1.2815515655446004, Z95 = 1.6448536269514722, Z99 = 2.3263478740408408;

        /// <summary>
        /// Short names written in the formulas and the ids F puts in their place; the UNKNOWN id is
        /// not in the table.
        /// </summary>
        private static readonly Dictionary<string, string> Ids = new Dictionary<string, string>
        {
            ["ROG"] = "isin/CH0012032048", ["NESN"] = "isin/CH0038863350", ["AAPL"] = "isin/US0378331005", ["CONF"] = "isin/CH0224397213",
            ["UST"] = "isin/US912810TM09", ["GOLD"] = "cash/XAU", ["SAP"] = "isin/DE0007164600", ["UNKNOWN"] = "isin/XX0000000000",
            ["WARRANT"] = "isin/CH1300000009"
        };

        /// <summary>
        /// Loaded once for the class; the file must be copied to data/ beside the test assembly.
        /// </summary>
        private static readonly List<JObject> Table = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "assets.json")))["assets"].Cast<JObject>().ToList();

        /// <summary>
        /// Accepts a short name or a full id such as "cash/EUR"; First throws for an id missing
        /// from the table, so UNKNOWN cannot be looked up here.
        /// </summary>
        private static JObject Asset(string name) => Table.First(asset => (string)asset["id"] == (Ids.TryGetValue(name, out var id) ? id : name));
        private static double P(string name) => (double)Asset(name)["price"];
        private static double Vol(string name) => (double)Asset(name)["volatility"];
        /// <summary>
        /// Value of one unit of the currency in CHF from the two USD rates: with usdRate 1.00 for
        /// USD and 1.10 for CHF, Chf("USD") = 1.00 / 1.10 ≈ 0.909.
        /// </summary>
        private static double Chf(string currency) => (double)Asset("cash/" + currency)["usdRate"] / (double)Asset("cash/CHF")["usdRate"];
        private static List<double> History(string name) => Asset(name)["history"].Values<double>().ToList();
        /// <summary>
        /// Root of the sum of squares, e.g. Norm(3, 4) = 5; the expected values combine asset risks
        /// this way, as if uncorrelated.
        /// </summary>
        private static double Norm(params double[] values) => Math.Sqrt(values.Sum(value => value * value));

        /// <summary>Enters a formula: asset names (ROG, …) become their ids, ' becomes ".</summary>
        private static object[,] F(string cell, string formula) =>
            ApiFixture.Formula(cell, Ids.Aggregate(formula, (text, id) => text.Replace(id.Key, "'" + id.Value + "'")).Replace('\'', '"'));

        /// <summary>
        /// Null when no error is recorded for the cell.
        /// </summary>
        private static string Error(string cell) => ErrorHelper.Instance.GetError("Sheet1", cell)?.Error.Message;
        /// <summary>
        /// Accepts boxed doubles and numeric strings, parsed with the invariant culture.
        /// </summary>
        private static double N(object value) => Convert.ToDouble(value, CultureInfo.InvariantCulture);
        private static List<object> Column(object[,] grid, int column) => Enumerable.Range(0, grid.GetLength(0)).Select(row => grid[row, column]).ToList();
        private static List<object> Row(object[,] grid, int row) => Enumerable.Range(0, grid.GetLength(1)).Select(column => grid[row, column]).ToList();
        /// <summary>
        /// The "R" format round-trips, so a price written into a formula parses back to exactly the
        /// same double.
        /// </summary>
        private static string S(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        /// <summary>
        /// With expected 2000 a difference up to 0.02 passes; with expected 0.3 up to 1e-5.
        /// </summary>
        private static void Near(double expected, object actual) => Assert.True(Math.Abs(expected - N(actual)) <= 1e-5 * Math.Max(1, Math.Abs(expected)), $"expected {expected}, got {actual}");

        private static void Fails(string cell, string formula, string message)
        {
            Assert.Equal(ExcelError.ExcelErrorNA, F(cell, formula)[0, 0]);
            Assert.Equal(message, Error(cell));
        }

        [Fact]
        public void RiskMeasuresAtPositionsPortfolioAndContributions()
        {
            // Positions granularity gives one row per position; absolute CHF amounts over a 10-day
            // horizon at 99%.
            var var99 = F("A1", "=elVar('positions',{ROG,NESN},{10,5},'CHF',10,0.99,,'absolute',FALSE)");
            Near(Z99 * Vol("ROG") * Math.Sqrt(10 / 250.0) * 10 * P("ROG"), var99[0, 0]);
            Near(Z99 * Vol("NESN") * Math.Sqrt(10 / 250.0) * 5 * P("NESN"), var99[1, 0]);

            // The expected value has no horizon factor and is divided by the portfolio value, so
            // with the optional arguments left out the result is relative, at 95%.
            var var95 = F("A3", "=elRiskMeasure('var','portfolio',{ROG,NESN},{10,5},'CHF')");
            Near(Z95 * Norm(Vol("ROG") * 10 * P("ROG"), Vol("NESN") * 5 * P("NESN")) / (10 * P("ROG") + 5 * P("NESN")), var95[0, 0]);
            // The expected shortfall must exceed the VaR of the same portfolio.
            Assert.True(N(F("A4", "=elEs('portfolio',{ROG,NESN},{10,5},'CHF')")[0, 0]) > N(var95[0, 0]));

            // Three contribution rows fill A5:A7, so the portfolio figure goes to A8; the
            // contributions must add up to it.
            var contributions = F("A5", "=elVolatility('contributions',{ROG,NESN,AAPL},{10,5,2},'CHF')");
            Near(N(F("A8", "=elVolatility('portfolio',{ROG,NESN,AAPL},{10,5,2},'CHF')")[0, 0]), Column(contributions, 0).Sum(N));

            // ewr functions take weights instead of quantities, so no prices appear in the
            // expected value.
            Near(Z95 * Norm(0.6 * Vol("ROG"), 0.4 * Vol("NESN")), F("A9", "=ewrVar('portfolio',{ROG,NESN},{0.6,0.4},'CHF')")[0, 0]);
            // The second row is the volatility of the second asset alone.
            Near(Vol("NESN"), F("A10", "=ewrRiskMeasure('volatility','positions',{ROG,NESN},{0.6,0.4},'CHF')")[1, 0]);
            Fails("A12", "=elRiskMeasure('vaar','positions',{ROG},{10},'CHF')", "Unknown risk measure vaar");
        }

        [Fact]
        public void RiskMeasureAggregatedByTaxons()
        {
            // Taxons are a column with one path per position; the result lists the parent Equity
            // first, then each child.
            var taxons = F("C1", "=elRiskMeasureTaxons('var','portfolio',{ROG,NESN,AAPL},{10,5,2},'CHF',{'Equity/CH';'Equity/CH';'Equity/US'})");
            Assert.Equal(new object[] { "Equity", "Equity/CH", "Equity/US" }, Column(taxons, 0));
            // The root row equals the VaR of the whole portfolio.
            Near(N(F("C4", "=elVar('portfolio',{ROG,NESN,AAPL},{10,5,2},'CHF')")[0, 0]), taxons[0, 1]);
            // Equity/US holds only AAPL, so its relative VaR is Z95 times that asset's volatility.
            Near(Z95 * Vol("AAPL"), taxons[2, 1]);

            // The empty arguments keep their defaults; the last TRUE adds a third column with each
            // taxon's weight.
            var weighted = F("C5", "=ewrRiskMeasureTaxons('var','contributions',{ROG,NESN,AAPL},{0.5,0.3,0.2},'CHF',{'Equity/CH';'Equity/CH';'Equity/US'},,,,,,,TRUE)");
            // 0.5 + 0.3 = 0.8 for Equity/CH, 0.2 for Equity/US and 1 at the root, rounded to 9
            // digits to drop float noise.
            Assert.Equal(new[] { 1, 0.8, 0.2 }, Column(weighted, 2).Select(weight => Math.Round(N(weight), 9)));
            // Contributions are additive: the root equals the sum of its two children.
            Near(N(weighted[0, 1]), N(weighted[1, 1]) + N(weighted[2, 1]));
            // Two taxons for three positions: the last position has none.
            Fails("C8", "=elRiskMeasureTaxons('var','portfolio',{ROG,NESN,AAPL},{10,5,2},'CHF',{'Equity/CH';'Equity/CH'})", "Taxons are missing for position isin/US0378331005");
        }

        [Fact]
        public void CurrentMeasures()
        {
            var npv = F("E1", "=elCurrentMeasure('npv','positions',{ROG,AAPL},{10,2},'CHF','absolute')");
            Near(10 * P("ROG"), npv[0, 0]);
            // The USD position is converted at Chf("USD").
            Near(2 * P("AAPL") * Chf("USD"), npv[1, 0]);
            // Without quantities each row is the value of one unit; for cash/EUR that is the CHF
            // value of one euro.
            var unit = F("E3", "=elCurrentNpv({ROG,'cash/EUR'},'CHF')");
            Near(P("ROG"), unit[0, 0]);
            Near(Chf("EUR"), unit[1, 0]);

            // The equity has zero duration, so the bond's contribution equals the portfolio
            // duration.
            var contributions = F("E5", "=elCurrentMeasure('duration','contributions',{ROG,CONF},{10,100},'CHF')");
            Assert.Equal(0.0, N(contributions[0, 0]));
            Near(N(F("E7", "=elCurrentMeasure('duration','portfolio',{ROG,CONF},{10,100},'CHF')")[0, 0]), contributions[1, 0]);
            // Quantities left out, one row per asset.
            var durations = F("E8", "=elCurrentMeasure('duration','positions',{CONF,UST},,'CHF')");
            // Equal weights give the plain mean of the two durations.
            Near((N(durations[0, 0]) + N(durations[1, 0])) / 2, F("E10", "=ewrCurrentMeasure('duration','portfolio',{CONF,UST},{0.5,0.5},'CHF')")[0, 0]);
            Fails("E11", "=elCurrentMeasure('rho','positions',{ROG},{10},'CHF')", "Unknown current measure rho");
        }

        [Fact]
        public void AssetMeasures()
        {
            // Current yield in percent is 100 × coupon / price; the equity has no coupon, so its
            // row (G3) is #N/A with a message.
            var yields = F("G1", "=elAssetMeasure({CONF,UST,ROG},'current-yield')");
            Near(100 * (double)Asset("CONF")["coupon"] / P("CONF"), yields[0, 0]);
            Near(100 * (double)Asset("UST")["coupon"] / P("UST"), yields[1, 0]);
            Assert.Equal(ExcelError.ExcelErrorNA, yields[2, 0]);
            Assert.Equal("The measure current-yield is not available for Roche Holding AG", Error("G3"));
            // Years to maturity counted from today on a 365-day year, so both sides depend on the
            // run date.
            Near(((DateTime)Asset("UST")["maturity"] - DateTime.Today).TotalDays / 365, F("G4", "=elAssetMeasure({UST},'expected-time-to-maturity')")[0, 0]);
        }

        [Fact]
        public void ClassificationsAndTheirMethodologies()
        {
            // With no methodology named, the default gives the first column; 2020q3 lowers the
            // second asset's class from 6 to 5.
            Assert.Equal(new object[] { 6.0, 6.0, 4.0 }, Column(F("I1", "=elPrc({ROG,NESN,CONF})"), 0));
            Assert.Equal(new object[] { 6.0, 5.0, 4.0 }, Column(F("I4", "=elPrc({ROG,NESN,CONF},'2020q3')"), 0));

            // The relative 95% VaR must lie in the band 0.05–0.1 so the class is 3 plus the
            // position in the band, e.g. 0.075 gives 3.5.
            var chf = Norm(Z95 * Vol("ROG") * 10 * P("ROG"), Z95 * Vol("CONF") * 100 * P("CONF")) / (10 * P("ROG") + 100 * P("CONF"));
            Assert.InRange(chf, 0.05, 0.1);
            Near(3 + (chf - 0.05) / 0.05, F("I7", "=elPrg({ROG,CONF},{10,100},'CHF')")[0, 0]);
            // In the USD case the band is 0.15–0.25, width 0.1, and the class starts at 6.
            var usd = Norm(0.5 * Vol("ROG"), 0.5 * Vol("AAPL"));
            Assert.InRange(usd, 0.15, 0.25);
            Near(6 + (usd - 0.15) / 0.1, F("I8", "=ewrPrg({ROG,AAPL},{0.5,0.5},'USD')")[0, 0]);

            Assert.Equal(new object[] { "2017q4", "2020q3" }, Column(F("K1", "=elPrcMethodology()"), 0));
            // TRUE returns the methodology's detail table; row 1 names the measure and row 11
            // holds the lower bounds.
            var details = F("K3", "=elPrcMethodology('2020q3',TRUE)");
            Assert.Equal(new object[] { "Measure", "var" }, Row(details, 1).Take(2));
            Assert.Equal(new object[] { "Minimum value", 0.0, 0.01, 0.05, 0.12, 0.25, 0.4, 0.6 }, Row(details, 11));
            Assert.Equal(new object[] { "CHF", "EUR", "USD" }, Column(F("K20", "=elPrgMethodology()"), 0));
            // Row 3 of the EUR methodology holds its band values.
            Assert.Equal(new object[] { "Value", 0.0, 0.02, 0.05, 0.1, 0.15, 0.25, 0.4 }, Row(F("K24", "=elPrgMethodology('EUR')"), 3));
            Fails("K30", "=elPrcMethodology('2099q1')", "Methodology with name 2099q1 was not found");
            Fails("K31", "=elPrgMethodology('JPY')", "Methodology with currency JPY was not found. The fallback methodology is CHF");
        }

        [Fact]
        public void StressScenariosDriversAndDistributions()
        {
            // Value in CHF of the gold quantity 2.
            var gold = 2 * Chf("XAU");
            var pnl = F("M1", "=elStressScenario('pnl','positions',1,{ROG,CONF,GOLD},{10,100,2},'CHF','absolute')");
            // Scenario 1 moves the three positions by −45%, +6% and +5%; both sides are rounded to
            // 6 decimals before comparing.
            Assert.Equal(new[] { -0.45 * 10 * P("ROG"), 0.06 * 100 * P("CONF"), 0.05 * gold }.Select(v => Math.Round(v, 6)), Column(pnl, 0).Select(v => Math.Round(N(v), 6)));
            var total = 10 * P("ROG") + 100 * P("CONF") + gold;
            // Portfolio granularity gives the shocked value changes summed and divided by the
            // total value.
            Near((-0.25 * 10 * P("ROG") - 0.18 * 100 * P("CONF") - 0.08 * gold) / total, F("M4", "=elScenarioPnl({ROG,CONF,GOLD},3,'portfolio',{10,100,2},'CHF')")[0, 0]);
            Near(-0.09, F("M5", "=ewrStressScenario('pnl','portfolio',4,{ROG,CONF},{0.5,0.5},'CHF')")[0, 0]);

            // An absolute driver move of −5 per unit of the bond, over 100 units, expressed
            // relative to the position value times that value.
            Near(-5 / P("CONF") * 100 * P("CONF"), F("M6", "=elStressDriverPnl('portfolio','GOVT_BONDS','absolute',-5,{ROG,CONF},{10,100},'CHF','absolute')")[0, 0]);
            // A relative −20% on EQUITY_WORLD moves the equity by −0.2 and leaves the bond at 0.
            Assert.Equal(new object[] { -0.2, 0.0 }, Column(F("M7", "=ewrStressDriverPnl('positions','EQUITY_WORLD','relative',-0.2,{ROG,CONF},{0.5,0.5},'CHF')"), 0));

            // The last argument lays the result out as a row (TRUE) or a column (FALSE); with this
            // data both methods give the same values.
            var row = F("M10", "=ewrDistribution('pnl','portfolio','historical-innovations',10,{ROG,CONF},{0.5,0.5},'CHF',TRUE)");
            var column = F("N11", "=ewrDistribution('pnl','portfolio','historical-returns',10,{ROG,CONF},{0.5,0.5},'CHF',FALSE)");
            Assert.Equal(Row(row, 0), Column(column, 0));
            // Entry index 8 of the row is Z90 × portfolio volatility × sqrt(10 / 250).
            Near(Z90 * Norm(0.5 * Vol("ROG"), 0.5 * Vol("CONF")) * Math.Sqrt(10 / 250.0), row[0, 8]);
            // An unknown asset in the positions leaves the distribution the same as with the known
            // asset alone.
            Assert.Equal(Row(F("M12", "=ewrDistribution('pnl','positions','historical-innovations',10,{ROG},{0.5},'CHF',TRUE)"), 0),
                Row(F("M13", "=ewrDistribution('pnl','positions','historical-innovations',10,{ROG,UNKNOWN},{0.5,0.5},'CHF',TRUE)"), 0));
            Fails("M30", "=elStressScenario('pnl','positions',99,{ROG},{10},'CHF')", "Stress scenario 99 was not found");
        }

        [Fact]
        public void BenchmarkMeasures()
        {
            // Portfolio weights from the position values, e.g. values 3000 and 1000 give 0.75 and
            // 0.25.
            var (rog, nesn) = (10 * P("ROG") / (10 * P("ROG") + 5 * P("NESN")), 5 * P("NESN") / (10 * P("ROG") + 5 * P("NESN")));
            // Active weight times volatility per asset; the third asset is only in the benchmark,
            // so its active weight is −0.3.
            Near(Norm((rog - 0.4) * Vol("ROG"), (nesn - 0.3) * Vol("NESN"), -0.3 * Vol("CONF")),
                F("O1", "=elTrackingError({ROG,NESN},{10,5},{ROG,NESN,CONF},'weight',{0.4,0.3,0.3},'CHF')")[0, 0]);
            // With the 'quantity' scheme the benchmark amounts are turned into weights from the
            // values.
            var (bRog, bConf) = (10 * P("ROG") / (10 * P("ROG") + 20 * P("CONF")), 20 * P("CONF") / (10 * P("ROG") + 20 * P("CONF")));
            // The second asset is only in the portfolio and the third only in the benchmark, so
            // their full weights enter the norm.
            Near(Norm(rog - bRog, nesn, bConf), F("O2", "=elL2Distance({ROG,NESN},{10,5},{ROG,CONF},'quantity',{10,20},'CHF')")[0, 0]);
            // A portfolio equal to its benchmark has beta 1; the empty argument takes the default
            // scheme.
            Near(1, F("O3", "=elBeta({ROG,NESN},{10,5},{ROG,NESN},,{10,5},'CHF')")[0, 0]);
            // Weight gaps of 0.1 and 0.1 give sqrt(0.02).
            Near(Norm(0.1, 0.1), F("O4", "=ewrL2Distance({ROG,NESN},{0.6,0.4},{ROG,NESN},,{0.5,0.5},'CHF')")[0, 0]);
            // Only the first asset is common, so the covariance is 0.6 × 0.5 × σ², divided by the
            // benchmark variance of both its assets.
            Near(0.6 * 0.5 * Math.Pow(Vol("ROG"), 2) / (0.25 * Math.Pow(Vol("ROG"), 2) + 0.25 * Math.Pow(Vol("CONF"), 2)),
                F("O5", "=ewrBeta({ROG,NESN},{0.6,0.4},{ROG,CONF},'weight',{0.5,0.5},'CHF')")[0, 0]);
            // 'weights' is not a valid scheme; 'weight' is.
            Fails("O6", "=elTrackingError({ROG},{10},{ROG},'weights',{1},'CHF')", "Invalid value weights for parameter BenchmarkAmountScheme");
        }

        [Fact]
        public void RiskFactorExposures()
        {
            // TRUE adds the header row; each following row is one position, with a column per
            // exposure type.
            var aggregate = F("Q1", "=elRiskFactorExposureAggregate('positions',{ROG,CONF,'cash/EUR'},{10,100,1000},'CHF',TRUE)");
            Assert.Equal(new object[] { "RiskFreeZCBonds", "RiskyZCBonds", "Underlyings", "Cash" }, Row(aggregate, 0));
            // The equity's whole value is an Underlyings exposure.
            Assert.Equal(new[] { 0, 0, 10 * P("ROG"), 0 }, Row(aggregate, 1).Select(N));
            Assert.InRange(N(aggregate[2, 0]), 100 * P("CONF"), 100 * (P("CONF") + 1.25)); // dirty value: the accrued coupon is under one coupon
            // 1000 euros appear in the Cash column at their CHF value.
            Near(1000 * Chf("EUR"), aggregate[3, 3]);

            // One asset, not an array; the last argument names the exposure columns wanted.
            var full = F("Q10", "=elRiskFactorExposureFull('positions',ROG,10,'CHF','UnderlyingsSpot,Cash')");
            Assert.Equal(new object[] { Ids["ROG"], "Name", "UnderlyingsSpot", "Cash" }, Row(full, 0));
            Assert.Equal(new object[] { Ids["ROG"], "Roche Holding AG", 10 * P("ROG") }, Row(full, 1).Take(3));
            // The third row, leaving out column 2, holds the currency cells and a zero cash
            // exposure.
            Assert.Equal(new object[] { "CHF", "CHF", 0.0 }, Row(full, 2).Where((value, i) => i != 2));

            var weighted = F("Q20", "=EwrRiskFactorExposureAggregate('positions',{ROG,CONF},{0.5,0.5},'CHF')");
            // Weighted, the equity's underlying exposure is its weight 0.5.
            Assert.Equal(0.5, N(weighted[0, 2]));
            // The bond exposure is its weight plus at most one coupon's share of the price.
            Assert.InRange(N(weighted[1, 0]), 0.5, 0.5 * (1 + 1.25 / P("CONF")));
            Fails("Q30", "=elRiskFactorExposureFull('positions',ROG,10,'CHF','Bonds')", "Invalid value Bonds for parameter ExposureTypes");
        }

        [Fact]
        public void PerformanceMeasures()
        {
            // Return over the whole stored history, last value over first minus 1.
            double Return(string name) => History(name).Last() / History(name).First() - 1;
            // Absolute expected return is that return times the position value.
            Near(Return("ROG") * 10 * P("ROG"), F("S1", "=elPerformanceMeasure('expected-return','market-assumptions','positions',{ROG,AAPL},{10,2},'CHF','absolute')")[0, 0]);
            // Sharpe ratio here is return divided by volatility, with no rate subtracted.
            Near(Return("AAPL") / Vol("AAPL"), F("S3", "=elPerformanceMeasure('sharpe-ratio','market-assumptions','positions',{ROG,AAPL},{10,2},'CHF')")[1, 0]);
            // Equal weights give the mean of the two returns.
            Near((Return("ROG") + Return("AAPL")) / 2, F("S5", "=ewrPerformanceMeasure('expected-return','market-assumptions','portfolio',{ROG,AAPL},{0.5,0.5},'CHF')")[0, 0]);
            Fails("S6", "=ewrPerformanceMeasure('expected-return','market-assumptions','portfolio',{ROG,AAPL},{0.5,0.5},'CHF','absolute')",
                "An absolute measure type cannot be computed for a weighted portfolio");
        }

        [Fact]
        public void YieldSolving()
        {
            // Solving at the table's clean price must give the yield elAssetMeasure reports.
            var ytm = N(F("U1", "=elYieldSolving('ytm',CONF," + S(P("CONF")) + ",'clean','CHF')")[0, 0]);
            Near(ytm, F("U2", "=elAssetMeasure({CONF},'ytm')")[0, 0]);
            // Reading the same number as a dirty price means a lower clean price, hence a higher
            // yield.
            Assert.True(N(F("U3", "=elYieldSolving('ytm',CONF," + S(P("CONF")) + ",'dirty','CHF')")[0, 0]) > ytm);
            // The same price of 85 CHF converted to USD; the result must match the CHF computation
            // with a numeric date argument below.
            var inUsd = F("U4", "=elYieldSolving('ytm',UST," + S(85 * Chf("CHF") / Chf("USD")) + ",'clean','USD','2025-01-15')")[0, 0];
            Near(N(inUsd), F("U5", "=elYieldSolving('ytm',UST,85,'clean','CHF',45672)")[0, 0]);
            // The same 85 read as USD gives another yield, so the currency argument takes part.
            Assert.NotEqual(N(inUsd), N(F("U6", "=elYieldSolving('ytm',UST,85,'clean','USD','2025-01-15')")[0, 0]));
            Fails("U7", "=elYieldSolving('ytm',CONF,104,'cleen','CHF')", "Invalid value cleen for parameter PriceType");
        }

        [Fact]
        public void BacktestsAndExPostMeasures()
        {
            // Portfolio value in CHF at history index month, with index 0 as the start.
            double Value(int month) => 10 * History("ROG")[month] + 2 * History("AAPL")[month] * Chf("USD");
            var backtest = F("W1", "=elBacktest('performance','portfolio',{ROG,AAPL},{10,2},'CHF','2023-12-31','2024-12-31')");
            // 13 rows: the start date plus one row per month.
            Assert.Equal(13, backtest.GetLength(0));
            // The first row carries the start date and zero performance.
            Assert.Equal(new object[] { "2023-12-31", 0.0 }, Row(backtest, 0));
            Near(Value(12) / Value(0) - 1, backtest[12, 1]);
            Near(Value(12) / Value(0) - 1, F("W20", "=elExPostMeasure('performance','portfolio',{ROG,AAPL},{10,2},'CHF','2023-12-31','2024-12-31')")[0, 0]);

            var quarterly = F("Y1", "=ewrBacktest('performance','portfolio',{ROG,CONF},{0.5,0.5},'CHF','2023-12-31','2024-12-31','none','quarterly')");
            // Quarterly frequency keeps the start date and each quarter end.
            Assert.Equal(new object[] { "2023-12-31", "2024-03-31", "2024-06-30", "2024-09-30", "2024-12-31" }, Column(quarterly, 0));
            // The weighted result is 0.5 × each asset's growth minus 1.
            Near(0.5 * History("ROG")[12] / History("ROG")[0] + 0.5 * History("CONF")[12] / History("CONF")[0] - 1, quarterly[4, 1]);

            // Largest 1 − value / running maximum, e.g. 100, 120, 90 gives 1 − 90/120 = 0.25.
            double Drawdown(List<double> x) => x.Select((value, k) => 1 - value / x.Take(k + 1).Max()).Max();
            var drawdowns = F("Y10", "=ewrExPostMeasure('max-drawdown','positions',{ROG,AAPL},{0.5,0.5},'CHF','2023-12-31','2024-12-31')");
            Near(Drawdown(History("ROG")), drawdowns[0, 0]);
            Near(Drawdown(History("AAPL")), drawdowns[1, 0]);
            // Position-level backtests accept a single asset only.
            Fails("Y20", "=elBacktest('price','positions',{ROG,AAPL},{10,2},'CHF','2023-12-31','2024-06-30')", "Only one asset can be used for backtest at position level");
        }

        [Fact]
        public void CashFlows()
        {
            var coupon = 100 * (double)Asset("UST")["coupon"] / 2; // per 100 nominal, semi-annual
            // Monthly buckets with a flow become columns; the equity has no flows, so its row is
            // all empty strings.
            var monthly = F("AA1", "=elCashFlow('expected-values','positions',{CONF,UST,ROG},{100,10,5},'CHF','2025-01-01','2026-12-31','monthly')");
            Assert.Equal(new object[] { "2025-05", "2025-06", "2025-11", "2026-05", "2026-06", "2026-11" }, Row(monthly, 0));
            // 100 units of the bond at 100 nominal pay 100 × 100 × coupon.
            Near(100 * 100 * (double)Asset("CONF")["coupon"], monthly[1, 1]);
            // The USD bond's semi-annual coupon on 10 units, converted to CHF.
            Near(10 * coupon * Chf("USD"), monthly[2, 0]);
            Assert.All(Row(monthly, 3), value => Assert.Equal("", value));

            // TRUE adds a type column whose header cell is empty; daily columns carry exact dates.
            var daily = F("AA10", "=elCashFlow('expected-values','positions',{UST},{10},'USD','2025-01-01','2025-12-31','daily',TRUE)");
            Assert.Equal(new object[] { "", "2025-05-15", "2025-11-15" }, Row(daily, 0));
            Assert.Equal("coupon", daily[1, 0]);
            Assert.All(Row(daily, 1).Skip(1), value => Near(10 * coupon, value));

            // The extra flags list every month of the period, even without flows, giving 12
            // columns.
            var allDates = F("AA20", "=elCashFlow('expected-values','portfolio',{CONF,UST},{100,10},'CHF','2025-01-01','2025-12-31','monthly',FALSE,TRUE,TRUE)");
            Assert.Equal(12, allDates.GetLength(1));
            // The last FALSE lays the dates down a column and keeps only dates with flows.
            var byColumn = F("AA30", "=elCashFlow('expected-values','portfolio',{CONF,UST},{100,10},'CHF','2025-01-01','2025-12-31','daily',FALSE,TRUE,FALSE,FALSE)");
            Assert.Equal(new object[] { "2025-05-15", "2025-06-27", "2025-11-15" }, Column(byColumn, 0));
            // The non-empty values of the all-months row equal the column version.
            Assert.Equal(Row(allDates, 1).Where(value => !"".Equals(value)), Column(byColumn, 1));
            Fails("AA40", "=elCashFlow('expected-values','portfolio',{CONF},{100},'CHF','2025-01-01','2025-12-31','daily',TRUE)",
                "Displaying cashflow types is not supported for portfolio granularity");
            Fails("AA41", "=elCashFlow('expected-values','positions',{UNKNOWN},{10},'USD','2025-01-01','2025-12-31','daily',TRUE,TRUE,FALSE,FALSE)", "The asset was not found");
        }

        [Fact]
        public void DiversificationBenefit()
        {
            // Position values in CHF and volatilities, in the same order as the formula.
            var values = new[] { 10 * P("ROG"), 5 * P("NESN"), 2 * P("AAPL") * Chf("USD") };
            var sigmas = new[] { Vol("ROG"), Vol("NESN"), Vol("AAPL") };
            // Each position's risk as its value share times its volatility.
            var ws = values.Select((value, i) => value / values.Sum() * sigmas[i]).ToArray();
            // Prices given explicitly in CHF; the benefit is 1 − combined risk / sum of risks,
            // e.g. two risks of 0.1 give 1 − 0.1414 / 0.2 ≈ 0.29.
            var given = F("AC1", "=elDiversificationBenefit('var',{ROG,NESN,AAPL},{10,5,2},{" + S(P("ROG")) + "," + S(P("NESN")) + "," + S(P("AAPL") * Chf("USD")) + "},'CHF')");
            Near(1 - Norm(ws) / ws.Sum(), given[0, 0]);
            // The quantile cancels in the ratio, so volatility gives the same benefit as VaR, and
            // leaving out the prices uses the table's.
            Near(N(given[0, 0]), F("AC2", "=elDiversificationBenefit('volatility',{ROG,NESN,AAPL},{10,5,2},,'CHF')")[0, 0]);
            var weighted = new[] { 0.5 * Vol("ROG"), 0.5 * Vol("CONF") };
            Near(1 - Norm(weighted) / weighted.Sum(), F("AC3", "=ewrDiversificationBenefit('es',{ROG,CONF},{0.5,0.5},'CHF')")[0, 0]);
            // Currency has no default and is required.
            Fails("AC4", "=elDiversificationBenefit('var',{ROG},{10})", "Missing mandatory parameter Currency");
        }

        [Fact]
        public void PortfolioWeightToQuantity()
        {
            // 100000 CHF split by weight, e.g. 0.5 gives 50000 / price units.
            var quantities = F("AE1", "=elPortWeightToQuantity({ROG,WARRANT,CONF},{0.5,0.3,0.2},'CHF',100000)");
            Near(50000 / P("ROG"), quantities[0, 0]);
            Near(20000 / P("CONF"), quantities[2, 0]);
            // The second asset's NPV is 0, so no quantity can be derived for it.
            Assert.Equal(ExcelError.ExcelErrorNA, quantities[1, 0]);
            Assert.Equal("Net Present Value of Asset cannot be 0", Error("AE2"));
        }

        [Fact]
        public void MoreThan100PositionsGoInSeveralRequestsAndComeBackInOrder()
        {
            // 250 positions cycle through three names with quantities 1 to 250.
            var names = new[] { "ROG", "NESN", "CONF" };
            var npv = F("AG1", "=elCurrentMeasure('npv','positions',{" + string.Join(",", Enumerable.Range(0, 250).Select(i => names[i % 3])) + "},{"
                + string.Join(",", Enumerable.Range(1, 250)) + "},'CHF','absolute')");
            // Entry i must be (i + 1) times the price of names[i % 3], in the order sent.
            Assert.Equal(Enumerable.Range(0, 250).Select(i => Math.Round((i + 1) * P(names[i % 3]), 6)), Column(npv, 0).Select(value => Math.Round(N(value), 6)));
        }

        [Fact]
        public void PortfolioWithAnUnknownAssetIsPartial()
        {
            // The unknown asset is dropped, the second column reads "Partial" and the value equals
            // the portfolio without it.
            var partial = F("AI1", "=elVar('portfolio',{ROG,UNKNOWN,NESN},{10,5,5},'CHF')");
            Assert.Equal("Partial", partial[0, 1]);
            Assert.Equal(N(F("AI2", "=elVar('portfolio',{ROG,NESN},{10,5},'CHF')")[0, 0]), N(partial[0, 0]));
        }

        [Fact]
        public void UnknownAssetShowsItsErrorInItsOwnRow()
        {
            // Only the unknown asset's row, AK2, shows #N/A; the other rows keep their own values.
            var positions = F("AK1", "=elEs('positions',{ROG,UNKNOWN,NESN},{10,5,5},'CHF')");
            Assert.Equal(ExcelError.ExcelErrorNA, positions[1, 0]);
            Assert.Equal("The asset was not found", Error("AK2"));
            Assert.Equal(new[] { positions[0, 0], positions[2, 0] }, Column(F("AK5", "=elEs('positions',{ROG,NESN},{10,5},'CHF')"), 0));
        }

        [Fact]
        public void PortfolioWithAnAssetOutsideTheUniverseIsPartial()
        {
            // a server of its own: no other test has added SAP to its universe
            var server = new ApiServer(ApiFixture.FreePort(), ApiFixture.ApiKey);
            // Started on a free port; the old URL is kept so it can be restored.
            server.Start();
            var url = Configuration.Instance.GetIxdariaURL();
            try
            {
                Configuration.Instance.SetIxdariaURL(server.Url);
                // With the limiter on, SAP lies outside this server's universe.
                F("AM1", "=AdmelEnableUniverseLimiter()");
                var partial = F("AM2", "=elVar('portfolio',{ROG,SAP},{10,5},'CHF')");
                Assert.Equal(new object[] { N(F("AM3", "=elVar('portfolio',{ROG},{10},'CHF')")[0, 0]), "Partial" }, new[] { N(partial[0, 0]), partial[0, 1] });
                // A backtest of an asset outside the universe together with an unknown one fails
                // as not found.
                Fails("AM4", "=elBacktest('performance','portfolio',{SAP,UNKNOWN},{10,5},'CHF','2023-12-31','2024-03-31')", "The asset was not found");
            }
            finally
            {
                // URL restored first, then the limiter turned off, then the private server
                // stopped.
                Configuration.Instance.SetIxdariaURL(url);
                F("AM1", "=AdmelDisableUniverseLimiter()");
                server.Stop();
            }
        }

        [Fact]
        public void MetalQuantitiesInAnotherUnitAreSentInTroyOunces()
        {
            try
            {
                Configuration.Instance.SetMetalUnit(MetalUnit.Gram);
                // In grams, 311.034768 is 10 troy ounces, so the gold value is that of 10 units.
                var npv = F("AO1", "=elCurrentMeasure('npv','positions',{GOLD,ROG},{311.034768,10},'USD','absolute')");
                Near(10 * (double)Asset("GOLD")["usdRate"], npv[0, 0]);
                // The equity converted from CHF to USD.
                Near(10 * P("ROG") * Chf("CHF") / Chf("USD"), npv[1, 0]);
            }
            finally
            {
                // Restores troy ounces for the other tests.
                Configuration.Instance.SetMetalUnit(MetalUnit.TroyOunce);
            }
        }
    }
}
