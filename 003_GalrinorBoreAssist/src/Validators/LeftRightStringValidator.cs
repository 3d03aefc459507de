/*
 * Accepts a number with an optional R or L prefix, matched case-sensitively: R1.5 and -2 pass,
 * while r1.5 and a lone R fail.
 */
using MoreLinq;

namespace Galrinor.BoreAssist.Validators
{
    public class LeftRightStringValidator : IStringInputValidator
    {
        public bool IsValid(string inputValue)
        {
            var workinValue = inputValue;
            if (workinValue.StartsWith("R") || workinValue.StartsWith("L"))
            {
                // TakeLast keeps every character except the first.
                workinValue = string.Concat(workinValue.TakeLast(workinValue.Length - 1));
            }
            return double.TryParse(workinValue, out _);
        }
    }
}
