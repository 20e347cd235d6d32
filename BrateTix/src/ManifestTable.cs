/*
 * Numbers the two manifest tables: directories as zero and files as one.
 */
using System.Runtime.CompilerServices;

namespace BrateTix
{
    enum ManifestTable
    {
        Directories = 0,
        Files = 1
    }
}
