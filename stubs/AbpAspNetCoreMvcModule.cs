// Stand-in for Volo.Abp.AspNetCore.Mvc's module (the ABP package is not served): adds localization
// and MVC controllers, runs the actions PreConfigure'd on IMvcBuilder, and binds the complex-type
// parameters of POST and PUT actions from the JSON body, as ABP clients send them.
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.AspNetCore.Mvc;

public class AbpAspNetCoreMvcModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddLocalization();
        // ABP's own module also registers its MVC filters, such as exception and validation
        // handling, and its conventional controllers; this stub adds none of them.
        var mvcBuilder = context.Services.AddControllers(options => options.Conventions.Add(new BodyBindingConvention()));
        context.Services.ExecutePreConfiguredActions(mvcBuilder);
    }

    private class BodyBindingConvention : IApplicationModelConvention
    {
        public void Apply(ApplicationModel application)
        {
            var parameters = application.Controllers
                .SelectMany(c => c.Actions)
                .Where(a => a.Attributes.OfType<IActionHttpMethodProvider>()
                    .Any(m => m.HttpMethods.Contains("POST") || m.HttpMethods.Contains("PUT")))
                .SelectMany(a => a.Parameters)
                .Where(p => p.BindingInfo?.BindingSource == null &&
                            !TypeDescriptor.GetConverter(p.ParameterType).CanConvertFrom(typeof(string)));
            foreach (var parameter in parameters)
            {
                parameter.BindingInfo = BindingInfo.GetBindingInfo(new object[] { new FromBodyAttribute() });
            }
        }
    }
}

public static class AbpMvcBuilderExtensions
{
    public static void AddApplicationPartIfNotExists(this IMvcBuilder mvcBuilder, Assembly assembly)
    {
        if (mvcBuilder.PartManager.ApplicationParts.OfType<AssemblyPart>().All(p => p.Assembly != assembly))
        {
            mvcBuilder.AddApplicationPart(assembly);
        }
    }
}
