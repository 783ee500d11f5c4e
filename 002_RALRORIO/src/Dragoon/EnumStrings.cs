/*
 * Caches the names of enum values so text can be built without calling ToString each time.
 * EnumMaxima maps each enum type to its value count and registers MotionKind and SoundKind.
 * EnumStrings<T>.Instance reads that count on first use and stores the names of values 0 to count
 * - 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RALRORIO.Dragoon
{
    static class EnumMaxima
    {
        static private Dictionary<Type, Int32> items;

        static EnumMaxima()
        {
            EnumMaxima.items = new Dictionary<Type, Int32>();
            EnumMaxima.Add(typeof(MotionKind), (byte)MotionKind.Maximum);
            EnumMaxima.Add(typeof(SoundKind), (byte)SoundKind.Maximum);
        }

        static public void Add(Type type, Int32 maximum)
        {
            EnumMaxima.items[type] =  maximum;
        }

        static public Int32 Get(Type type)
        {
            return EnumMaxima.items[type];
        }
    }

    class EnumStrings<T>
        where T: struct, IConvertible
    {
        /// <summary>
        /// A type missing from EnumMaxima makes Get throw here, during type initialization.
        /// </summary>
        static public readonly EnumStrings<T> Instance = new EnumStrings<T>(EnumMaxima.Get(typeof(T)));

        private String[] strings;

        public EnumStrings(Int32 maximumValue) {
            this.strings = new String[maximumValue];
            for (int i = 0; i < this.strings.Length; ++i) {
                // ToString yields a single name for a value that has aliases, such as MotionKind
                // 0, which is both Minimum and None.
                this.strings[i] = Enum.ToObject(typeof(T), i).ToString();
            }
        }

        public String this[Int32 value]
        {
            get { return this.strings[value]; }
        }

        public String this[T value]
        {
            get { return this.strings[value.ToInt32(CultureInfo.InvariantCulture)]; }
        }
    }
}
