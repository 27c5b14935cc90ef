/*
 * Stored refresh token with its owner, client and lifetime, and the IP addresses that created,
 * used and invalidated it.
 */
using System;

namespace TestMaker.Identity.Persistence.Entities
{
    public class RefreshTokenEntity
    {
        public Guid Id { get; set; }
        public string UserId { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime ExpriesAt { get; set; }
        public DateTime? UsedAt { get; set; }
        public DateTime? InvalidatedAt { get; set; }
        public string ClientId { get; set; }
        public string CreatorIpAddress { get; set; }
        public string UsedIpAddress { get; set; }
        public string InvalidatorIpAddress { get; set; }
        public string Token { get; set; }

        /// <summary>
        /// Used and invalidated are derived from the timestamps, so setting UsedAt or InvalidatedAt
        /// is what changes them.
        /// </summary>
        public bool IsUsed => UsedAt.HasValue;
        public bool Invalidated => InvalidatedAt.HasValue;
    }
}
