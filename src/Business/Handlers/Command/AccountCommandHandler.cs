/*
 * Handles registration, password login, access-token refresh and logout by combining ASP.NET Core
 * Identity's user and sign-in managers, the RefreshTokens set of the Entity Framework context and
 * the JWT generator and reader. Registration creates a user with no password and returns a reset
 * token for setting the first one. Login checks user and company status, verifies the password,
 * stamps all of the user's stored refresh tokens as invalidated, then issues an access token and a
 * refresh token that share a new client id. Refresh takes that pair back, checks the stored
 * token's user, client id, use and expiry, marks it used and stores a replacement with the same
 * client id. Logout signs out and stamps the user's refresh tokens as invalidated.
 */
using Mapster;
using MediatR;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using System.Security.Claims;
using TestMaker.Framework.Exceptions;
using TestMaker.Framework.Web;
using TestMaker.Identity.Business.Handlers.Abstraction;
using TestMaker.Identity.Contexts;
using TestMaker.Identity.Contracts.Models.Account;
using TestMaker.Identity.Contracts.Requests.Account;
using TestMaker.Identity.Contracts.Requests.Password;
using TestMaker.Identity.Contracts.Responses.Account;
using TestMaker.Identity.Persistence.Entities;
using TestMaker.Security;
using TestMaker.Security.Models;
using TestMaker.Security.Token;

namespace TestMaker.Identity.Business.Handlers.Command
{
    public class AccountCommandHandler : IAccountCommandHandler
    {
        private readonly TestMakerIdentityDbContext _dbContext;
        private readonly SignInManager<TestMakerUserEntity> _signInManager;
        private readonly UserManager<TestMakerUserEntity> _userManager;
        private readonly IJwtTokenGenerator _jwtTokenGenerator;
        private readonly IJwtTokenReader _jwtTokenReader;
        /// <summary>
        /// Supplies the signed-in user for registration and logout, and the remote IP address
        /// recorded on every refresh-token creation, use or invalidation.
        /// </summary>
        private readonly ISecurityContext _securityContext;
        
        public AccountCommandHandler(TestMakerIdentityDbContext dbContext, SignInManager<TestMakerUserEntity> signInManager, UserManager<TestMakerUserEntity> userManager
            , IJwtTokenGenerator jwtTokenGenerator, IJwtTokenReader jwtTokenReader, ISecurityContext securityContext)
        {
            _dbContext = dbContext;
            _signInManager = signInManager;
            _userManager = userManager;
            _jwtTokenGenerator = jwtTokenGenerator;
            _jwtTokenReader = jwtTokenReader;
            _securityContext = securityContext;
        }

        public async Task<RegisterResponse> Handle(RegisterRequest request, CancellationToken cancellationToken)
        {
            // A signed-in caller registers users into its own company only.
            if(_securityContext.CurrentUser != null
                || !request.CompanyId.HasValue 
                || request.CompanyId == Guid.Empty)
                request.CompanyId = _securityContext.CurrentUser?.CompanyId;
            
            // After the assignment above, an empty value here means neither the request nor a
            // signed-in user gave a company; an anonymous request without CompanyId ends here with
            // an exception.
            if (!request.CompanyId.HasValue
                || request.CompanyId == Guid.Empty)
                throw new Exception("CompanyId not found in request nor in security context!");

            // The email doubles as the user name, and the user starts in WaitingForSetPassword
            // because no password is set here.
            var user = new TestMakerUserEntity
            {
                UserName = request.Email,
                Email = request.Email,
                FirstName = request.FirstName,
                LastName = request.LastName,
                RegistrationDate = DateTime.UtcNow,
                Status = UserStatus.WaitingForSetPassword,
                LastStatusChangeDate = DateTime.UtcNow,
                CompanyId = request.CompanyId.Value
            };

            // CreateAsync is called without a password, so failures such as a rejected user name
            // come back in result.Errors and not as an exception.
            var result = await _userManager.CreateAsync(user);



            if (result.Succeeded)
            {
                // This token lets the new user set a first password through the
                // ResetPasswordRequest handler, which also moves the status from
                // WaitingForSetPassword to Active.
                var passwordResetToken = await _userManager.GeneratePasswordResetTokenAsync(user);

                return new RegisterResponse
                {
                    Data = user.Adapt<UserModel>(),
                    PasswordResetToken = passwordResetToken,
                    Succeeded = true
                };
            }

            return new RegisterResponse
            {
                Errors = result.Errors.Select(w => w.Description).ToArray(),
                Message = "Registration failed",
                Succeeded = false
            };
        }

        public async Task<LoginResponse> Handle(LoginRequest request, CancellationToken cancellationToken)
        {
            var user = await _userManager.FindByEmailAsync(request.Email);

            if (user == null)
            {
                return new LoginResponse
                {
                    Message = "User not found",
                    Succeeded = false,
                };
            }

            // Status checks run before the password check, so an inactive user or company never
            // reaches PasswordSignInAsync and its failed-attempt counting.
            if (user.Status != UserStatus.Active)
            {
                return new LoginResponse
                {
                    Message = "User is not active",
                    Succeeded = false,
                };
            }

            if (user.Company.Status != CompanyStatus.Active)
            {
                return new LoginResponse
                {
                    Message = "Company is not active",
                    Succeeded = false,
                };
            }

            // The two true arguments are isPersistent and lockoutOnFailure, so a wrong password
            // counts toward lockout and success issues a persistent sign-in cookie.
            var loginResult = await _signInManager.PasswordSignInAsync(user, request.Password, true, true);

            if (!loginResult.Succeeded)
            {
                // Errors always holds three strings, and those that don't apply are empty; for
                // example, a wrong password with no lockout and sign-in allowed fills only the
                // second entry.
                return new LoginResponse
                {
                    Message = "Login failed",
                    Succeeded = false,
                    Errors = new[]
                    {
                        user.EmailConfirmed == false && loginResult.IsNotAllowed ? "Please confirm your email address to be able to login." : "",
                        loginResult.IsLockedOut == false && loginResult.IsNotAllowed == false && loginResult.RequiresTwoFactor == false ? "Email or password incorrect." : "",
                        loginResult.IsLockedOut ? "Your account is locked. Please contact your system admin." : ""
                    }
                };
            }


            // Every stored refresh token of the user is stamped, including ones stamped before,
            // and each change is saved separately inside the loop before the new pair is issued.
            var oldRefreshTokens = await _dbContext.RefreshTokens.Where(w => w.UserId == user.Id).ToListAsync(cancellationToken);
            foreach (var token in oldRefreshTokens)
            {
                token.InvalidatedAt = DateTime.UtcNow;
                token.InvalidatorIpAddress = _securityContext.RemoteIpAddress;

                _dbContext.RefreshTokens.Update(token);
                await _dbContext.SaveChangesAsync(cancellationToken);
            }

            // The same client id goes into the access token's audience model and into the
            // refresh-token row, and the refresh handler rejects a pair whose ids differ.
            var clientId = Guid.NewGuid().ToString("N");
            var tokenModel = _jwtTokenGenerator.GenerateJwtToken(new UserAudienceModel
            {
                ClientId = clientId,
                Email = user.Email,
                FirstName = user.FirstName,
                Id = user.Id,
                LastName = user.LastName,
                UserName = user.UserName,
                CompanyId = user.CompanyId
            });

            var refreshToken = _jwtTokenGenerator.GenerateRefreshToken();
            // Refresh tokens live five days from issue; one issued at 09:00 on day 1 is rejected
            // from 09:00 on day 6.
            var refreshTokenExpiresAt = DateTime.UtcNow.AddDays(5);

            var refreshTokenModel = new RefreshTokenEntity
            {
                ClientId = clientId,
                CreatedAt = DateTime.UtcNow,
                ExpriesAt = refreshTokenExpiresAt,
                CreatorIpAddress = _securityContext.RemoteIpAddress,
                Token = refreshToken,
                UserId = user.Id,

            };

            // The new refresh token is saved before the response is built, so the client can
            // present it as soon as it receives it.
            await _dbContext.RefreshTokens.AddAsync(refreshTokenModel, cancellationToken);
            await _dbContext.SaveChangesAsync(cancellationToken);

            return new LoginResponse
            {
                Data = new UserWithTokenModel
                {
                    User = user.Adapt<UserModel>(),
                    Token = tokenModel.Token,
                    TokenExpires = tokenModel.Expires,
                    RefreshToken = refreshToken,
                    RefreshTokenExpires = refreshTokenExpiresAt
                },
                Succeeded = true
            };
        }

        public async Task<RefreshTokenResponse> Handle(RefreshTokenRequest request, CancellationToken cancellationToken)
        {
            // User id and client id are taken from the claims of the submitted access token and
            // must both be present before the database is queried.
            var principal = _jwtTokenReader.GetPrincipalFromExpiredToken(request.Token);

            var userId = principal.Claims.FirstOrDefault(w => w.Type == ClaimTypes.NameIdentifier)?.Value;
            var clientId = principal.Claims.FirstOrDefault(w => w.Type == JwtCustomClaimNames.ClientId)?.Value;

            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(clientId))
            {
                throw new RequestNotValidatedException("Request does not contain a valid token parameter.");
            }

            // Matching on user id and token value together means a refresh token sent with another
            // user's access token is not found.
            var savedRefreshToken = await _dbContext.RefreshTokens.FirstOrDefaultAsync(w => w.UserId == userId && w.Token == request.RefreshToken, cancellationToken);

            if (savedRefreshToken == null)
            {
                throw new InvalidRefreshTokenException("Invalid refresh token");
            }

            // Rejects a token that is already used, belongs to another client id or is at or past
            // its expiry (<= also rejects the exact expiry instant); the invalidation is saved
            // before the exception is thrown.
            if (savedRefreshToken.IsUsed || savedRefreshToken.ClientId != clientId || savedRefreshToken.ExpriesAt <= DateTime.UtcNow)
            {

                savedRefreshToken.InvalidatedAt = DateTime.UtcNow;
                savedRefreshToken.InvalidatorIpAddress = _securityContext.RemoteIpAddress;

                _dbContext.RefreshTokens.Update(savedRefreshToken);
                await _dbContext.SaveChangesAsync(cancellationToken);

                throw new InvalidRefreshTokenException("Invalid refresh token");
            }


            // User and company status are checked after the token is accepted but before it is
            // marked used, so these failure responses leave the token unused.
            var user = await _userManager.FindByIdAsync(userId);

            if (user.Status != UserStatus.Active)
            {
                return new RefreshTokenResponse
                {
                    Message = "User is not active",
                    Succeeded = false,
                };
            }

            if (user.Company.Status != CompanyStatus.Active)
            {
                return new RefreshTokenResponse
                {
                    Message = "Company is not active",
                    Succeeded = false,
                };
            }


            // The new access token is built from the old token's claims, not from the reloaded
            // user, so those claims, including the client id, carry over unchanged.
            var newJwtToken = _jwtTokenGenerator.GenerateJwtToken(principal.Claims);
            var newRefreshToken = _jwtTokenGenerator.GenerateRefreshToken();


            // The old token is marked used and saved before the replacement is added, in two
            // separate SaveChanges calls.
            savedRefreshToken.UsedAt = DateTime.UtcNow;
            savedRefreshToken.UsedIpAddress = _securityContext.RemoteIpAddress;

            _dbContext.RefreshTokens.Update(savedRefreshToken);
            await _dbContext.SaveChangesAsync(cancellationToken);

            var refreshTokenExpiresAt = DateTime.UtcNow.AddDays(5);

            // The replacement keeps the client id, matching the claims copied into the new access
            // token, so the next refresh pairs them again.
            var refreshTokenModel = new RefreshTokenEntity
            {
                ClientId = clientId!,
                CreatedAt = DateTime.UtcNow,
                ExpriesAt = refreshTokenExpiresAt,
                CreatorIpAddress = _securityContext.RemoteIpAddress,
                Token = newRefreshToken,
                UserId = userId!,

            };

            await _dbContext.RefreshTokens.AddAsync(refreshTokenModel, cancellationToken);
            await _dbContext.SaveChangesAsync(cancellationToken);

            return new RefreshTokenResponse
            {
                RefreshToken = newRefreshToken,
                RefreshTokenExpires = refreshTokenExpiresAt,
                Token = newJwtToken.Token,
                TokenExpires = newJwtToken.Expires,
                Succeeded = true
            };
        }

        public async Task<LogoutResponse> Handle(LogoutRequest request, CancellationToken cancellationToken)
        {
            // Clears the sign-in cookie that PasswordSignInAsync set at login.
            await _signInManager.SignOutAsync();

            // Revokes the user's refresh tokens, so that no copy of one can be used after logout.
            var userId = _securityContext.CurrentUser?.Id;
            var refreshTokens = await _dbContext.RefreshTokens.Where(w => w.UserId == userId).ToListAsync(cancellationToken);
            // The loaded entities are tracked, so setting their fields is enough, and a single
            // SaveChanges after the loop writes them all.
            foreach (var token in refreshTokens)
            {
                token.InvalidatedAt = DateTime.UtcNow;
                token.InvalidatorIpAddress = _securityContext.RemoteIpAddress;
            }

            await _dbContext.SaveChangesAsync(cancellationToken);

            return new LogoutResponse
            {
                Succeeded = true
            };
        }
    }
}
