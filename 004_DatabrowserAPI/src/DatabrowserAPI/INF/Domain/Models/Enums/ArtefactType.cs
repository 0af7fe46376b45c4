namespace DatabrowserAPI.INF.Domain.Models.Enums;

/// <summary>
/// Kinds of SDMX artefact that a reference can point to.
/// </summary>
public static class ArtefactType
{
    public enum ArtefactEnumType
    {
        Dataflow,
        Dsd,
        Codelist,
        ConceptScheme,
        Concept,
        CategoryScheme,
        Category,
        Msd,
        Metadataflow
    }
}
