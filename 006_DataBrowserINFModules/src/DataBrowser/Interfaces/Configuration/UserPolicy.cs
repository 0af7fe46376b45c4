/*
 * Holds the password rules as plain values: a required length and four switches, each demanding
 * one class of character.
 */
namespace DataBrowser.Interfaces.Configuration;

/// <summary>
/// The password rules for users.
/// </summary>
public class UserPolicy
{
    public int PasswordRequiredLength { get; set; }

    public bool PasswordRequireNonAlphanumeric { get; set; }

    public bool PasswordRequireLowercase { get; set; }

    public bool PasswordRequireUppercase { get; set; }

    public bool PasswordRequireDigit { get; set; }
}
