/*
 * Defines two fixed user records, a system administrator and a school administrator, each using
 * its e-mail as user name and a constant id string.
 */
namespace TestMaker.Identity.Constants
{
    public static class DefaultUserConstants
    {
        /// <summary>
        /// Static readonly stops reassignment, but the public setters still let code change these
        /// shared objects' properties.
        /// </summary>
        public static readonly DefaultUser SysAdmin = new DefaultUser
        {
            Id = "f26767a8-21b0-4837-9f17-f7d1439fefcd",
            Email = "sys-admin@sample-school.example",
            UserName = "sys-admin@sample-school.example",
            FirstName = "Sys",
            LastName = "Admin",
        };
        
        public static readonly DefaultUser Admin = new DefaultUser
        {
            Id = "5d039c4a-976d-405e-a482-490bb15c3b63",          
            Email = "admin@sample-school.example",
            UserName = "admin@sample-school.example",
            FirstName = "Sample School",
            LastName = "Admin",
        };
    }

    /// <summary>
    /// Ids are strings, like UserModel.Id.
    /// </summary>
    public class DefaultUser 
    {
        public string Id { get; set; }

        public string UserName { get; set; }
        
        public string Email { get; set; }
        
        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
