/*
 * Starts the web host: it registers the ABP module tree from FaceHostModule, initializes the tree
 * over the built provider, then maps controllers and runs.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Zalvotia.Ics.Face;

var builder = WebApplication.CreateBuilder(args);
await builder.Services.AddApplicationAsync<FaceHostModule>();

var app = builder.Build();
await app.Services.GetRequiredService<IAbpApplicationWithExternalServiceProvider>().InitializeAsync(app.Services);
app.MapControllers();
app.Run();

public partial class Program;
