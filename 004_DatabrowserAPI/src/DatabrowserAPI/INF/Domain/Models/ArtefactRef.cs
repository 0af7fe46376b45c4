/*
 * Reference to an artefact by type, short id and full id.
 */
namespace DatabrowserAPI.INF.Domain.Models;

using Enums;

public class ArtefactRef
{
    public ArtefactType.ArtefactEnumType RefType { get; set; }
    public string Id { get; set; }
    public string FullId { get; set; }
}
