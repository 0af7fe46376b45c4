namespace DataBrowser.Interfaces.Mail;

/// <summary>
/// Sends e-mails.
/// </summary>
public interface IEmailService
{
}
