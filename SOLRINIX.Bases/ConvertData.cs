/*
 * Converts a vehicle number to and from a 12-byte tag payload, in ASCII or BCD, and returns null
 * for any text or data that cannot be encoded or decoded. ASCII stores one printable character per
 * byte and pads with zeros. BCD packs two digits per byte, high nibble first, and ends the digits
 * with an F nibble, leaving the rest zero. GetNoForData reads this layout back over a given byte
 * range.
 */
using System.Text;
using SOLRINIX.Device;

namespace SOLRINIX.Bases
{
    /// <summary>
    /// 数据转换, 字节工具同 ByteBuilder
    /// </summary>
    public class ConvertData : ByteBuilder
    {
        /// <summary>
        /// 车号最长字符数
        /// </summary>
        public const int NO_LENGTH = 8;

        /// <summary>
        /// 写入标签的字节数
        /// </summary>
        public const int NO_BYTES = 12;

        /// <summary>
        /// 车号转为写入标签的字节(补零到 12 字节); ASCII 为可见字符, BCD 为数字并以 F 结尾; 不能写入时返回 null
        /// </summary>
        public static byte[] SetDataToNo(IniSettings.CardFormat cardType, string text)
        {
            // Null, empty, or longer than 8 characters is rejected before anything is allocated.
            if (string.IsNullOrEmpty(text) || text.Length > NO_LENGTH) return null;
            byte[] data = new byte[NO_BYTES];
            if (cardType == IniSettings.CardFormat.BCD)
            {
                // Example: "123" becomes "123F", giving nibbles 1,2,3,F and bytes 0x12,0x3F,0,…;
                // at most 9 nibbles fill 5 of the 12 bytes.
                string digits = text + "F";
                for (int i = 0; i < digits.Length; i++)
                {
                    // Only characters from the caller's text are checked. The appended F is the
                    // one non-digit allowed.
                    if (i < text.Length && (text[i] < '0' || text[i] > '9')) return null;
                    int nibble = digits[i] == 'F' ? 0x0F : digits[i] - '0';
                    // Each byte starts at zero, so OR-ing places an even index in the high nibble
                    // and an odd index in the low nibble.
                    data[i / 2] |= (byte)(i % 2 == 0 ? nibble << 4 : nibble);
                }
            }
            else
            {
                for (int i = 0; i < text.Length; i++)
                {
                    // Only printable ASCII (0x20–0x7E) is accepted. The unused bytes stay 0, which
                    // GetNoForData reads as the end of the number.
                    if (text[i] < 0x20 || text[i] > 0x7E) return null;
                    data[i] = (byte)text[i];
                }
            }
            return data;
        }

        /// <summary>
        /// 标签数据 data[start..end) 转为车号; 不是有效车号时返回 null
        /// </summary>
        public static string GetNoForData(IniSettings.CardFormat cardType, byte[] data, int start, int end)
        {
            StringBuilder sb = new StringBuilder();
            if (cardType == IniSettings.CardFormat.BCD)
            {
                // start and end are byte indices and the loop walks nibbles. For example, bytes
                // 0x12,0x3F with start 0 and end 2 give nibbles 1,2,3,F and return "123".
                for (int i = start * 2; i < end * 2; i++)
                {
                    int nibble = i % 2 == 0 ? data[i / 2] >> 4 : data[i / 2] & 0x0F;
                    // An F ends the number. An F in the very first nibble means there are no
                    // digits, so the result is null.
                    if (nibble == 0x0F) return sb.Length > 0 ? sb.ToString() : null;
                    // Any other nibble above 9, or a ninth digit, makes the data invalid.
                    if (nibble > 9 || sb.Length == NO_LENGTH) return null;
                    sb.Append((char)('0' + nibble));
                }
                // Reaching end without finding an F terminator counts as invalid.
                return null;
            }
            // ASCII decoding stops at the first zero byte or at end, whichever comes first.
            for (int i = start; i < end && data[i] != 0; i++)
            {
                if (data[i] < 0x20 || data[i] > 0x7E || sb.Length == NO_LENGTH) return null;
                sb.Append((char)data[i]);
            }
            return sb.Length > 0 ? sb.ToString() : null;
        }
    }
}
