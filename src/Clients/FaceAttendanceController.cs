/*
 * Serves HTTP endpoints for face check-in records. Most actions pass straight through to the
 * record service. The list action turns a month of raw records into per-person daily attendance
 * statuses, and the export action writes time-sorted, de-duplicated records to an Excel workbook.
 * GetListAsync loads the attendance settings and the records, then hands both to
 * GenerateMonthlyAttendanceRecords. That method groups records by person and day, classifies the
 * morning and afternoon halves, fills in days without records and tallies counts. ExportAsync
 * reads through the private GetAllListAsync filter, and the two injected services are the only
 * state shared between actions.
 */
using Zalvotia.Abp.ExcelTool.Exports;
using Zalvotia.Ics.Face.Clients.Dtos;
using Zalvotia.Ics.Face.Records;
using Zalvotia.Ics.Face.Records.Dtos;
using Zalvotia.Ics.Face.Units;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Volo.Abp;
using Volo.Abp.Application.Dtos;

using static Zalvotia.Abp.ExcelTool.Exports.ExcelHelper;

namespace Zalvotia.Ics.Face.Clients
{
    [RemoteService(Name = "Face")]
    [Route("/api/ics/face/clients/attendance")]
    public class FaceAttendanceController : FaceController
    {

        /// <summary>
        /// Record service behind every read in this controller, including the export.
        /// </summary>
        private readonly IFaceRecordAppService _service;

        /// <summary>
        /// Source of the check-in and check-out times; only GetListAsync reads it.
        /// </summary>
        private readonly IFaceAttendanceSettingAppService _attendanceSettingService;



        public FaceAttendanceController(IFaceRecordAppService service, IFaceAttendanceSettingAppService attendanceSettingService)
        {
            _service = service;
            _attendanceSettingService = attendanceSettingService;
        }

        [HttpGet]
        [Route("current")]
        public virtual Task<FaceRecordDto> GetCurrentAsync(string deviceNo)
        {
            return _service.GetCurrentAsync(deviceNo);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<FaceRecordDto> GetAsync(Guid id)
        {
            return _service.GetAsync(id);
        }

        /// <summary>
        /// Builds one entry per employee name, whose DailyStatus maps day-of-month to a status
        /// text. The month argument only sets the day count and whether later days are blanked, so
        /// each record is placed by its own day number. Because the key is the name, two people
        /// with the same name share one entry.
        /// </summary>
        protected virtual ListResultDto<FaceAttendanceDto> GenerateMonthlyAttendanceRecords(
      ListResultDto<FaceRecordDto> faceRecords,
      DateTime month,
      ListResultDto<FaceAttendanceSettingDto> attendanceSettings)
        {
            Console.WriteLine("attendanceSettings length = " + attendanceSettings.Items.Count);
            // 获取考勤时间配置（假设每天的考勤时间配置一致，可根据实际情况修改）
            var attendanceSetting = new FaceAttendanceSettingDto();
            // With no settings stored, the defaults are 8:00, 12:00, 14:00 and 18:00; otherwise
            // the first setting alone applies to every day.
            if (attendanceSettings.Items.Count == 0)
            {
                attendanceSetting.FirstCheckInTime = new TimeSpan(8, 0, 0); // 上午上班
                attendanceSetting.FirstCheckOutTime = new TimeSpan(12, 0, 0); // 上午下班
                attendanceSetting.SecondCheckInTime = new TimeSpan(14, 0, 0); // 下午上班
                attendanceSetting.SecondCheckOutTime = new TimeSpan(18, 0, 0); // 下午下班

            }
            else
                attendanceSetting = attendanceSettings.Items.First();



            // 获取当前日期
            DateTime currentDate = DateTime.Today;

            // 判断 startTime 是否是当月
            bool isCurrentMonth = (month.Year == currentDate.Year && month.Month == currentDate.Month);

            // 输出判断结果
            if (isCurrentMonth)
            {
                Console.WriteLine("startTime 是当月。");
            }
            else
            {
                Console.WriteLine("startTime 不是当月。");
            }

            // 按人员分组
            var employeeAttendanceMap = new Dictionary<string, FaceAttendanceDto>();

            // 按日期分组每个人的打卡记录
            foreach (var dayGroup in faceRecords.Items
                .GroupBy(r => new { r.EmployeeName, r.DepartmentName, r.RecordTime.Date }) // 按人员和日期分组
                .Select(g => new { g.Key.EmployeeName, g.Key.DepartmentName, g.Key.Date, Records = g.ToList() }))
            {
                // Each group holds one name, department and calendar date. Records keep their
                // input order inside it, so the First/Last picks below mean earliest and latest
                // only if the input is ascending by time.
                string employeeName = dayGroup.EmployeeName;
                string department = dayGroup.DepartmentName;

                // 如果人员尚未存在于字典中，则初始化
                if (!employeeAttendanceMap.ContainsKey(employeeName))
                {
                    // The department is taken from the first group seen for this name and is not
                    // updated by later groups.
                    employeeAttendanceMap[employeeName] = new FaceAttendanceDto
                    {
                        Name = employeeName,
                        Department = department,
                        DailyStatus = new Dictionary<int, string>(), // 按天存储打卡状态
                        Normal = 0,
                        Abnormal = 0,
                        Absent = 0,
                    };
                }

                // 提取该天的最早打卡记录和最晚打卡记录（上午）
                var firstCheckIn = dayGroup.Records
                    .FirstOrDefault(r => r.RecordTime.TimeOfDay < attendanceSetting.FirstCheckOutTime);

                // The morning check-in is the first record before FirstCheckOutTime, and the
                // check-out is the last record before SecondCheckInTime, so one record can serve
                // as both. With the defaults, a lone 8:30 record is later than 8:00 and earlier
                // than 12:00, which gives "上午迟到 上午早退".
                var lastCheckOut = dayGroup.Records
                    .LastOrDefault(r => r.RecordTime.TimeOfDay < attendanceSetting.SecondCheckInTime);


                string status = "正常";

                // If either morning pick is missing, the morning is marked absent and the late and
                // early checks are skipped.
                if (firstCheckIn == null || lastCheckOut == null)
                {
                    status = "上午缺勤";
                }
                else
                {


                    // 检查上班是否迟到
                    if (firstCheckIn.RecordTime.TimeOfDay > attendanceSetting.FirstCheckInTime)
                    {
                        status = "上午迟到";
                    }

                    // 检查下班是否早退
                    if (lastCheckOut.RecordTime.TimeOfDay < attendanceSetting.FirstCheckOutTime)
                    {
                        // Appends to the late text so both faults can appear in one status.
                        status = status == "上午迟到" ? "上午迟到 上午早退" : "上午早退";
                    }
                }

                // 提取该天的最早打卡记录和最晚打卡记录（下午）
                var afternoonCheckIn = dayGroup.Records
                    .FirstOrDefault(r => r.RecordTime.TimeOfDay > attendanceSetting.FirstCheckOutTime && r.RecordTime.TimeOfDay < attendanceSetting.SecondCheckOutTime);

                // The afternoon check-in must fall strictly between FirstCheckOutTime and
                // SecondCheckOutTime, and the check-out strictly after SecondCheckInTime. A record
                // at exactly 12:00 with the defaults can be the morning check-out but never the
                // morning or afternoon check-in.
                var afternoonCheckOut = dayGroup.Records
                    .LastOrDefault(r => r.RecordTime.TimeOfDay > attendanceSetting.SecondCheckInTime);

                // The text built here must match exactly, because the counts below search it for
                // substrings. Both halves missing gives "缺勤".
                if (afternoonCheckIn == null || afternoonCheckOut == null)
                {
                    // A day with both halves missing collapses to the single word "缺勤" rather than
                    // two half-day texts.
                    if (status == "上午缺勤")
                    {
                        status = "缺勤";
                    }
                    else
                    {
                        // A morning late or early text is kept with the afternoon absence
                        // appended, while a normal morning is replaced by "下午缺勤" alone.
                        status = (status == "上午迟到 上午早退" || status == "上午早退" || status == "上午迟到") ? $"{status} 下午缺勤" : "下午缺勤";
                    }
                }
                else
                {
                    // 检查上班是否迟到
                    if (afternoonCheckIn.RecordTime.TimeOfDay > attendanceSetting.SecondCheckInTime)
                    {
                        // "正常" is replaced rather than appended, so only a day with no fault keeps
                        // exactly "正常". For example, a day late in the morning and late at 14:10
                        // becomes "上午迟到 下午迟到".
                        status = status == "正常" ? "下午迟到" : $"{status} 下午迟到";
                    }

                    // 检查下班是否早退
                    if (afternoonCheckOut.RecordTime.TimeOfDay < attendanceSetting.SecondCheckOutTime)
                    {
                        // The same replace-or-append rule applies, so late and early-leave texts
                        // can stack on both halves.
                        status = status == "正常" ? "下午早退" : $"{status} 下午早退";
                    }
                }

                // 将该天的状态存入员工的 DailyStatus 中
                employeeAttendanceMap[employeeName].DailyStatus[dayGroup.Date.Day] = status;
            }

            // 获取当前月份天数
            int daysInMonth = DateTime.DaysInMonth(month.Year, month.Month);

            // 填充未打卡的日期和统计数据
            foreach (var employeeAttendance in employeeAttendanceMap.Values)
            {
                // In the current month, today and every later day are set to a single space, which
                // overwrites any status already computed for today. Earlier days with no entry
                // become "缺勤", and in any other month every day without records does.
                for (int day = 1; day <= daysInMonth; day++)
                {
                    // 开始时间是本月
                    if (isCurrentMonth)
                    {
                        // 将当前日期及之后的日期填充为空格
                        if(day >= currentDate.Day)
                        {
                            employeeAttendance.DailyStatus[day] = " ";
                            continue;
                        }
                    }
                    if (!employeeAttendance.DailyStatus.ContainsKey(day))
                    {
                        employeeAttendance.DailyStatus[day] = "缺勤"; // 如果没有打卡记录，标记为缺席
                    }
                }

                // Normal needs an exact match, but Abnormal and Absent test for substrings. A day
                // such as "上午迟到 下午缺勤" therefore counts in both, blank days count in none, and the
                // three totals need not add up to the days in the month.
                employeeAttendance.Normal = employeeAttendance.DailyStatus.Count(ds => ds.Value == "正常");
                employeeAttendance.Abnormal = employeeAttendance.DailyStatus.Count(ds => ds.Value.Contains("迟到") || ds.Value.Contains("早退"));
                employeeAttendance.Absent = employeeAttendance.DailyStatus.Count(ds => ds.Value.Contains("缺勤"));
            }

            // 返回统计结果
            return new ListResultDto<FaceAttendanceDto>(employeeAttendanceMap.Values.ToList());
        }

        /// <summary>
        /// The request filter goes unchanged to the record service, and only StartTime picks the
        /// month. A missing StartTime becomes DateTime.MinValue, which is treated as a non-current
        /// January with 31 days.
        /// </summary>
        [HttpGet]
        [Route("")]
        public virtual async Task<ListResultDto<FaceAttendanceDto>> GetListAsync(FaceRecordRequestDto input)
        {
            // 查询考勤设置表
            var attendanceSettings = await _attendanceSettingService.GetAllListAsync();
            this.Logger.LogError($"FaceAttendanceController AttendanceSettings List length: {attendanceSettings.Items.Count}");
            this.Logger.LogError("GetListAsync:" + input.StartTime);


            DateTime startTime = input.StartTime ?? DateTime.MinValue;
            this.Logger.LogError("startTime:" + startTime);

            this.Logger.LogError("GetListAsync");
            var faceRecords = await _service.GetAllListAsync(input);
            this.Logger.LogError($"List length: {faceRecords.Items.Count}");
            return GenerateMonthlyAttendanceRecords(faceRecords, startTime, attendanceSettings);
        }

        [HttpGet]
        [Route("export")]
        public virtual async Task<IActionResult> ExportAsync(FaceRecordRequestDto input, [FromQuery] bool kq = false)
        {
            // The sheet title comes from the module contributor whose code matches, falling back
            // to the raw code and then to the localized "FaceRecord".
            var options = LazyServiceProvider.LazyGetRequiredService<IOptions<FaceModuleOptions>>().Value;
            var module = options.ModuleContributors.FirstOrDefault(x => x.ModuleCode == input.ModuleCode);
            var moduleName = module?.Title ?? input.ModuleCode;
            if (string.IsNullOrEmpty(moduleName)) moduleName = L["FaceRecord"];
            var list = await this.GetAllListAsync(input, kq);
            var columns = new List<Column>
            {
                new Column { Title = L["FaceRecordRecordTime"], Width = 9},
                new Column { Title = L["FaceRecordEmployeeName"], Width = 5},
                new Column { Title = L["FaceRecordEmployeeCode"], Width = 8},
                new Column { Title = L["FaceRecordDepartmentName"], Width = 10},
                new Column { Title = L["FaceRecordEmployeeTypeName"], Width = 10},
                new Column { Title = L["FaceRecordClientName"], Width = 8},
                new Column { Title = L["FaceRecordPhone"], Width = 8}
            };

            // The callback is asked for each row index r and column index c. The indexes follow
            // the column list above, null codes and types become empty strings, and any other
            // column index yields an empty string.
            var bytes = await ExcelHelper.GetExportDataAsync(moduleName, columns, list.Count, (r, c) =>
            {
                var item = list[r];
                return c switch
                {
                    0 => item.RecordTime,
                    1 => item.EmployeeName,
                    2 => item.EmployeeCode ?? "",
                    3 => item.DepartmentName,
                    4 => item.EmployeeTypeName ?? "",
                    5 => item.ClientName,
                    6 => item.Phone,
                    _ => "",
                };
            });
            // The file name is the module name plus a 14-digit local timestamp and an .xlsx
            // extension.
            return File(bytes, "application/vnd.ms-excel", moduleName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xlsx");
        }

        /// <summary>
        /// Sorts the returned records by RecordTime. A record is dropped only when it has the same
        /// employee as the last kept record and comes less than ten minutes after it, measured from
        /// that kept record rather than from the previous dropped one.
        /// </summary>
        private async Task<List<FaceRecordDto>> GetAllListAsync(FaceRecordRequestDto input, bool isKQ)
        {
            var list = await _service.GetAllListAsync(input);

            // 按时间排序
            var sortedRecords = list.Items.OrderBy(x => x.RecordTime);

            var filteredRecords = new List<FaceRecordDto>();

            Guid lastEmployeeId = Guid.Empty;
            DateTime lastDateTime = DateTime.MinValue;
            // 遍历每条记录，同一员工 10 分钟内的连续记录只保留第一条
            foreach (var record in sortedRecords)
            {
                // Example: A at 8:00, A at 8:05 and A at 8:12 keep 8:00 and 8:12, because 8:05 is
                // within ten minutes of 8:00. A at 8:00, B at 8:01 and A at 8:03 are all kept,
                // because each record is compared only with the last kept one.
                if (!(lastEmployeeId == record.EmployeeId && (record.RecordTime - lastDateTime < TimeSpan.FromMinutes(10))))
                {
                    filteredRecords.Add(record);
                    lastEmployeeId = record.EmployeeId;
                    lastDateTime = record.RecordTime;
                }

            }

            return filteredRecords;
        }

        [HttpGet]
        [Route("employee-last/{employeeId}")]
        public Task<FaceRecordDto> GetEmployeeLastAsync(Guid employeeId)
        {
            return _service.GetEmployeeLastAsync(employeeId);
        }

        [HttpGet]
        [Route("today-count/{groupId}")]
        public Task<FacePersonNumberDto> GetTodayCountAsync(Guid groupId)
        {
            return _service.GetTodayCountAsync(groupId);
        }

        /// <summary>
        /// The public "list" route returns the service's records unsorted and unfiltered, unlike
        /// the private overload of the same name that the export uses.
        /// </summary>
        [HttpGet]
        [Route("list")]
        public Task<ListResultDto<FaceRecordDto>> GetAllListAsync(FaceRecordRequestDto input)
        {
            this.Logger.LogError("FaceAttendanceController GetAllListAsync");
            return _service.GetAllListAsync(input);
        }

        public class TestFaceRecordDto
        {
            public int Id { get; set; }
            public string EmployeeName { get; set; }
            public string DepartmentName { get; set; }
            public DateTime RecordTime { get; set; }
            public string DeviceNo { get; set; }
        }
    }
}
