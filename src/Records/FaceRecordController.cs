/*
 * Exposes face records over HTTP, mostly by forwarding each call to the injected record service.
 * The export action names the workbook after the module contributor matching the input's
 * ModuleCode, loads every record through a private helper that thins out repeated scans, and
 * writes seven localized columns. The helper sorts by record time and keeps a record only when it
 * is not a near repeat of the last kept one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Abp.ExcelTool.Exports;
using Zalvotia.Ics.Face.Records.Dtos;
using Zalvotia.Ics.Face.Units;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Volo.Abp;
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Face.Records;

[RemoteService(true, Name = "Face")]
[Route("/api/ics/face/records/record")]
public class FaceRecordController : FaceController,
    IFaceRecordAppService
{
    private readonly IFaceRecordAppService _service;

    public FaceRecordController(IFaceRecordAppService service)
    {
        _service = service;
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

    [HttpGet]
    [Route("")]
    public virtual Task<PagedResultDto<FaceRecordDto>> GetListAsync(FaceRecordPagedAndSortedResultRequestDto input)
    {
        return _service.GetListAsync(input);
    }

    [HttpGet]
    [Route("export")]
    public virtual async Task<IActionResult> ExportAsync(FaceRecordRequestDto input, [FromQuery] bool kq = false)
    {
        // Options are resolved lazily on first export rather than injected in the constructor.
        var options = LazyServiceProvider.LazyGetRequiredService<IOptions<FaceModuleOptions>>().Value;
        var moduleInfo = options.ModuleContributors.FirstOrDefault(x => x.ModuleCode == input.ModuleCode);
        // Falls back first to the raw module code, then to the localized FaceRecord text when that
        // is null or empty too.
        var moduleName = moduleInfo?.Title ?? input.ModuleCode;
        if (string.IsNullOrEmpty(moduleName))
        {
            moduleName = L["FaceRecord"];
        }

        // Goes through the thinning helper, not the public GetAllListAsync, so exported rows can
        // differ from that endpoint's output.
        var list = await GetAllListAsync(input, kq);

        var cols = new List<ExcelHelper.Column>()
        {
            new ExcelHelper.Column()
            {
                Title = L["FaceRecordRecordTime"], Width = 9
            },
            new ExcelHelper.Column()
            {
                Title = L["FaceRecordEmployeeName"], Width = 5
            },
            new ExcelHelper.Column()
            {
                Title = L["FaceRecordEmployeeCode"], Width = 8
            },
            new ExcelHelper.Column()
            {
                Title = L["FaceRecordDepartmentName"], Width = 10
            },
            new ExcelHelper.Column()
            {
                Title = L["FaceRecordEmployeeTypeName"], Width = 10
            },
            new ExcelHelper.Column()
            {
                Title = L["FaceRecordClientName"], Width = 8
            },
            new ExcelHelper.Column()
            {
                Title = L["FaceRecordPhone"], Width = 8
            },
        };
        var bytes = await ExcelHelper.GetExportDataAsync(moduleName, cols, list.Count,
            (r, c) =>
            {
                var record = list[r];
                switch (c)
                {
                    case 0:
                        return record.RecordTime;
                    case 1:
                        return record.EmployeeName;
                    case 2:
                        // Code and type name are turned from null into empty strings; other
                        // columns are returned as they are.
                        return record.EmployeeCode ?? "";
                    case 3:
                        return record.DepartmentName;
                    case 4:
                        return record.EmployeeTypeName ?? "";
                    case 5:
                        return record.ClientName;
                    case 6:
                        return record.Phone;
                }

                return "";
            });
        return File(bytes, "application/vnd.ms-excel", moduleName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xlsx");
    }

    private async Task<List<FaceRecordDto>> GetAllListAsync(FaceRecordRequestDto input, bool isKQ)
    {
        var data = await _service.GetAllListAsync(input);
        // Guid.Empty and DateTime.MinValue as starting values let the first record through, since
        // its gap from MinValue is far over ten minutes.
        var lastEmployeeId = Guid.Empty;
        var lastTime = DateTime.MinValue;
        var list = new List<FaceRecordDto>();
        foreach (var item in data.Items.OrderBy(x => x.RecordTime))
        {
            // Drops a record when the same employee as the last kept one scans again within ten
            // minutes of that kept time. For A at 8:00, A at 8:05 and A at 8:12, the 8:05 scan is
            // dropped and 8:12 is kept, being twelve minutes after 8:00; with A 8:00, B 8:02, A
            // 8:04 all three stay, because only the last kept employee is compared.
            if (lastEmployeeId == item.EmployeeId && item.RecordTime - lastTime <
                TimeSpan.FromMinutes(10))
            {
                continue;
            }

            list.Add(item);
            lastEmployeeId = item.EmployeeId;
            lastTime = item.RecordTime;
        }

        return list;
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

    [HttpGet]
    [Route("list")]
    public Task<ListResultDto<FaceRecordDto>> GetAllListAsync(FaceRecordRequestDto input)
    {
        return _service.GetAllListAsync(input);
    }
}
