using System;

namespace TorvaRa
{
    /// <summary>
    /// The file categories of the backup server, as bits.
    /// </summary>
    [Flags]
    public enum CategoryFlags : uint
    {
        e_Document = 0x01,
        e_Mail = 0x02,
        e_Movie = 0x04,
        e_Music = 0x08,
        e_Other = 0x10,
        e_Picture = 0x20,
    }
}
