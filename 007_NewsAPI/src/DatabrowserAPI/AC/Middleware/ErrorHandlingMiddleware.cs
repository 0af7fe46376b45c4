using DatabrowserAPI.AC.Serialization;
using DatabrowserAPI.INF.Http;

namespace DatabrowserAPI.AC.Middleware;

/// <summary>
/// Turns an exception escaping the rest of the pipeline into a 500 answer with a JSON error body
/// shaped as HttpUtils reads it ({"Message": ["…"]}), and logs it.
/// </summary>
public class ErrorHandlingMiddleware
{
    private readonly RequestDelegate _next;
    private readonly ILogger<ErrorHandlingMiddleware> _logger;

    public ErrorHandlingMiddleware(RequestDelegate next, ILogger<ErrorHandlingMiddleware> logger)
    {
        _next = next;
        _logger = logger;
    }

    public async Task Invoke(HttpContext context)
    {
        try
        {
            await _next(context);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unhandled exception on {method} {path}", context.Request.Method, context.Request.Path);

            context.Response.Clear();
            context.Response.StatusCode = StatusCodes.Status500InternalServerError;
            context.Response.ContentType = "application/json";
            ErrorMessage error = new ErrorMessage { Message = new[] { ex.Message } };
            await context.Response.WriteAsync(DataBrowserJsonSerializer.SerializeObject(error, true));
        }
    }
}
