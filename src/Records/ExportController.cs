/*
 * Produces two spreadsheet downloads. The record export makes one call for face records and fills
 * a template workbook read from the application's base directory. The authorization export pages
 * through the authorization service until it returns nothing, then writes every collected row
 * under localized headings. Both hand ExcelHelper a row count and a callback that returns the
 * value for a given row and column index.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Zalvotia.Abp.ExcelTool.Exports;
using Zalvotia.Ics.Face.Authorizations;
using Zalvotia.Ics.Face.Authorizations.Dtos;
using Zalvotia.Ics.Face.Records.Dtos;
using Volo.Abp;
using NPOI.SS.UserModel;

namespace Zalvotia.Ics.Face.Records
{
    [RemoteService(true, Name = "Face")]
    [Route("ics/face/exports")]
    public class ExportController : FaceController
    {
        /// <summary>
        /// Only the record export uses this injected service; the authorization service is resolved
        /// lazily inside its own action.
        /// </summary>
        private readonly IFaceRecordAppService _recordAppService;

        public ExportController(IFaceRecordAppService recordAppService)
        {
            _recordAppService = recordAppService;
        }

        [HttpGet]
        [Route("record")]
        public async Task<IActionResult> GetRecordExcelAsync(FaceRecordPagedAndSortedResultRequestDto input)
        {
            // Exports whatever this one call returns; unlike the authorization export there is no
            // paging loop.
            var res = await _recordAppService.GetListAsync(input);

            // The template is located relative to the application's base directory by plain string
            // concatenation.
            const string path = @"\Face\Exports\FaceRecord.xlsx";
            var bytes = await ExcelHelper.GetExportDataAsync(AppDomain.CurrentDomain.BaseDirectory + path, 0, 2,
                res.Items.Count, 0, 10, (iRow, iCol) =>
                {
                    var record = res.Items[iRow];
                    //得到单元格数据
                    switch (iCol)
                    {
                        // Only column 0 gets a value, the record time as text; every other column
                        // returns null.
                        case 0:
                            return record.RecordTime.ToString("yyyy-MM-dd HH:mm:ss");
                    }

                    return null;
                });

            return File(bytes, "application/vnd.ms-excel",
                "扬尘监测报警记录" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xlsx");
        }


        [HttpGet]
        [Route("face-authorization")]
        public async Task<IActionResult> GetFaceAuthorizationAsync(
            FaceEmployeeAuthorizationPagedAndSortedResultRequestDto input)
        {
            // Fixes the page size at 100 whatever the caller sent, while the caller's SkipCount
            // still sets the first page.
            input.MaxResultCount = 100;
            var service = LazyServiceProvider.GetRequiredService<IFaceEmployeeAuthorizationAppService>();
            var list = new List<FaceEmployeeAuthorizationDto>();
            // Loops until a page comes back empty, so 250 matches take four calls returning 100,
            // 100, 50 and 0; the input object is changed in place as pages advance.
            while (true)
            {
                var pResult = await service.GetListAsync(input);
                if (pResult.Items.Count == 0)
                {
                    break;
                }

                list.AddRange(pResult.Items);
                // Advances by the number actually received, so a short page still lines up the
                // next request.
                input.SkipCount += pResult.Items.Count;
            }

            var title = L["FaceEmployeeAuthorization"];
            var bytes = await ExcelHelper.GetExportDataAsync(
                title,
                new List<ExcelHelper.Column>()
                {
                    new ExcelHelper.Column() { Title = L["EmployeeName"], Width = 100 },
                    new ExcelHelper.Column() { Title = L["EmployeeCode"], Width = 100 },
                    new ExcelHelper.Column() { Title = L["EmployeeDepartmentId"], Width = 100 },
                    new ExcelHelper.Column() { Title = L["EmployeeTypeId"], Width = 100 },
                    new ExcelHelper.Column() { Title = L["EmployeeIdCard"], Width = 100 },
                    new ExcelHelper.Column() { Title = L["EmployeePhone"], Width = 100 },
                    new ExcelHelper.Column() { Title = L["EmployeeCardNo"], Width = 100 },
                    new ExcelHelper.Column() { Title = L["FaceEmployeeAuthorizationIsFailed"], Width = 200},
                },
                list.Count, (row, colIndex) =>
                {
                    var authorization = list[row];
                    switch (colIndex)
                    {
                        case 0:
                            return authorization.Name;
                        case 1:
                            return authorization.Code;
                        case 2:
                            return authorization.DepartmentName;
                        case 3:
                            return authorization.TypeName;
                        case 4:
                            return authorization.IdCard;
                        case 5:
                            return authorization.Phone;
                        case 6:
                            return authorization.CardNo;
                        case 7:
                            // Authorizations with no failure time get a blank cell; otherwise the
                            // cell holds the failure date and reason, separated by a space.
                            if (!authorization.FailedTime.HasValue)
                            {
                                return "";
                            }

                            var time = authorization.FailedTime.Value.ToString("yyyy-MM-dd");
                            return $"{time} {authorization.FailedReason}";
                    }

                    // Columns past 7 have no value.
                    return null;
                });

            return File(bytes, "application/vnd.ms-excel", $"{title}_{DateTime.Now:yyyyMMddHHmmss}.xlsx");
        }
    }
}
