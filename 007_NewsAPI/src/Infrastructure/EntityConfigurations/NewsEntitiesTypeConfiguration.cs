/*
 * Configures how EF Core maps NewsEntity. Id is the primary key, and StartDate and EndDate are
 * nullable columns, so a news item may have no start or end date.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using News.API.Model;

namespace News.API.Infrastructure.EntityConfigurations
{
    public class NewsEntitiesTypeConfiguration : IEntityTypeConfiguration<NewsEntity>
    {
        public void Configure(EntityTypeBuilder<NewsEntity> builder)
        {
            builder.HasKey(n => n.Id);
            builder.Property(n => n.StartDate).IsRequired(false);
            builder.Property(n => n.EndDate).IsRequired(false);
        }
    }
}
