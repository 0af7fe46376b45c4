using DataBrowser.Domain.Entities.Users;
using Microsoft.AspNetCore.Identity;

namespace DataBrowser.AuthenticationAuthorization;

/// <summary>
/// Identity's user name and e-mail rules as the configured user options set them.
/// </summary>
public class CustomUsernameEmailPolicy(IdentityErrorDescriber errors) : UserValidator<ApplicationUser>(errors)
{
}
