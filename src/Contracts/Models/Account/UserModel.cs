/*
 * Plain user shape carrying id, e-mail and names, with no password or token data.
 */
namespace TestMaker.Identity.Contracts.Models.Account
{
    public class UserModel
    {
        public string Id { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
