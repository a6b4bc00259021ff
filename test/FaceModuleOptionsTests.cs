/*
 * Builds a bare ABP application, with no web host or database, from a test module that registers
 * two FaceModuleOptions contributors: one sets a flag directly and the other supplies settings
 * through a callback. The test resolves the options and checks that each contributor returns its
 * own settings, with the unset flag left false.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp;
using Volo.Abp.Modularity;
using Xunit;
using Zalvotia.Ics.Face.Units;

namespace Zalvotia.Ics.Face.Tests;

public class FaceModuleOptionsTests
{
    public class ModuleWithFace : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            Configure<FaceModuleOptions>(options =>
            {
                // Sets only the temperature flag, so the health flag is expected to keep its
                // default of false.
                options.ModuleContributors.Add(new FaceModuleOptionsItem("flags", "Flags", temperatureVisible: true));
                // The callback ignores its argument and returns settings with only the health flag
                // set.
                options.ModuleContributors.Add(new FaceModuleOptionsItem("callback", "Callback",
                    settings => Task.FromResult(new FaceModuleOptionsSettings { HealthVisible = true })));
            });
        }
    }

    [Fact]
    public async Task GetSettingsAsync_gives_each_module_its_settings()
    {
        using var application = await AbpApplicationFactory.CreateAsync<ModuleWithFace>();
        await application.InitializeAsync();
        var contributors = application.ServiceProvider.GetRequiredService<IOptions<FaceModuleOptions>>().Value.ModuleContributors;

        // Find returns null for an unregistered code, so a missing contributor fails here with a
        // null reference.
        var flags = await contributors.Find(x => x.ModuleCode == "flags").GetSettingsAsync();
        var callback = await contributors.Find(x => x.ModuleCode == "callback").GetSettingsAsync();

        Assert.True(flags.TemperatureVisible);
        Assert.False(flags.HealthVisible);
        Assert.False(callback.TemperatureVisible);
        Assert.True(callback.HealthVisible);
    }
}
