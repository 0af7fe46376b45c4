/*
 * Same Id, Agency and Version shape as MetaDataFlowDTO, plus a Urn string.
 */
namespace NodeAPI.Dtos
{
    public class MsdDTO
    {
        public string Id { get; set; }
        public string Agency { get; set; }
        public string Version { get; set; }
        public string Urn { get; set; }
    }
}
