using System.Collections.Generic;

namespace DataBrowserAPI.JsonStat.Model.JsonStat.Extensions;

/// <summary>
/// The dataset's "extension" member; its "attributes" hold the attribute sets by id.
/// </summary>
public class JsonStatExtension
{
    public Dictionary<string, DatasetAttributes> Attributes { get; set; }
}
