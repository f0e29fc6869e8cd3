/*
 * Supplies only the STOP mnemonic and an emulated default of 0; it holds no send/receive callback.
 */
namespace Valberio.Equipment.SMD3Api
{
    internal class StopClass
    {
        #region COMMAND
        public string Mnemonic { get { return "STOP"; } }
        #endregion COMMAND
        #region EMULATED
        public int EmulatedValueDefault { get { return 0; } }
        #endregion EMULATED
    } // class for Stop.
}
