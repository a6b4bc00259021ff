/*
 * Contract for the paged, read-only authorization list, served by
 * FaceEmployeeAuthorizationAppService.
 */
using System.Threading.Tasks;
using Zalvotia.Ics.Face.Authorizations.Dtos;
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Face.Authorizations;

public interface IFaceEmployeeAuthorizationAppService
{
    Task<PagedResultDto<FaceEmployeeAuthorizationDto>> GetListAsync(FaceEmployeeAuthorizationPagedAndSortedResultRequestDto input);
}
