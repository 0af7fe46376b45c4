/*
 * Holds groups of dimensions and the dataflow items for a marginal.
 */
using System.Collections.Generic;

namespace DatabrowserAPI.INF.Domain.Models;

public class MarginalDefinition
{
    public List<List<string>> Dimensions { get; set; }
    public List<DataflowItem> DataflowItems { get; set; }
}
