/*
 * Root ABP module of the host. It pulls in the HTTP API module and registers FaceDbContext on
 * SQLite. At startup it makes sure the database schema exists, which Program awaits before the app
 * starts serving requests.
 */
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Modularity;
using Zalvotia.Ics.Face.EntityFrameworkCore;

namespace Zalvotia.Ics.Face;

[DependsOn(typeof(FaceHttpApiModule))]
public class FaceHostModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // The connection string named Default is read from configuration each time a context is
        // created.
        context.Services.AddDbContext<FaceDbContext>((serviceProvider, options) =>
            options.UseSqlite(serviceProvider.GetRequiredService<IConfiguration>().GetConnectionString("Default")));
    }

    public override async Task OnApplicationInitializationAsync(ApplicationInitializationContext context)
    {
        // The schema is created at start; the device side writes records, settings and
        // authorizations into the same database.
        using var scope = context.ServiceProvider.CreateScope();
        // If the database already has tables, EnsureCreatedAsync does nothing, so model changes
        // are not applied to an existing database.
        await scope.ServiceProvider.GetRequiredService<FaceDbContext>().Database.EnsureCreatedAsync();
    }
}
