/*
 * Maps companies into the identity schema with a required name of at most 255 characters. It also
 * seeds one active default company with a fixed creation time, so the seed row stays constant
 * between migrations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;
using TestMaker.Identity.Constants;
using TestMaker.Identity.Persistence.Entities;
using TestMaker.Identity.Persistence.Constants;

namespace TestMaker.Identity.Persistence.EntityConfigurations
{
    public class CompanyEntityConfiguration : IEntityTypeConfiguration<CompanyEntity>
    {
        public void Configure(EntityTypeBuilder<CompanyEntity> builder)
        {
            builder
                .ToTable(IdentityTableConstants.CompanyTableName, IdentityTableConstants.SchemaName)
                .HasKey(x => x.Id);

            // EF generates the Guid for companies added with an empty Id; HasData rows must give
            // their own key, as the default company does.
            builder.Property(x => x.Id)
                .ValueGeneratedOnAdd()
                .IsRequired();

            builder.Property(x => x.Name)
                .IsRequired()
                .HasMaxLength(255);

            // The default company owns the seeded accounts, so it exists and is active from the start.
            builder.HasData(new CompanyEntity
            {
                Id = DefaultCompanyConstants.Id,
                Name = DefaultCompanyConstants.Name,
                CreatedAt = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                Status = CompanyStatus.Active
            });
        }
    }
}
