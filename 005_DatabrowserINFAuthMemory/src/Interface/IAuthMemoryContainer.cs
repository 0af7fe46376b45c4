/*
 * Contract for storing, reading and removing one token per user id.
 */
namespace Databrowser.INF.AuthMemory.Interface;

public interface IAuthMemoryContainer
{
    void AddToken(string userId, string token);
    string? GetToken(string userId);
    void RemoveToken(string userId);
}
