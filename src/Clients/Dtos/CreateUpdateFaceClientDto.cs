/*
 * Create and update input; SaveAsync copies all four fields onto the device.
 */
using System;

namespace Zalvotia.Ics.Face.Clients.Dtos
{
    public class CreateUpdateFaceClientDto
    {
        public string Name { get; set; }
        public string DeviceNo { get; set; }
        public string ModuleCode { get; set; }
        public Guid? GroupId { get; set; }
    }
}
