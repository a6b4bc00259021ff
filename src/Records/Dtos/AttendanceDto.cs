/*
 * Monthly sheet row per employee; Days is indexed from the month's first day and rated by
 * AttendanceAppService.GetState.
 */
using System.Collections.Generic;
using Zalvotia.Ics.Face.Enums;

namespace Zalvotia.Ics.Face.Records.Dtos;

public class AttendanceDto
{
    public string EmployeeName { get; set; }
    public string DepartmentName { get; set; }
    /// <summary>
    /// 当月每天一项
    /// </summary>
    public List<AttendanceDtoState> Days { get; set; }
}
