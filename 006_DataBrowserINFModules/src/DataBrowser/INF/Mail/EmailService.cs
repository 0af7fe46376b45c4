using DataBrowser.Interfaces.Mail;

namespace DataBrowser.INF.Mail;

/// <summary>
/// Sends e-mails.
/// </summary>
public class EmailService : IEmailService
{
}
