/*
 * Maps the link table between news items and node ids. The pair (NewsEntityId, NodeId) is the key,
 * so a news item is linked to a given node at most once.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using News.API.Model;

namespace News.API.Infrastructure.EntityConfigurations
{
    public class RelNewsNodeTypeConfiguration : IEntityTypeConfiguration<RelNewsNode>
    {
        public void Configure(EntityTypeBuilder<RelNewsNode> builder)
        {
            builder.HasKey(n => new { n.NewsEntityId, n.NodeId });
            // The composite key leads with NewsEntityId, so this separate index serves lookups by
            // node alone.
            builder.HasIndex(n => n.NodeId);
            // Each link points to one news item, and NewsEntity gets no navigation collection
            // back.
            builder.HasOne(n => n.News).WithMany().HasForeignKey(n => n.NewsEntityId);

        }
    }
}
