using Microsoft.EntityFrameworkCore;

namespace DataBrowser.DB.EFCore.Context;

/// <summary>
/// The updater's context on the main database.
/// </summary>
public class DataBrowserUpdaterContext(DbContextOptions<DataBrowserUpdaterContext> options) : DbContext(options)
{
}
