using System;

namespace TestMaker.Security.Models
{
    /// <summary>
    /// The user a token is issued to, and the client that holds it.
    /// </summary>
    public class UserAudienceModel
    {
        public string ClientId { get; set; }

        public string Id { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Guid CompanyId { get; set; }
    }
}
