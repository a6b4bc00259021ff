/*
 * Paging input for the record list; it adds nothing to the base type.
 */
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.Face.Records.Dtos;

public class FaceRecordPagedAndSortedResultRequestDto : PagedAndSortedResultRequestDto
{
}
