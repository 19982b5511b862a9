// Stand-in for the Ixdaria risk engine (recco/v2): each route answers from the request and the asset table by the
// one plain formula written at its handler. Common rules: position value v = amount × price × rate (amount 1 when
// absent; bonds count in units of 100 nominal) or, under the weight scheme, the weight itself; rate(a → b) =
// usdRate(cash/a) / usdRate(cash/b), into the request currency ("local": the asset's own at positions granularity,
// the first known asset's otherwise). measureType defaults to relative. Unknown asset: that result has status 404
// "The asset was not found" in a 200 answer; a portfolio result with unknown assets has status 206. A request a
// route cannot serve gets 400 (404 for an unknown scenario or stress driver) with {"detail"}, so does a
// positions-granularity request with more than 100 positions (the API's limit per request; not for taxons).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace IxdariaApi
{
    public partial class ApiServer
    {
        private const string AssetNotFound = "The asset was not found";
        private const double DaysPerYear = 250;
        private static readonly string[] AllLevels = { "positions", "portfolio", "contributions" };
        private static readonly string[] NoContributions = { "positions", "portfolio" };

        private void AddReccoRoutes()
        {
            Recco("risk-measures/([^/]+)/granularities/([^/]+)", RiskMeasures);
            Recco("risk-measures/([^/]+)/granularities/([^/]+)/aggregations/taxons", RiskMeasureTaxons);
            Recco("asset-measures/([^/]+)", AssetMeasures);
            Recco("current-measures/([^/]+)/granularities/([^/]+)", CurrentMeasures);
            Recco("stress-scenarios/([^/]+)/granularities/([^/]+)", StressScenarios);
            Recco("distribution-scenarios/([^/]+)/granularities/([^/]+)", DistributionScenarios);
            Recco("classifications/prc/positions", Prc);
            Recco("classifications/prg/portfolio", Prg);
            Add("GET", "/recco/v2/classifications/prc/methodologies", request => ApiResponse.Json(200, Assets.PrcMethodologies));
            Add("GET", "/recco/v2/classifications/prg/methodologies", request => ApiResponse.Json(200, Assets.PrgMethodologies));
            Recco("solving/bond-yield/([^/]+)", SolveBondYield);
            Recco("benchmark-measures/([^/]+)/granularities/([^/]+)", BenchmarkMeasures);
            Recco("risk-factors-exposures/granularities/([^/]+)", RiskFactorsExposures);
            Recco("performance-measures/([^/]+)/granularities/([^/]+)", PerformanceMeasures);
            Recco("backtest/granularities/([^/]+)", Backtest);
            Recco("ex-post-measures/granularities/([^/]+)", ExPostMeasures);
            Recco("cash-flow/([^/]+)/granularities/([^/]+)", CashFlow);
        }

        /// <summary>A POST route whose handler answers 200 with the JSON it returns, or the status of the ReccoException it throws.</summary>
        private void Recco(string pattern, Func<ApiRequest, JToken, JToken> handler)
        {
            Add("POST", "/recco/v2/" + pattern, request =>
            {
                try
                {
                    return ApiResponse.Json(200, handler(request, request.Json()));
                }
                catch (ReccoException e)
                {
                    return ApiResponse.Problem(e.Status, e.Message);
                }
            });
        }

        // R_i = k·σ_h,i·|v_i| (RiskMultiple, ScaledSigma); portfolio R = √Σ R_i² (no correlation); contribution
        // c_i = R_i²/R (they add up to R). Relative: R_i/|v_i|, R/|Σv|, c_i/|Σv|.
        private JToken RiskMeasures(ApiRequest request, JToken body)
        {
            var risk = ReadRisk(request, body);
            return Output(Results(risk.Book, risk.Level, line => Value(risk.Position(line)), known => Value(risk.Portfolio)));
        }

        // Per taxonomy: a "Position" result per position (as in risk-measures, positions figure at portfolio level) and a
        // "Taxon" result per taxon and each of its '/'-parents over the known positions under it: positions Σ R_i,
        // portfolio √Σ R_i², contributions Σ c_i; relative: / |Σv| of those positions (of the portfolio for contributions).
        // 206 when an unknown asset is under the taxon.
        private JToken RiskMeasureTaxons(ApiRequest request, JToken body)
        {
            var risk = ReadRisk(request, body);
            var book = risk.Book;
            string TaxonOf(Line line, string taxonomy) => (string)line.Taxons?.FirstOrDefault(t => (string)t["taxonomy"] == taxonomy)?["taxon"];
            var taxonomies = book.Lines.Where(line => line.Taxons != null).SelectMany(line => line.Taxons.Select(t => (string)t["taxonomy"])).Distinct();
            return Output(new JArray(taxonomies.Select(taxonomy =>
            {
                var positions = book.Lines.Select(line => Keyed(line.Key, line.Asset == null ? NotFound() : Value(risk.Position(line)), "Position"));
                var taxons = book.Lines.Select(line => TaxonOf(line, taxonomy)?.Split('/')).Where(parts => parts != null)
                    .SelectMany(parts => parts.Select((part, i) => string.Join("/", parts.Take(i + 1)))).Distinct()
                    .Select(taxon =>
                    {
                        var under = book.Lines.Where(line => TaxonOf(line, taxonomy) is string t && (t == taxon || t.StartsWith(taxon + "/"))).ToList();
                        var known = under.Where(line => line.Asset != null).ToList();
                        if (known.Count == 0)
                        {
                            return Keyed(taxon, NotFound(), "Taxon");
                        }

                        var value = risk.Level == "portfolio" ? risk.Of(known)
                            : risk.Level == "contributions" ? known.Sum(risk.Contribution) : known.Sum(risk.Single);
                        var per = !risk.Relative ? 1 : Math.Abs(risk.Level == "contributions" ? book.Total : known.Sum(line => line.Value));
                        var status = under.Count > known.Count ? Status(206, under.Where(line => line.Asset == null).Select(line => AssetNotFound + ": " + line.Id)) : Status(200);
                        return Keyed(taxon, new JObject { ["status"] = status, ["value"] = value / per }, "Taxon");
                    });
                return new JObject { ["taxonomy"] = taxonomy, ["results"] = new JArray(positions.Concat(taxons)) };
            })));
        }

        // Per asset (key = the id as sent), bonds only: ytm = ytc = ytp (no call or put schedule in the table) = the yield
        // that reprices the bond's flows after today to its table price (clean) + accrued; current-yield = 100·coupon/price;
        // expected-time-to-maturity = years to maturity. Other assets, and the structured-product measures
        // (autocall-on-next-observation, no-autocall, barrier-hit: no table asset has them) → status 422 for the asset.
        private JToken AssetMeasures(ApiRequest request, JToken body)
        {
            var measure = request.Param(1);
            var structured = new[] { "autocall-on-next-observation", "no-autocall", "barrier-hit" };
            if (!structured.Concat(new[] { "ytm", "ytc", "ytp", "current-yield", "expected-time-to-maturity" }).Contains(measure))
            {
                throw Bad($"Unknown asset measure {measure}");
            }

            return Output(new JArray(body["assets"].Select(item => (string)item["asset"]).Select(id =>
            {
                var asset = Assets.Find(id);
                if (asset == null || (string)asset["assetClass"] != "bond" || structured.Contains(measure))
                {
                    return Keyed(id, asset == null ? NotFound() : Unavailable(measure, asset));
                }

                var today = DateTime.Today;
                var price = (double)asset["price"];
                return Keyed(id, Value(measure == "current-yield" ? 100 * (double)asset["coupon"] / price
                    : measure == "expected-time-to-maturity" ? Years(today, (DateTime)asset["maturity"])
                    : Yield(asset, today, price + Accrued(asset, today))));
            })));
        }

        // m = k·v with, per asset, npv and delta k = 1 (every table asset is linear in its price), gamma, vega, theta and
        // cva k = 0 (no optionality, no counterparty risk), and for bonds duration k = D (modified duration at the ytm of
        // the table price), convexity k = C, DV01 and CS01 k = D·0.0001 (0 for other assets). Relative: k. Portfolio
        // Σ k_i·v_i (relative: / |Σv|); contributions k_i·v_i (relative: / |Σv|).
        private JToken CurrentMeasures(ApiRequest request, JToken body)
        {
            var measure = request.Param(1);
            var (level, book, relative) = ReadRequest(request, body, 2, AllLevels);
            bool IsBond(Line line) => (string)line.Asset["assetClass"] == "bond";
            Func<Line, double> K;
            switch (measure.ToLowerInvariant())
            {
                case "npv": case "delta": K = line => 1; break;
                case "gamma": case "vega": case "theta": case "cva": K = line => 0; break;
                case "duration": K = line => IsBond(line) ? Sensitivities(line.Asset).Duration : 0; break;
                case "convexity": K = line => IsBond(line) ? Sensitivities(line.Asset).Convexity : 0; break;
                case "dv01": case "cs01": K = line => IsBond(line) ? Sensitivities(line.Asset).Duration * 0.0001 : 0; break;
                default: throw Bad($"Unknown current measure {measure}");
            }

            var per = Per(relative, book.Known);
            return Output(Results(book, level,
                line => Value(level == "contributions" ? K(line) * line.Value / per : relative ? K(line) : K(line) * line.Value),
                known => Value(known.Sum(line => K(line) * line.Value) / per)));
        }

        // Two request shapes share this path: scenarios.stresses present = stress drivers, else stress scenarios.
        // Scenarios (scenarios.ids): P&L = Σ v × the scenario's shock for the asset's class, one value per scenario id.
        // Drivers: P&L = Σ v × r over the assets of the driver's class (0 for others), r = shock value when relative,
        // value/price (price change in the asset's currency) when absolute, one value per stress key.
        // Relative: / |Σv|. The time horizon plays no part (instant shocks).
        private JToken StressScenarios(ApiRequest request, JToken body)
        {
            OnlyMeasure(request, "pnl");
            var (level, book, relative) = ReadRequest(request, body, 2, NoContributions);
            var stresses = body["scenarios"]["stresses"];
            var field = stresses != null ? "key" : "id";
            var shocks = stresses?.Select(stress =>
            {
                var id = (string)stress["stressDriver"]["id"];
                var driver = StressDrivers.FirstOrDefault(d => (string)d["id"] == id) ?? throw Bad($"Stress driver {id} was not found", 404);
                var shock = stress["stressDriver"]["shock"];
                var absolute = (string)shock["type"] == "absolute";
                return (Key: (string)stress["key"], Shock: (Func<Line, double>)(line => (string)line.Asset["assetClass"] != (string)driver["assetClass"] ? 0
                    : absolute ? (double)shock["value"] / (double)line.Asset["price"] : (double)shock["value"]));
            }).ToList() ?? body["scenarios"]["ids"].Values<int>().Select(id =>
            {
                var scenario = Scenarios.FirstOrDefault(s => (int)s["id"] == id) ?? throw Bad($"Stress scenario {id} was not found", 404);
                return (Key: id.ToString(), Shock: (Func<Line, double>)(line => (double)scenario["shocks"][(string)line.Asset["assetClass"]]));
            }).ToList();
            return Output(Results(book, level, lines => new JObject
            {
                ["scenarios"] = new JArray(shocks.Select(s => new JObject { [field] = s.Key, ["value"] = lines.Sum(line => line.Value * s.Shock(line)) / Per(relative, lines) }))
            }));
        }

        // Scenarios "1".."9": P&L_k = Φ⁻¹(k/10)·√Σ(σ_h,i·v_i)², σ_h = σ·√(timeHorizon/250), for every scenarios.type
        // (historical-innovations, historical-returns). Relative: / |Σv|.
        private JToken DistributionScenarios(ApiRequest request, JToken body)
        {
            OnlyMeasure(request, "pnl");
            var (level, book, relative) = ReadRequest(request, body, 2, NoContributions);
            var horizon = (double)body["scenarios"]["timeHorizon"];
            return Output(Results(book, level, lines =>
            {
                var spread = Math.Sqrt(lines.Sum(line => Math.Pow((double)line.Asset["volatility"] * Math.Sqrt(horizon / DaysPerYear) * line.Value, 2)));
                return new JObject { ["scenarios"] = new JArray(Enumerable.Range(1, 9).Select(k => new JObject { ["id"] = k.ToString(), ["value"] = Quantile(k / 10.0) * spread / Per(relative, lines) })) };
            }));
        }

        // Per position: the methodology's measure, relative, of the asset alone (k·σ_h as in risk-measures, with the
        // methodology's context and time horizon); PRC = the grade of the interval [minValue, maxValue) holding it
        // (the last one above). Methodology: prc.methodology, else the default one; unknown → 400.
        private JToken Prc(ApiRequest request, JToken body)
        {
            var name = (string)body["prc"]?["methodology"];
            var methodology = Assets.PrcMethodologies.FirstOrDefault(m => name == null ? (bool)m["default"] : (string)m["id"] == name)
                ?? throw Bad($"Unknown PRC methodology {name}");
            var k = RiskMultiple((string)methodology["measure"], (double?)methodology["context"]["confidenceLevel"] ?? 0.95);
            var intervals = methodology["bounds"]["intervals"].ToList();
            return Output(Results(ReadBook(body["portfolio"], "positions"), "positions", line =>
            {
                var figure = k * ScaledSigma(line.Asset, methodology["context"], methodology["scenarios"]);
                return Value((double)(intervals.FirstOrDefault(i => figure < (double)i["maxValue"]) ?? intervals.Last())["grade"]);
            }, null));
        }

        // The methodology of the portfolio currency (else the default one): its measure, relative, of the portfolio
        // (√Σ(k·σ_h,i·v_i)²/|Σv| as in risk-measures); PRG = the grade interpolated linearly between the bound points
        // (value → grade), clamped to the first and last.
        private JToken Prg(ApiRequest request, JToken body)
        {
            var book = ReadBook(body["portfolio"], "portfolio");
            var methodology = Assets.PrgMethodologies.FirstOrDefault(m => (string)m["currency"] == book.Currency) ?? Assets.PrgMethodologies.First(m => (bool)m["default"]);
            var k = RiskMultiple((string)methodology["measure"], (double?)methodology["context"]["confidenceLevel"] ?? 0.95);
            var points = methodology["bounds"]["points"].Select(p => (Grade: (double)p["grade"], Value: (double)p["value"])).ToList();
            return Output(Results(book, "portfolio", null, known =>
            {
                var figure = Math.Sqrt(known.Sum(line => Math.Pow(k * ScaledSigma(line.Asset, methodology["context"], methodology["scenarios"]) * line.Value, 2))) / Math.Abs(book.Total);
                var upper = points.FindIndex(p => p.Value >= figure);
                if (upper <= 0)
                {
                    return Value(upper == 0 ? points[0].Grade : points.Last().Grade);
                }

                var (low, high) = (points[upper - 1], points[upper]);
                return Value(low.Grade + (high.Grade - low.Grade) * (figure - low.Value) / (high.Value - low.Value));
            }));
        }

        // Per asset: the price, converted to the bond's currency (rate(currency → bond currency); "local" = as is), is the
        // dirty price, or the clean one + accrued at valueDate (default today) for priceType clean (the default);
        // ytm = ytc = ytp = the yield that reprices the flows after valueDate to it (bisection); current-yield =
        // 100·coupon/clean price. Non-bonds → status 422 for that asset.
        private JToken SolveBondYield(ApiRequest request, JToken body)
        {
            var measure = request.Param(1);
            if (!new[] { "ytm", "ytc", "ytp", "current-yield" }.Contains(measure))
            {
                throw Bad($"Unknown yield measure {measure}");
            }

            return Output(new JArray(body["assets"].Select(item =>
            {
                var asset = Assets.Find((string)item["asset"]);
                if (asset == null || (string)asset["assetClass"] != "bond")
                {
                    return Keyed((string)item["key"], asset == null ? NotFound() : Unavailable(measure, asset));
                }

                var currency = ((string)item["currency"])?.ToUpperInvariant();
                var price = (double)item["price"] * (currency == null || currency == "LOCAL" ? 1 : Rate(currency) / Rate((string)asset["currency"]["id"]));
                var valueDate = ((DateTime?)item["valueDate"] ?? DateTime.Today).Date;
                var dirty = (string)item["priceType"] == "dirty";
                var clean = dirty ? price - Accrued(asset, valueDate) : price;
                return Keyed((string)item["key"], Value(measure == "current-yield" ? 100 * (double)asset["coupon"] / clean : Yield(asset, valueDate, clean + Accrued(asset, valueDate))));
            })));
        }

        // Weights w = v/Σv per asset id in each portfolio (0 where absent), σ_h per asset (ScaledSigma), no correlation
        // between assets: tracking-error √Σ((w_P − w_B)·σ_h)², beta Σ w_P·w_B·σ_h² / Σ w_B²·σ_h², l2-distance √Σ(w_P − w_B)².
        // One "portfolio" result, 206 when either portfolio has unknown assets.
        private JToken BenchmarkMeasures(ApiRequest request, JToken body)
        {
            var measure = request.Param(1);
            if (!new[] { "tracking-error", "beta", "l2-distance" }.Contains(measure))
            {
                throw Bad($"Unknown benchmark measure {measure}");
            }

            Level(request, 2, "portfolio");
            var portfolio = ReadBook(body["portfolio"], "portfolio");
            var benchmark = ReadBook(body["benchmark"], "portfolio");
            var combined = new Book { Lines = portfolio.Lines.Concat(benchmark.Lines).ToList() };
            return Output(Results(combined, "portfolio", null, known =>
            {
                Dictionary<string, double> Weights(Book book) => book.Known.GroupBy(line => (string)line.Asset["id"]).ToDictionary(g => g.Key, g => g.Sum(line => line.Value) / book.Total);
                var (wp, wb) = (Weights(portfolio), Weights(benchmark));
                var assets = known.GroupBy(line => (string)line.Asset["id"]).Select(g => (
                    P: wp.TryGetValue(g.Key, out var p) ? p : 0, B: wb.TryGetValue(g.Key, out var b) ? b : 0,
                    S: ScaledSigma(g.First().Asset, body["context"], body["scenarios"]))).ToList();
                return Value(measure == "tracking-error" ? Math.Sqrt(assets.Sum(a => Math.Pow((a.P - a.B) * a.S, 2)))
                    : measure == "beta" ? assets.Sum(a => a.P * a.B * a.S * a.S) / assets.Sum(a => a.B * a.B * a.S * a.S)
                    : Math.Sqrt(assets.Sum(a => Math.Pow(a.P - a.B, 2))));
            }));
        }

        // Per position (positions granularity only): a bond (all table bonds are government) → one risk-free zero-coupon bond per payment day
        // (its currency, timeToMaturity in years, value = v/price × flow × (1 + y/f)^(−f·t) at the bond's ytm);
        // equity and commodity → one underlying (spot = v, volatility 0: no optionality); cash → cash {currency, v}.
        // cash is {book currency, 0} for the others; value = v.
        private JToken RiskFactorsExposures(ApiRequest request, JToken body)
        {
            var book = ReadBook(body["portfolio"], Level(request, 1, "positions"));
            return Output(Results(book, "positions", line =>
            {
                var asset = line.Asset;
                var kind = (string)asset["assetClass"];
                var id = (string)asset["id"];
                var result = new JObject { ["value"] = line.Value, ["riskFreeZCBonds"] = new JArray(), ["riskyZCBonds"] = new JArray(), ["underlyings"] = new JArray() };
                result["cash"] = new JObject { ["currency"] = kind == "cash" ? (string)asset["currency"]["id"] : book.Currency ?? (string)asset["currency"]["id"], ["value"] = kind == "cash" ? line.Value : 0 };
                if (kind == "bond")
                {
                    var today = DateTime.Today;
                    var f = (int)asset["couponFrequency"];
                    var y = Yield(asset, today, (double)asset["price"] + Accrued(asset, today));
                    result["riskFreeZCBonds"] = new JArray(Flows(asset, today).GroupBy(flow => flow.Date).Select(g => new JObject
                    {
                        ["currency"] = (string)asset["currency"]["id"], ["timeToMaturity"] = Years(today, g.Key),
                        ["value"] = line.Value / (double)asset["price"] * g.Sum(flow => flow.Amount) * Math.Pow(1 + y / f, -f * Years(today, g.Key))
                    }));
                }
                else if (kind != "cash")
                {
                    var publicIds = new JObject { ["isin"] = id.StartsWith("isin/") ? id.Substring(5) : null, ["name"] = (string)asset["name"] };
                    result["underlyings"] = new JArray(new JObject { ["underlying"] = id, ["publicIds"] = publicIds, ["underlyingType"] = kind, ["spot"] = line.Value, ["volatility"] = 0 });
                }

                return result;
            }, null));
        }

        // Method market-assumptions only. expected-return r = last/first history price − 1 (the table's year of
        // history); sharpe-ratio r/σ. Portfolio: r = Σ v_i·r_i / Σv, σ = √Σ(v_i·σ_i)² / |Σv|. Absolute expected-return
        // r·v (r·Σv); sharpe-ratio is the same in both.
        private JToken PerformanceMeasures(ApiRequest request, JToken body)
        {
            var measure = request.Param(1);
            if ((string)body["method"]?["type"] != "market-assumptions" || (measure != "expected-return" && measure != "sharpe-ratio"))
            {
                throw Bad($"Unknown performance measure {measure} or method {(string)body["method"]?["type"]}");
            }

            var (level, book, relative) = ReadRequest(request, body, 2, NoContributions);
            double Return(Line line) => AssetTable.History(line.Asset).Last() / AssetTable.History(line.Asset).First() - 1;
            return Output(Results(book, level, lines =>
            {
                var value = lines.Sum(line => line.Value);
                var r = lines.Sum(line => line.Value * Return(line)) / value;
                var sigma = Math.Sqrt(lines.Sum(line => Math.Pow(line.Value * (double)line.Asset["volatility"], 2))) / Math.Abs(value);
                return Value(measure == "sharpe-ratio" ? r / sigma : relative ? r : r * value);
            }));
        }

        // Path x_t = Σ u_i·P_i,t over the table's month-end history within [start, end (default today)], sampled every
        // 1 (weekly, monthly), 3 (quarterly) or 12 (annually) months; units u = amount × rate, or weight / P at the
        // first date (buy and hold: rebalancing is not modelled). For each sampled date t and each measure entry, its
        // PathFigure over the samples since the start (the last metricPeriod ones when given).
        private JToken Backtest(ApiRequest request, JToken body)
        {
            var level = Level(request, 1, NoContributions);
            var book = ReadBook(body["portfolio"], level);
            var measures = body["context"]["measures"].ToList();
            var sampling = measures.Select(m => (string)m["sampling"]).FirstOrDefault() ?? "monthly";
            var step = sampling == "quarterly" ? 3 : sampling == "annually" ? 12 : 1;
            var dates = Window(body["context"]["dates"]).Where((date, i) => i % step == 0).ToList();
            return Output(Results(book, level, lines => BacktestValues(lines, book, measures, dates, step)));
        }

        private JObject BacktestValues(List<Line> lines, Book book, List<JToken> measures, List<DateTime> dates, int step)
        {
            var path = ValuePath(lines, book, dates);
            return new JObject
            {
                ["values"] = new JArray(measures.Select(m => new JObject
                {
                    ["key"] = (string)m["key"],
                    ["timeseries"] = new JArray(dates.Select((date, t) =>
                    {
                        var from = (int?)m["metricPeriod"] is int period ? Math.Max(0, t - period) : 0;
                        return new JObject
                        {
                            ["date"] = date.ToString("yyyy-MM-dd"),
                            ["value"] = PathFigure((string)m["measure"], path.Skip(from).Take(t - from + 1).ToList(), dates.Skip(from).Take(t - from + 1).ToList(),
                                12.0 / step, (bool?)m["annualized"] ?? true, ((string)m["measureType"] ?? "relative") == "relative")
                        };
                    }))
                }))
            };
        }

        // The path x_t of backtest (monthly, no sampling) over the whole window; each measure entry's PathFigure over it.
        private JToken ExPostMeasures(ApiRequest request, JToken body)
        {
            var level = Level(request, 1, NoContributions);
            var book = ReadBook(body["portfolio"], level);
            var dates = Window(body["context"]["dates"]);
            var results = Results(book, level, lines =>
            {
                var path = ValuePath(lines, book, dates);
                return new JObject
                {
                    ["values"] = new JArray(body["context"]["measures"].Select(m => new JObject
                    {
                        ["key"] = (string)m["key"],
                        ["value"] = PathFigure((string)m["measure"], path, dates, 12, (bool?)m["annualized"] ?? true, ((string)m["measureType"] ?? "relative") == "relative")
                    }))
                };
            });
            foreach (var result in results.Where(result => result["values"] == null))
            {
                result["values"] = new JArray(body["context"]["measures"].Select(m => new JObject { ["key"] = (string)m["key"], ["value"] = null }));
            }

            return Output(results);
        }

        // Measure expected-values. Bond positions: amount × each flow of the bond (coupons of 100·coupon/frequency,
        // redemption 100) × rate, on its payment day (paymentBucket yyyy-MM-dd, the client buckets by day or month),
        // between dates.start (default today) and dates.end (default start + 2 years); relative: / |v|. Other assets have
        // none. Portfolio: the positions' flows summed per day and type (relative: / |Σv|).
        private JToken CashFlow(ApiRequest request, JToken body)
        {
            OnlyMeasure(request, "expected-values");
            var (level, book, relative) = ReadRequest(request, body, 2, NoContributions);
            var start = ((DateTime?)body["context"]?["dates"]?["start"] ?? DateTime.Today).Date;
            var end = ((DateTime?)body["context"]?["dates"]?["end"] ?? start.AddYears(2)).Date;
            return Output(Results(book, level, lines =>
            {
                var per = Per(relative, lines);
                var flows = lines.Where(line => (string)line.Asset["assetClass"] == "bond")
                    .SelectMany(line => Flows(line.Asset, start.AddDays(-1)).Where(flow => flow.Date <= end).Select(flow => (flow.Date, flow.Type, Value: line.Amount * flow.Amount * line.Fx)))
                    .GroupBy(flow => (flow.Date, flow.Type)).OrderBy(g => g.Key.Date).ThenBy(g => g.Key.Type);
                return new JObject
                {
                    ["schedule"] = new JArray(flows.Select(g => new JObject
                    {
                        ["paymentBucket"] = g.Key.Date.ToString("yyyy-MM-dd"), ["value"] = g.Sum(flow => flow.Value) / per, ["type"] = g.Key.Type, ["conditional"] = false
                    }))
                };
            }));
        }

        // ---- shared: book, results, risk, bonds, paths ----

        private class Line
        {
            public string Key { get; set; }
            public string Id { get; set; }

            /// <summary>The table row; null for an unknown asset.</summary>
            public JObject Asset { get; set; }

            public double Amount { get; set; }

            /// <summary>rate(asset currency → book currency); 1 for weights.</summary>
            public double Fx { get; set; }

            public double Value { get; set; }
            public JToken Taxons { get; set; }
        }

        private class Book
        {
            public List<Line> Lines { get; set; }
            public bool Weights { get; set; }
            public string Currency { get; set; }
            public List<Line> Known => Lines.Where(line => line.Asset != null).ToList();
            public double Total => Known.Sum(line => line.Value);
        }

        private class Risk
        {
            public Book Book { get; set; }
            public string Level { get; set; }
            public bool Relative { get; set; }

            /// <summary>R_i (absolute).</summary>
            public Func<Line, double> Single { get; set; }

            /// <summary>√Σ R_i² over <paramref name="lines"/> (absolute).</summary>
            public double Of(IEnumerable<Line> lines) => Math.Sqrt(lines.Sum(line => Math.Pow(Single(line), 2)));

            /// <summary>c_i = R_i² / R (absolute).</summary>
            public double Contribution(Line line) => Math.Pow(Single(line), 2) / Of(Book.Known);

            /// <summary>The portfolio's R, relative: / |Σv|.</summary>
            public double Portfolio => Of(Book.Known) / (Relative ? Math.Abs(Book.Total) : 1);

            /// <summary>A position's figure: c_i at contributions level (relative: / |Σv|), else R_i (relative: / |v_i|).</summary>
            public double Position(Line line) => Level == "contributions"
                ? Contribution(line) / (Relative ? Math.Abs(Book.Total) : 1)
                : Single(line) / (Relative ? Math.Abs(line.Value) : 1);
        }

        private class ReccoException : Exception
        {
            public int Status { get; }

            public ReccoException(int status, string message) : base(message)
            {
                Status = status;
            }
        }

        private static ReccoException Bad(string message, int status = 400) => new ReccoException(status, message);

        /// <summary>The granularity in route group <paramref name="group"/>, one of <paramref name="allowed"/> (400 otherwise).</summary>
        private static string Level(ApiRequest request, int group, params string[] allowed)
        {
            var level = request.Param(group);
            return allowed.Contains(level) ? level : throw Bad($"Granularity {level} is not supported by this measure");
        }

        /// <summary>400 unless route group 1 is <paramref name="measure"/>, the only measure the route has.</summary>
        private static void OnlyMeasure(ApiRequest request, string measure)
        {
            if (request.Param(1) != measure)
            {
                throw Bad($"Unknown measure {request.Param(1)}");
            }
        }

        /// <summary>The granularity (route group <paramref name="group"/>), body.portfolio valued at it, and whether body.context asks a relative figure.</summary>
        private (string Level, Book Book, bool Relative) ReadRequest(ApiRequest request, JToken body, int group, string[] levels)
        {
            var level = Level(request, group, levels);
            var book = ReadBook(body["portfolio"], level);
            return (level, book, Relative(body["context"], book));
        }

        /// <summary>The positions valued as the file header says (own currency for "local" at positions level).</summary>
        private Book ReadBook(JToken portfolio, string level)
        {
            var currency = ((string)portfolio["currency"])?.ToUpperInvariant();
            var local = currency == null || currency == "LOCAL";
            var book = new Book
            {
                Weights = (string)portfolio["amountScheme"] == "weight",
                Lines = portfolio["positions"].Select(position => new Line
                {
                    Key = (string)position["key"], Id = (string)position["asset"], Asset = Assets.Find((string)position["asset"]),
                    Amount = (double?)position["amount"] ?? 1, Taxons = position["taxons"]
                }).ToList()
            };
            book.Currency = local ? (string)book.Known.FirstOrDefault()?.Asset["currency"]["id"] : currency;
            foreach (var line in book.Known)
            {
                var own = (string)line.Asset["currency"]["id"];
                line.Fx = book.Weights ? 1 : Rate(own) / Rate(local && level == "positions" ? own : book.Currency);
                line.Value = book.Weights ? line.Amount : line.Amount * (double)line.Asset["price"] * line.Fx;
            }

            return book;
        }

        /// <summary>usdRate of cash/<paramref name="currency"/>; 400 for a currency the table does not have.</summary>
        private double Rate(string currency) => (double?)Assets.Find("cash/" + currency)?["usdRate"] ?? throw Bad($"Currency {currency} is not supported");

        /// <summary>measureType relative (the default); absolute on a weighted portfolio → 400.</summary>
        private static bool Relative(JToken context, Book book)
        {
            var relative = ((string)context?["measureType"] ?? "relative") == "relative";
            return relative || !book.Weights ? relative : throw Bad("An absolute measure type cannot be computed for a weighted portfolio");
        }

        private Risk ReadRisk(ApiRequest request, JToken body)
        {
            var (level, book, relative) = ReadRequest(request, body, 2, AllLevels);
            var context = body["context"];
            var k = RiskMultiple(request.Param(1), (double?)context?["confidenceLevel"] ?? 0.95);
            return new Risk { Book = book, Level = level, Relative = relative, Single = line => k * ScaledSigma(line.Asset, context, body["scenarios"]) * Math.Abs(line.Value) };
        }

        /// <summary>k: volatility 1, var z_c, es φ(z_c)/(1 − c), average-loss φ(0) (the mean loss of the normal).</summary>
        private static double RiskMultiple(string measure, double confidence)
        {
            switch (measure)
            {
                case "volatility": return 1;
                case "var": return Quantile(confidence);
                case "es": return Density(Quantile(confidence)) / (1 - confidence);
                case "average-loss": return Density(0);
                default: throw Bad($"Unknown risk measure {measure}");
            }
        }

        /// <summary>σ_h = σ·√(h/250), h = 250 when annualized, else scalingHorizon ?? timeHorizon ?? 10, + liquidityHorizon when liquidity-adjusted.</summary>
        private static double ScaledSigma(JObject asset, JToken context, JToken scenarios)
        {
            double h = (bool?)context?["annualized"] == true ? DaysPerYear : (int?)context?["scalingHorizon"] ?? (int?)scenarios?["timeHorizon"] ?? 10;
            h += (bool?)context?["liquidityAdjusted"] == true ? (double)asset["liquidityHorizon"] : 0;
            return (double)asset["volatility"] * Math.Sqrt(h / DaysPerYear);
        }

        /// <summary>Positions (and contributions): one result per position, 404 for an unknown asset; portfolio: one
        /// "portfolio" result over the known positions, 206 listing the unknown ones, 404 when none is known.</summary>
        private static JArray Results(Book book, string level, Func<Line, JObject> position, Func<List<Line>, JObject> portfolio)
        {
            if (level == "positions" && book.Lines.Count > 100)
            {
                throw Bad("At most 100 positions can be computed per request at positions granularity");
            }

            if (level != "portfolio")
            {
                return new JArray(book.Lines.Select(line => Keyed(line.Key, line.Asset == null ? NotFound() : position(line))));
            }

            var known = book.Known;
            var unknown = book.Lines.Where(line => line.Asset == null).Select(line => AssetNotFound + ": " + line.Id).ToList();
            if (known.Count == 0)
            {
                return new JArray(Keyed("portfolio", NotFound()));
            }

            var result = portfolio(known);
            result["status"] = result["status"] ?? (unknown.Count > 0 ? Status(206, unknown) : Status(200));
            return new JArray(Keyed("portfolio", result));
        }

        /// <summary>Results whose position figure is the portfolio figure of that position alone.</summary>
        private static JArray Results(Book book, string level, Func<List<Line>, JObject> figure) =>
            Results(book, level, line => figure(new List<Line> { line }), figure);

        /// <summary>The divisor of a relative figure over <paramref name="lines"/>: |Σv| (1 when absolute).</summary>
        private static double Per(bool relative, IEnumerable<Line> lines) => relative ? Math.Abs(lines.Sum(line => line.Value)) : 1;

        /// <summary>{key, status (200 unless the body has one), [type], ...body}.</summary>
        private static JObject Keyed(string key, JObject body, string type = null)
        {
            var result = new JObject { ["key"] = key, ["status"] = body["status"] ?? Status(200) };
            if (type != null)
            {
                result["type"] = type;
            }

            foreach (var property in body.Properties().Where(property => property.Name != "status"))
            {
                result[property.Name] = property.Value;
            }

            return result;
        }

        private static JObject Status(int code, IEnumerable<string> messages = null) => new JObject { ["code"] = code, ["messages"] = new JArray(messages ?? new string[0]) };

        private static JObject NotFound() => new JObject { ["status"] = Status(404, new[] { AssetNotFound }) };

        private static JObject Unavailable(string measure, JObject asset) => new JObject { ["status"] = Status(422, new[] { $"The measure {measure} is not available for {(string)asset["name"]}" }) };

        private static JObject Value(double? value) => new JObject { ["value"] = value };

        private static JObject Output(JArray results) => new JObject { ["results"] = results };

        /// <summary>Φ (Abramowitz–Stegun 7.1.26, error below 1.5e-7).</summary>
        private static double Cdf(double x)
        {
            var t = 1 / (1 + 0.3275911 * Math.Abs(x) / Math.Sqrt(2));
            var erf = 1 - t * (0.254829592 + t * (-0.284496736 + t * (1.421413741 + t * (-1.453152027 + t * 1.061405429)))) * Math.Exp(-x * x / 2);
            return x >= 0 ? (1 + erf) / 2 : (1 - erf) / 2;
        }

        private static double Density(double x) => Math.Exp(-x * x / 2) / Math.Sqrt(2 * Math.PI);

        private static double Quantile(double p) => Bisect(x => Cdf(x) - p, -10, 10);

        /// <summary>The root of increasing <paramref name="f"/> between <paramref name="low"/> and <paramref name="high"/>.</summary>
        private static double Bisect(Func<double, double> f, double low, double high)
        {
            for (var i = 0; i < 100; i++)
            {
                var middle = (low + high) / 2;
                (low, high) = f(middle) < 0 ? (middle, high) : (low, middle);
            }

            return (low + high) / 2;
        }

        private static double Years(DateTime from, DateTime to) => (to - from).TotalDays / 365.0;

        /// <summary>A bond's flows per unit (100 nominal) after <paramref name="from"/>: a coupon of 100·coupon/frequency on each date
        /// stepping back from maturity by 12/frequency months, and the redemption of 100 at maturity.</summary>
        private static List<(DateTime Date, double Amount, string Type)> Flows(JObject bond, DateTime from)
        {
            var maturity = ((DateTime)bond["maturity"]).Date;
            var frequency = (int)bond["couponFrequency"];
            var flows = new List<(DateTime Date, double Amount, string Type)>();
            for (var k = 0; maturity.AddMonths(-12 / frequency * k) > from; k++)
            {
                flows.Insert(0, (maturity.AddMonths(-12 / frequency * k), 100 * (double)bond["coupon"] / frequency, "coupon"));
            }

            if (maturity > from)
            {
                flows.Add((maturity, 100, "redemption"));
            }

            return flows;
        }

        /// <summary>Accrued coupon at <paramref name="date"/>: the coupon × the elapsed share of its period.</summary>
        private static double Accrued(JObject bond, DateTime date)
        {
            var maturity = ((DateTime)bond["maturity"]).Date;
            var months = 12 / (int)bond["couponFrequency"];
            var next = maturity;
            for (var k = 1; maturity.AddMonths(-months * k) > date; k++)
            {
                next = maturity.AddMonths(-months * k);
            }

            var previous = next.AddMonths(-months);
            return next <= date ? 0 : 100 * (double)bond["coupon"] / (int)bond["couponFrequency"] * (date - previous).TotalDays / (next - previous).TotalDays;
        }

        /// <summary>Σ flow·(1 + y/f)^(−f·t) over the flows after <paramref name="from"/> (t in years).</summary>
        private static double Price(JObject bond, DateTime from, double y)
        {
            var f = (int)bond["couponFrequency"];
            return Flows(bond, from).Sum(flow => flow.Amount * Math.Pow(1 + y / f, -f * Years(from, flow.Date)));
        }

        /// <summary>The yield whose Price equals <paramref name="dirty"/> (bisection on [−50%, 100%]).</summary>
        private static double Yield(JObject bond, DateTime from, double dirty) => Bisect(y => dirty - Price(bond, from, y), -0.5, 1);

        /// <summary>Modified duration Σ t·PV/P / (1 + y/f) and convexity Σ t·(t + 1/f)·PV / (P·(1 + y/f)²) at the ytm of the table price.</summary>
        private static (double Duration, double Convexity) Sensitivities(JObject bond)
        {
            var today = DateTime.Today;
            var f = (int)bond["couponFrequency"];
            var dirty = (double)bond["price"] + Accrued(bond, today);
            var y = Yield(bond, today, dirty);
            var flows = Flows(bond, today).Select(flow => (T: Years(today, flow.Date), Pv: flow.Amount * Math.Pow(1 + y / f, -f * Years(today, flow.Date)))).ToList();
            return (flows.Sum(flow => flow.T * flow.Pv) / dirty / (1 + y / f), flows.Sum(flow => flow.T * (flow.T + 1.0 / f) * flow.Pv) / dirty / Math.Pow(1 + y / f, 2));
        }

        /// <summary>The history month-ends within dates.start .. dates.end (default today); fewer than two → 400.</summary>
        private List<DateTime> Window(JToken dates)
        {
            var start = (DateTime?)dates?["start"] ?? DateTime.MinValue;
            var end = (DateTime?)dates?["end"] ?? DateTime.Today;
            var window = Assets.HistoryDates.Where(date => date >= start && date <= end).ToList();
            return window.Count >= 2 ? window
                : throw Bad($"Not enough prices between {start:yyyy-MM-dd} and {end:yyyy-MM-dd}: the history has month-ends from {Assets.HistoryDates.First():yyyy-MM-dd} to {Assets.HistoryDates.Last():yyyy-MM-dd}");
        }

        /// <summary>x_t = Σ u_i·P_i,t on <paramref name="dates"/>, u = amount × rate, or weight / P at the first date.</summary>
        private List<double> ValuePath(List<Line> lines, Book book, List<DateTime> dates)
        {
            var index = dates.Select(date => Assets.HistoryDates.ToList().IndexOf(date)).ToList();
            var units = lines.Select(line => (History: AssetTable.History(line.Asset),
                Unit: book.Weights ? line.Amount / AssetTable.History(line.Asset)[index[0]] : line.Amount * line.Fx)).ToList();
            return index.Select(i => units.Sum(u => u.Unit * u.History[i])).ToList();
        }

        /// <summary>
        /// On x_0..x_n (returns r_k = x_k/x_(k−1) − 1, m samples a year): price x_n (relative x_n/x_0); performance
        /// x_n/x_0 − 1; volatility sd(r) (×√m when annualized); sharpe-ratio mean(r)/sd(r) (×√m when annualized);
        /// max-drawdown max(1 − x_k/peak_k); time-to-recovery days from the deepest trough to the first date back at its
        /// peak (null if none); historical-var-monthly-95 −(5% nearest-rank quantile of r). Absolute = relative × x_0 for
        /// performance, volatility, max-drawdown and the var; null where fewer than two returns are needed.
        /// </summary>
        private static double? PathFigure(string measure, List<double> x, List<DateTime> dates, double m, bool annualized, bool relative)
        {
            var r = x.Skip(1).Select((value, k) => value / x[k] - 1).ToList();
            var mean = r.Count > 0 ? r.Average() : 0;
            double? sd = r.Count > 1 ? Math.Sqrt(r.Sum(v => (v - mean) * (v - mean)) / (r.Count - 1)) : (double?)null;
            var scale = relative ? 1 : x[0];
            var peaks = x.Select((value, k) => x.Take(k + 1).Max()).ToList();
            var trough = Enumerable.Range(0, x.Count).OrderByDescending(k => 1 - x[k] / peaks[k]).First();
            switch (measure)
            {
                case "price": return relative ? x.Last() / x[0] : x.Last();
                case "performance": return (x.Last() / x[0] - 1) * scale;
                case "volatility": return sd * (annualized ? Math.Sqrt(m) : 1) * scale;
                case "sharpe-ratio": return sd > 0 ? mean / sd * (annualized ? Math.Sqrt(m) : 1) : null;
                case "max-drawdown": return (1 - x[trough] / peaks[trough]) * scale;
                case "time-to-recovery":
                    var back = Enumerable.Range(trough, x.Count - trough).FirstOrDefault(k => x[k] >= peaks[trough]);
                    return x[trough] >= peaks[trough] ? 0 : back > 0 ? (dates[back] - dates[trough]).TotalDays : (double?)null;
                case "historical-var-monthly-95":
                    return r.Count > 0 ? -r.OrderBy(v => v).ElementAt((int)Math.Ceiling(0.05 * r.Count) - 1) * scale : (double?)null;
                default: throw Bad($"Unknown measure {measure}");
            }
        }
    }
}
