/*
 * EF Core context over the four tables, configured for SQLite in FaceHostModule. It has no model
 * configuration, so each table follows EF Core conventions and each Guid Id property is its key.
 */
using Microsoft.EntityFrameworkCore;
using Zalvotia.Ics.Face.Authorizations;
using Zalvotia.Ics.Face.Clients;
using Zalvotia.Ics.Face.Records;

namespace Zalvotia.Ics.Face.EntityFrameworkCore;

public class FaceDbContext : DbContext
{
    public DbSet<FaceRecord> FaceRecords { get; set; }
    public DbSet<FaceClient> FaceClients { get; set; }
    public DbSet<FaceAttendanceSetting> FaceAttendanceSettings { get; set; }
    public DbSet<FaceEmployeeAuthorization> FaceEmployeeAuthorizations { get; set; }

    public FaceDbContext(DbContextOptions<FaceDbContext> options) : base(options)
    {
    }
}
