/*
 * Starts the real application with its Default connection string pointed at a temporary SQLite
 * file that belongs to one factory. SeedAsync writes entities straight through FaceDbContext, and
 * the HTTP client then reads them back through the API. FaceApiTest builds one factory and one
 * client per test-class instance; xUnit creates a new instance for each test, so each test starts
 * with its own database. Disposing the factory deletes the file.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Zalvotia.Ics.Face.EntityFrameworkCore;
using Zalvotia.Ics.Face.Records;

namespace Zalvotia.Ics.Face.Tests;

/// <summary>
/// The real Program over a SQLite file of the test's own.
/// </summary>
public class FaceApiFactory : WebApplicationFactory<Program>
{
    /// <summary>
    /// The Guid in N format keeps the file names apart when test classes run in parallel.
    /// </summary>
    private readonly string _path = Path.Combine(Path.GetTempPath(), $"face-test-{Guid.NewGuid():N}.db");

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:Default", $"Data Source={_path}");
    }

    /// <summary>
    /// Writes rows as the device side does.
    /// </summary>
    public async Task SeedAsync(params object[] rows)
    {
        // A new scope is created because the DbContext is resolved per scope, and the scope is
        // disposed once the save finishes.
        using var scope = Services.CreateScope();
        var dbContext = scope.ServiceProvider.GetRequiredService<FaceDbContext>();
        // DbContext.AddRange accepts objects of any mapped entity type, so one call can seed
        // devices, settings and records together.
        dbContext.AddRange(rows);
        await dbContext.SaveChangesAsync();
    }

    public static FaceRecord Record(string employeeName, DateTime time, string deviceNo = "D1", string moduleCode = "gate")
    {
        // The employee id comes from the name's hash, so records with the same name in one run
        // group as one employee; string hashes can differ between processes, so the ids are not
        // stable across runs.
        return new FaceRecord
        {
            EmployeeId = new Guid(employeeName.GetHashCode(), 0, 0, new byte[8]), EmployeeName = employeeName,
            DepartmentName = "工程部", DeviceNo = deviceNo, ModuleCode = moduleCode, RecordTime = time
        };
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Pooled SQLite connections can keep the file open, so they are closed before the file is
        // deleted.
        SqliteConnection.ClearAllPools();
        File.Delete(_path);
    }
}

/// <summary>
/// A fresh service and database for each test.
/// </summary>
public abstract class FaceApiTest : IDisposable
{
    /// <summary>
    /// The field initializer runs before the constructor body, so Factory already exists when the
    /// client is created.
    /// </summary>
    protected readonly FaceApiFactory Factory = new();
    protected readonly HttpClient Client;

    protected FaceApiTest()
    {
        Client = Factory.CreateClient();
    }

    public void Dispose() => Factory.Dispose();
}
