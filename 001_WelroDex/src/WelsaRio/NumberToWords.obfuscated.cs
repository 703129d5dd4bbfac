/*
 * Spells integers out as English words, in cardinal or ordinal form, and also holds a field
 * attribute that carries any object and a fixed table of media types. Convert splits a number into
 * billion, million, thousand and hundred groups and spells each group count by calling itself in
 * cardinal form. It then appends the last two digits after "And". Only that final part, or the
 * last scale word, takes the ordinal form, and the joined text then passes through FixOrdinalWord.
 * MediaType builds its table once in the static constructor and looks entries up by extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using WelsaRio;
namespace WelsaRio
{
    public class NumberToWordsConverterEnglish
    {
        /// <summary>
        /// The index equals the value for 0 through 19, so ConvertUnitToWords can index this array
        /// directly with any number below 20.
        /// </summary>
        private static readonly string[] Units = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen", };

        /// <summary>
        /// Indexed by the tens digit. Slot 0 is empty because numbers below 20 never reach the tens
        /// path.
        /// </summary>
        private static readonly string[] Tens = { "", "Ten", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };

        /// <summary>
        /// Ordinals that are not formed by adding "th" to the unit word, keyed by value.
        /// ConvertUnitToWords checks this table before falling back to the suffix.
        /// </summary>
        private static readonly Dictionary<int, string> UnitExceptions = new Dictionary<int, string>
                                                                       {
                                                                        {1, "first"},
                                                                        {2, "second"},
                                                                        {3, "third"},
                                                                        {4, "fourth"},
                                                                        {5, "fifth"},
                                                                        {8, "eighth"},
                                                                        {9, "ninth"},
                                                                        {12, "twelfth"},
                                                                       };

        /// <summary>
        /// Converts a number to its words representation in the English language.
        /// </summary>
        /// <param name="number">The number to convert.</param>
        /// <returns>The words representation of the number.</returns>
        public static string Convert(int number)
        {
            return Convert(number, false);
        }

        /// <summary>
        /// Converts a number to its ordinal words representation in the English language.
        /// </summary>
        /// <param name="number">The number to convert.</param>
        /// <returns>The ordinal words representation of the number.</returns>
        public static string ConvertToOrdinal(int number)
        {
            return Convert(number, true);
        }

        /// <summary>
        /// Converts a number to its words representation in the English language.
        /// </summary>
        /// <param name="number">The number to convert.</param>
        /// <returns>The words representation of the number.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)] public static string Convert(int number, bool isOrdinal)
        {
            // int.MinValue is returned as digits because negating it in the sign branch below
            // would overflow.
            if (number > int.MaxValue || number <= int.MinValue)
                return number.ToString();

            if (number == 0)
                return ConvertUnitToWords(0, isOrdinal);

            // The sign is handled once here, so every later step works on a positive value.
            if (number < 0)
                return string.Format("Minus {0}", Convert(-number));

            var words = new List<string>();

            // An int is at most 2,147,483,647, so the billions count here is only ever 1 or 2.
            // Each group count is spelled by a cardinal recursive call, and the remainder carries
            // on to the next smaller group.
            if ((number / 1000000000) > 0)
            {
                words.Add(string.Format("{0} Billion", Convert(number / 1000000000)));
                number %= 1000000000;
            }

            if ((number / 1000000) > 0)
            {
                words.Add(string.Format("{0} Million", Convert(number / 1000000)));
                number %= 1000000;
            }

            if ((number / 1000) > 0)
            {
                words.Add(string.Format("{0} Thousand", Convert(number / 1000)));
                number %= 1000;
            }

            if ((number / 100) > 0)
            {
                words.Add(string.Format("{0} Hundred", Convert(number / 100)));
                number %= 100;
            }

            if (number > 0)
            {
                // "And" separates a larger group from the last two digits, so 105 gives "One
                // Hundred And Five". A number below 100 gets no "And".
                if (words.Count != 0)
                    words.Add("And");

                if (number < 20)
                {
                    words.Add(ConvertUnitToWords(number, isOrdinal));
                }
                else
                {
                    var tens = Tens[number / 10];

                    // Ordinal tens: 21 gives "Twenty-first". 40, which has no unit digit, drops
                    // the trailing y and gives "Fortieth".
                    if (number % 10 > 0)
                        tens += string.Format("-{0}", ConvertUnitToWords(number % 10, isOrdinal));
                    else if (isOrdinal)
                        tens = tens.TrimEnd('y') + "ieth";

                    words.Add(tens);
                }
            }
            else if (isOrdinal)
            {
                // Reached when the number ends in whole hundreds or a larger group, so 300 becomes
                // "Three Hundredth". The list is non-empty here because zero returned earlier and
                // a nonzero number below 100 takes the other branch.
                words[words.Count - 1] += "th";
            }

            var result = string.Join(" ", words.ToArray());

            if (isOrdinal)
                result = FixOrdinalWord(result);

            return result;
        }

        /// <summary>
        /// Expects a number from 0 to 19, the range of Units. In ordinal form the exception table
        /// wins; otherwise "th" is appended, so 7 gives "Seventh".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private static string ConvertUnitToWords(int number, bool isOrdinal)
        {
            if (isOrdinal)
            {
                string exception;
                if (TryGetValue(number, out exception))
                    return exception;

                return Units[number] + "th";
            }
            return Units[number];
        }

        /// <summary>
        /// Drops a leading "One " so that ordinal 100 reads "Hundredth" and 1000 reads
        /// "Thousandth". The check is case-sensitive and applies only at position 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private static string FixOrdinalWord(string words)
        {
            if (words.IndexOf("One", StringComparison.Ordinal) == 0)
                words = words.Remove(0, 4);

            return words;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private static bool TryGetValue(int value, out string words)
        {
            return UnitExceptions.TryGetValue(value, out words);
        }
    }
    /// <summary>
    /// Can be placed only on fields and stores one object supplied at construction. The setter is
    /// protected, so outside code can only read ObjectValue.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ObjectAttribute : Attribute
    {
        object _value;

        public ObjectAttribute(object value)
        {
            ObjectValue = value;
        }

        public object ObjectValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return _value; }
            [MethodImpl(MethodImplOptions.NoInlining)] protected set { _value = value; }
        }
    }

}
namespace MediaCatalog
{
    /// <summary>
    /// A named media entry with an extension string and a MediaFlags value. All instances live in
    /// the static All table.
    /// </summary>
    internal class MediaType
    {
        private static MediaType[] All ;
        /// <summary>
        /// Field initializers run before the static constructor body, so this instance already
        /// exists when it is placed first in All, and MyMedia returns that same object.
        /// </summary>
        private static MediaType myMedia = 
            new MediaType("MyMedia", "None", ((MediaFlags)(uint)1));

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static MediaType()
        {
            All = new MediaType[]{myMedia,
                new MediaType("Clean", "Clean", ((MediaFlags)2147483651u)),
                new MediaType("Price_Acord", "Price_Acord", ((MediaFlags)1073741827u)),
                new MediaType("An_fCloseUp", "An_fCloseUp", ((MediaFlags)7u)),
                new MediaType("An_fCloseUp2", "An_fCloseUp2", ((MediaFlags)7u)),
                new MediaType("An_f_Close_Up_Blend", "An_f_Close_Up_Blend", ((MediaFlags)7u)),
                new MediaType("Harmony_White", "Harmony_White", ((MediaFlags)16u)),
                new MediaType("Harmony_White_2", "Harmony_White_2", ((MediaFlags)16u)),
                new MediaType("Twilight", "Twilight", ((MediaFlags)256u)),
                new MediaType("Octi", "Octi", ((MediaFlags)23u)),
                new MediaType("Modern", "Modern", ((MediaFlags)512u))};
        }

        internal static MediaType MyMedia
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get{return myMedia;}
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static MediaType FindByExtension(string name)
        {
            // Linear search with ordinal string equality. The first match wins, and null means no
            // entry has that extension. Because myMedia's extension is "None", looking up "None"
            // returns MyMedia.
            foreach(var mediaType in All)
                if(mediaType.Extension == name)
                    return mediaType;
            return null;
        }

        /// <summary>
        /// These fields are writable anywhere in the assembly, so a change to one affects the
        /// shared entry seen by every lookup.
        /// </summary>
        internal string Name;
        internal string Extension;
        internal MediaFlags Flags;


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MediaType(string name, string extension, MediaFlags flags)
        {
            Name = name;
            Extension = extension;
            Flags = flags;
        }
    }
}
