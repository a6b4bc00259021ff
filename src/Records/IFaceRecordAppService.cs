/*
 * Contract for reading face scan records. GetCurrentAsync, GetAsync and GetEmployeeLastAsync
 * return null when nothing matches, and GetAllListAsync returns all matches oldest first, unpaged.
 */
using System;
using System.Threading.Tasks;
using Zalvotia.Ics.Face.Records.Dtos;
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Face.Records;

public interface IFaceRecordAppService
{
    Task<FaceRecordDto> GetCurrentAsync(string deviceNo);
    Task<FaceRecordDto> GetAsync(Guid id);
    Task<PagedResultDto<FaceRecordDto>> GetListAsync(FaceRecordPagedAndSortedResultRequestDto input);
    Task<FaceRecordDto> GetEmployeeLastAsync(Guid employeeId);
    Task<FacePersonNumberDto> GetTodayCountAsync(Guid groupId);
    Task<ListResultDto<FaceRecordDto>> GetAllListAsync(FaceRecordRequestDto input);
}
