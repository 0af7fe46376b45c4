namespace DatabrowserAPI.Export.Interfaces;

/// <summary>
/// Whether the variation dimension is exported, which of its series are shown and their labels.
/// </summary>
public class VariationParameters
{
    public bool HasVariation { get; set; }
    public bool ShowTrend { get; set; }
    public bool ShowCyclical { get; set; }
    public string VariationLabel { get; set; }
    public string ValueLabel { get; set; }
    public string TrendLabel { get; set; }
    public string CyclicalLabel { get; set; }
}
