/*
 * Attendance summary for one person: name, department, a status text per day keyed by an int, and
 * three day counters.
 */
using System.Collections.Generic;

namespace Zalvotia.Ics.Face.Clients.Dtos
{
    public class FaceAttendanceDto
    {
        public string Name { get; set; }
        public string Department { get; set; }
        /// <summary>
        /// 按天存储打卡状态
        /// </summary>
        public Dictionary<int, string> DailyStatus { get; set; }
        public int Normal { get; set; }
        public int Abnormal { get; set; }
        public int Absent { get; set; }
    }
}
