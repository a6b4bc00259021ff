/*
 * Points L lookups in every derived controller at the Face localization resource.
 */
using Zalvotia.Ics.Face.Localization;
using Volo.Abp.AspNetCore.Mvc;

namespace Zalvotia.Ics.Face;

public abstract class FaceController : AbpController
{
    protected FaceController()
    {
        LocalizationResource = typeof(FaceResource);
    }
}
