/*
 * Validates a string as a number inside an inclusive Minimum to Maximum range set through public
 * fields. It can also require an integer and accept null or empty text.
 */
using System;

namespace Galrinor.BoreAssist.Validators
{
    public class NumericStringInputValidator : IStringInputValidator
    {
        public double Minimum = double.MinValue;
        public double Maximum = double.MaxValue;
        public bool IntOnly = false;
        public bool Nullable = false;

        public bool IsValid(string inputValue)
        {
            // Without Nullable, null or empty text fails parsing and is rejected.
            if (string.IsNullOrEmpty(inputValue) && Nullable)
            {
                return true;
            }

            bool validParse;
            double num;
            if (IntOnly)
            {
                // With IntOnly, 5.0 fails int parsing and is rejected even when it is within
                // range; the 0 produced on a failed parse is ignored.
                validParse = int.TryParse(inputValue, out int intValue);
                num = Convert.ToDouble(intValue);
            }
            else
            {
                validParse = double.TryParse(inputValue, out num);
            }

            var valid = validParse && Minimum <= num && num <= Maximum;

            return valid;
        }
    }
}
