/*
 * Client for the HTTP API under the /recco/v2/ base path, unless a caller gives another path. Each
 * public call builds a route from a measure name and the calculation level's Name, then posts
 * bodies through one shared GenericHttpClient and returns only the deserialized Content. Calls
 * that take a sequence of requests post them one at a time, in order, and return one response per
 * request. Every post goes through a single private method that tries to turn a JSON Detail in an
 * error body into a ServerException. The two methodology getters use GET instead and skip that
 * translation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixdaria.Rexcel.Common.Config;
using Ixdaria.Rexcel.Common.Error;
using Ixdaria.Rexcel.Http;

using Ixdaria.Rexcel.Recco2.Enums;
using Ixdaria.Rexcel.Recco2.Dto;
using Ixdaria.Rexcel.Recco2.Dto.RiskMeasure;
using Ixdaria.Rexcel.Recco2.Dto.RiskMeasureTaxons;
using Ixdaria.Rexcel.Recco2.Dto.Classification;
using Ixdaria.Rexcel.Recco2.Dto.PerformanceMeasure;
using Ixdaria.Rexcel.Recco2.Dto.RealizedMeasures;
using Ixdaria.Rexcel.Recco2.Dto.SolvingBondYield;
using Ixdaria.Rexcel.Recco2.Dto.AssetMeasure;
using Ixdaria.Rexcel.Recco2.Dto.CurrentMeasure;
using Ixdaria.Rexcel.Recco2.Dto.RiskFactorsExposures;
using Ixdaria.Rexcel.Recco2.Dto.StressScenario;
using Ixdaria.Rexcel.Recco2.Dto.StressDriver;
using Newtonsoft.Json;
using Ixdaria.Rexcel.Recco2.Dto.CashFlow;
using Ixdaria.Rexcel.Recco2.Dto.BenchmarkMeasure;

namespace Ixdaria.Rexcel.Recco2
{
    /// <summary>
    /// An instance holds only its HTTP client, and every call awaits its posts one after another.
    /// </summary>
    public class Recco2Client
    {
        public const int PositionsLimit = 100;
        
        /// <summary>
        /// Passed to GenericHttpClient as its base path; each route below is written relative to
        /// it.
        /// </summary>
        private const string DefaultBaseUrl = "/recco/v2/";
        
        /// <summary>
        /// Created once in the constructor and shared by every call.
        /// </summary>
        private readonly GenericHttpClient _httpClient;

        public Recco2Client(Configuration config, string baseUrl = DefaultBaseUrl)
        {
            _httpClient = new GenericHttpClient(config, baseUrl);
        }

        /// <summary>
        /// Posts each request to risk-measures/{measure}/granularities/{level Name}. For example,
        /// measure "abc" with a level whose Name is "xyz" gives the path
        /// "risk-measures/abc/granularities/xyz". The withRtd flag is true only for a single
        /// request with forceSyncCall false.
        /// </summary>
        public Task<List<RiskMeasureResponse>> GetRiskMeasure(
            string measure, 
            CalculationLevel calculationLevel,
            IEnumerable<RiskMeasureRequest> requests,
            bool forceSyncCall = false
        ) {
            return DoPost<RiskMeasureRequest, RiskMeasureResponse>(
                    $"risk-measures/{measure}/granularities/{calculationLevel.Name}",
                    requests,
                    forceSyncCall
                );
        }
        
        /// <summary>
        /// Sends one request through the single-body DoPost, so withRtd takes its default of true.
        /// </summary>
        public Task<RiskMeasureTaxonsResponse> GetRiskMeasureTaxons(
            string measure, 
            CalculationLevel calculationLevel,
            RiskMeasureTaxonsRequest request
        ) {
            return DoPost<RiskMeasureTaxonsRequest, RiskMeasureTaxonsResponse>(
                    $"risk-measures/{measure}/granularities/{calculationLevel.Name}/aggregations/taxons",
                    request
                );
        }

        /// <summary>
        /// The route has no calculation level, and there is no forceSyncCall option. One request is
        /// therefore posted with withRtd true, and several requests with false.
        /// </summary>
        public Task<List<AssetMeasureResponse>> GetAssetMeasure(
            string measure,
            IEnumerable<AssetMeasureRequest> requests
        ) {
            return DoPost<AssetMeasureRequest, AssetMeasureResponse>(
                $"asset-measures/{measure}",
                requests
            );
        }
        
        public Task<List<CurrentMeasureResponse>> GetCurrentMeasure(
            string measure, 
            CalculationLevel calculationLevel,
            IEnumerable<CurrentMeasureRequest> requests,
            bool forceSyncCall = false
        ) {
            return DoPost<CurrentMeasureRequest, CurrentMeasureResponse>(
                $"current-measures/{measure}/granularities/{calculationLevel.Name}",
                requests,
                forceSyncCall
            );
        }
        
        /// <summary>
        /// Same request and response types as GetScenarioDistribution; the two differ only in the
        /// route prefix.
        /// </summary>
        public Task<List<StressScenarioResponse>> GetStressScenario (
            string measure, 
            CalculationLevel calculationLevel,
            IEnumerable<StressScenarioRequest> requests
        ) {
            return DoPost<StressScenarioRequest, StressScenarioResponse>(
                $"stress-scenarios/{measure}/granularities/{calculationLevel.Name}",
                requests
            );
        }

        public Task<List<StressScenarioResponse>> GetScenarioDistribution (
            string measure, 
            CalculationLevel calculationLevel,
            IEnumerable<StressScenarioRequest> requests
        ) {
            return DoPost<StressScenarioRequest, StressScenarioResponse>(
                $"distribution-scenarios/{measure}/granularities/{calculationLevel.Name}",
                requests
            );
        }
        
        /// <summary>
        /// Posts to the same route as GetStressScenario; only the body shape and the expected
        /// result type differ.
        /// </summary>
        public Task<List<StressDriverResponse>> GetStressDriver (
            string measure, 
            CalculationLevel calculationLevel,
            IEnumerable<StressDriverRequest> requests
        ) {
            return DoPost<StressDriverRequest, StressDriverResponse>(
                $"stress-scenarios/{measure}/granularities/{calculationLevel.Name}",
                requests
            );
        }
        
        /// <summary>
        /// Fixed route with no measure or level; each request is posted in turn.
        /// </summary>
        public Task<List<ClassificationResponse>> GetPrc(
            IEnumerable<PrcRequest> requests
        ) {
            return DoPost<PrcRequest, ClassificationResponse>(
                "classifications/prc/positions",
                requests
            );
        }
        
        public Task<ClassificationResponse> GetPrg(
            ClassificationRequest request
        ) {
            return DoPost<ClassificationRequest, ClassificationResponse>(
                "classifications/prg/portfolio",
                request
            );
        }
        
        /// <summary>
        /// Single-body post whose reply is read as a RiskMeasureResponse.
        /// </summary>
        public Task<RiskMeasureResponse> GetSolvingBondYield(
            string measure,
            SolvingBondYieldRequest request    
        ) {
            return DoPost<SolvingBondYieldRequest, RiskMeasureResponse>(
                $"solving/bond-yield/{measure}",
                request
            );
        }
        
        
        public Task<BenchmarkMeasureResponse> GetBenchmarkMeasure(
            string measure, 
            CalculationLevel calculationLevel,
            BenchmarkMeasureRequest request
        ) {
            return DoPost<BenchmarkMeasureRequest, BenchmarkMeasureResponse>(
                    $"benchmark-measures/{measure}/granularities/{calculationLevel.Name}",
                    request
                );
        }

        /// <summary>
        /// The route has no measure segment, only the calculation level.
        /// </summary>
        public Task<List<RiskFactorsExposuresResponse>> GetRiskFactorsExposures(
            CalculationLevel calculationLevel,
            IEnumerable<RiskFactorsExposuresRequest> requests
        ) {
            return DoPost<RiskFactorsExposuresRequest, RiskFactorsExposuresResponse>(
                $"risk-factors-exposures/granularities/{calculationLevel.Name}",
                requests
            );
        }
        
        /// <summary>
        /// Unlike the posts, a GenericHttpClientException thrown by this GET gets no Detail
        /// translation and reaches the caller unchanged.
        /// </summary>
        public async Task<List<PrcMethodology>> GetPrcMethodologies()
        {
            return (await _httpClient.DoGet<List<PrcMethodology>>("classifications/prc/methodologies")).Content;
        }
        
        public async Task<List<PrgMethodology>> GetPrgMethodologies()
        {
            return (await _httpClient.DoGet<List<PrgMethodology>>("classifications/prg/methodologies")).Content;
        }

        public Task<List<PerformanceMeasureResponse>> GetPerformanceMeasure(
            string measure,
            CalculationLevel calculationLevel,
            IEnumerable<PerformanceMeasureRequest> requests,
            bool forceSyncCall = false
        ) {
            return DoPost<PerformanceMeasureRequest, PerformanceMeasureResponse>(
                $"performance-measures/{measure}/granularities/{calculationLevel.Name}",
                requests,
                forceSyncCall
            );
        }
        
        public Task<List<BacktestResponse>> GetBacktest(
            CalculationLevel calculationLevel,
            IEnumerable<BacktestRequest> requests,
            bool forceSyncCall = false
        ) {
            return DoPost<BacktestRequest, BacktestResponse>(
                $"backtest/granularities/{calculationLevel.Name}",
                requests,
                forceSyncCall
            );
        }
        
        public Task<List<ExPostMeasureResponse>> GetExPostMeasure(
            CalculationLevel calculationLevel,
            IEnumerable<ExPostMeasureRequest> requests,
            bool forceSyncCall = false
        ) {
            return DoPost<ExPostMeasureRequest, ExPostMeasureResponse>(
                $"ex-post-measures/granularities/{calculationLevel.Name}",
                requests,
                forceSyncCall
            );
        }

        public Task<List<CashFlowResponse>> GetCashFlow(
            string measure,
            CalculationLevel calculationLevel,
            IEnumerable<CashFlowRequest> requests,
            bool forceSyncCall = false
        ) {
            return DoPost<CashFlowRequest, CashFlowResponse>(
                $"cash-flow/{measure}/granularities/{calculationLevel.Name}",
                requests,
                forceSyncCall
            );
        }

        /// <summary>
        /// Turns the sequence into a list once, then awaits each post in turn, so requests run one
        /// after another and results keep input order. An empty sequence returns an empty list
        /// without any HTTP call. A failure on any request propagates, and the results gathered so
        /// far are dropped.
        /// </summary>
        private async Task<List<TResult>> DoPost<TBody, TResult> (string path, IEnumerable<TBody> bodyEnumerable, bool forceSyncCall = false) {
            var bodyList = bodyEnumerable.ToList();
            var results = new List<TResult>();
            // One request with no forced sync call gives true. Two requests give false for both,
            // and forceSyncCall true always gives false.
            var asyncCall = !forceSyncCall && bodyList.Count == 1;
            foreach (var body in bodyList)
            {
                // asyncCall is passed as the withRtd argument of the single-body overload.
                var result = await DoPost<TBody, TResult>(path, body, asyncCall);
                results.Add(result);
            }

            return results;
        }

        /// <summary>
        /// Returns only the response Content. On a GenericHttpClientException it reads the
        /// exception's content as a JSON body with a Detail field. A non-blank Detail becomes a
        /// ServerException with that text; in every other case the original exception is rethrown.
        /// </summary>
        private async Task<TResult> DoPost<TBody, TResult> (string path, TBody body, bool withRtd = true) {
            try {
                return (await _httpClient.DoPost<TBody, TResult> (path, body, withRtd)).Content;
            } catch (GenericHttpClientException e) {
                try {
                    // With no error content there is nothing to parse, and the original exception
                    // is rethrown.
                    if (e.Content != null) {
                        // Malformed JSON throws here; the general catch below swallows it, so the
                        // original exception is rethrown.
                        var response = JsonConvert.DeserializeObject<BadRequestResponseBody>(e.Content);
                        // A null result, for example from the content "null", or a blank Detail
                        // leaves the original exception in place.
                        if (!string.IsNullOrWhiteSpace(response?.Detail))
                        {
                            throw new ServerException(response.Detail);    
                        }
                    }
                }
                catch (RexcelKnownException) {
                    throw;
                }catch (Exception) {
                    //continue
                }
                // Rethrows the original GenericHttpClientException with its stack trace when no
                // ServerException was thrown.
                throw;
            }
        }
    }
}
