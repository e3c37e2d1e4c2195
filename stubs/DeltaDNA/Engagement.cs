// Stand-in for the DeltaDNA SDK's Engagement: a decision-point request with parameters, and the engage server's response.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DeltaDNA
{
    public class Engagement
    {
        public Engagement(string decisionPoint)
        {
            DecisionPoint = decisionPoint;
        }

        public string DecisionPoint { get; }
        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();
        public int StatusCode { get; private set; }
        public string Raw { get; private set; }
        /// <summary>The response as a dictionary (nested objects as dictionaries, arrays as lists); empty before a response.</summary>
        public Dictionary<string, object> JSON { get; private set; } = new Dictionary<string, object>();

        public Engagement AddParam(string key, object value)
        {
            Parameters[key] = value;
            return this;
        }

        internal void SetResponse(int statusCode, string raw)
        {
            StatusCode = statusCode;
            Raw = raw;
            JSON = (Dictionary<string, object>)Plain(JObject.Parse(string.IsNullOrEmpty(raw) ? "{}" : raw));
        }

        private static object Plain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var values = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        values[property.Name] = Plain(property.Value);
                    }
                    return values;
                case JTokenType.Array:
                    var items = new List<object>();
                    foreach (JToken item in token)
                    {
                        items.Add(Plain(item));
                    }
                    return items;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
