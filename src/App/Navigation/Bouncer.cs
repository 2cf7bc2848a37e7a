/*
 * Moves a value back and forth inside a range, reversing direction whenever the next step would
 * leave the range.
 */
using System.Windows.Forms;
using App.Controls;
using Dialogs;
using Admissions;
using ZenteVia;
// ReSharper disable InconsistentNaming

namespace App.Navigation
{
    class Bouncer
    {
        private int position, minimum, maximum, step;
        public Bouncer(int start, int min, int max, int increment) { position = start; minimum = min; maximum = max; step = increment; }
        public int Advance()
        {
            int currentLocation = position + step;
            // For example, at 9 with step 2 and maximum 10, 11 is out of range, so the step
            // becomes -2 and 7 is returned.
            if (currentLocation > maximum || currentLocation < minimum) { step = -step; }
            position += step;
            return position;
        }
    }
}
