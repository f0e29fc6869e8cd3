/*
 * Holds the RUNR mnemonic, bounds of plus and minus 8388607 (2^23 − 1), a default of 1 and a
 * double emulated value.
 */
using System;

namespace Valberio.Equipment.SMD3Api
{
    internal class MoveRelativeClass
    {
        public string Mnemonic => "RUNR";

        public int MaximumValue => Convert.ToInt32(Math.Pow(2.0, 23.0) - 1.0);

        public int MinimumValue => -Convert.ToInt32(Math.Pow(2.0, 23.0) - 1.0);

        public int EmulatedValueDefault => 1;

        public double EmulatedValue { get; set; }
    }
}
