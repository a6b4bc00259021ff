/*
 * Exposes client-device endpoints by implementing IFaceClientAppService and forwarding each call
 * unchanged to an injected instance of that interface. The controller adds only routes and HTTP
 * verbs, and holds no state besides that reference.
 */
using Zalvotia.Ics.Face.Clients.Dtos;

using Microsoft.AspNetCore.Mvc;

using System;
using System.Threading.Tasks;

using Volo.Abp;
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Face.Clients
{
    [RemoteService(Name = "Face")]
    [Route("/api/ics/face/clients/client")]
    public class FaceClientController : FaceController, IFaceClientAppService
    {
        /// <summary>
        /// Receives every call, so any validation or rule for clients lives in this service.
        /// </summary>
        private readonly IFaceClientAppService _service;

        public FaceClientController(IFaceClientAppService service)
        {
            _service = service;
        }

        [HttpPost]
        [Route("")]
        public virtual Task<FaceClientDto> CreateAsync(CreateUpdateFaceClientDto input)
        {
            return _service.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<FaceClientDto> UpdateAsync(Guid id, CreateUpdateFaceClientDto input)
        {
            return _service.UpdateAsync(id, input);
        }

        [HttpGet]
        [Route("by-bind-id/{bindId}")]
        public virtual Task<FaceClientDto> GetByBindIdAsync(Guid bindId)
        {
            return _service.GetByBindIdAsync(bindId);
        }

        /// <summary>
        /// Posts to "or-update" and returns the resulting client DTO from the service.
        /// </summary>
        [HttpPost]
        [Route("or-update")]
        public virtual Task<FaceClientDto> CreateOrUpdateAsync(CreateUpdateFaceClientDto input)
        {
            return _service.CreateOrUpdateAsync(input);
        }

        [HttpGet]
        [Route("list")]
        public virtual Task<ListResultDto<FaceClientDto>> GetAllListAsync(string moduleCode)
        {
            return _service.GetAllListAsync(moduleCode);
        }

        [HttpGet]
        [Route("unbind-list/{bindId}")]
        public virtual Task<ListResultDto<FaceClientDto>> GetUnbindListAsync(Guid? bindId)
        {
            return _service.GetUnbindListAsync(bindId);
        }

        [HttpPost]
        [Route("bind")]
        public virtual Task BindAsync(Guid? faceClientId, string moduleCode, Guid bindId)
        {
            return _service.BindAsync(faceClientId, moduleCode, bindId);
        }

        /// <summary>
        /// Shares the "{id}" route with GetAsync; the HTTP verb decides which one runs.
        /// </summary>
        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _service.DeleteAsync(id);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<FaceClientDto> GetAsync(Guid id)
        {
            return _service.GetAsync(id);
        }

        /// <summary>
        /// Takes the paging and sorting input as given and returns the service's page with its
        /// total count.
        /// </summary>
        [HttpGet]
        [Route("")]
        public virtual Task<PagedResultDto<FaceClientDto>> GetListAsync(PagedAndSortedResultRequestDto input)
        {
            return _service.GetListAsync(input);
        }

        /// <summary>
        /// The route has no placeholder, so groupId is bound from the request rather than from the
        /// path.
        /// </summary>
        [HttpGet]
        [Route("group-list")]
        public Task<ListResultDto<FaceClientDto>> GetGroupListAsync(Guid groupId)
        {
            return _service.GetGroupListAsync(groupId);
        }
    }
}
