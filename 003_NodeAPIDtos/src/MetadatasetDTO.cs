/*
 * Pairs an MsdDTO and a MetaDataFlowDTO with a Path; either reference may be null.
 */
namespace NodeAPI.Dtos
{
    public class MetadatasetDTO
    {
        public MsdDTO Msd { get; set; }
        public MetaDataFlowDTO Metadataflow { get; set; }
        public string Path { get; set; }
    }
}
