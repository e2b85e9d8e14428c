using SOLRINIX.Device;

namespace SOLRINIX.Bases
{
    /// <summary>
    /// 数据转换, 字节工具同 ByteBuilder
    /// </summary>
    public class ConvertData : ByteBuilder
    {
    }
}
