/*
 * Holds the mnemonic SMD3.StartBake sends without arguments, plus an emulation default of zero.
 */
namespace Valberio.Equipment.SMD3Api
{
    class StartBakeClass
    {
        public string Mnemonic
        {
            get
            {
                return "RUNB";
            }
        }

        public int EmulatedValueDefault
        {
            get
            {
                return 0;
            }
        }
    }
}
