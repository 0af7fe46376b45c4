using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DatabrowserAPI.INF.Domain.Models {
  /// <summary>
  /// Values serialize by member name, so renaming a member changes the JSON text.
  /// </summary>
  [JsonConverter (typeof (StringEnumConverter))]
  public enum FilterType {
    CodeValues, // Any code
    TimeRange, // now-2M, now-3Y 
    TimePeriod, // 2013, 2012-Q4. 2006-M05
    StringValues // Values that doesn't represent a code
  }
}
