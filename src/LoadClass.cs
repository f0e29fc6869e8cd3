/*
 * Holds the LOAD mnemonic and an emulated default value of 1.
 */
namespace Valberio.Equipment.SMD3Api
{
    internal class LoadClass
    {
        public string Mnemonic => "LOAD";
        public int EmulatedValueDefault => 1;
    }
}
