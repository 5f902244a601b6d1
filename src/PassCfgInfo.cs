using UnityEngine;
using System;
/// <summary>
/// 通关配置
/// </summary>
[Serializable]
public partial class PassCfgInfo
{
    public int ID;
    /// <summary>
    /// NullPoint, CheckPoint or TerminalPoint, as the point's role on the track.
    /// </summary>
    public PointType Type;
    public float Mileage;
    /// <summary>
    /// Seconds of countdown this point gives, as read from the config.
    /// </summary>
    public float CountDown;
    /// <summary>
    /// 点位类别
    /// </summary>
    public enum PointType
    {
        /// <summary>
        /// 空点位
        /// </summary>
        NullPoint,
        /// <summary>
        /// 检查点
        /// </summary>
        CheckPoint,
        /// <summary>
        /// 终点
        /// </summary>
        TerminalPoint
    }
}
