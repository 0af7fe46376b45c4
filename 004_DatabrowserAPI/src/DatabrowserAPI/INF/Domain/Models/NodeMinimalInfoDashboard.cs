/*
 * Minimal node data: a numeric id and a title that may be null.
 */
namespace DatabrowserAPI.INF.Domain.Models;

public class NodeMinimalInfoDashboard
{
    public int Id { get; set; }   
    public string? Title { get; set; } 
}
