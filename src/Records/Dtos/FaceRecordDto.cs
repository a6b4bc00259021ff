/*
 * Record shape returned by FaceRecordAppService: every FaceRecord field except ModuleCode, filled
 * by its ToDto projection inside the query.
 */
using System;

namespace Zalvotia.Ics.Face.Records.Dtos;

public class FaceRecordDto
{
    public Guid Id { get; set; }
    public string DeviceNo { get; set; }
    public string ClientName { get; set; }
    public Guid EmployeeId { get; set; }
    public string EmployeeName { get; set; }
    public string EmployeeCode { get; set; }
    public string DepartmentName { get; set; }
    public string EmployeeTypeName { get; set; }
    public string Phone { get; set; }
    public DateTime RecordTime { get; set; }
}
