/*
 * Reads the authorization table one page at a time. GetListAsync builds one ordered query, counts
 * every row with it, then skips and takes the requested window and projects each row into a DTO
 * inside the database query. The count and the page are two separate round trips on the same
 * injected context.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Zalvotia.Ics.Face.Authorizations.Dtos;
using Zalvotia.Ics.Face.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;

namespace Zalvotia.Ics.Face.Authorizations;

public class FaceEmployeeAuthorizationAppService : IFaceEmployeeAuthorizationAppService, ITransientDependency
{
    private readonly FaceDbContext _dbContext;

    public FaceEmployeeAuthorizationAppService(FaceDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public async Task<PagedResultDto<FaceEmployeeAuthorizationDto>> GetListAsync(FaceEmployeeAuthorizationPagedAndSortedResultRequestDto input)
    {
        // A stable order, so that reading page after page gives every row once.
        var query = _dbContext.FaceEmployeeAuthorizations.OrderBy(x => x.Code).ThenBy(x => x.Id);
        // The total is counted before paging, so TotalCount covers every row: with 25 rows,
        // SkipCount 20 and MaxResultCount 10, the result holds 25 and five items.
        return new PagedResultDto<FaceEmployeeAuthorizationDto>(await query.CountAsync(), await query
            .Skip(input.SkipCount)
            .Take(input.MaxResultCount)
            .Select(x => new FaceEmployeeAuthorizationDto
            {
                Name = x.Name,
                Code = x.Code,
                DepartmentName = x.DepartmentName,
                TypeName = x.TypeName,
                IdCard = x.IdCard,
                Phone = x.Phone,
                CardNo = x.CardNo,
                FailedTime = x.FailedTime,
                FailedReason = x.FailedReason
            })
            .ToListAsync());
    }
}
