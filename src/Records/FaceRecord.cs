/*
 * Scan row. EmployeeId groups scans per person for attendance, DeviceNo links a scan to a
 * FaceClient for group counts, and only the unpaged list filter matches ModuleCode.
 */
using System;

namespace Zalvotia.Ics.Face.Records;

/// <summary>
/// 人脸识别记录，由设备端写入
/// </summary>
public class FaceRecord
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
    public string ModuleCode { get; set; }
}
