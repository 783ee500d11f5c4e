/*
 * Converts values to and from XML attribute text. Readers get the text through ReadAsString. For
 * values made of several numbers, ReadAsSingles splits and parses it into exactly as many floats
 * as the type needs. Writers format every number through WriteSingles, so each Write overload
 * produces text its matching reader accepts. AppendChild makes the elements these attributes go
 * on.
 */
using System;
using System.Globalization;
using System.Xml;
using Microsoft.Xna.Framework;

namespace RALRORIO.Framework
{
    /// <summary>
    /// Reads and writes values as XML attributes. A value is a list of invariant-culture numbers
    /// separated by whitespace (commas are accepted as well): Vector2 "x y", Vector3 "x y z",
    /// Vector4 and Quaternion "x y z w", Matrix its 16 fields in the order M11 M12 ... M44, and
    /// bone indices 4 integers. An absent attribute reads as zeros, or as null for a string.
    /// </summary>
    public static partial class Helper
    {
        /// <summary>
        /// Whitespace and commas; with RemoveEmptyEntries below, a run such as ", " or two spaces
        /// counts as one break.
        /// </summary>
        static readonly char[] separators = { ' ', '\t', '\r', '\n', ',' };

        /// <summary>
        /// Returns count values, all 0 for a missing attribute. Items past count are ignored, too
        /// few items throw IndexOutOfRangeException, and text that is not a number throws
        /// FormatException.
        /// </summary>
        static float[] ReadAsSingles(XmlElement element, string name, int count)
        {
            var values = new float[count];
            string text = ReadAsString(element, name);

            if (text != null)
            {
                string[] items = text.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < count; i++)
                {
                    // For "1, 2 3" and count 3 the items are "1", "2" and "3"; the invariant
                    // culture reads "." as the decimal point on any machine.
                    values[i] = float.Parse(items[i], CultureInfo.InvariantCulture);
                }
            }

            return values;
        }

        /// <summary>
        /// GetAttributeNode is used because GetAttribute cannot tell a missing attribute from one
        /// with no text; only a missing one gives null.
        /// </summary>
        public static string ReadAsString(XmlElement element, string name)
        {
            XmlAttribute attribute = element.GetAttributeNode(name);
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>
        /// A missing attribute gives 0; text that is not a whole number, such as "1.5", throws
        /// FormatException.
        /// </summary>
        public static int ReadAsInt32(XmlElement element, string name)
        {
            string text = ReadAsString(element, name);
            return text == null ? 0 : int.Parse(text, CultureInfo.InvariantCulture);
        }

        public static float ReadAsSingle(XmlElement element, string name)
        {
            return ReadAsSingle(element, name, 0.0f);
        }

        /// <summary>
        /// defaultValue applies only to a missing attribute; text that does not parse still throws.
        /// </summary>
        public static float ReadAsSingle(XmlElement element, string name, float defaultValue)
        {
            string text = ReadAsString(element, name);
            return text == null ? defaultValue : float.Parse(text, CultureInfo.InvariantCulture);
        }

        public static Vector2 ReadAsVector2(XmlElement element, string name)
        {
            float[] v = ReadAsSingles(element, name, 2);
            return new Vector2(v[0], v[1]);
        }

        public static Vector3 ReadAsVector3(XmlElement element, string name)
        {
            float[] v = ReadAsSingles(element, name, 3);
            return new Vector3(v[0], v[1], v[2]);
        }

        public static Vector4 ReadAsVector4(XmlElement element, string name)
        {
            float[] v = ReadAsSingles(element, name, 4);
            return new Vector4(v[0], v[1], v[2], v[3]);
        }

        public static Quaternion ReadAsQuaternion(XmlElement element, string name)
        {
            float[] v = ReadAsSingles(element, name, 4);
            return new Quaternion(v[0], v[1], v[2], v[3]);
        }

        public static Matrix ReadAsMatrix(XmlElement element, string name)
        {
            float[] v = ReadAsSingles(element, name, 16);
            return new Matrix(
                v[0], v[1], v[2], v[3],
                v[4], v[5], v[6], v[7],
                v[8], v[9], v[10], v[11],
                v[12], v[13], v[14], v[15]);
        }

        /// <summary>
        /// The values are parsed as floats and cast, so a fractional value is truncated toward
        /// zero: "3.7" gives 3.
        /// </summary>
        public static void Read(XmlElement element, string name, out byte value0, out byte value1, out byte value2, out byte value3)
        {
            float[] v = ReadAsSingles(element, name, 4);
            value0 = (byte)v[0];
            value1 = (byte)v[1];
            value2 = (byte)v[2];
            value3 = (byte)v[3];
        }

        /// <summary>
        /// Appends a new element to an element or to the document itself.
        /// </summary>
        public static XmlElement AppendChild(XmlNode parent, string name)
        {
            // An XmlDocument's OwnerDocument is null, so when parent is the document, the document
            // creates the element itself.
            XmlDocument document = parent as XmlDocument ?? parent.OwnerDocument;
            // XmlNode.AppendChild returns the node passed in, here the new element, so the cast
            // holds.
            return (XmlElement)parent.AppendChild(document.CreateElement(name));
        }

        static void WriteSingles(XmlElement element, string name, params float[] values)
        {
            // The "R" format writes each float so that it parses back to the same value; 1 and 0.5
            // become "1 0.5".
            element.SetAttribute(name, string.Join(" ", Array.ConvertAll(values, v => v.ToString("R", CultureInfo.InvariantCulture))));
        }

        /// <summary>
        /// A null string writes no attribute, so that it reads back as null (a root bone has no Parent).
        /// </summary>
        public static void Write(XmlElement element, string name, string value)
        {
            if (value != null)
                element.SetAttribute(name, value);
        }

        public static void Write(XmlElement element, string name, int value)
        {
            element.SetAttribute(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void Write(XmlElement element, string name, int value0, int value1, int value2, int value3)
        {
            // The ints pass through float, which holds every int up to 16777216 exactly, so bone
            // indices written here come back unchanged through the four-byte Read above.
            WriteSingles(element, name, value0, value1, value2, value3);
        }

        public static void Write(XmlElement element, string name, float value)
        {
            WriteSingles(element, name, value);
        }

        public static void Write(XmlElement element, string name, Vector2 value)
        {
            WriteSingles(element, name, value.X, value.Y);
        }

        public static void Write(XmlElement element, string name, Vector3 value)
        {
            WriteSingles(element, name, value.X, value.Y, value.Z);
        }

        public static void Write(XmlElement element, string name, Vector4 value)
        {
            WriteSingles(element, name, value.X, value.Y, value.Z, value.W);
        }

        public static void Write(XmlElement element, string name, Quaternion value)
        {
            WriteSingles(element, name, value.X, value.Y, value.Z, value.W);
        }

        public static void Write(XmlElement element, string name, Matrix value)
        {
            // Row by row, the same order ReadAsMatrix hands to the Matrix constructor, so every
            // field reads back in place.
            WriteSingles(element, name,
                value.M11, value.M12, value.M13, value.M14,
                value.M21, value.M22, value.M23, value.M24,
                value.M31, value.M32, value.M33, value.M34,
                value.M41, value.M42, value.M43, value.M44);
        }
    }
}
