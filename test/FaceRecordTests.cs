/*
 * Tests face record queries exposed at two routes, the records route and the clients attendance
 * route. Most tests run against both routes through Theory data, so the two must behave alike. The
 * tests cover the latest record per device, lookup by id, a filtered list, an employee's last
 * record, today's distinct count per group, paging, the Excel export with collapsing of repeat
 * scans and the sheet title, and a monthly sheet for March 2020 built from four check times a day.
 * Records are seeded directly and read back over HTTP.
 */
using System;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using NPOI.XSSF.UserModel;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zalvotia.Ics.Face.Clients;
using Zalvotia.Ics.Face.Clients.Dtos;
using Zalvotia.Ics.Face.Records.Dtos;
using Zalvotia.Ics.Face.Units;
using static Zalvotia.Ics.Face.Tests.FaceApiFactory;

namespace Zalvotia.Ics.Face.Tests;

public class FaceRecordTests : FaceApiTest
{
    private const string RecordUrl = "/api/ics/face/records/record";
    private const string AttendanceUrl = "/api/ics/face/clients/attendance";
    private static readonly DateTime Day = new(2020, 3, 2);
    /// <summary>
    /// Seeds each scan on Day at the given time and queries the whole of March; the assertions read
    /// the seeded day's status at index 2 and the following day's at index 3.
    /// </summary>
    private async Task<ListResultDto<FaceAttendanceDto>> MonthAsync(params (string Employee, string Time)[] scans)
    {
        await Factory.SeedAsync(scans.Select(s => (object)Record(s.Employee, Day.Add(TimeSpan.Parse(s.Time)))).ToArray());
        return await Client.GetFromJsonAsync<ListResultDto<FaceAttendanceDto>>($"{AttendanceUrl}?StartTime=2020-03-01&EndTime=2020-03-31");
    }

    [Theory]
    [InlineData(RecordUrl)]
    [InlineData(AttendanceUrl)]
    public async Task Current_gives_the_devices_latest_record(string url)
    {
        // On D1, 张三 at 9:00 is later than 李四 at 8:00; 王五 is later still but is on D2.
        await Factory.SeedAsync(Record("张三", Day.AddHours(9)), Record("李四", Day.AddHours(8)), Record("王五", Day.AddHours(10), "D2"));

        Assert.Equal("张三", (await Client.GetFromJsonAsync<FaceRecordDto>($"{url}/current?deviceNo=D1")).EmployeeName);
    }

    [Theory]
    [InlineData(RecordUrl)]
    [InlineData(AttendanceUrl)]
    public async Task Get_finds_a_record_by_id(string url)
    {
        var record = Record("张三", Day);
        await Factory.SeedAsync(record);

        // record.Id is read after seeding, so it is the id that was stored.
        Assert.Equal(Day, (await Client.GetFromJsonAsync<FaceRecordDto>($"{url}/{record.Id}")).RecordTime);
    }

    [Theory]
    [InlineData(RecordUrl)]
    [InlineData(AttendanceUrl)]
    public async Task List_filters_by_module_and_time_oldest_first(string url)
    {
        // The module filter drops the canteen record and the time range drops the next and
        // previous days; 李四 at 8:00 then comes before 张三 at 9:00.
        await Factory.SeedAsync(Record("张三", Day.AddHours(9)), Record("李四", Day.AddHours(8)),
            Record("王五", Day.AddHours(8), moduleCode: "canteen"), Record("赵六", Day.AddDays(1)), Record("钱七", Day.AddDays(-1)));

        var list = await Client.GetFromJsonAsync<ListResultDto<FaceRecordDto>>(
            $"{url}/list?ModuleCode=gate&StartTime=2020-03-02&EndTime=2020-03-02T23:59:59");

        Assert.Equal(new[] { "李四", "张三" }, list.Items.Select(x => x.EmployeeName));
    }

    [Theory]
    [InlineData(RecordUrl)]
    [InlineData(AttendanceUrl)]
    public async Task EmployeeLast_binds_the_route_value(string url)
    {
        var last = Record("张三", Day.AddHours(9));
        // The employee has two records and the 9:00 one is the last; 李四 is later but belongs to
        // another employee.
        await Factory.SeedAsync(Record("张三", Day.AddHours(8)), last, Record("李四", Day.AddHours(10)));

        Assert.Equal(last.Id, (await Client.GetFromJsonAsync<FaceRecordDto>($"{url}/employee-last/{last.EmployeeId}")).Id);
    }

    [Theory]
    [InlineData(RecordUrl)]
    [InlineData(AttendanceUrl)]
    public async Task TodayCount_counts_distinct_employees_scanned_today_on_the_groups_devices(string url)
    {
        var group = Guid.NewGuid();
        // Only D1 is in the group: 张三 twice counts once and 李四 once, giving 2; 王五 is on D2 and 赵六
        // was yesterday.
        await Factory.SeedAsync(new FaceClient { DeviceNo = "D1", GroupId = group }, new FaceClient { DeviceNo = "D2" },
            Record("张三", DateTime.Now), Record("张三", DateTime.Now), Record("李四", DateTime.Now),
            Record("王五", DateTime.Now, "D2"), Record("赵六", DateTime.Today.AddDays(-1)));

        Assert.Equal(2, (await Client.GetFromJsonAsync<FacePersonNumberDto>($"{url}/today-count/{group}")).Count);
    }

    [Fact]
    public async Task Page_is_newest_first_with_the_total()
    {
        await Factory.SeedAsync(Record("张三", Day.AddHours(8)), Record("李四", Day.AddHours(10)), Record("王五", Day.AddHours(9)));

        // Newest first is 10:00, 9:00, 8:00, so skipping one gives the 9:00 record.
        var page = await Client.GetFromJsonAsync<PagedResultDto<FaceRecordDto>>($"{RecordUrl}?SkipCount=1&MaxResultCount=1");

        Assert.Equal(3, page.TotalCount);
        Assert.Equal("王五", Assert.Single(page.Items).EmployeeName);
    }

    [Theory]
    [InlineData(RecordUrl)]
    [InlineData(AttendanceUrl)]
    public async Task Export_collapses_repeat_scans_within_ten_minutes_under_the_module_title(string url)
    {
        // WithWebHostBuilder keeps the factory's own ConfigureWebHost, so this client reads the
        // same SQLite file that Factory.SeedAsync writes, and it adds a gate contributor whose
        // title names the sheet.
        var client = Factory.WithWebHostBuilder(b => b.ConfigureTestServices(s =>
            s.Configure<FaceModuleOptions>(o => o.ModuleContributors.Add(new FaceModuleOptionsItem("gate", "门禁"))))).CreateClient();
        // 张三 8:00, 8:05, 8:12 keeps 8:00 and 8:12; 李四 9:00, 王五 9:01, 李四 9:02 keeps all three.
        await Factory.SeedAsync(Record("张三", Day.AddMinutes(480)), Record("张三", Day.AddMinutes(485)), Record("张三", Day.AddMinutes(492)),
            Record("李四", Day.AddMinutes(540)), Record("王五", Day.AddMinutes(541)), Record("李四", Day.AddMinutes(542)));

        var sheet = new XSSFWorkbook(await client.GetStreamAsync($"{url}/export?ModuleCode=gate")).GetSheetAt(0);

        Assert.Equal("门禁", sheet.SheetName);
        // The range [11..16] cuts the minutes out of "yyyy-MM-dd HH:mm:ss", for example
        // "2020-03-02 08:12:00" gives "08:12"; row 0 is the header.
        Assert.Equal(new[] { "08:00", "08:12", "09:00", "09:01", "09:02" },
            Enumerable.Range(1, sheet.LastRowNum).Select(r => sheet.GetRow(r).GetCell(0).StringCellValue[11..16]));
    }

    [Fact]
    public async Task Export_title_falls_back_to_the_module_code_then_the_localized_text()
    {
        await Factory.SeedAsync(Record("张三", Day));

        // With no contributor for canteen, the title falls back to the module code; with no module
        // at all, it is the localized default text.
        Assert.Equal("canteen", new XSSFWorkbook(await Client.GetStreamAsync($"{RecordUrl}/export?ModuleCode=canteen")).GetSheetAt(0).SheetName);
        Assert.Equal("人脸识别记录", new XSSFWorkbook(await Client.GetStreamAsync($"{RecordUrl}/export")).GetSheetAt(0).SheetName);
    }

    [Fact]
    public async Task Monthly_sheet_gives_each_employee_a_status_a_day_and_the_counts()
    {
        // The four scans fit the default morning and afternoon windows, so the seeded day is
        // normal.
        var row = Assert.Single((await MonthAsync(("张三", "07:55"), ("张三", "12:01"), ("张三", "13:50"), ("张三", "18:02"))).Items);

        Assert.Equal(("张三", "工程部", 31), (row.Name, row.Department, row.DailyStatus.Count));
        Assert.Equal("正常", row.DailyStatus[2]);
        Assert.Equal("缺勤", row.DailyStatus[3]);
        // March has 31 days: one normal day and 30 days without scans counted as absent.
        Assert.Equal((1, 0, 30), (row.Normal, row.Abnormal, row.Absent));
    }

    [Theory]
    [InlineData("上午迟到", "08:10", "11:05", "13:55", "18:05")]
    [InlineData("上午早退 下午迟到 下午早退", "07:50", "11:30", "14:10", "17:30")]
    [InlineData("上午迟到 下午缺勤", "08:10", "13:00")]
    [InlineData("上午缺勤 下午迟到", "14:10", "18:05")]
    [InlineData("缺勤", "18:30")]
    public async Task Monthly_sheet_rules(string status, params string[] times)
    {
        // Each case lists one day's scans in order; the expected text joins the morning and
        // afternoon findings with a space.
        var row = Assert.Single((await MonthAsync(times.Select(t => ("张三", t)).ToArray())).Items);

        Assert.Equal(status, row.DailyStatus[2]);
        // For example "上午迟到 下午缺勤" expects Abnormal 1 and Absent 31, because the seeded day counts
        // as both abnormal and absent.
        Assert.Equal((status.Contains("迟到") || status.Contains("早退") ? 1 : 0, status.Contains("缺勤") ? 31 : 30),
            (row.Abnormal, row.Absent));
    }

    [Fact]
    public async Task Monthly_sheet_takes_the_first_attendance_setting()
    {
        // The setting shifts the four checks to 09:00, 12:00, 13:00 and 17:00.
        await Factory.SeedAsync(new FaceAttendanceSetting
        {
            FirstCheckInTime = new TimeSpan(9, 0, 0), FirstCheckOutTime = new TimeSpan(12, 0, 0),
            SecondCheckInTime = new TimeSpan(13, 0, 0), SecondCheckOutTime = new TimeSpan(17, 0, 0)
        });

        // Under the setting, 08:50 is before 09:00, 12:05 is after 12:00, 12:55 is before 13:00
        // and 17:05 is after 17:00.
        var row = Assert.Single((await MonthAsync(("张三", "08:50"), ("张三", "12:05"), ("张三", "12:55"), ("张三", "17:05"))).Items);

        Assert.Equal("正常", row.DailyStatus[2]);
    }
}
