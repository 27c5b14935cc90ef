/*
 * Company record that users reference through CompanyId; UpdatedAt is nullable while CreatedAt is
 * required.
 */
using System;

namespace TestMaker.Identity.Persistence.Entities
{
    public class CompanyEntity
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public CompanyStatus Status { get; set; }
    }
}
