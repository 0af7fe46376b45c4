using Microsoft.AspNetCore.Identity;

namespace DataBrowser.Domain.Entities.Users;

/// <summary>
/// A user of the back end, stored by ASP.NET Core Identity.
/// </summary>
public class ApplicationUser : IdentityUser
{
}
