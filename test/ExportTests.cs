/*
 * Tests the two Excel downloads under the exports route by parsing each stream with NPOI. The
 * record export takes SkipCount and MaxResultCount and writes one page into a template whose
 * header is on row 1 and whose data starts on row 2. The authorization export must write every
 * stored authorization, not just one page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using NPOI.XSSF.UserModel;
using Xunit;
using Zalvotia.Ics.Face.Authorizations;
using static Zalvotia.Ics.Face.Tests.FaceApiFactory;

namespace Zalvotia.Ics.Face.Tests;

public class ExportTests : FaceApiTest
{
    private const string Url = "/ics/face/exports";
    [Fact]
    public async Task Record_fills_the_template_with_the_pages_record_times()
    {
        var day = new DateTime(2020, 3, 2);
        // Newest first gives 10:00, 9:00, 8:00, so skipping one and taking two leaves 9:00 and
        // 8:00.
        await Factory.SeedAsync(Record("张三", day.AddHours(8)), Record("李四", day.AddHours(10)), Record("王五", day.AddHours(9)));

        var sheet = new XSSFWorkbook(await Client.GetStreamAsync($"{Url}/record?SkipCount=1&MaxResultCount=2")).GetSheetAt(0);

        Assert.Equal("识别时间", sheet.GetRow(1).GetCell(0).StringCellValue);
        // Rows 2 to LastRowNum are read, so matching two values also proves that exactly two data
        // rows were written.
        Assert.Equal(new[] { "2020-03-02 09:00:00", "2020-03-02 08:00:00" },
            Enumerable.Range(2, sheet.LastRowNum - 1).Select(r => sheet.GetRow(r).GetCell(0).StringCellValue));
    }

    [Fact]
    public async Task FaceAuthorization_writes_every_authorization_across_pages()
    {
        // There are 150 successful authorizations with codes E000 to E149 and one failed
        // authorization, 151 in total.
        await Factory.SeedAsync(Enumerable.Range(0, 150)
            .Select(i => (object)new FaceEmployeeAuthorization { Name = "员工" + i, Code = $"E{i:000}" })
            .Append(new FaceEmployeeAuthorization { Name = "失败", Code = "F", FailedTime = new DateTime(2020, 3, 2, 9, 0, 0), FailedReason = "照片模糊" })
            .ToArray());

        var sheet = new XSSFWorkbook(await Client.GetStreamAsync($"{Url}/face-authorization")).GetSheetAt(0);

        Assert.Equal("人脸授权", sheet.SheetName);
        // Row 0 is the header, so 151 data rows end at row 151.
        Assert.Equal(151, sheet.LastRowNum);
        // All 151 distinct values in column 1 show that no row was repeated or dropped between
        // pages.
        Assert.Equal(151, Enumerable.Range(1, 151).Select(r => sheet.GetRow(r).GetCell(1).StringCellValue).Distinct().Count());
        // Column 7 is empty for a success and holds the failure date as yyyy-MM-dd followed by the
        // reason.
        Assert.Equal(("", "2020-03-02 照片模糊"), (sheet.GetRow(1).GetCell(7).StringCellValue, sheet.GetRow(151).GetCell(7).StringCellValue));
    }
}
