namespace DataBrowser.Domain.Interfaces.Repositories;

/// <summary>
/// Reads the stored entities of one type.
/// </summary>
public interface IRepository<T> where T : class
{
    Task<T> GetByIdAsync(int id);

    Task<IReadOnlyList<T>> ListAllAsync();
}
