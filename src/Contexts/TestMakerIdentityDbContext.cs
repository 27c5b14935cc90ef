/*
 * Entity Framework context adding company and refresh-token tables to the standard Identity tables
 * for TestMakerUserEntity.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using TestMaker.Identity.Persistence.Constants;
using TestMaker.Identity.Persistence.Entities;
using TestMaker.Identity.Persistence.EntityConfigurations;

namespace TestMaker.Identity.Contexts
{
    public class TestMakerIdentityDbContext : IdentityDbContext<TestMakerUserEntity>
    {
        public virtual DbSet<CompanyEntity> Companies { get; set; }

        public virtual DbSet<RefreshTokenEntity> RefreshTokens { get; set; }

        public TestMakerIdentityDbContext(DbContextOptions options) : base(options)
        {

        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Maps the Identity entities and their keys; skipping it leaves them keyless and the
            // model fails to build.
            base.OnModelCreating(modelBuilder);

            // Applies to every table, Identity ones included, unless an entity configuration sets
            // its own schema.
            modelBuilder.HasDefaultSchema(IdentityTableConstants.SchemaName);

            modelBuilder.ApplyConfiguration(new RefreshTokenEntityConfiguration());
            modelBuilder.ApplyConfiguration(new CompanyEntityConfiguration());
        }
    }
}
