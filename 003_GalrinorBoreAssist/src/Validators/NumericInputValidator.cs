/*
 * Checks text entry against numeric rules that are set through chained calls, using one validator
 * per input. The constructor records whether the input parses as a double at all. The With and
 * Allow methods set rule flags and return the same instance, and IsValid applies the rules in a
 * fixed order.
 */
namespace Galrinor.BoreAssist.Validators
{
    public class NumericInputValidator
    {
        private readonly string _input;

        private bool _isAlpha;
        private bool _isInteger;
        private bool _isDecimal;
        private bool _isNegative;
        private bool _isNullable;

        public NumericInputValidator(string input)
        {
            _input = input;

            // Null, and any text that double.TryParse rejects, counts as non-numeric.
            _isAlpha = !double.TryParse(_input, out _);
        }

        /// <summary>
        /// WithInteger and WithDecimal exclude each other, so the later call wins.
        /// </summary>
        public NumericInputValidator WithInteger()
        {
            _isInteger = true;
            _isDecimal = false;
            return this;
        }

        public NumericInputValidator WithDecimal()
        {
            _isDecimal = true;
            _isInteger = false;
            return this;
        }

        public NumericInputValidator AllowNegative()
        {
            _isNegative = true;
            return this;
        }

        public NumericInputValidator AllowNull()
        {
            _isNullable = true;
            return this;
        }

        public bool IsValid()
        {

            // A null input passes only with AllowNull; otherwise it falls through to the
            // non-numeric check and fails.
            if (_isNullable && ValidNull()) return true;
            // Empty text passes under every setting. The partial entries -, . and -. pass when
            // negatives or decimals allow them.
            if (_input == "") return true;
            if(_isNegative && "-".Equals(_input)) return true;
            if (_isDecimal && ".".Equals(_input)) return true;
            if (_isNegative && _isDecimal && "-.".Equals(_input)) return true;

            // Without WithInteger or WithDecimal, any parsable number passes the type checks. With
            // WithInteger, 1.5 parses as a double but fails int parsing.
            if (_isAlpha) return false;

            var valid = true;

            if (_isInteger && !ValidInteger())
            {
                valid = false;
            }

            if (_isDecimal && !ValidateDecimal())
            {
                valid = false;
            }

            // Without AllowNegative, -3 fails while -0 passes, because its value is not below
            // zero.
            if (!_isNegative && ValidNegative())
            {
                valid = false;
            }

            return valid;
        }

        private bool ValidInteger()
        {
            return int.TryParse(_input, out int _);
        }

        private bool ValidateDecimal()
        {
            return double.TryParse(_input, out _);
        }

        private bool ValidNegative()
        {
            return double.TryParse(_input, out var value) && value < 0;
        }

        private bool ValidNull()
        {
            if (_input == null)
                return true;
            else return false;
        }
    }
}
