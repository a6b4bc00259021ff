/*
 * Month to report; AttendanceAppService reads only its year and month.
 */
using System;

namespace Zalvotia.Ics.Face.Records.Dtos;

public class AttendanceRequestDto
{
    public DateTime Month { get; set; }
}
