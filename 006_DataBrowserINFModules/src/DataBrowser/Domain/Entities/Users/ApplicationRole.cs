using Microsoft.AspNetCore.Identity;

namespace DataBrowser.Domain.Entities.Users;

/// <summary>
/// A role of the back end's users, stored by ASP.NET Core Identity.
/// </summary>
public class ApplicationRole : IdentityRole
{
}
