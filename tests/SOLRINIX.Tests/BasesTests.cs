/*
 * Tests the SOLRINIX.Bases helpers: ByteBuilder and ConvertData for byte layout, XOR, hex and
 * struct marshalling, BaseForm for its language hook and key handling, and IniSettings for how it
 * stores the language and picks a language pack. The IniSettings test points the static FileName
 * at a fresh temp file and puts it back in finally, so that the test never writes the real
 * settings file.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SOLRINIX.Bases;
using SOLRINIX.Device;
using Xunit;

namespace SOLRINIX.Tests
{
    public class BasesTests
    {
        /// <summary>
        /// Pack = 1 keeps the struct at 6 bytes (A at offset 0, B at 1, C at 3); without it B would
        /// be aligned to offset 2.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct Sample
        {
            public byte A;
            public ushort B;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] C;
        }

        [Fact]
        public void ByteBuilderLaysOutAndConvertsBytes()
        {
            ByteBuilder b = new ByteBuilder(new byte[] { 0x7C });
            // The test expects little-endian order, so 0x1234 is laid down as 34 12.
            b.Append((ushort)0x1234);
            b.Append((sbyte)-1);
            // Appending a null array is expected to add nothing, which leaves 4 bytes in the
            // assertion below.
            b.Append((byte[])null);
            Assert.Equal(new byte[] { 0x7C, 0x34, 0x12, 0xFF }, b.GetByteArray());
            // The count of 3 covers only 7C, 34 and 12: 0x7C ^ 0x34 = 0x48, and 0x48 ^ 0x12 =
            // 0x5A. The trailing FF is left out.
            Assert.Equal(0x7C ^ 0x34 ^ 0x12, ConvertData.XOR(b.GetByteArray(), 0, 3));
            Assert.Equal(new byte[] { 0x12, 0xFF }, ByteBuilder.GetData(new System.Collections.Generic.List<byte>(b.GetByteArray()), 2, 2));
            Assert.Equal("7C 34 12 FF", ConvertData.ByteArrayToHexString(b.GetByteArray()));
            Assert.Equal(b.GetByteArray(), ConvertData.HexStringToByteArray("7C34 12FF"));

            // Only 4 of the 6 bytes are given, so C is expected to be 9 followed by zeros.
            Sample s = ConvertData.BytesToStruct<Sample>(new byte[] { 1, 0x34, 0x12, 9 });
            Assert.Equal(0x1234, s.B);
            Assert.Equal(new byte[] { 9, 0, 0 }, s.C);
            Assert.Equal(new byte[] { 1, 0x34, 0x12, 9, 0, 0 }, ConvertData.StructToBytes(s));
            // Input longer than the struct is expected to be cut off at 6 bytes, so C comes from
            // offsets 3 to 5.
            Assert.Equal(new byte[] { 4, 5, 6 }, ConvertData.BytesToStruct<Sample>(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }).C);
        }

        class LanguageForm : BaseForm
        {
            public int Changes;
            public override void ChangeLanguage() { Changes++; }
        }

        [Fact]
        public void BaseFormCallsChangeLanguageOnLoadAndClosesOnEscape()
        {
            using (LanguageForm f = new LanguageForm())
            {
                f.Text = "Title";
                f.Show();
                Application.DoEvents();
                Assert.Equal(1, f.Changes);
                // The test expects BaseForm to add a control that shows the form's Text.
                Assert.Equal("Title", f.Controls[1].Text);
                f.PassOnKeys(f, new KeyEventArgs(Keys.F1));
                Assert.True(f.Visible);
                f.PassOnKeys(f, new KeyEventArgs(Keys.Escape));
                // Either outcome counts as closed, whether the form was disposed or only hidden.
                Assert.True(f.IsDisposed || !f.Visible);
            }
        }

        [Fact]
        public void IniSettingsStoresLanguageAndPicksItsPack()
        {
            string saved = IniSettings.FileName;
            IniSettings.FileName = Path.GetTempFileName();
            try
            {
                string[] en = { "en" }, cn = { "cn" }, tw = { "tw" };
                IniSettings.LoadLanguage();
                // The file starts empty, so English is expected as the default. Assert.Same checks
                // that the very array passed in comes back.
                Assert.Same(en, IniSettings.LoadLanguage("k", en, cn, tw));
                // A Language key in another section checks that setting AppsLanguage leaves it
                // untouched (asserted below).
                IniSettings.WriteValue("Other", "Language", "x");
                IniSettings.AppsLanguage = IniSettings.LngType.Chinese;
                IniSettings.AppsLanguage = IniSettings.LngType.ChineseTW;
                // The language is loaded again before picking; the last value set, ChineseTW, is
                // expected to win.
                IniSettings.LoadLanguage();
                Assert.Same(tw, IniSettings.LoadLanguage("k", en, cn, tw));
                Assert.Equal("x", IniSettings.ReadValue("Other", "Language", ""));
            }
            finally
            {
                // Path.GetTempFileName created the file on disk, so it is deleted here.
                File.Delete(IniSettings.FileName);
                IniSettings.FileName = saved;
            }
        }
    }
}
