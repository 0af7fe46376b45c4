/*
 * A criterion with an id, titles per key, allowed code values and a data structure reference.
 */
using System.Collections.Generic;
using DatabrowserAPI.INF.Domain.Models;

namespace DatabrowserAPI.INF.Domain.Models;

public class Criteria
{
    public string Id { get; set; }
    public Dictionary<string, string> Titles { get; set; }
    public List<Code> Values { get; set; }
    public ArtefactRef DataStructureRef { get; set; }
}
