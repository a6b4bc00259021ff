/*
 * Optional filters; empty or null values are skipped, and the time bounds are inclusive.
 */
using System;

namespace Zalvotia.Ics.Face.Records.Dtos;

public class FaceRecordRequestDto
{
    public string ModuleCode { get; set; }
    public DateTime? StartTime { get; set; }
    public DateTime? EndTime { get; set; }
}
