using System.Collections.Generic;

namespace AbApi.Models
{
    /// <summary>
    /// An event the API answers with: its name and its values by key.
    /// </summary>
    public class AbApiEvent
    {
        public string Name { get; set; }

        public Dictionary<string, object> Data { get; set; } = new Dictionary<string, object>();
    }
}
