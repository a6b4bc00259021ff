/*
 * Device shape returned by FaceClientAppService, built from FaceClient by one shared projection
 * that copies all six fields.
 */
using System;

namespace Zalvotia.Ics.Face.Clients.Dtos
{
    public class FaceClientDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DeviceNo { get; set; }
        public string ModuleCode { get; set; }
        public Guid? BindId { get; set; }
        public Guid? GroupId { get; set; }
    }
}
