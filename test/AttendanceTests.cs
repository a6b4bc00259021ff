/*
 * Tests the monthly attendance list and its Excel export over HTTP against the running service,
 * with a new empty database for each test. Each test seeds face records and sometimes an
 * attendance setting, asks for one month and reads back a single employee row. The checks cover
 * the day count, the state each day gets from the fixed hours or from a stored setting, days from
 * today onward, and the layout of the exported sheet.
 */
using System;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using NPOI.XSSF.UserModel;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zalvotia.Ics.Face.Clients;
using Zalvotia.Ics.Face.Enums;
using Zalvotia.Ics.Face.Records.Dtos;
using static Zalvotia.Ics.Face.Tests.FaceApiFactory;

namespace Zalvotia.Ics.Face.Tests;

public class AttendanceTests : FaceApiTest
{
    private const string Url = "/api/ics/face/records/attendance";
    /// <summary>
    /// Builds a time in April 2020, for example At(1, "07:50") is 2020-04-01 07:50, since
    /// TimeSpan.Parse reads "07:50" as hours and minutes.
    /// </summary>
    private static DateTime At(int day, string time) => new DateTime(2020, 4, day).Add(TimeSpan.Parse(time));

    /// <summary>
    /// Seeds one record per scan, all for the same employee, then queries by a mid-month date;
    /// Assert.Single fails unless exactly one employee has records in April.
    /// </summary>
    private async Task<AttendanceDto> AprilAsync(params DateTime[] scans)
    {
        // The cast to object is needed because SeedAsync takes an object array that may mix entity
        // types.
        await Factory.SeedAsync(scans.Select(time => (object)Record("张三", time)).ToArray());
        var list = await Client.GetFromJsonAsync<ListResultDto<AttendanceDto>>($"{Url}?Month=2020-04-15");
        return Assert.Single(list.Items);
    }

    [Fact]
    public async Task List_gives_a_state_a_day_for_each_employee_with_a_record_in_the_month()
    {
        // These sit just outside April, on 1 March 07:50 and on 1 May 01:00 (30 April 23:00 plus
        // two hours), so they must not add rows.
        await Factory.SeedAsync(Record("李四", At(1, "07:50").AddMonths(-1)), Record("王五", At(30, "23:00").AddHours(2)));

        var row = await AprilAsync(At(1, "07:50"), At(1, "18:10"));

        // April has 30 days, so there is one state per calendar day.
        Assert.Equal(("张三", "工程部", 30), (row.EmployeeName, row.DepartmentName, row.Days.Count));
    }

    [Fact]
    public async Task Day_rule_with_the_fixed_hours()
    {
        // Day 1 arrives at 08:10, day 2 leaves at 17:00, day 3 is 07:50 to 18:10, and day 4 has no
        // scans.
        var row = await AprilAsync(At(1, "08:10"), At(1, "18:30"), At(2, "07:50"), At(2, "17:00"), At(3, "07:50"), At(3, "18:10"));

        // An on-time day is expected as None and a past day with no scans as Exist; only the first
        // four days are checked.
        Assert.Equal(new[] { AttendanceDtoState.Late, AttendanceDtoState.LeaveEarly, AttendanceDtoState.None, AttendanceDtoState.Exist },
            row.Days.Take(4));
    }

    [Fact]
    public async Task Day_rule_takes_the_first_attendance_setting()
    {
        // The setting moves the hours to 09:00 and 17:00, so the scans at 08:50 and 17:05 fall
        // inside them and the day counts as on time.
        await Factory.SeedAsync(new FaceAttendanceSetting { FirstCheckInTime = new TimeSpan(9, 0, 0), SecondCheckOutTime = new TimeSpan(17, 0, 0) });

        var row = await AprilAsync(At(1, "08:50"), At(1, "17:05"));

        Assert.Equal(AttendanceDtoState.None, row.Days[0]);
    }

    [Fact]
    public async Task Day_rule_gives_today_and_after_nothing_to_count()
    {
        await Factory.SeedAsync(Record("张三", DateTime.Now));

        var row = Assert.Single((await Client.GetFromJsonAsync<ListResultDto<AttendanceDto>>($"{Url}?Month={DateTime.Today:yyyy-MM-dd}")).Items);

        // On the 5th, for example, Skip(4) starts at the 5th, so today is Normal even though it
        // has a scan.
        Assert.All(row.Days.Skip(DateTime.Today.Day - 1), day => Assert.Equal(AttendanceDtoState.Normal, day));
        // On the 1st, Take(0) is empty and this check passes without testing anything.
        Assert.All(row.Days.Take(DateTime.Today.Day - 1), day => Assert.Equal(AttendanceDtoState.Exist, day));
    }

    [Fact]
    public async Task Export_writes_names_state_texts_and_counts_in_36_columns()
    {
        await Factory.SeedAsync(Record("张三", At(1, "08:10")), Record("张三", At(1, "18:30")), Record("张三", At(2, "07:50")), Record("张三", At(2, "18:10")));

        var sheet = new XSSFWorkbook(await Client.GetStreamAsync($"{Url}/export?Month=2020-04-01")).GetSheetAt(0);
        var row = sheet.GetRow(1);

        // LastCellNum is one past the last index, so there are cells 0 to 35: name and department,
        // 31 day columns (2 to 32) and three counts (33 to 35).
        Assert.Equal(36, sheet.GetRow(0).LastCellNum);
        Assert.Equal(new[] { "张三", "工程部", "迟到", "正常", "缺勤" }, Enumerable.Range(0, 5).Select(c => row.GetCell(c).StringCellValue));
        // April has no 31st day, so the last day column is empty.
        Assert.Equal("", row.GetCell(32).StringCellValue);
        // The counts come from one late day, one on-time day and 28 days without scans (the 3rd to
        // the 30th).
        Assert.Equal(new[] { 1.0, 29, 28 }, Enumerable.Range(33, 3).Select(c => row.GetCell(c).NumericCellValue));
    }
}
