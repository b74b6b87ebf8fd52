/*
 * A vibration setting that is off by default, with Lenght defaulting to 75.
 */
using System;

namespace ElneRen.Entities
{
    public class VibrationEnt
    {
        public VibrationEnt()
        {
            this.IsEnabled = false;
            this.Lenght = 75;
        }
        public Boolean IsEnabled { get; set; }
        public int Lenght { get; set; }
    }
}
