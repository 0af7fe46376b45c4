/*
 * Pairs a dimension id with one value.
 */
namespace DatabrowserAPI.INF.Domain.Models;

public class DimensionValue
{
    public string Id { get; set; }
    public string Value { get; set; }
}
