/*
 * Lifecycle states of a company; Unknown is the default zero value.
 */
namespace TestMaker.Identity.Persistence.Entities
{
    public enum CompanyStatus
    {
        Unknown,
        Active,
        Passive
    }
}
