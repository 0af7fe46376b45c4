/*
 * A named formula term tied to a list of dimension values.
 */
using System.Collections.Generic;

namespace DatabrowserAPI.INF.Domain.Models;

public class FormulaItem
{
    public string ItemName { get; set; }
    public List<DimensionValue> DimensionValues { get; set; }
}
