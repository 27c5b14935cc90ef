/*
 * Maps refresh tokens into the identity schema, limits the lengths of the user, client and IP
 * columns, and hides invalidated tokens from queries.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TestMaker.Identity.Persistence.Entities;
using TestMaker.Identity.Persistence.Constants;

namespace TestMaker.Identity.Persistence.EntityConfigurations
{
    public class RefreshTokenEntityConfiguration : IEntityTypeConfiguration<RefreshTokenEntity>
    {
        public void Configure(EntityTypeBuilder<RefreshTokenEntity> builder)
        {
            builder
                .ToTable(IdentityTableConstants.RefreshTokenTableName, IdentityTableConstants.SchemaName)
                .HasKey(x => x.Id);

            // Every query on this entity adds InvalidatedAt == null unless IgnoreQueryFilters is
            // called, so invalidated tokens look absent.
            builder.HasQueryFilter(x => x.InvalidatedAt == null);
            
            builder.Property(x => x.Id)
                .ValueGeneratedOnAdd()
                .IsRequired();

            builder.Property(x => x.UserId)
                .IsRequired()
                .HasMaxLength(50);

            builder.Property(x => x.ClientId)
                .IsRequired()
                .HasMaxLength(255);

            builder.Property(x => x.CreatorIpAddress)
                .IsRequired()
                .HasMaxLength(100);
            
            // Optional, like the nullable UsedAt and InvalidatedAt that record the same events.
            builder.Property(x => x.UsedIpAddress)
                .IsRequired(false)
                .HasMaxLength(100);

            builder.Property(x => x.InvalidatorIpAddress)
                .IsRequired(false)
                .HasMaxLength(100);

            // Required, but with no maximum length, unlike the other string columns.
            builder.Property(x => x.Token)
                .IsRequired();
        }
    }
}
