/*
 * Paging input for the authorization list; it only inherits the base skip and page size.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Face.Authorizations.Dtos;

public class FaceEmployeeAuthorizationPagedAndSortedResultRequestDto : PagedAndSortedResultRequestDto
{
}
