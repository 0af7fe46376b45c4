/*
 * Four settable strings for a node; none is checked, so each starts null.
 */
namespace NodeAPI.Dtos
{
    public class NodeDataDto
    {
        public string NodeId { get; set; }
        public string Url { get; set; }
        public string Type { get; set; }
        public string AnnotationNode { get; set; }
    }

}
