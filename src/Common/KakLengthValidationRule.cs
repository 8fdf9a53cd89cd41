/*
 * WPF validation rule that passes a string only when it takes exactly 8 bytes in the system
 * default encoding, so multibyte characters count more than once.
 */
using System.Windows.Controls;
using System.Globalization;
using System.Text;

namespace IXTATIX.Client.Common
{
    public class KakLengthValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (Encoding.Default.GetByteCount((string)value) != 8)
                return new ValidationResult(false, "税票号长度非法");
            else
                return ValidationResult.ValidResult;
        }
    }
}
