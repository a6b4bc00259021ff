/*
 * Builds a monthly attendance sheet per employee from face scans. GetListAsync loads the month's
 * records oldest first and reads the first attendance setting. It then groups the records by
 * EmployeeId and rates each calendar day through GetState, which needs each day's scans in time
 * order. Name and department come from the employee's first record of the month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Ics.Face.Clients;
using Zalvotia.Ics.Face.Enums;
using Zalvotia.Ics.Face.Records.Dtos;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;

namespace Zalvotia.Ics.Face.Records;

public class AttendanceAppService : IAttendanceAppService, ITransientDependency
{
    private readonly IFaceRecordAppService _recordAppService;
    private readonly IFaceAttendanceSettingAppService _attendanceSettingAppService;

    public AttendanceAppService(IFaceRecordAppService recordAppService,
        IFaceAttendanceSettingAppService attendanceSettingAppService)
    {
        _recordAppService = recordAppService;
        _attendanceSettingAppService = attendanceSettingAppService;
    }

    public async Task<ListResultDto<AttendanceDto>> GetListAsync(AttendanceRequestDto input)
    {
        // Only the year and month of input.Month count: any day gives that month's first midnight.
        // The end is one tick before the next month's first midnight, so the inclusive EndTime
        // filter still takes the whole last day.
        var start = new DateTime(input.Month.Year, input.Month.Month, 1);
        var records = await _recordAppService.GetAllListAsync(new FaceRecordRequestDto
        {
            StartTime = start, EndTime = start.AddMonths(1).AddTicks(-1)
        });
        // Only the first setting is used; without one the fixed hours 8:00 and 18:00 apply.
        var setting = (await _attendanceSettingAppService.GetAllListAsync()).Items.FirstOrDefault();
        var checkIn = setting?.FirstCheckInTime ?? new TimeSpan(8, 0, 0);
        // Only the first check-in and the second check-out times count; the two middle times are
        // not used.
        var checkOut = setting?.SecondCheckOutTime ?? new TimeSpan(18, 0, 0);
        // One entry per calendar day, for example 30 entries for a 30-day month. Every employee's
        // Days list has the same length, and index 0 is the 1st.
        var days = Enumerable.Range(0, DateTime.DaysInMonth(start.Year, start.Month)).Select(day => start.AddDays(day)).ToList();

        return new ListResultDto<AttendanceDto>(records.Items
            .GroupBy(x => x.EmployeeId)
            .Select(employee => new AttendanceDto
            {
                EmployeeName = employee.First().EmployeeName,
                DepartmentName = employee.First().DepartmentName,
                Days = days.Select(day => GetState(day, employee.Where(x => x.RecordTime.Date == day).ToList(), checkIn, checkOut)).ToList()
            })
            .ToList());
    }

    private static AttendanceDtoState GetState(DateTime day, List<FaceRecordDto> scans, TimeSpan checkIn, TimeSpan checkOut)
    {
        // Today and every later day return Normal whatever the scans, so a sheet for a future
        // month is Normal throughout.
        if (day >= DateTime.Today)
        {
            return AttendanceDtoState.Normal;
        }

        if (scans.Count == 0)
        {
            return AttendanceDtoState.Exist;
        }

        // Scans come oldest first: the first is the check-in, the last the check-out.
        if (scans[0].RecordTime.TimeOfDay > checkIn)
        {
            // Lateness is checked first, so a day that is both late and short reports Late. With
            // an 8:00 check-in, a first scan at 8:01 is Late and one at exactly 8:00 is not.
            return AttendanceDtoState.Late;
        }

        // A single scan is both first and last: at 7:50 with an 18:00 check-out it gives
        // LeaveEarly. A last scan at 18:00 or later gives None.
        return scans[^1].RecordTime.TimeOfDay < checkOut ? AttendanceDtoState.LeaveEarly : AttendanceDtoState.None;
    }
}
