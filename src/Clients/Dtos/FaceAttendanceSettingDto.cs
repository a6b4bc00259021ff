/*
 * The four check times of a setting row; AttendanceAppService uses only FirstCheckInTime and
 * SecondCheckOutTime.
 */
using System;

namespace Zalvotia.Ics.Face.Clients.Dtos
{
    public class FaceAttendanceSettingDto
    {
        public TimeSpan FirstCheckInTime { get; set; }
        public TimeSpan FirstCheckOutTime { get; set; }
        public TimeSpan SecondCheckInTime { get; set; }
        public TimeSpan SecondCheckOutTime { get; set; }
    }
}
