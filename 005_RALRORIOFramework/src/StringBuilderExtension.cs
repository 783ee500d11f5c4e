/*
 * Formats an Int32 into a fixed char buffer inside the struct and appends its characters one by
 * one, so no string is allocated. Digits are written from the end of the buffer toward the start,
 * and AppendTo copies the used tail in order. The extension methods construct the struct on the
 * stack and append it in one call.
 */
using System.Linq;
using System.Text;

namespace RALRORIO.Framework
{
    // Without allocation
    public unsafe struct Int32Text
    {
        /// <summary>
        /// Eleven characters are enough for "-2147483648".
        /// </summary>
        const int Length = 11;

        int index;

        fixed char digits[Length];

        public Int32Text(int value)
        {
            index = 0;
            AddValue(value, 0, ' ');
        }

        public Int32Text(int value, int numberDigits, char padding)
        {
            index = 0;
            AddValue(value, numberDigits, padding);
        }

        void AddValue(int value, int numberDigits, char padding)
        {
            bool isNegative;

            // Every value is worked as a negative number, because -int.MinValue would overflow.
            if (value >= 0)
            {
                value = -value;
                isNegative = false;
            }
            else
                isNegative = true;

            do
            {
                // Division truncates toward zero, so t is in -9..0 and '0' - t is the digit; -123
                // gives r = -12, t = -3 and writes '3'.
                int r = value / 10;
                int t = value - r * 10;
                Add((char)('0' - t));
                value = r;
            }
            while (value != 0);

            // Padding counts the sign: value -5, numberDigits 4, padding '0' writes '5', '0', '0',
            // '-', which reads "-005".
            int ceil = index + (isNegative ? 1 : 0);
            for (int i = ceil; i < numberDigits && i < Length; i++)
            {
                Add(padding);
            }

            if (isNegative)
                Add('-');
        }

        /// <summary>
        /// Pre-increments, so the first character lands in the last slot.
        /// </summary>
        void Add(char value)
        {
            index++;
            fixed (char* digits = this.digits)
                digits[Length - index] = value;
        }

        /// <summary>
        /// A default-constructed struct has index 0 and appends nothing.
        /// </summary>
        public void AppendTo(StringBuilder text)
        {
            fixed (char* digits = this.digits)
            {
                for (int i = Length - index; i < Length; i++)
                {
                    text.Append(digits[i]);
                }
            }
        }
    }

    public static partial class Helper
    {
        public static void AppendCustom(this StringBuilder text, int value)
        {
            new Int32Text(value).AppendTo(text);
        }

        public static void AppendCustom(this StringBuilder text, int value, int numberDigits, char padding)
        {
            new Int32Text(value, numberDigits, padding).AppendTo(text);
        }
    }
}
