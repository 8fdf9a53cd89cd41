/*
 * WPF validation rule that accepts a string only when it takes exactly 10 bytes in the system
 * default encoding; any other length fails with a message.
 */
using System.Windows.Controls;
using System.Globalization;
using System.Text;

namespace IXTATIX.Client.Common
{
    public class CpcodeLengthValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (Encoding.Default.GetByteCount((string)value) != 10)
                return new ValidationResult(false, "文件名非法");
            else
                return ValidationResult.ValidResult;
        }
    }
}
