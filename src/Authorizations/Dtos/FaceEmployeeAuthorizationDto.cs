/*
 * Shape returned by the authorization list: all the entity's fields except Id, copied one to one
 * by FaceEmployeeAuthorizationAppService.GetListAsync.
 */
using System;

namespace Zalvotia.Ics.Face.Authorizations.Dtos;

public class FaceEmployeeAuthorizationDto
{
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
