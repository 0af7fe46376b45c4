/*
 * A primary measure id with a reference to its concept artefact.
 */
namespace DatabrowserAPI.INF.Domain.Models;

public class PrimaryMeasure
{
    public string Id { get; set; }

    public ArtefactRef ConceptRef { get; set; }
}
