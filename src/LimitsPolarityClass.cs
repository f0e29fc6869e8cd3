/*
 * Holds the LP mnemonic and Active_High as the emulated default polarity.
 */
namespace Valberio.Equipment.SMD3Api
{
    internal class LimitsPolarityClass
    {
        public string Mnemonic => "LP";
        public Polarity EmulatedValueDefault => Polarity.Active_High;
    }
}
