/*
 * Pairs a news item with a node id; the virtual News property lets it load lazily.
 */
namespace News.API.Model
{
    public class RelNewsNode
    {
        public int NewsEntityId { get; set; }
        public int NodeId { get; set; }

        public virtual NewsEntity News { get; set; }
    }
}
