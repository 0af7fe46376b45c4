using DataBrowser.DB.EFCore.Context;
using DataBrowser.Domain.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;

namespace DataBrowser.DB.EFCore.Utility;

/// <summary>
/// Reads the entities of one type from the main database.
/// </summary>
public class GenericRepository<T>(DatabaseContext context) : IRepository<T> where T : class
{
    public async Task<T> GetByIdAsync(int id)
    {
        return await context.Set<T>().FindAsync(id);
    }

    public async Task<IReadOnlyList<T>> ListAllAsync()
    {
        return await context.Set<T>().ToListAsync();
    }
}
