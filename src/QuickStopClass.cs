/*
 * Holds the SSTOP mnemonic and an emulated default value of 0.
 */
namespace Valberio.Equipment.SMD3Api
{
    internal class QuickStopClass
    {
        public string Mnemonic => "SSTOP";

        public int EmulatedValueDefault => 0;
    }
}
