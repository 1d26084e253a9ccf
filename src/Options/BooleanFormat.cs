/*
 * Pairs the values written for true and false. Both are objects, so numbers or other values can be
 * used, and the default pair is "Yes" and "No".
 */
namespace Evrerel.ImportExport.Options
{
    public class BooleanFormat
    {
        public object TrueValue { get; set; }
        public object FalseValue { get; set; }

        public BooleanFormat() : this("Yes", "No")
        {
        }

        public BooleanFormat(object trueValue, object falseValue)
        {
            TrueValue = trueValue;
            FalseValue = falseValue;
        }
    }
}
