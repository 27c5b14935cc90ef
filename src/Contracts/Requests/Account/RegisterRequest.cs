/*
 * Carries a new user's e-mail, names and an optional company id; there is no password field, and a
 * null CompanyId is allowed.
 */
using System;
using MediatR;
using TestMaker.Identity.Contracts.Responses.Account;

namespace TestMaker.Identity.Contracts.Requests.Account
{
    public class RegisterRequest : IRequest<RegisterResponse>
    {
        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Guid? CompanyId { get; set; }
    }
}
