/*
 * Empty ABP module that registers nothing and declares no dependencies.
 */
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.Face;

public class FaceApplicationContractsModule : AbpModule
{
}
