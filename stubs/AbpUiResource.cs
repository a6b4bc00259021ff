// Stand-in for the ABP UI localization resource (the ABP package is not served): the marker type
// that FaceResource falls back to; it holds no texts here.
namespace Localization.Resources.AbpUi;

public class AbpUiResource
{
}
