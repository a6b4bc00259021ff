// Stand-in for Volo.Abp.Localization's AbpLocalizationOptions (the ABP package is not served): the
// base resource types that a resource falls back to.
using System;
using System.Collections.Generic;

namespace Volo.Abp.Localization;

public class AbpLocalizationOptions
{
    public LocalizationResourceDictionary Resources { get; } = new();
}

public class LocalizationResourceDictionary : Dictionary<Type, LocalizationResource>
{
    public LocalizationResource Get<TResource>()
    {
        if (!TryGetValue(typeof(TResource), out var resource))
        {
            this[typeof(TResource)] = resource = new LocalizationResource();
        }

        return resource;
    }
}

public class LocalizationResource
{
    public List<Type> BaseResourceTypes { get; } = new();

    public LocalizationResource AddBaseTypes(params Type[] types)
    {
        BaseResourceTypes.AddRange(types);
        return this;
    }
}
