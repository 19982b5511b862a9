// Stand-in for the Ixdaria API: cerberus (asset data), copernic (universes), scenarios/v1 and addin/v1 routes.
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
            Add("GET", "/copernic/universe/main/assets", GetMainUniverse);
            Add("POST", "/copernic/universe/ExcelAddin/assets", AddToExcelAddinUniverse);
            Add("GET", "/copernic/me", request => ApiResponse.Json(200, new { username = request.User, fullClient = (bool)AddinData["user"]["fullClient"] }));
            Add("GET", "/scenarios/v1/stress-scenarios", GetStressScenarios);
            Add("GET", "/scenarios/v1/stress-drivers", request => ApiResponse.Json(200,
                StressDrivers.Select(driver => new { id = (string)driver["id"], description = (string)driver["description"], shockTypes = driver["shockTypes"] })));
            // categories and templates of addin.json (addinVersion and platform select nothing: a Template has no version or platform to filter by)
            Add("GET", "/addin/v1/templates", request => ApiResponse.Json(200, new { categories = AddinData["categories"], templates = AddinData["templates"] }));
            Add("GET", "/addin/v1/synchronization/mode", request => ApiResponse.Json(200, new { hasAutoSync = HasAutoSync }));
        }

        // Body: JSON array of ids. Answer: {id: {"status":200,"data":<asset row>}} for an id in the table,
        // {id: {"status":404,"data":null,"message":"The asset was not found"}} otherwise (keys = ids as sent);
        // 422 for the whole request when one id is not "<isin|figi|cash>/<code>".
        private ApiResponse BulkAssets(ApiRequest request)
        {
            var ids = request.Json().ToObject<List<string>>();
            var malformed = ids.FirstOrDefault(id => AssetTable.Normalize(id) == null);
            if (malformed != null)
            {
                return ApiResponse.Message(422, $"Identifier {malformed} is wrongly formatted or not yet supported");
            }

            var result = new JObject();
            foreach (var id in ids)
            {
                var asset = Assets.Find(id);
                result[id] = asset != null
                    ? new JObject { ["status"] = 200, ["data"] = asset }
                    : new JObject { ["status"] = 404, ["data"] = null, ["message"] = "The asset was not found" };
            }

            return ApiResponse.Json(200, result);
        }

        // "mainUniverse" of assets.json ∪ the ExcelAddin universe (the ids posted to it during this run).
        private ApiResponse GetMainUniverse(ApiRequest request)
        {
            lock (_lock)
            {
                return ApiResponse.Json(200, Assets.MainUniverse.Union(_excelAddinUniverse).ToList());
            }
        }

        // Body: JSON array of ids (the client always asks skipInvalidAssets=true). Adds those in the asset table
        // (normalized, once) and answers the JSON string "<n> assets added" (n = newly added).
        private ApiResponse AddToExcelAddinUniverse(ApiRequest request)
        {
            var ids = request.Json().ToObject<List<string>>();
            lock (_lock)
            {
                var added = ids.Where(id => Assets.Find(id) != null).Select(AssetTable.Normalize).Distinct().Except(_excelAddinUniverse).ToList();
                _excelAddinUniverse.AddRange(added);
                return ApiResponse.Json(200, $"{added.Count} assets added");
            }
        }

        // items = the scenarios whose type equals `type` (all when absent), by id, page `page` (0-based) of `size`;
        // total = count of matching scenarios. Unknown type → 400.
        private ApiResponse GetStressScenarios(ApiRequest request)
        {
            var type = request.Query["type"];
            if (type != null && !ScenarioTypes.Contains(type))
            {
                return ApiResponse.Problem(400, $"Unknown stress scenario type {type}");
            }

            int page = int.Parse(request.Query["page"]), size = int.Parse(request.Query["size"]);
            var matching = Scenarios.Where(scenario => type == null || (string)scenario["type"] == type).OrderBy(scenario => (int)scenario["id"]).ToList();
            var items = matching.Skip(page * size).Take(size).Select(scenario => new { id = (int)scenario["id"], name = (string)scenario["name"], type = (string)scenario["type"] });
            return ApiResponse.Json(200, new { page, total = matching.Count, items });
        }
    }
}
