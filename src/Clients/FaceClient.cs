/*
 * Device row: CreateOrUpdateAsync matches devices by DeviceNo, record counts join on it, and
 * BindAsync sets BindId.
 */
using System;

namespace Zalvotia.Ics.Face.Clients
{
    /// <summary>
    /// 人脸设备
    /// </summary>
    public class FaceClient
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DeviceNo { get; set; }
        public string ModuleCode { get; set; }
        public Guid? BindId { get; set; }
        public Guid? GroupId { get; set; }
    }
}
