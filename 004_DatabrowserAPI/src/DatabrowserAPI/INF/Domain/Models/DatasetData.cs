/*
 * Dataset ids and integer sizes, with attributes held as dynamic.
 */
using System.Collections.Generic;

namespace DatabrowserAPI.INF.Domain.Models;

public class DatasetData
{
    public dynamic Attributes { get; set; }
    public List<string> Id { get; set; }
    public List<int> Size { get; set; }
}
