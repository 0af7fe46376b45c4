using System;
using System.Collections.Generic;

namespace DatabrowserAPI.INF.Domain.Models;

/// <summary>
/// Filter on one dimension; which values apply follows Type: FilterValues for codes and strings,
/// From/To for a time range, Period for the last periods.
/// </summary>
public class FilterCriteria
{
    public string Id { get; set; }
    public FilterType Type { get; set; }
    public List<string> FilterValues { get; set; }
    public DateTime? From { get; set; }
    public DateTime? To { get; set; }
    public int? Period { get; set; }
}
