/*
 * Checks how TA_Property parses text by the type its property enum value implies and how its
 * String cast turns the data back into text. Numbers, enum members, booleans, Base64 blobs and
 * plain text each round-trip their own way. Text that does not fit the type throws the matching
 * parse exception, and null or empty properties read as empty text.
 */
using System;
using TrueAPIAdapter;
using Xunit;

namespace TrueAPI.Tests
{
    public class PropertyTests
    {
        [Fact]
        public void TypedValuesTurnIntoPropertiesAndBackIntoText()
        {
            Assert.Equal("200", (String)new TA_Property(TA_Card_Property.TA_Card_Prop_Bound, "200"));
            // Enum-typed properties take a number and read back by name: Kind "1" gives
            // TA_Card_Kind_Web, API version 65536 gives TA_API_Version_1_0, and LastError -5 gives
            // TA_Err_NotFound.
            Assert.Equal("TA_Card_Kind_Web", (String)new TA_Property(TA_Card_Property.TA_Card_Prop_Kind, "1"));
            Assert.Equal("-5", (String)new TA_Property(TA_Card_Property.TA_Card_Prop_Created, "-5"));
            Assert.Equal("TWFpbA==", (String)new TA_Property(TA_App_Property.TA_App_Image_png, "Mail"));
            Assert.Equal("3", (String)new TA_Property(TA_Macro_Property.TA_Macro_Prop_Finger, "3"));
            Assert.Equal("1700000000", (String)new TA_Property(TA_Shortcut_Property.TA_Shortcut_Prop_Created, "1700000000"));
            // Frequency accepts 4000000000, which is above Int32.MaxValue, so this property's type
            // is wider than a signed 32-bit value.
            Assert.Equal("4000000000", (String)new TA_Property(TA_Shortcut_Property.TA_Shortcut_Prop_Frequency, "4000000000"));
            Assert.Equal("Ana Müller", (String)new TA_Property(TA_Identity_Property.TA_Identity_FullName, "Ana Müller"));
            // Booleans read back as "True" or "False" whatever case was given, and the HasSensor
            // case shows that surrounding spaces are accepted.
            Assert.Equal("False", (String)new TA_Property(TA_Identity_Property.TA_Id_User_Enrolled, "false"));
            Assert.Equal("TA_API_Version_1_0", (String)new TA_Property(TA_API_Context_Property.TA_API_Version, "65536"));
            Assert.Equal("TA_Err_NotFound", (String)new TA_Property(TA_API_Context_Property.TA_API_LastError, "-5"));
            Assert.Equal("True", (String)new TA_Property(TA_API_Context_Property.TA_API_HasSensor, " TRUE "));
            Assert.Equal("5", (String)new TA_Property(TA_API_Context_Property.TA_API_EventMask, "5"));
        }

        [Fact]
        public void TextThatDoesNotFitThePropertyTypeIsRefused()
        {
            Assert.Throws<FormatException>(() => new TA_Property(TA_Card_Property.TA_Card_Macro_Activated, "maybe"));
            // Bound takes 200 but 256 overflows, so its type holds no more than 255.
            Assert.Throws<OverflowException>(() => new TA_Property(TA_Card_Property.TA_Card_Prop_Bound, "256"));
            // An enum-typed property refuses a name that is not a member of its enum.
            Assert.Throws<ArgumentException>(() => new TA_Property(TA_API_Context_Property.TA_API_LastError, "TA_Err_NoSuchError"));
        }

        [Fact]
        public void NullOrEmptyPropertiesGiveEmptyText()
        {
            Assert.Equal("", (String)(TA_Property)null);
            Assert.Equal("", (String)new TA_Property());
            Assert.Equal("", (String)new TA_Property(TA_Identity_Property.TA_Identity_Email, ""));
        }

        [Fact]
        public void DefaultFlagReadsBackAsGiven()
        {
            Assert.Equal("False", (String)new TA_Property(TA_Card_Property.TA_Card_Prop_IsDefault, "False"));
            Assert.Throws<FormatException>(() => new TA_Property(TA_Card_Property.TA_Card_Prop_IsDefault, "maybe"));
        }

        [Fact]
        public void SecretsAndImagesReadAsBase64()
        {
            Assert.Equal("c2VjcmV0", (String)new TA_Property(TA_Identity_Property.TA_Id_Shared_Secret, "secret"));
            Assert.Equal("aWNv", (String)new TA_Property(TA_App_Property.TA_App_Image_ico, "ico"));
            Assert.Equal("cGFzcw==", (String)new TA_Property(TA_Card_Property.TA_Card_Prop_Credential, "pass"));
        }

        [Fact]
        public void TextDropsTrailingZeroBytes()
        {
            TA_Property prop = new TA_Property(TA_Identity_Property.TA_Identity_Country, "abc\0\0\0");

            // The buffer length keeps all six bytes, including the three zeros; only the text cast
            // drops them.
            Assert.Equal(6u, prop.m_TA_BufLen);
            Assert.Equal("abc", (String)prop);
        }

        [Fact]
        public void ValuesStoredInFewerBytesStillRead()
        {
            TA_Property finger = new TA_Property(TA_Macro_Property.TA_Macro_Prop_Finger, "250");
            TA_Property kind = new TA_Property(TA_Card_Property.TA_Card_Prop_Kind, "3");

            // Finger 250 is stored in one byte and Kind 3 in four. The int and Int64 casts still
            // return the values, so they do not require the stored width to match the target type.
            Assert.Single(finger.m_TA_PropData);
            Assert.Equal(250, (int)finger);
            Assert.Equal(4, kind.m_TA_PropData.Length);
            Assert.Equal(3L, (Int64)kind);
        }
    }
}
