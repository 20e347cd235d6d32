// Stand-in for the product's encoding of a label for the drive's e-ink display (the device
// is not here): one byte per character, the character's ASCII code.
using System.Text;

namespace PRIDETEC
{
    public static class InkLetterDecoder
    {
        public static byte[] Decode(string label)
        {
            return Encoding.ASCII.GetBytes(label ?? string.Empty);
        }
    }
}
