// Stand-in for Volo.Abp.AspNetCore.Mvc's AbpController (the ABP package is not served): the lazy
// service provider, logger and localizer that this module's controllers use.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Localization;

namespace Volo.Abp.AspNetCore.Mvc;

public abstract class AbpController : Controller
{
    private IStringLocalizer _localizer;

    /// <summary>
    /// Resolved from the request's services on each read, so it works only during a request. In ABP
    /// it is a settable property filled by injection.
    /// </summary>
    public IAbpLazyServiceProvider LazyServiceProvider =>
        HttpContext.RequestServices.GetRequiredService<IAbpLazyServiceProvider>();

    protected ILogger Logger =>
        LazyServiceProvider.LazyGetService<ILoggerFactory>()?.CreateLogger(GetType().FullName!) ?? NullLogger.Instance;

    protected Type LocalizationResource { get; set; }

    protected IStringLocalizer L => _localizer ??= CreateLocalizer();

    /// <summary>
    /// This stub walks the base resource types itself; in ABP, the localizer created for a resource
    /// handles the fallback to its base resources.
    /// </summary>
    private IStringLocalizer CreateLocalizer()
    {
        var factory = LazyServiceProvider.LazyGetRequiredService<IStringLocalizerFactory>();
        var options = LazyServiceProvider.LazyGetRequiredService<IOptions<AbpLocalizationOptions>>().Value;
        var types = new List<Type> { LocalizationResource };
        for (var i = 0; i < types.Count; i++)
        {
            if (options.Resources.TryGetValue(types[i], out var resource))
            {
                types.AddRange(resource.BaseResourceTypes.Except(types));
            }
        }

        return new FallbackStringLocalizer(types.Select(factory.Create).ToList());
    }

    /// <summary>
    /// Gives the text of the first localizer that holds the key.
    /// </summary>
    private class FallbackStringLocalizer : IStringLocalizer
    {
        private readonly List<IStringLocalizer> _localizers;

        public FallbackStringLocalizer(List<IStringLocalizer> localizers)
        {
            _localizers = localizers;
        }

        public LocalizedString this[string name] =>
            _localizers.Select(l => l[name]).FirstOrDefault(s => !s.ResourceNotFound) ?? _localizers[0][name];

        public LocalizedString this[string name, params object[] arguments] =>
            _localizers.Select(l => l[name, arguments]).FirstOrDefault(s => !s.ResourceNotFound) ??
            _localizers[0][name, arguments];

        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) =>
            _localizers.SelectMany(l => l.GetAllStrings(includeParentCultures)).DistinctBy(s => s.Name);
    }
}
