/*
 * Describes an indicator: its name, formula text, the dataflow formula items it uses, groups of
 * join dimensions, and a target value on a target dimension.
 */
using System.Collections.Generic;

namespace DatabrowserAPI.INF.Domain.Models;

public class IndicatorDefinition
{
    public string Name { get; set; }
    public string Formula { get; set; }
    public List<List<string>> IndicatorJoinDimensions { get; set; }
    public List<DataflowFormulaItem> DataflowFormulaItems { get; set; }
    public string TargetValue { get; set; }
    public string TargetDimension { get; set; }
}
