using DataBrowser.Domain.Entities.Nodes;
using DataBrowser.Domain.Entities.Users;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace DataBrowser.DB.EFCore.Context;

/// <summary>
/// The main database: Identity's users and roles, and the nodes.
/// </summary>
public class DatabaseContext(DbContextOptions<DatabaseContext> options)
    : IdentityDbContext<ApplicationUser, ApplicationRole, string>(options)
{
    public virtual DbSet<Node> Nodes { get; set; }
}
