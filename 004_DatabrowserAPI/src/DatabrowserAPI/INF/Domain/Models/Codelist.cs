/*
 * A MainObject with its codes and default-selected code ids grouped by key.
 */
using System.Collections.Generic;

namespace DatabrowserAPI.INF.Domain.Models;

public class Codelist : MainObject
{
    public Dictionary<string, List<string>> DefaultCodeSelected  { get; set; }
    public List<Code> Items { get; set; }
}
