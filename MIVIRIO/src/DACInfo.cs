/*
 * Holds a DAC string with its Expiration value; the parameterless constructor starts with an empty
 * string and zero.
 */
namespace MIVIRIO
{
    public class DACInfo
    {
        public string DAC;
        public ulong Expiration;

        public DACInfo(string dac, ulong expiration)
        {
            this.DAC = dac;
            this.Expiration = expiration;
        }

        public DACInfo()
        {
            DAC = string.Empty;
            Expiration = 0;
        }
    }
}
