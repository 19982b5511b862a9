/*
 * Acts as the entry point for the risk, performance, classification, backtest and cash-flow
 * calculations. Each method converts its parameter object into request DTOs, sends them through
 * one Recco2Client rooted at "/recco/v2/", and hands the response data to an output builder that
 * shapes it into arrays. Methods that send a sequence of requests get several responses back,
 * whose results are flattened with AggregateResults before building. Methods that send one request
 * use that response's Results directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdaria.Rexcel.Addin.Services.AssetMeasure;
using Ixdaria.Rexcel.Addin.Services.RiskMetric.OutputBuilders;
using Ixdaria.Rexcel.Addin.Services.RiskMetric.Parameters;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Recco2;
using Ixdaria.Rexcel.Recco2.Dto;
using Ixdaria.Rexcel.Recco2.Dto.AssetMeasure;
using Ixdaria.Rexcel.Recco2.Dto.BenchmarkMeasure;
using Ixdaria.Rexcel.Recco2.Dto.Classification;
using Ixdaria.Rexcel.Recco2.Dto.CurrentMeasure;
using Ixdaria.Rexcel.Recco2.Dto.RealizedMeasures;
using Ixdaria.Rexcel.Recco2.Dto.RiskFactorsExposures;
using Ixdaria.Rexcel.Recco2.Dto.RiskMeasure;
using Ixdaria.Rexcel.Recco2.Dto.RiskMeasureTaxons;
using Ixdaria.Rexcel.Recco2.Dto.StressDriver;
using Ixdaria.Rexcel.Recco2.Dto.StressScenario;
using Ixdaria.Rexcel.Recco2.Dto.PerformanceMeasure;

namespace Ixdaria.Rexcel.Addin.Services.RiskMetric
{
    public class RiskMetricService
    {
        /// <summary>
        /// Created once per service instance and shared by all methods; it is the class's only
        /// state.
        /// </summary>
        private readonly Recco2Client _recco2Client;

        public RiskMetricService(Configuration configuration)
        {
            _recco2Client = new Recco2Client(configuration, "/recco/v2/");
        }

        /// <summary>
        /// forceSyncCall is passed positionally after named arguments, which the language allows
        /// because it sits in its own position. Results from all responses are merged into one
        /// sequence for the builder, together with the calculation level and the original
        /// resources.
        /// </summary>
        public async Task<object[]> GetRiskMeasure(RiskMeasureParameters parameters, bool forceSyncCall = false)
        {
            var riskMeasureResponses = await _recco2Client.GetRiskMeasure(
                measure: parameters.Measure,
                calculationLevel: parameters.CalculationLevel,
                requests: parameters.ToRiskMeasureRequests(),
                forceSyncCall
            );

            return MetricOutputBuilder.BuildOutput(
                calculationLevel: parameters.CalculationLevel,
                resources: parameters.Resources,
                results: riskMeasureResponses.AggregateResults(r => r.Results)
            );
        }

        public async Task<object[,]> GetRiskMeasureTaxons(RiskMeasureTaxonsParameters parameters)
        {
            // Kept in a local because the same request's Portfolio is passed to the builder as
            // well as sent.
            var riskMeasureTaxonRequest = parameters.ToRiskMeasureTaxonsRequest();

            var response = await _recco2Client.GetRiskMeasureTaxons(
                measure: parameters.Measure,
                calculationLevel: parameters.CalculationLevel,
                request: riskMeasureTaxonRequest
            );

            // An unset ShowAggregatedWeights counts as false. This is the only method here that
            // returns a two-dimensional array.
            return MetricOutputBuilder.BuildTaxonsOutput(
                results: response.Results,
                portfolio: riskMeasureTaxonRequest.Portfolio,
                showAggregatedWeights: parameters.ShowAggregatedWeights.GetValueOrDefault()
            );
        }

        /// <summary>
        /// Output is keyed by asset name, unlike the PRC and bond-yield outputs, which pass false.
        /// </summary>
        public async Task<object[]> GetAssetMeasure(AssetMeasureParameters parameters)
        {
            var assetMeasureResponses = await _recco2Client.GetAssetMeasure(
                measure: parameters.AssetMeasureType,
                requests: parameters.ToAssetMeasureRequests()
            );
            
            return MetricOutputBuilder.BuildPositionsOutput(
                resources: parameters.Resources,
                results: assetMeasureResponses.AggregateResults(r => r.Results),
                assetNameAsKey: true
            );
        }

        /// <summary>
        /// Same flow as GetRiskMeasure, including the pass-through of forceSyncCall, but with
        /// current-measure requests.
        /// </summary>
        public async Task<object[]> GetCurrentMeasure(CurrentMeasureParameters parameters, bool forceSyncCall = false)
        {
            var currentMeasureResponses = await _recco2Client.GetCurrentMeasure(
                measure: parameters.Measure,
                calculationLevel: parameters.CalculationLevel,
                requests: parameters.ToCurrentMeasureRequests(),
                forceSyncCall
            );

            return MetricOutputBuilder.BuildOutput(
                calculationLevel: parameters.CalculationLevel,
                resources: parameters.Resources,
                results: currentMeasureResponses.AggregateResults(r => r.Results)
            );
        }

        /// <summary>
        /// The scenario id is turned into a string for the builder, and the ScenarioId flag selects
        /// how the output is labelled.
        /// </summary>
        public async Task<object[]> GetStressScenario(StressScenarioListParameters listParameters)
        {
            var stressScenarioResponses = await _recco2Client.GetStressScenario(
                measure: listParameters.Measure,
                calculationLevel: listParameters.CalculationLevel,
                requests: listParameters.ToStressScenarioRequests()
            );

            return StressScenarioOutputBuilder.BuildOutput(
                scenarioId: listParameters.ScenarioId.ToString(),
                calculationLevel: listParameters.CalculationLevel,
                resources: listParameters.Resources,
                results: stressScenarioResponses.AggregateResults(r => r.Results),
                outputFlag: StressScenarioOutputBuilder.OutputFlag.ScenarioId
            );
        }

        /// <summary>
        /// Same shape as GetStressScenario, but no single scenario id exists here, so null is
        /// passed and the ScenarioType flag is used instead.
        /// </summary>
        public async Task<object[]> GetScenarioDistribution(StressScenarioFilterParameters filterParameters)
        {
            var stressScenarioResponses = await _recco2Client.GetScenarioDistribution(
                measure: filterParameters.Measure,
                calculationLevel: filterParameters.CalculationLevel,
                requests: filterParameters.ToStressScenarioRequests()
            );

            return StressScenarioOutputBuilder.BuildOutput(
                scenarioId: null,
                calculationLevel: filterParameters.CalculationLevel,
                resources: filterParameters.Resources,
                results: stressScenarioResponses.AggregateResults(r => r.Results),
                outputFlag: StressScenarioOutputBuilder.OutputFlag.ScenarioType
            );
        }

        /// <summary>
        /// Stress-driver results are reshaped into plain MetricResult values so the generic builder
        /// can be reused.
        /// </summary>
        public async Task<object[]> GetStressDriver(StressDriverListParameters listParameters)
        {
            var stressDriverResponses = await _recco2Client.GetStressDriver(
                measure: listParameters.Measure,
                calculationLevel: listParameters.CalculationLevel,
                requests: listParameters.ToStressDriverRequests()
            );

            // Each result keeps its key and status, and its value is taken from the scenario entry
            // keyed "0". If Scenarios is null or holds no such entry, Value is null rather than an
            // error.
            return MetricOutputBuilder.BuildOutput(
                calculationLevel: listParameters.CalculationLevel,
                resources: listParameters.Resources,
                results: stressDriverResponses.AggregateResults(r => r.Results).Select(result => new MetricResult
                {
                    Key = result.Key,
                    Status = result.Status,
                    Value = result.Scenarios?.FirstOrDefault(stressDriverValue => stressDriverValue.Key == "0")?.Value
                })
            );
        }

        /// <summary>
        /// PRC requests may be several, so results are aggregated; the output is keyed without
        /// asset names.
        /// </summary>
        public async Task<object[]> GetPrc(PrcParameters parameters)
        {
            var classificationResponses = await _recco2Client.GetPrc(
                requests: parameters.ToPrcRequests()
            );

            return MetricOutputBuilder.BuildPositionsOutput(
                resources: parameters.Resources,
                results: classificationResponses.AggregateResults(r => r.Results),
                assetNameAsKey: false
            );
        }

        /// <summary>
        /// PRG sends one classification request, so the response's Results are used without
        /// aggregation.
        /// </summary>
        public async Task<object[]> GetPrg(ClassificationParameters parameters)
        {
            var classificationResponse = await _recco2Client.GetPrg(
                request: parameters.ToClassificationRequest()
            );

            return MetricOutputBuilder.BuildPortfolioOutput(
                resources: parameters.Resources,
                results: classificationResponse.Results
            );
        }

        /// <summary>
        /// The single asset is wrapped in a one-element list so the positions builder, which
        /// expects a list of resources, can be reused.
        /// </summary>
        public async Task<object[]> GetSolvingBondYield(YieldSolvingParameters parameters)
        {
            var riskMeasureResponse = await _recco2Client.GetSolvingBondYield(
                measure: parameters.Measure,
                request: parameters.ToSolvingBondYieldRequest()
            );

            return MetricOutputBuilder.BuildPositionsOutput(
                resources: new List<Common.Asset.AssetResource>{parameters.Asset},
                results: riskMeasureResponse.Results,
                assetNameAsKey: false
            );
        }
        
        /// <summary>
        /// One request is sent. The output is laid out against the portfolio's resources, not the
        /// benchmark's.
        /// </summary>
        public async Task<object[]> GetBenchmarkMeasure(BenchmarkMeasureParameters parameters)
        {
            var benchmarkMeasureResponse = await _recco2Client.GetBenchmarkMeasure(
                measure: parameters.Measure,
                calculationLevel: parameters.CalculationLevel,
                request: parameters.ToBenchmarkMeasureRequest()
            );

            return MetricOutputBuilder.BuildPortfolioOutput(
                resources: parameters.Resources,
                results: benchmarkMeasureResponse.Results
            );
        }

        /// <summary>
        /// The only output builder that receives the exposure types or the header-row flag.
        /// </summary>
        public async Task<object[][]> GetRiskFactorsExposures(RiskFactorsExposuresParameters parameters)
        {
            var riskFactorsExposuresResponses = await _recco2Client.GetRiskFactorsExposures(
                calculationLevel: parameters.CalculationLevel,
                requests: parameters.ToRiskFactorsExposuresRequests());

            // Results are aggregated once and then passed to whichever builder the view selects.
            var results = riskFactorsExposuresResponses.AggregateResults(r => r.Results);
            // The aggregated view uses AddHeaderRow and ignores ExposureTypes; the detailed view
            // does the reverse.
            return parameters.AggregatedView
                ? RiskFactorsExposuresOutputBuilder.BuildAggregatedOutput(parameters.Resources, results, parameters.AddHeaderRow)
                : RiskFactorsExposuresOutputBuilder.BuildDetailedOutput(parameters.Resources, results, parameters.ExposureTypes);
        }
        
        /// <summary>
        /// Plain pass-through of the client's list of PRC methodologies, with no parameters or
        /// shaping.
        /// </summary>
        public async Task<IReadOnlyList<PrcMethodology>> GetPrcMethodologies()
        {
            return await _recco2Client.GetPrcMethodologies();
        }

        /// <summary>
        /// Plain pass-through of the client's list of PRG methodologies.
        /// </summary>
        public async Task<IReadOnlyList<PrgMethodology>> GetPrgMethodologies()
        {
            return await _recco2Client.GetPrgMethodologies();
        }

        /// <summary>
        /// Same flow as GetRiskMeasure, with performance-measure requests and forceSyncCall passed
        /// through.
        /// </summary>
        public async Task<object[]> GetPerformanceMeasure(PerformanceMeasureParameters parameters, bool forceSyncCall = false)
        {
            var performanceMeasureResponses = await _recco2Client.GetPerformanceMeasure(
                measure: parameters.Measure,
                calculationLevel: parameters.CalculationLevel,
                requests: parameters.ToPerformanceMeasureRequests(),
                forceSyncCall
            );

            return MetricOutputBuilder.BuildOutput(
                calculationLevel: parameters.CalculationLevel,
                resources: parameters.Resources,
                results: performanceMeasureResponses.AggregateResults(r => r.Results)
            );
        }

        /// <summary>
        /// Returns a jagged array built by the backtest-specific builder.
        /// </summary>
        public async Task<object[][]> GetBacktest(BacktestParameters parameters)
        {
            // ToBacktestRequest is lazy, so its position-level check throws only when the request
            // sequence is enumerated, not while the arguments are evaluated.
            var responses = await _recco2Client.GetBacktest(
                calculationLevel: parameters.CalculationLevel,
                requests: parameters.ToBacktestRequest()
            );

            return BacktestOutputBuilder.BuildOutput(
                calculationLevel: parameters.CalculationLevel,
                resources: parameters.Resources,
                results: responses.AggregateResults(r => r.Results)
            );
        }

        /// <summary>
        /// The client call takes no measure argument here, only the calculation level and the
        /// requests.
        /// </summary>
        public async Task<object[]> GetExPostMeasure(ExPostMeasureParameters parameters)
        {
            var responses = await _recco2Client.GetExPostMeasure(
                calculationLevel: parameters.CalculationLevel,
                requests: parameters.ToExPostMeasureRequest()
            );

            // Each ex-post response supplies its results through GetMetricResults rather than a
            // Results property.
            return MetricOutputBuilder.BuildOutput(
                calculationLevel: parameters.CalculationLevel,
                resources: parameters.Resources,
                results: responses.AggregateResults(r => r.GetMetricResults())
            );
        }

        /// <summary>
        /// Sends the cash-flow requests with the measure name and calculation level.
        /// </summary>
        public async Task<object[][]> GetCashFlow(CashFlowParameters parameters)
        {
            var responses = await _recco2Client.GetCashFlow(
                measure: parameters.Measure,
                calculationLevel: parameters.CalculationLevel,
                requests: parameters.ToCashFlowRequest()
            );

            // The builder receives the whole parameters object, not selected fields, along with
            // the aggregated results.
            return CashFlowOutputBuilder.BuildOutput(parameters, responses.AggregateResults(r => r.Results));
        }
    }
}
