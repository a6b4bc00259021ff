/*
 * Manages face devices through FaceDbContext: create, update, upsert by device number, lookups,
 * paging, deletion and binding to an outside id. Writes go through SaveAsync, which copies the
 * input onto a tracked entity, saves, and maps that entity in memory. Reads project rows inside
 * the query through the shared ToDto expression. BindAsync changes only BindId and ModuleCode, and
 * it is the only write that clears BindId on other rows.
 */
using Zalvotia.Ics.Face.Clients.Dtos;
using Zalvotia.Ics.Face.EntityFrameworkCore;

using Microsoft.EntityFrameworkCore;

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;

namespace Zalvotia.Ics.Face.Clients
{
    public class FaceClientAppService : IFaceClientAppService, ITransientDependency
    {
        /// <summary>
        /// Kept as an expression so EF Core can translate it into the SELECT and fetch only these
        /// columns.
        /// </summary>
        private static readonly Expression<Func<FaceClient, FaceClientDto>> ToDto = x => new FaceClientDto
        {
            Id = x.Id,
            Name = x.Name,
            DeviceNo = x.DeviceNo,
            ModuleCode = x.ModuleCode,
            BindId = x.BindId,
            GroupId = x.GroupId
        };

        /// <summary>
        /// The same mapping, compiled once, for entities already in memory, which is what SaveAsync
        /// returns.
        /// </summary>
        private static readonly Func<FaceClient, FaceClientDto> MapToDto = ToDto.Compile();

        private readonly FaceDbContext _dbContext;

        public FaceClientAppService(FaceDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<FaceClientDto> CreateAsync(CreateUpdateFaceClientDto input)
        {
            var client = new FaceClient();
            // Add marks the empty entity for insert, so the save inside SaveAsync inserts it with
            // the input's fields.
            _dbContext.FaceClients.Add(client);
            return await SaveAsync(client, input);
        }

        public async Task<FaceClientDto> UpdateAsync(Guid id, CreateUpdateFaceClientDto input)
        {
            // FindAsync yields a tracked entity, so the field changes made by SaveAsync are
            // written by its save.
            return await SaveAsync(await _dbContext.FaceClients.FindAsync(id), input);
        }

        public Task<FaceClientDto> GetByBindIdAsync(Guid bindId)
        {
            return _dbContext.FaceClients.Where(x => x.BindId == bindId).Select(ToDto).FirstOrDefaultAsync();
        }

        public async Task<FaceClientDto> CreateOrUpdateAsync(CreateUpdateFaceClientDto input)
        {
            // Upsert keyed on DeviceNo: a second call with the same number updates the existing
            // device instead of adding another one.
            var client = await _dbContext.FaceClients.FirstOrDefaultAsync(x => x.DeviceNo == input.DeviceNo);
            return client == null ? await CreateAsync(input) : await SaveAsync(client, input);
        }

        public Task<ListResultDto<FaceClientDto>> GetAllListAsync(string moduleCode)
        {
            return ListAsync(x => x.ModuleCode == moduleCode);
        }

        public Task<ListResultDto<FaceClientDto>> GetUnbindListAsync(Guid? bindId)
        {
            // Free devices plus any device already bound to bindId; with a null bindId, only free
            // devices match.
            return ListAsync(x => x.BindId == null || x.BindId == bindId);
        }

        public async Task BindAsync(Guid? faceClientId, string moduleCode, Guid bindId)
        {
            // The device that held bindId is freed first, so one bindId has at most one device.
            foreach (var bound in await _dbContext.FaceClients.Where(x => x.BindId == bindId).ToListAsync())
            {
                bound.BindId = null;
            }

            // With a null faceClientId the call only unbinds, clearing bindId from every device
            // that held it.
            if (faceClientId.HasValue)
            {
                var client = await _dbContext.FaceClients.FindAsync(faceClientId.Value);
                client.BindId = bindId;
                client.ModuleCode = moduleCode;
            }

            // One save writes the unbinds and the new binding together.
            await _dbContext.SaveChangesAsync();
        }

        public async Task DeleteAsync(Guid id)
        {
            // ExecuteDeleteAsync issues the DELETE directly, without loading or tracking the row
            // and without SaveChanges; an unknown id deletes nothing.
            await _dbContext.FaceClients.Where(x => x.Id == id).ExecuteDeleteAsync();
        }

        public Task<FaceClientDto> GetAsync(Guid id)
        {
            return _dbContext.FaceClients.Where(x => x.Id == id).Select(ToDto).FirstOrDefaultAsync();
        }

        public async Task<PagedResultDto<FaceClientDto>> GetListAsync(PagedAndSortedResultRequestDto input)
        {
            // Ordering by Name and then Id gives a stable order, so pages don't overlap when names
            // repeat; the count ignores paging.
            var query = _dbContext.FaceClients.OrderBy(x => x.Name).ThenBy(x => x.Id);
            return new PagedResultDto<FaceClientDto>(await query.CountAsync(),
                await query.Skip(input.SkipCount).Take(input.MaxResultCount).Select(ToDto).ToListAsync());
        }

        public Task<ListResultDto<FaceClientDto>> GetGroupListAsync(Guid groupId)
        {
            return ListAsync(x => x.GroupId == groupId);
        }

        /// <summary>
        /// Shared by the three list filters. The predicate stays an expression, so the filter runs
        /// in the database.
        /// </summary>
        private async Task<ListResultDto<FaceClientDto>> ListAsync(Expression<Func<FaceClient, bool>> predicate)
        {
            return new ListResultDto<FaceClientDto>(await _dbContext.FaceClients.Where(predicate).Select(ToDto).ToListAsync());
        }

        private async Task<FaceClientDto> SaveAsync(FaceClient client, CreateUpdateFaceClientDto input)
        {
            // BindId is left untouched, so create and update never change a binding; only
            // BindAsync does.
            client.Name = input.Name;
            client.DeviceNo = input.DeviceNo;
            client.ModuleCode = input.ModuleCode;
            client.GroupId = input.GroupId;
            await _dbContext.SaveChangesAsync();
            // Mapped from the tracked entity after the save, so Id holds the stored value.
            return MapToDto(client);
        }
    }
}
