/*
 * Answers anonymous GET requests at the site root with JSON naming the entry assembly and its
 * version.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Reflection;
using System.Threading.Tasks;

namespace TestMaker.Identity.Api.Controllers
{
    [AllowAnonymous]
    [Route("/")]
    [ApiController]
    public class HomeController : Controller
    {
        [HttpGet]
        public async Task Get()
        {
            var entryAssemblyName = Assembly.GetEntryAssembly().GetName();
            var content = new
            {
                ApplicationName = entryAssemblyName.Name,
                Version = entryAssemblyName.Version.ToString()
            };

            // The action returns a plain Task, so the JSON body is written directly to the
            // response here instead of through a returned result.
            await this.HttpContext.Response.WriteAsJsonAsync(content);
        }
    }
}
