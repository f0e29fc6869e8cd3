/*
 * Holds the homing mnemonic and the direction sign that SMD3.StartHome stores in emulation mode
 * instead of sending.
 */
namespace Valberio.Equipment.SMD3Api
{
    class StartHomeClass
    {
        /// <summary>
        /// Null until StartHome runs in emulation mode.
        /// </summary>
        private string emulatedValue;

        public string Mnemonic
        {
            get
            {
                return "RUNH";
            }
        }

        // Default direction for emulation mode, real direction is set in SMD3.StartHome
        public string EmulatedValueDefault
        {
            get
            {
                return "+";
            }
        }
        public string EmulatedValue
        {
            get
            {
                return this.emulatedValue;
            }
            set
            {
                this.emulatedValue = value;
            }
        }
    }
}
