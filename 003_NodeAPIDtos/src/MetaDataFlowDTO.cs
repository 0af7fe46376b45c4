/*
 * Plain holder of Id, Agency and Version strings, none validated or defaulted.
 */
namespace NodeAPI.Dtos
{
    public class MetaDataFlowDTO
    {
        public string Id { get; set; }
        public string Agency { get; set; }
        public string Version { get; set; }
    }
}
