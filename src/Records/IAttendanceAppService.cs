/*
 * Contract for the monthly attendance sheet, implemented by AttendanceAppService.
 */
using System.Threading.Tasks;
using Zalvotia.Ics.Face.Records.Dtos;
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Face.Records;

public interface IAttendanceAppService
{
    Task<ListResultDto<AttendanceDto>> GetListAsync(AttendanceRequestDto input);
}
