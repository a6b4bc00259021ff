/*
 * Row of FaceAttendanceSettings holding two check-in and check-out pairs as times of day;
 * attendance uses only the first row that the query returns.
 */
using System;

namespace Zalvotia.Ics.Face.Clients
{
    /// <summary>
    /// 考勤时间设置，由设备端写入
    /// </summary>
    public class FaceAttendanceSetting
    {
        public Guid Id { get; set; }
        public TimeSpan FirstCheckInTime { get; set; }
        public TimeSpan FirstCheckOutTime { get; set; }
        public TimeSpan SecondCheckInTime { get; set; }
        public TimeSpan SecondCheckOutTime { get; set; }
    }
}
