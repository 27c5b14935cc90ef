/*
 * Fixed name and id for a default company; Guid cannot be const, hence static readonly.
 */
using System;

namespace TestMaker.Identity.Constants
{
    public static class DefaultCompanyConstants
    {
        public const string Name = "Sample School";
        public static readonly Guid Id = new Guid("11598cbf-8b85-4606-a290-8d64c34273b1");
    }
}
