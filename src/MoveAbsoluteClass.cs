/*
 * Holds the RUNA mnemonic, bounds of plus and minus 8388607 (2^23 − 1), an emulated default of 1
 * and a settable emulated value.
 */
using System;

namespace Valberio.Equipment.SMD3Api
{
    internal class MoveAbsoluteClass
    {
        public string Mnemonic => "RUNA";

        public int MaximumValue => Convert.ToInt32(Math.Pow(2.0, 23.0) - 1.0);

        public int MinimumValue => -Convert.ToInt32(Math.Pow(2.0, 23.0) - 1.0);

        public int EmulatedValueDefault => 1;

        public int EmulatedValue { get; set; }
    }
}
