/*
 * Identifies a dataflow within a node and carries the filter criteria for its data.
 */
using System.Collections.Generic;

namespace DatabrowserAPI.INF.Domain.Models;

public class DataflowItem
{
    public int NodeId { get; set; }
    public string DataflowId { get; set; }
    public List<FilterCriteria> DataCriterias { get; set; }
}
