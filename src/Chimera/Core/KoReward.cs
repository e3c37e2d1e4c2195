using System.Collections.Generic;

namespace Chimera.Core
{
    /// <summary>
    /// Something to give the player: an item of a category, with a value (an amount or an id).
    /// </summary>
    public class KoReward
    {
        private readonly Dictionary<string, object> _metaData = new Dictionary<string, object>();

        public string Category { get; set; }
        public string Item { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Notes that travel with the reward (such as why it was given), not saved with it.
        /// </summary>
        [Chimera.Newtonsoft.Json.JsonIgnore]
        public IDictionary<string, object> MetaData
        {
            get { return _metaData; }
        }

        public void SetMetaData(string key, object value)
        {
            _metaData[key] = value;
        }
    }
}
