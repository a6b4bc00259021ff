/*
 * Row of the FaceEmployeeAuthorizations table; this program only reads it, ordered by Code then
 * Id, and maps every field except Id into FaceEmployeeAuthorizationDto.
 */
using System;

namespace Zalvotia.Ics.Face.Authorizations;

/// <summary>
/// 人员人脸授权，由设备端写入
/// </summary>
public class FaceEmployeeAuthorization
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Code { get; set; }
    public string DepartmentName { get; set; }
    public string TypeName { get; set; }
    public string IdCard { get; set; }
    public string Phone { get; set; }
    public string CardNo { get; set; }
    public DateTime? FailedTime { get; set; }
    public string FailedReason { get; set; }
}
