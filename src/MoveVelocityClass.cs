/*
 * Holds the RUNV mnemonic, an emulated default of "+" and a settable emulated string.
 */
namespace Valberio.Equipment.SMD3Api
{
    internal class MoveVelocityClass
    {
        public string Mnemonic => "RUNV";

        public string EmulatedValueDefault => "+";

        public string EmulatedValue { get; set; }
    }
}
