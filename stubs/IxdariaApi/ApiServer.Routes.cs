// Stand-in for the Ixdaria API: cerberus (asset data), copernic (universes), scenarios/v1 and addin/v1 routes.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace IxdariaApi
{
    public partial class ApiServer
    {
        private static readonly string[] ScenarioTypes = { "historical", "propagated", "simple" };

        /// <summary>The ExcelAddin universe (normalized ids, in the order posted), kept for the run.</summary>
        private readonly List<string> _excelAddinUniverse = new List<string>();

        private void AddDataRoutes()
        {
            Add("POST", "/cerberus/assets/bulk", BulkAssets);
            Add("GET", "/copernic/universe/([^/]+)/assets", GetUniverse);
            Add("POST", "/copernic/universe/([^/]+)/assets", AddToUniverse);
            Add("GET", "/copernic/me", request => ApiResponse.Json(200, new { username = request.User, fullClient = (bool)AddinData["user"]["fullClient"] }));
            Add("GET", "/scenarios/v1/stress-scenarios", GetStressScenarios);
            Add("GET", "/scenarios/v1/stress-drivers", request => ApiResponse.Json(200,
                StressDrivers.Select(driver => new { id = (string)driver["id"], description = (string)driver["description"], shockTypes = driver["shockTypes"] })));
            Add("GET", "/addin/v1/templates", GetTemplates);
            Add("GET", "/addin/v1/synchronization/mode", request => ApiResponse.Json(200, new { hasAutoSync = (bool)AddinData["hasAutoSync"] }));
        }

        // Body: JSON array of ids. Answer: {id: {"status":200,"data":<asset row>}} for an id in the table,
        // {id: {"status":404,"data":null,"message":"The asset was not found"}} otherwise (keys = ids as sent);
        // 422 for the whole request when one id is not "<isin|figi|cash>/<code>".
        private ApiResponse BulkAssets(ApiRequest request)
        {
            var ids = request.Json().ToObject<List<string>>();
            var malformed = ids.Where(id => AssetTable.Normalize(id) == null).ToList();
            if (malformed.Count > 0)
            {
                return ApiResponse.Message(422, $"Identifier {malformed[0]} is wrongly formatted or not yet supported");
            }

            var result = new JObject();
            foreach (var id in ids.Distinct())
            {
                var asset = Assets.Find(id);
                result[id] = asset != null
                    ? new JObject { ["status"] = 200, ["data"] = asset }
                    : new JObject { ["status"] = 404, ["data"] = null, ["message"] = "The asset was not found" };
            }

            return ApiResponse.Json(200, result);
        }

        // main = "mainUniverse" of assets.json ∪ the ExcelAddin universe; ExcelAddin = the ids posted to it during
        // this run; any other name → 404 {"message":"Universe <name> not found"}.
        private ApiResponse GetUniverse(ApiRequest request)
        {
            var name = request.Param(1);
            lock (_lock)
            {
                switch (name)
                {
                    case "main": return ApiResponse.Json(200, Assets.MainUniverse.Union(_excelAddinUniverse).ToList());
                    case "ExcelAddin": return ApiResponse.Json(200, _excelAddinUniverse.ToList());
                    default: return ApiResponse.Message(404, $"Universe {name} not found");
                }
            }
        }

        // Only ExcelAddin is writable (others → 404). Body: JSON array of ids; valid = well-formed and in the asset
        // table. skipInvalidAssets=true drops the invalid ones, otherwise one invalid id → 400 and nothing is added.
        // Adds the valid ids (normalized, once) and answers the JSON string "<n> assets added" (n = newly added).
        private ApiResponse AddToUniverse(ApiRequest request)
        {
            var name = request.Param(1);
            if (name != "ExcelAddin")
            {
                return ApiResponse.Message(404, $"Universe {name} not found");
            }

            var ids = request.Json().ToObject<List<string>>();
            var invalid = ids.Where(id => Assets.Find(id) == null).ToList();
            if (invalid.Count > 0 && !string.Equals(request.Query["skipInvalidAssets"], "true", StringComparison.OrdinalIgnoreCase))
            {
                return ApiResponse.Message(400, "Invalid assets: " + string.Join(", ", invalid));
            }

            lock (_lock)
            {
                var added = ids.Except(invalid).Select(AssetTable.Normalize).Distinct().Except(_excelAddinUniverse).ToList();
                _excelAddinUniverse.AddRange(added);
                return ApiResponse.Json(200, $"{added.Count} assets added");
            }
        }

        // items = the scenarios whose type equals `type` (case-insensitive; all when absent), by id, page `page`
        // (0-based, default 0) of `size` (default 20); total = count of matching scenarios. Unknown type → 400.
        private ApiResponse GetStressScenarios(ApiRequest request)
        {
            var type = request.Query["type"]?.ToLowerInvariant();
            if (type != null && !ScenarioTypes.Contains(type))
            {
                return ApiResponse.Problem(400, "Bad Request", $"Unknown stress scenario type {request.Query["type"]}");
            }

            int page = int.TryParse(request.Query["page"], out var p) ? p : 0;
            int size = int.TryParse(request.Query["size"], out var s) ? s : 20;
            var matching = Scenarios.Where(scenario => type == null || (string)scenario["type"] == type).OrderBy(scenario => (int)scenario["id"]).ToList();
            var items = matching.Skip(page * size).Take(size)
                .Select(scenario => new { id = (int)scenario["id"], name = (string)scenario["name"], type = (string)scenario["type"], description = (string)scenario["description"] });
            return ApiResponse.Json(200, new { page, total = matching.Count, items });
        }

        // categories and templates of addin.json. addinVersion and platform must be given (400 otherwise) but select
        // nothing: the Template DTO carries no version or platform field to filter by.
        private ApiResponse GetTemplates(ApiRequest request)
        {
            if (string.IsNullOrEmpty(request.Query["addinVersion"]) || string.IsNullOrEmpty(request.Query["platform"]))
            {
                return ApiResponse.Problem(400, "Bad Request", "addinVersion and platform are required");
            }

            return ApiResponse.Json(200, new { categories = AddinData["categories"], templates = AddinData["templates"] });
        }
    }
}
