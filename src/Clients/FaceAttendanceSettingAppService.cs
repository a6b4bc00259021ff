/*
 * Exposes the attendance time settings as a read-only list. GetAllListAsync projects every row to
 * its four times inside the database query and applies no ordering. AttendanceAppService takes the
 * first item of this list as its schedule and falls back to fixed hours when the list is empty.
 */
using Zalvotia.Ics.Face.Clients.Dtos;
using Zalvotia.Ics.Face.EntityFrameworkCore;

using Microsoft.EntityFrameworkCore;

using System.Linq;
using System.Threading.Tasks;

using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;

namespace Zalvotia.Ics.Face.Clients
{
    public class FaceAttendanceSettingAppService : IFaceAttendanceSettingAppService, ITransientDependency
    {
        private readonly FaceDbContext _dbContext;

        public FaceAttendanceSettingAppService(FaceDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<ListResultDto<FaceAttendanceSettingDto>> GetAllListAsync()
        {
            // No OrderBy is applied, so when the table holds several rows, the one listed first
            // depends on the order the database returns.
            return new ListResultDto<FaceAttendanceSettingDto>(await _dbContext.FaceAttendanceSettings
                .Select(x => new FaceAttendanceSettingDto
                {
                    FirstCheckInTime = x.FirstCheckInTime,
                    FirstCheckOutTime = x.FirstCheckOutTime,
                    SecondCheckInTime = x.SecondCheckInTime,
                    SecondCheckOutTime = x.SecondCheckOutTime
                })
                .ToListAsync());
        }
    }
}
