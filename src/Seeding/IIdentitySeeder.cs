/*
 * Contract for one asynchronous seeding step that can be cancelled through its token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TestMaker.Identity.Seeding
{
    public interface IIdentitySeeder
    {
        Task SeedAsync(CancellationToken cancellationToken);
    }
}
