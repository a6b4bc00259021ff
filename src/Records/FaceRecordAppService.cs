/*
 * Queries face scan records through FaceDbContext and maps returned rows with the ToDto
 * projection, so only the DTO's columns are read. The single lookups return the latest or matching
 * record, or null. GetListAsync pages newest first. GetTodayCountAsync counts distinct people on a
 * group's devices today. GetAllListAsync applies optional filters and returns matches oldest
 * first, the order AttendanceAppService relies on.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Zalvotia.Ics.Face.EntityFrameworkCore;
using Zalvotia.Ics.Face.Records.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;

namespace Zalvotia.Ics.Face.Records;

public class FaceRecordAppService : IFaceRecordAppService, ITransientDependency
{
    /// <summary>
    /// An expression rather than a delegate, so EF Core translates it into the SELECT list.
    /// </summary>
    private static readonly Expression<Func<FaceRecord, FaceRecordDto>> ToDto = x => new FaceRecordDto
    {
        Id = x.Id,
        DeviceNo = x.DeviceNo,
        ClientName = x.ClientName,
        EmployeeId = x.EmployeeId,
        EmployeeName = x.EmployeeName,
        EmployeeCode = x.EmployeeCode,
        DepartmentName = x.DepartmentName,
        EmployeeTypeName = x.EmployeeTypeName,
        Phone = x.Phone,
        RecordTime = x.RecordTime
    };

    private readonly FaceDbContext _dbContext;

    public FaceRecordAppService(FaceDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public Task<FaceRecordDto> GetCurrentAsync(string deviceNo)
    {
        // Latest scan on one device, or null if the device has none.
        return _dbContext.FaceRecords.Where(x => x.DeviceNo == deviceNo)
            .OrderByDescending(x => x.RecordTime).Select(ToDto).FirstOrDefaultAsync();
    }

    public Task<FaceRecordDto> GetAsync(Guid id)
    {
        return _dbContext.FaceRecords.Where(x => x.Id == id).Select(ToDto).FirstOrDefaultAsync();
    }

    public async Task<PagedResultDto<FaceRecordDto>> GetListAsync(FaceRecordPagedAndSortedResultRequestDto input)
    {
        // Newest first; the count is taken over all records, not over the page.
        var query = _dbContext.FaceRecords.OrderByDescending(x => x.RecordTime);
        return new PagedResultDto<FaceRecordDto>(await query.CountAsync(),
            await query.Skip(input.SkipCount).Take(input.MaxResultCount).Select(ToDto).ToListAsync());
    }

    public Task<FaceRecordDto> GetEmployeeLastAsync(Guid employeeId)
    {
        return _dbContext.FaceRecords.Where(x => x.EmployeeId == employeeId)
            .OrderByDescending(x => x.RecordTime).Select(ToDto).FirstOrDefaultAsync();
    }

    public async Task<FacePersonNumberDto> GetTodayCountAsync(Guid groupId)
    {
        // Not executed here: it stays a query and becomes a subquery inside the count below, so
        // devices and records are matched in one round trip.
        var devices = _dbContext.FaceClients.Where(x => x.GroupId == groupId).Select(x => x.DeviceNo);
        var count = await _dbContext.FaceRecords
            .Where(x => x.RecordTime >= DateTime.Today && x.RecordTime < DateTime.Today.AddDays(1) &&
                        devices.Contains(x.DeviceNo))
            .Select(x => x.EmployeeId).Distinct().CountAsync();
        return new FacePersonNumberDto { Count = count };
    }

    public async Task<ListResultDto<FaceRecordDto>> GetAllListAsync(FaceRecordRequestDto input)
    {
        // Oldest first: the monthly sheet takes the first scan of a day as its check-in.
        var query = _dbContext.FaceRecords.AsQueryable();
        // An empty ModuleCode is treated like null and does not filter.
        if (!string.IsNullOrEmpty(input.ModuleCode))
        {
            query = query.Where(x => x.ModuleCode == input.ModuleCode);
        }

        if (input.StartTime.HasValue)
        {
            // Inclusive bounds: a record exactly at StartTime or EndTime is kept.
            query = query.Where(x => x.RecordTime >= input.StartTime);
        }

        if (input.EndTime.HasValue)
        {
            query = query.Where(x => x.RecordTime <= input.EndTime);
        }

        // Not paged: every matching record is loaded, for example all of a month's scans for the
        // attendance sheet.
        return new ListResultDto<FaceRecordDto>(await query.OrderBy(x => x.RecordTime).Select(ToDto).ToListAsync());
    }
}
