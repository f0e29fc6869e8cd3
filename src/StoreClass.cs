/*
 * Supplies only the STORE mnemonic and an emulated default of 1; it holds no send/receive
 * callback.
 */
namespace Valberio.Equipment.SMD3Api
{
    internal class StoreClass
    {
        #region COMMAND
        public string Mnemonic { get { return "STORE"; } }
        #endregion COMMAND
        #region EMULATED
        public int EmulatedValueDefault { get { return 1; } }
        #endregion EMULATED
    } // calss for Store.
}
