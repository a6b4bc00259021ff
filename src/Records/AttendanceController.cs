/*
 * Serves attendance summaries over HTTP and exports them as a monthly spreadsheet. The list
 * endpoint forwards to the injected attendance service. The export endpoint calls that same list,
 * sorts rows by employee name and builds 36 columns: name, department, one per day 1 to 31, then
 * three totals. Cell values come from a callback that maps a row and column index back to the
 * record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Abp.ExcelTool.Exports;
using Zalvotia.Ics.Face.Enums;
using Zalvotia.Ics.Face.Records;
using Zalvotia.Ics.Face.Records.Dtos;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Face.Records;

[RemoteService(true, Name = "Face")]
[Route("/api/ics/face/records/attendance")]
public class AttendanceController : FaceController, IAttendanceAppService
{
    /// <summary>
    /// Does the real work; this controller also implements its interface and only delegates to it.
    /// </summary>
    private readonly IAttendanceAppService _service;

    public AttendanceController(IAttendanceAppService service)
    {
        _service = service;
    }

    [HttpGet]
    [Route("")]
    public Task<ListResultDto<AttendanceDto>> GetListAsync(AttendanceRequestDto input)
    {
        return _service.GetListAsync(input);
    }


    [HttpGet]
    [Route("export")]
    public virtual async Task<IActionResult> ExportAsync(AttendanceRequestDto input)
    {
        var cols = new List<ExcelHelper.Column>();
        cols.AddRange(
            new[]
            {
                new ExcelHelper.Column
                {
                    Title = L["AttendanceEmployeeName"],
                    Width = 4
                },
                new ExcelHelper.Column
                {
                    Title = L["AttendanceDepartmentName"],
                    Width = 10
                },
            });
        // Adds 31 day columns whatever the month's length, so day cells always sit at indexes 2 to
        // 32.
        for (var i = 0; i < 31; i++)
        {
            cols.Add(new ExcelHelper.Column
            {
                Title = (i + 1).ToString(),
                Width = 3
            });
        }

        cols.AddRange(
            new[]
            {
                new ExcelHelper.Column
                {
                    Title = L["AttendanceNormal"],
                    Width = 9
                },
                new ExcelHelper.Column
                {
                    Title = L["AttendanceUnNormal"],
                    Width = 5
                },
                new ExcelHelper.Column
                {
                    Title = L["AttendanceAbsenteeism"],
                    Width = 5
                },
            });

        var title = L["FaceAttendance"];
        var data = await GetListAsync(input);
        var list = data.Items.OrderBy(r => r.EmployeeName).ToList();
        var bytes = await ExcelHelper.GetExportDataAsync(title,
            cols,
            list.Count, (row, col) =>
            {
                var record = list[row];
                if (col >= 2 && col <= 32)
                {
                    // Column 2 maps to day index 0, so column 5 reads Days[3], the fourth day.
                    var index = col - 2;
                    // Days past the end of the record's list are shown as Normal rather than
                    // failing on the index.
                    var state = index < record.Days.Count ? record.Days[index] : AttendanceDtoState.Normal;
                    return L["AttendanceDtoState." + state];
                }

                switch (col)
                {
                    case 0:
                        return record.EmployeeName;
                    case 1:
                        return record.DepartmentName;
                    case 33:
                        // Column 33, headed by the AttendanceNormal text, counts days whose state
                        // is None.
                        return record.Days.Count(day => day == AttendanceDtoState.None);
                    case 34:
                        return record.Days.Count(day =>
                            day != AttendanceDtoState.None && day != AttendanceDtoState.Normal);
                    case 35:
                        // Compares enum values by order, so every state from Exist upward counts
                        // here.
                        return record.Days.Count(day =>
                            day != AttendanceDtoState.None &&
                            day >= AttendanceDtoState.Exist);
                }

                return "";
            });

        // The file name joins the localized title and the local time to the second.
        return File(bytes, "application/vnd.ms-excel", $"{title}_{DateTime.Now:yyyyMMddHHmmss}.xlsx");
    }
}
