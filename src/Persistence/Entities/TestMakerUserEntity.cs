/*
 * Identity user extended with names, a status, registration, password and status-change dates, and
 * a required company link through CompanyId and the Company navigation.
 */
using System;
using Microsoft.AspNetCore.Identity;

namespace TestMaker.Identity.Persistence.Entities
{
    public class TestMakerUserEntity : IdentityUser
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public UserStatus Status { get; set; }
        public DateTime RegistrationDate { get; set; }
        public DateTime? SetPasswordDate { get; set; }
        public DateTime LastStatusChangeDate { get; set; }

        public Guid CompanyId { get; set; }
        public virtual CompanyEntity Company { get; set; }
    }
}
