/*
 * A dataflow item extended with formula items and the dimensions used for joining dataflows.
 */
using System.Collections.Generic;

namespace DatabrowserAPI.INF.Domain.Models;


public class DataflowFormulaItem : DataflowItem
{
    public List<FormulaItem> FormulaItems { get; set; }
    public List<string> DataflowJoinDimensions { get; set; }
}
