/*
 * Contract for face device management, implemented by FaceClientAppService. GetAsync and
 * GetByBindIdAsync return null when no row matches. The list methods filter by module, group or
 * binding and return every match unpaged.
 */
using Zalvotia.Ics.Face.Clients.Dtos;

using System;
using System.Threading.Tasks;

using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Face.Clients
{
    public interface IFaceClientAppService
    {
        Task<FaceClientDto> CreateAsync(CreateUpdateFaceClientDto input);
        Task<FaceClientDto> UpdateAsync(Guid id, CreateUpdateFaceClientDto input);
        Task<FaceClientDto> GetByBindIdAsync(Guid bindId);
        Task<FaceClientDto> CreateOrUpdateAsync(CreateUpdateFaceClientDto input);
        Task<ListResultDto<FaceClientDto>> GetAllListAsync(string moduleCode);
        Task<ListResultDto<FaceClientDto>> GetUnbindListAsync(Guid? bindId);
        /// <summary>
        /// A null faceClientId removes bindId from every device without binding a new one.
        /// </summary>
        Task BindAsync(Guid? faceClientId, string moduleCode, Guid bindId);
        Task DeleteAsync(Guid id);
        Task<FaceClientDto> GetAsync(Guid id);
        Task<PagedResultDto<FaceClientDto>> GetListAsync(PagedAndSortedResultRequestDto input);
        Task<ListResultDto<FaceClientDto>> GetGroupListAsync(Guid groupId);
    }
}
