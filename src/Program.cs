/*
 * Wires up the identity service and starts it: controllers with the exception filter, EF Core on
 * PostgreSQL, MediatR handlers from this assembly, the identity layer, and the JWT issuing and
 * reading services. Before serving, it creates the database if it is absent and seeds it.
 */
using Microsoft.EntityFrameworkCore;
using TestMaker.Framework.Web;
using TestMaker.Identity;
using TestMaker.Identity.Config;
using TestMaker.Identity.Contexts;
using TestMaker.Identity.Seeding;
using TestMaker.Security;
using TestMaker.Security.Token;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllers(options => options.Filters.Add<ExceptionResponseFilter>());
builder.Services.AddHttpContextAccessor();
builder.Services.AddDbContext<TestMakerIdentityDbContext>(options => options
    .UseLazyLoadingProxies()
    .UseNpgsql(builder.Configuration.GetConnectionString("Identity")));
builder.Services.AddMediatR(config => config.RegisterServicesFromAssembly(typeof(Program).Assembly));
builder.Services.AddIdentityLayer<TestMakerIdentityDbContext>(builder.Configuration.GetSection("Identity").Get<IdentityConfig>());

// JwtConfig is bound once and shared by the singleton generator and reader; the security context
// is scoped, one per request.
builder.Services.AddSingleton(builder.Configuration.GetSection("Jwt").Get<JwtConfig>());
builder.Services.AddSingleton<IJwtTokenGenerator, JwtTokenGenerator>();
builder.Services.AddSingleton<IJwtTokenReader, JwtTokenReader>();
builder.Services.AddScoped<ISecurityContext, SecurityContext>();

var app = builder.Build();

// The DbContext is scoped, so it is taken from a scope that ends once seeding is done.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<TestMakerIdentityDbContext>().Database.EnsureCreated();
    await scope.ServiceProvider.GetRequiredService<IIdentitySeeder>().SeedAsync(CancellationToken.None);
}

app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();

app.Run();
