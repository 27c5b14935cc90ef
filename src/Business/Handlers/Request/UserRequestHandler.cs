/*
 * Lists the users of the signed-in caller's company, one page at a time, from UserManager's Users
 * query, and returns the total count next to the page.
 */
using MediatR;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using TestMaker.Framework.Extensions;
using TestMaker.Framework.Web;
using TestMaker.Identity.Business.Handlers.Abstraction;
using TestMaker.Identity.Contracts.Models.Account;
using TestMaker.Identity.Contracts.Requests.User;
using TestMaker.Identity.Contracts.Responses.User;
using TestMaker.Identity.Persistence.Entities;
using TestMaker.Security;


namespace TestMaker.Identity.Business.Handlers.Request
{
    public class UserRequestHandler : IUserRequestHandler
    {
        private readonly ISecurityContext _securityContext;
        private readonly UserManager<TestMakerUserEntity> _userManager;

        public UserRequestHandler(ISecurityContext securityContext
            , UserManager<TestMakerUserEntity> userManager)
        {
            _securityContext = securityContext ?? throw new ArgumentNullException(nameof(securityContext));
            _userManager = userManager ?? throw new ArgumentNullException(nameof(userManager));
        }

        public async Task<ListUserResponse> Handle(ListUserRequest request, CancellationToken cancellationToken)
        {
            var totalRecord = 0;
            // The query is filtered to the caller's company, sorted with the Sort extension on
            // FirstName and LastName, then paged by Skip and Take, and projected to four UserModel
            // fields. Paginate fills totalRecord through its out parameter when it is called,
            // before ToListAsync runs.
            var users = await _userManager.Users.Where(w => w.CompanyId == _securityContext.CurrentUser.CompanyId)
                .Sort("FirstName").Sort("LastName")
                .Paginate(request.Skip, request.Take, out totalRecord)
                .Select(w => new UserModel
                {
                    Email = w.Email,
                    FirstName = w.FirstName,
                    Id = w.Id,
                    LastName = w.LastName
                })
                .ToListAsync();

            // Count is the total reported by Paginate, not the length of this page.
            return new ListUserResponse
            {
                Data = users,
                Count = totalRecord
            };
        }
    }
}
