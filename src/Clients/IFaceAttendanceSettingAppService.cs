/*
 * Contract for reading the attendance time settings, used by AttendanceAppService.
 */
using Zalvotia.Ics.Face.Clients.Dtos;

using System.Threading.Tasks;

using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Face.Clients
{
    public interface IFaceAttendanceSettingAppService
    {
        Task<ListResultDto<FaceAttendanceSettingDto>> GetAllListAsync();
    }
}
