namespace Zalvotia.Ics.Face.Enums;

/// <summary>
/// 考勤日状态
/// </summary>
public enum AttendanceDtoState
{
    /// <summary>
    /// 按时出勤
    /// </summary>
    None,
    /// <summary>
    /// 无需统计（今天及以后）
    /// </summary>
    Normal,
    Late,
    LeaveEarly,
    /// <summary>
    /// 无打卡记录
    /// </summary>
    Exist
}
