/*
 * A SQLite row with an auto-incremented integer key and six byte-array columns. Each column starts
 * as an empty array rather than null.
 */
using System;
using SQLite;
namespace welvorix.core
{
    public class Settings
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte[] SipColumn { get; set; } = Array.Empty<byte>();
        public byte[] RecentsColumn { get; set; } = Array.Empty<byte>();
        public byte[] FavoritesColumn { get; set; } = Array.Empty<byte>();
        public byte[] PreferencesColumn { get; set; } = Array.Empty<byte>();
        public byte[] MessagesColumn { get; set; } = Array.Empty<byte>();
        public byte[] ConfigColumn { get; set; } = Array.Empty<byte>();
    }
}
