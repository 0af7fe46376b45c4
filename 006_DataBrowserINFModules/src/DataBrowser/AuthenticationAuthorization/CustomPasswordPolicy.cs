using DataBrowser.Domain.Entities.Users;
using Microsoft.AspNetCore.Identity;

namespace DataBrowser.AuthenticationAuthorization;

/// <summary>
/// Identity's password rules as the configured user policy sets them.
/// </summary>
public class CustomPasswordPolicy(IdentityErrorDescriber errors) : PasswordValidator<ApplicationUser>(errors)
{
}
