/*
 * EF Core context exposing news items and their node links. OnModelCreating runs the base setup
 * first and then applies the two type configurations, which supply the keys, the index and the
 * relationship recorded in the migration snapshot.
 */
using Microsoft.EntityFrameworkCore;
using News.API.Infrastructure.EntityConfigurations;
using News.API.Model;

namespace News.API.Infrastructure
{
    public class NewsDBContext : DbContext
    {
        public NewsDBContext(DbContextOptions<NewsDBContext> options) : base(options)
        {
        }

        public DbSet<NewsEntity> NewsEntities { get; set; }
        public DbSet<RelNewsNode> NewsNodes { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.ApplyConfiguration(new NewsEntitiesTypeConfiguration());
            modelBuilder.ApplyConfiguration(new RelNewsNodeTypeConfiguration());
        }
    }
}
