/*
 * Registers this assembly's controllers with MVC and makes the Face localization resource inherit
 * the shared UI texts.
 */
using Zalvotia.Ics.Face.Localization;
using Localization.Resources.AbpUi;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.Face;

[DependsOn(
    typeof(FaceApplicationContractsModule),
    typeof(AbpAspNetCoreMvcModule))]
public class FaceHttpApiModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        PreConfigure<IMvcBuilder>(mvcBuilder =>
        {
            // Runs before MVC is built, so the Face controllers are found as application parts;
            // the IfNotExists form keeps a second registration from adding the assembly twice.
            mvcBuilder.AddApplicationPartIfNotExists(typeof(FaceHttpApiModule).Assembly);
        });
    }
    
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<AbpLocalizationOptions>(options =>
        {
            options.Resources
                .Get<FaceResource>()
                .AddBaseTypes(
                    typeof(AbpUiResource)
                );
        });
    }
}
