/*
 * Checks what WSHUBInfrastructure registers, with each test building its own InfrastructureHost.
 * The tests cover where both SQLite contexts put their file and which provider the SQL Server
 * settings select. They also cover how Identity applies the host's password rules and email
 * confirmation, and whether every type added by the general registrations resolves from a fully
 * configured host.
 */
using DataBrowser.DB.EFCore.Context;
using DataBrowser.Domain.Entities.Nodes;
using DataBrowser.Domain.Entities.Users;
using DataBrowser.INF.Modules;
using Microsoft.AspNetCore.Identity;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System.Data;

namespace Tests.Modules;

public class WSHUBInfrastructureTests
{
    [Fact]
    public void SqliteContextsOpenTheFileUnderTheStoragePath()
    {
        using var host = new InfrastructureHost();
        var file = Path.Combine(host.StorageDirectory, "main.db");
        var context = host.Get<DatabaseContext>();
        // EnsureCreated writes the schema and the file. Opening the updater context's connection
        // afterwards shows it points at that same path.
        context.Database.EnsureCreated();
        var updater = host.Get<DataBrowserUpdaterContext>().Database.GetDbConnection();
        updater.Open();

        Assert.Equal(file, context.Database.GetDbConnection().DataSource);
        Assert.Equal(file, updater.DataSource);
        Assert.True(File.Exists(file));
    }

    [Fact]
    public void SqlServerContextsResolveWithItsProvider()
    {
        // The lower-case "sqlserver" still selects SQL Server. The test only reads provider names
        // and the connection's type, so nothing ever opens a connection.
        using var host = new InfrastructureHost("sqlserver", "Server=127.0.0.1;Database=Main;Integrated Security=true");

        Assert.Equal("Microsoft.EntityFrameworkCore.SqlServer", host.Get<DatabaseContext>().Database.ProviderName);
        Assert.Equal("Microsoft.EntityFrameworkCore.SqlServer", host.Get<DataBrowserUpdaterContext>().Database.ProviderName);
        Assert.IsType<SqlConnection>(host.Get<IDbConnection>());
    }

    [Fact]
    public async Task IdentityKeepsThePasswordPolicyAndWantsAConfirmedEmail()
    {
        using var host = new InfrastructureHost();
        host.Get<DatabaseContext>().Database.EnsureCreated();
        var users = host.Get<UserManager<ApplicationUser>>();
        var signIn = host.Get<SignInManager<ApplicationUser>>();

        // "Ab1!" has a digit, both letter cases and a symbol, so only the eight-character length
        // rule fails, giving exactly one PasswordTooShort error.
        var refused = await users.CreateAsync(new ApplicationUser { UserName = "ann", Email = "ann@example.org" }, "Ab1!");
        Assert.Equal(new[] { "PasswordTooShort" }, refused.Errors.Select(e => e.Code));

        var user = new ApplicationUser { UserName = "bob", Email = "bob@example.org" };
        Assert.True((await users.CreateAsync(user, "Secret1!x")).Succeeded);
        // The password is right but sign-in is not allowed until the email is confirmed. After the
        // generated token confirms it, the same check succeeds.
        Assert.True((await signIn.CheckPasswordSignInAsync(user, "Secret1!x", false)).IsNotAllowed);
        await users.ConfirmEmailAsync(user, await users.GenerateEmailConfirmationTokenAsync(user));
        Assert.True((await signIn.CheckPasswordSignInAsync(user, "Secret1!x", false)).Succeeded);
    }

    [Fact]
    public void EveryRegisteredServiceResolves()
    {
        using var host = new InfrastructureHost();
        // A separate collection captures only the descriptors that ConfigureOthersInfrastructure
        // adds, so the loop checks exactly those types against the host.
        var others = new ServiceCollection();
        WSHUBInfrastructure.ConfigureOthersInfrastructure(others);

        foreach (var service in others.Select(d => d.ServiceType))
        {
            // An open generic type cannot be resolved directly, so it is closed over Node first;
            // for example, an open IX<> becomes IX<Node>.
            var type = service.IsGenericTypeDefinition ? service.MakeGenericType(typeof(Node)) : service;
            Assert.IsAssignableFrom(type, host.Services.GetRequiredService(type));
        }
    }
}
