/*
 * Records the model of NewsDBContext as EF Core saw it when the last migration was generated. The
 * tooling compares the current model against this snapshot to work out the next migration, so it
 * has to match the type configurations. Column types follow SQLite storage, where dates are kept
 * as TEXT and booleans and keys as INTEGER.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using News.API.Infrastructure;

namespace News.API.Migrations
{
    [DbContext(typeof(NewsDBContext))]
    internal class NewsDBContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.9");

            modelBuilder.Entity("News.API.Model.NewsEntity", b =>
                {
                    // The database assigns Id on insert. A new entity is saved with Id 0 and
                    // receives its key afterwards.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Title, SubTitle and Body are plain TEXT columns holding the JSON
                    // dictionaries that NewsDtoAllLang reads and writes.
                    b.Property<string>("Body")
                        .HasColumnType("TEXT");

                    // Nullable DateTime properties give nullable columns, matching
                    // IsRequired(false) in NewsEntitiesTypeConfiguration.
                    b.Property<DateTime?>("EndDate")
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("NewsDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("NewsType")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("StartDate")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Sticky")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SubTitle")
                        .HasColumnType("TEXT");

                    b.Property<string>("Title")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Visible")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("NewsEntities");
                });

            modelBuilder.Entity("News.API.Model.RelNewsNode", b =>
                {
                    b.Property<int>("NewsEntityId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("NodeId")
                        .HasColumnType("INTEGER");

                    // The composite key and the NodeId index mirror RelNewsNodeTypeConfiguration.
                    b.HasKey("NewsEntityId", "NodeId");

                    b.HasIndex("NodeId");

                    b.ToTable("NewsNodes");
                });

            // Deleting a news item cascades to its link rows. IsRequired means every link must
            // point to an existing news item.
            modelBuilder.Entity("News.API.Model.RelNewsNode", b =>
                {
                    b.HasOne("News.API.Model.NewsEntity", "News")
                        .WithMany()
                        .HasForeignKey("NewsEntityId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });
#pragma warning restore 612, 618
        }
    }
}
