/*
 * Keeps a length as Whole units and Part subunits, with 12 per whole or 100 when metric. It
 * rebalances after construction and after every Move, so Part stays within one whole and shares
 * the sign of the total.
 */
namespace Galrinor.BoreAssist.Models
{
    public class DisplayUnitValue
    {
        private readonly bool _isMetric;

        public int Whole { get; private set; }
        public int Part { get; private set; }

        public DisplayUnitValue(int whole, int part, bool isMetric)
        {
            Whole = whole;
            Part = part;
            _isMetric = isMetric;
            BalanceWholeAndPart();
        }

        /// <summary>
        /// Adds to Part and rebalances: 4 wholes and 11 parts moved by 1 give 5 and 0.
        /// </summary>
        public void Move(int unitsToMove)
        {
            Part += unitsToMove;
            BalanceWholeAndPart();
        }

        private void BalanceWholeAndPart()
        {
            //Convert units to inches or centimeters

            var UNITS_PER_WHOLE = _isMetric ? 100 : 12;
            if (Part == 0)
            {
                return;
            }
            else if (Part > 0)
            {
                // Borrows back one whole when the total is negative: -2 wholes and 5 parts (total
                // -19) become -1 and -7.
                var extraMove = (Whole * UNITS_PER_WHOLE) + Part < 0 && Part % UNITS_PER_WHOLE != 0 ? 1 : 0;
                Whole = Whole + ((Part - (Part % UNITS_PER_WHOLE)) / UNITS_PER_WHOLE) + extraMove;
                Part = (Part % UNITS_PER_WHOLE) - (extraMove * UNITS_PER_WHOLE);
            }
            else if (Part < 0)
            {
                // Borrows one whole only while the total stays non-negative and Part is not whole
                // units; negative totals keep a negative Part.
                var extraMove = ((Whole * UNITS_PER_WHOLE) + Part) < 0 || Part % UNITS_PER_WHOLE == 0 ? 0 : 1;
                // For example, 3 wholes and -5 parts (total 31) become 2 and 7, while 0 and -5
                // stay as they are.
                Whole = Whole + ((Part - (Part % UNITS_PER_WHOLE)) / UNITS_PER_WHOLE) - extraMove;
                Part = (extraMove * UNITS_PER_WHOLE) + (Part % UNITS_PER_WHOLE);
            }
        }
    }
}
