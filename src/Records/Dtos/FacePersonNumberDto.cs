/*
 * Number of distinct employees seen today on one device group's devices.
 */
namespace Zalvotia.Ics.Face.Records.Dtos;

public class FacePersonNumberDto
{
    public int Count { get; set; }
}
