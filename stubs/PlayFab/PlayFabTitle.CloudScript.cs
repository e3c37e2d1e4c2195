// Stand-in for PlayFab's servers: the title's cloud script, one handler per function the game names (CloudCodeFunctionNames).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static partial class PlayFabTitle
    {
        private static readonly Dictionary<string, Func<Account, JObject, JObject>> _cloudScript = new Dictionary<string, Func<Account, JObject, JObject>>
        {
            { "GetServerTime", GetServerTime },
            { "PurchaseGameItem", PurchaseGameItem },
            { "MatchEndReport", MatchEndReport },
            { "ReportHacker", ReportHacker },
            { "PerformDLCValidation", PerformDLCValidation },
            { "SendEmptyLobbyNotification", SendEmptyLobbyNotification }
        };

        internal static ExecuteCloudScriptResult ExecuteCloudScript(ExecuteCloudScriptRequest request, Account caller)
        {
            Require(!string.IsNullOrEmpty(request.FunctionName), "FunctionName is required");
            // Revision is fixed at 1, where PlayFab reports the revision of the script that ran,
            // and besides FunctionName, FunctionResult and Error nothing else in the result is
            // filled in.
            var result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Revision = 1 };
            Func<Account, JObject, JObject> handler;
            if (!_cloudScript.TryGetValue(request.FunctionName, out handler))
            {
                result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = "No function named " + request.FunctionName + " was found to execute" };
                return result;
            }
            try
            {
                result.FunctionResult = handler(caller, Arguments(request.FunctionParameter));
            }
            catch (Exception e)
            {
                // Any C# exception thrown by a handler becomes a JavascriptException result
                // carrying the C# message and stack trace, where PlayFab reports errors thrown by
                // the script's JavaScript.
                result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = e.Message, StackTrace = e.StackTrace };
            }
            return result;
        }

        /// <summary>The parameter as the SDK sends it: JSON with enums written as their names. Handlers read it by name, case-insensitively.</summary>
        private static JObject Arguments(object parameter)
        {
            if (parameter == null)
            {
                return null;
            }
            if (parameter is string text)
            {
                // A string that is not a JSON object gives the handler null arguments, and an
                // array or plain value below does too, where PlayFab hands the script the
                // parameter itself as its args.
                return text.TrimStart().StartsWith("{") ? JObject.Parse(text) : null;
            }
            var serializer = new JsonSerializer();
            serializer.Converters.Add(new StringEnumConverter());
            return JToken.FromObject(parameter, serializer) as JObject;
        }

        private static JToken Arg(JObject args, params string[] names)
        {
            foreach (string name in names)
            {
                JToken value = args?.GetValue(name, StringComparison.OrdinalIgnoreCase);
                if (value != null && value.Type != JTokenType.Null)
                {
                    return value;
                }
            }
            return null;
        }

        private static double Number(JObject args, params string[] names)
        {
            JToken value = Arg(args, names);
            double number;
            if (value == null)
            {
                return 0;
            }
            if (value.Type == JTokenType.Integer || value.Type == JTokenType.Float)
            {
                return value.Value<double>();
            }
            if (value.Type == JTokenType.Boolean)
            {
                return value.Value<bool>() ? 1 : 0;
            }
            return double.TryParse(value.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number) ? number : 0;
        }

        private static int Count(JObject args, params string[] names)
        {
            return Math.Max(0, (int)Math.Round(Number(args, names)));
        }

        private static JObject Answer(bool success, object fields = null)
        {
            var answer = new JObject { ["success"] = success };
            if (fields != null)
            {
                answer.Merge(JObject.FromObject(fields));
            }
            return answer;
        }

        /// <summary>{ success, time (ISO 8601 UTC), unixTime (ms) }.</summary>
        private static JObject GetServerTime(Account caller, JObject args)
        {
            DateTime now = DateTime.UtcNow;
            return Answer(true, new { time = now.ToString("o"), unixTime = new DateTimeOffset(now).ToUnixTimeMilliseconds() });
        }

        /// <summary>
        /// Args gameItemId, optional currency (default GP when the item has a GP price), price, storeId (then the store's price).
        /// { success, message (a PlayFabErrorCode name or ItemAlreadyOwned on failure), gameItemId, currency, price, balance }.
        /// </summary>
        private static JObject PurchaseGameItem(Account caller, JObject args)
        {
            string itemId = (string)Arg(args, "gameItemId", "itemId");
            string storeId = (string)Arg(args, "storeId");
            CatalogItem item = itemId == null ? null : FindCatalogItem(null, itemId);
            if (item == null)
            {
                return Answer(false, new { message = PlayFabErrorCode.ItemNotFound.ToString(), gameItemId = itemId });
            }
            if (item.Consumable == null && caller.Owns(itemId))
            {
                return Answer(false, new { message = "ItemAlreadyOwned", gameItemId = itemId });
            }
            try
            {
                Dictionary<string, uint> prices = PricesOf(item, storeId);
                string currency = (string)Arg(args, "currency", "virtualCurrency", "currencyType")
                    ?? (prices.ContainsKey("GP") ? "GP" : prices.Keys.FirstOrDefault(c => c != "RM") ?? "GP");
                int? price = Arg(args, "price", "amount", "cost") == null ? (int?)null : (int)Number(args, "price", "amount", "cost");
                Purchase(caller, item, storeId, currency, price);
                return Answer(true, new { message = "", gameItemId = itemId, currency, price = prices[currency], balance = caller.VirtualCurrency[currency] });
            }
            catch (TitleError e)
            {
                return Answer(false, new { message = e.Code.ToString(), gameItemId = itemId });
            }
        }

        /// <summary>
        /// Args (any of): kills, deaths, damage, score, won (or winningTeam with localTeam/team), playTime (s), killStreak.
        /// Grants ST = 10 + 5 per kill + 25 for a win and GP = 1 (3 for a win) + 1 per 5 kills, and adds to the player's statistics.
        /// { success, st, gp, lootBoxId, error }.
        /// </summary>
        private static JObject MatchEndReport(Account caller, JObject args)
        {
            if (args == null)
            {
                return Answer(false, new { st = 0, gp = 0, lootBoxId = "", error = "InvalidParams: no match report" });
            }
            int kills = Count(args, "kills", "totalKills");
            int deaths = Count(args, "deaths", "totalDeaths");
            JToken localTeam = Arg(args, "localTeam", "team", "teamId");
            bool won = Arg(args, "won", "win", "isWinner", "victory") != null
                ? Number(args, "won", "win", "isWinner", "victory") != 0
                : Arg(args, "winningTeam") != null && localTeam != null && Number(args, "winningTeam") == Number(args, "localTeam", "team", "teamId");
            int st = 10 + 5 * kills + (won ? 25 : 0);
            int gp = (won ? 3 : 1) + kills / 5;
            Credit(caller, "ST", st);
            Credit(caller, "GP", gp);
            AddStatistic(caller, "totalKills", kills);
            AddStatistic(caller, "totalDeaths", deaths);
            AddStatistic(caller, won ? "gamesWon" : "gamesLost", 1);
            AddStatistic(caller, "minutesPlayed", (int)(Number(args, "playTime", "matchLength", "duration", "time") / 60));
            int best;
            caller.Statistics.TryGetValue("highestKillStreak", out best);
            caller.Statistics["highestKillStreak"] = Math.Max(best, Count(args, "killStreak", "highestKillStreak"));
            return Answer(true, new { st, gp, lootBoxId = "", error = "" });
        }

        private static void AddStatistic(Account account, string name, int amount)
        {
            int value;
            account.Statistics.TryGetValue(name, out value);
            account.Statistics[name] = value + amount;
        }

        /// <summary>Records the report; the reported player is the account whose display name or id appears among the args. { success, reportId }.</summary>
        private static JObject ReportHacker(Account caller, JObject args)
        {
            List<string> values = args == null ? new List<string>() : args.Properties().Where(p => p.Value.Type == JTokenType.String).Select(p => (string)p.Value).ToList();
            Account reported = Find(a => a != caller && values.Any(v => Same(a.DisplayName, v) || a.PlayFabId == v));
            HackerReports.Add(new HackerReport
            {
                ReporterId = caller.PlayFabId,
                ReportedPlayFabId = reported?.PlayFabId,
                Parameters = args?.ToString(Formatting.None),
                Time = DateTime.UtcNow
            });
            return Answer(true, new { reportId = HackerReports.Count });
        }

        /// <summary>Grants each catalog item with a DLCAppId in its CustomData that IsDlcOwned confirms and the player lacks. { success, grantedBundleIds }.</summary>
        private static JObject PerformDLCValidation(Account caller, JObject args)
        {
            var granted = new List<string>();
            foreach (CatalogItem item in Catalogs[PrimaryCatalogVersion])
            {
                JObject data = string.IsNullOrEmpty(item.CustomData) ? null : JObject.Parse(item.CustomData);
                string appId = (string)Arg(data, "DLCAppId");
                if (appId != null && appId != "0" && !caller.Owns(item.ItemId) && IsDlcOwned != null && IsDlcOwned(appId))
                {
                    Grant(caller, item, null, 0);
                    granted.Add(item.ItemId);
                }
            }
            return Answer(true, new { grantedBundleIds = granted });
        }

        /// <summary>Records who reported the empty hub room (the notification itself goes nowhere). { success }.</summary>
        private static JObject SendEmptyLobbyNotification(Account caller, JObject args)
        {
            EmptyLobbyNotifications.Add(caller.PlayFabId);
            return Answer(true);
        }
    }
}
