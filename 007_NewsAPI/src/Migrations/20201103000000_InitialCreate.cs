/*
 * Creates the SQLite schema for news: NewsEntities holds each item under an autoincrement key, and
 * NewsNodes links an item to node ids. Up creates the item table before the link table, whose
 * foreign key needs it. Down drops them in reverse order.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using News.API.Infrastructure;

namespace News.API.Migrations
{
    /// <summary>
    /// Creates the two tables of NewsDBContextModelSnapshot: the news items and their node links.
    /// </summary>
    [DbContext(typeof(NewsDBContext))]
    [Migration("20201103000000_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Dates are stored as TEXT; NewsDate, Visible and Sticky are required, and the other
            // columns may be null.
            migrationBuilder.CreateTable(
                name: "NewsEntities",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    SubTitle = table.Column<string>(type: "TEXT", nullable: true),
                    NewsDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Body = table.Column<string>(type: "TEXT", nullable: true),
                    NewsType = table.Column<string>(type: "TEXT", nullable: true),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Visible = table.Column<bool>(type: "INTEGER", nullable: false),
                    Sticky = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Id alone is the key; SQLite assigns it on insert.
                    table.PrimaryKey("PK_NewsEntities", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "NewsNodes",
                columns: table => new
                {
                    NewsEntityId = table.Column<int>(type: "INTEGER", nullable: false),
                    NodeId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key lets an item link to a given node only once, e.g. item 5
                    // with node 2 can't appear twice.
                    table.PrimaryKey("PK_NewsNodes", x => new { x.NewsEntityId, x.NodeId });
                    // Deleting a news item removes its node links by cascade.
                    table.ForeignKey(
                        name: "FK_NewsNodes_NewsEntities_NewsEntityId",
                        column: x => x.NewsEntityId,
                        principalTable: "NewsEntities",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The key's leading column already serves lookups by item, so this index serves
            // lookups by node.
            migrationBuilder.CreateIndex(
                name: "IX_NewsNodes_NodeId",
                table: "NewsNodes",
                column: "NodeId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "NewsNodes");

            migrationBuilder.DropTable(
                name: "NewsEntities");
        }
    }
}
