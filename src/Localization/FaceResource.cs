/*
 * Empty marker type that names this module's localization resource.
 */
namespace Zalvotia.Ics.Face.Localization;

public class FaceResource
{
}
