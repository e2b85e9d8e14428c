/*
 * Defines the parameter, tag, command and device records used by the reader code, plus the
 * event-argument types that carry tags and commands to handlers. The two basic-parameter classes
 * turn their fields into a fixed-order byte sequence with ToArray and read the same order back
 * with AddRange, so the two methods of each class must change together. The P layout clamps
 * out-of-range values on parsing, while the A layout stores bytes as received. CardParameters
 * keeps a byte array and its hex string in step through their setters, using ByteBuilder for the
 * conversion. Each record implements ICloneable, and only ABasicParameters copies its arrays
 * instead of sharing them.
 */
using SOLRINIX.Device;
using System;
using System.Collections.Generic;

namespace SOLRINIX.Device.Reader
{

    #region 读写器基本参数设置结构类(P)

    /// <summary>
    /// 读写器基本参数设置结构类
    /// </summary>
    public class PBasicParameters : ICloneable
    {
        /// <summary>
        /// 功率大小(10到30)
        /// </summary>
        private byte _PowerSize;

        /// <summary>
        /// 是否全频扫描 
        /// </summary>
        private byte _HoppingEnable;

        /// <summary>
        /// 固定频道
        /// </summary>
        private byte _FixedFreq;

        /// <summary>
        /// 跳频频道1（*5khz:80-130）
        /// </summary>
        private byte _Hopping1;

        /// <summary>
        /// 跳频频道2（*5khz:80-130）
        /// </summary>
        private byte _Hopping2;

        /// <summary>
        /// 跳频频道3（*5khz:80-130）
        /// </summary>
        private byte _Hopping3;

        /// <summary>
        /// 跳频频道4（*5khz:80-130）
        /// </summary>
        private byte _Hopping4;

        /// <summary>
        /// 跳频频道5（*5khz:80-130） 
        /// </summary>
        private byte _Hopping5;

        /// <summary>
        /// 跳频频道6（*5khz:80-130） 
        /// </summary>
        private byte _Hopping6;

        /// <summary>
        /// 工作牵式(1：指令模式，2：触发模式，3：自动模式)
        /// </summary>
        private byte _WorkMode;

        /// <summary>
        /// 自动、触发模式下读卡间隔时间(单位100ms)10到255
        /// </summary>
        private byte _ReadInterval;

        /// <summary>
        /// 触发识读方式(0：低电平，1：高电平，2：脉冲)
        /// </summary>
        private byte _Trigger;

        /// <summary>
        /// 输出方式(2：韦根26，3：韦根34,4：韦根66,5:协议输出,6:rs232输出,7:bt输出)
        /// </summary> 
        private byte _OutputMode;

        /// <summary>
        /// 字节偏移量(韦根转换byte偏移量) 
        /// </summary>
        private byte _ByteOffset;

        /// <summary>
        /// 韦根输出间隔，总线输出间隔（*10ms）
        /// </summary> 
        private byte _OutInterval;

        /// <summary>
        /// 韦根脉冲宽度（单位 10 微秒） 
        /// </summary> 
        private byte _PulseWidth;

        /// <summary>
        /// 韦根脉冲周期（单位 10 微秒） 
        /// </summary>
        private byte _PulsePeriod;

        /// <summary>
        /// 启用天线(bit0~bit3:1,启天线，0,未启用)
        /// </summary> 
        private byte _Antenna;

        /// <summary>
        /// 卡类型(bit0:1443A,bit1:1443B,bit2:V1,bit3:V2,bit4:EPC0)
        /// </summary>
        private byte _CardType;

        /// <summary>
        /// 相同卡号输出间隔(单位秒) 
        /// </summary> 
        private byte _SameIDinterval;

        /// <summary>
        /// 蜂鸣器(0:不开,1:打开)
        /// </summary> 
        private byte _Buzzer;

        /// <summary>
        /// 读取卡区(1:EPC,2:TID,3:UserData)  
        /// </summary>
        private byte _Area;

        /// <summary>
        /// 起始块(EPC0-8,TID0-8,USER0-16) 
        /// </summary> 
        private byte _StartWord;

        /// <summary>
        /// 长度 (要读取卡区内容的块长度) 
        /// </summary>
        private byte _Length;

        /// <summary>
        /// 是否密码验证 
        /// </summary>
        private byte _Encrypt;

        /// <summary>
        /// 密码 
        /// </summary> 
        private int _Password;

        /// <summary>
        /// 保留，目前未用(靠近识读,防冲突机制)
        /// </summary> 
        private byte _MaxTag;

        /// <summary>
        /// 获得或设置功率大小
        /// </summary>
        public byte PowerSize
        {
            get { return _PowerSize; }
            set { _PowerSize = value; }
        }
        /// <summary>
        /// 获得或设置是否启用跳频
        /// </summary>
        public byte HoppingEnable
        {
            get { return _HoppingEnable; }
            set { _HoppingEnable = value; }
        }
        /// <summary>
        /// 获得或设置固定频率
        /// </summary> 
        public byte FixedFreq
        {
            get { return _FixedFreq; }
            set { _FixedFreq = value; }
        }
        /// <summary>
        /// 获得或设置跳频频率
        /// </summary> 
        public byte Hopping1
        {
            get { return _Hopping1; }
            set { _Hopping1 = value; }
        }
        /// <summary>
        /// 获得或设置跳频频率
        /// </summary>
        public byte Hopping2
        {
            get { return _Hopping2; }
            set { _Hopping2 = value; }
        }
        /// <summary>
        /// 获得或设置跳频频率
        /// </summary>
        public byte Hopping3
        {
            get { return _Hopping3; }
            set { _Hopping3 = value; }
        }
        /// <summary>
        /// 获得或设置跳频频率
        /// </summary>
        public byte Hopping4
        {
            get { return _Hopping4; }
            set { _Hopping4 = value; }
        }
        /// <summary>
        /// 获得或设置跳频频率
        /// </summary>
        public byte Hopping5
        {
            get { return _Hopping5; }
            set { _Hopping5 = value; }
        }
        /// <summary>
        /// 获得或设置跳频频率
        /// </summary> 
        public byte Hopping6
        {
            get { return _Hopping6; }
            set { _Hopping6 = value; }
        }
        /// <summary>
        /// 获得或设置工作牵式
        /// </summary>
        public byte WorkMode
        {
            get { return _WorkMode; }
            set { _WorkMode = value; }
        }
        /// <summary>
        /// 获得或设置缩短读卡间隔时间
        /// </summary>
        public byte ReadInterval
        {
            get { return _ReadInterval; }
            set { _ReadInterval = value; }
        }
        /// <summary>
        /// 获得或设置触发识读方式
        /// </summary>
        public byte Trigger
        {
            get { return _Trigger; }
            set { _Trigger = value; }
        }
        /// <summary>
        /// 获得或设置输出方式
        /// </summary>
        public byte OutputMode
        {
            get { return _OutputMode; }
            set { _OutputMode = value; }
        }
        /// <summary>
        /// 获得或设置字节偏移量
        /// </summary>
        public byte ByteOffset
        {
            get { return _ByteOffset; }
            set { _ByteOffset = value; }
        }
        /// <summary>
        /// 获得或设置韦根输出间隔
        /// </summary>
        public byte OutInterval
        {
            get { return _OutInterval; }
            set { _OutInterval = value; }
        }
        /// <summary>
        /// 获得或设置脉冲宽度
        /// </summary>
        public byte PulseWidth
        {
            get { return _PulseWidth; }
            set { _PulseWidth = value; }
        }
        /// <summary>
        /// 获得或设置脉冲周期
        /// </summary>
        public byte PulsePeriod
        {
            get { return _PulsePeriod; }
            set { _PulsePeriod = value; }
        }
        /// <summary>
        /// 获得或设置启用天线
        /// </summary>
        public byte Antenna
        {
            get { return _Antenna; }
            set { _Antenna = value; }
        }
        /// <summary>
        /// 获得或设置卡类型
        /// </summary> 
        public byte CardType
        {
            get { return _CardType; }
            set { _CardType = value; }
        }
        /// <summary>
        /// 获得或设置相同卡号输出间隔
        /// </summary>
        public byte SameIDinterval
        {
            get { return _SameIDinterval; }
            set { _SameIDinterval = value; }
        }
        /// <summary>
        /// 获得或设置蜂鸣器
        /// </summary>
        public byte Buzzer
        {
            get { return _Buzzer; }
            set { _Buzzer = value; }
        }
        /// <summary>
        /// 获得或设置读取卡区
        /// </summary>
        public byte Area
        {
            get { return _Area; }
            set { _Area = value; }
        }
        /// <summary>
        /// 获得或设置起始块
        /// </summary>
        public byte StartWord
        {
            get { return _StartWord; }
            set { _StartWord = value; }
        }
        /// <summary>
        /// 获得或设置读取块长度
        /// </summary> 
        public byte Length
        {
            get { return _Length; }
            set { _Length = value; }
        }
        /// <summary>
        /// 获得或设置启用密码验证
        /// </summary>
        public byte Encrypt
        {
            get { return _Encrypt; }
            set { _Encrypt = value; }
        }
        /// <summary>
        /// 获得或设置密码
        /// </summary>
        public int Password
        {
            get { return _Password; }
            set { _Password = value; }
        }
        /// <summary>
        /// 获得或设置最大读取卡数量
        /// </summary>
        public byte MaxTag
        {
            get { return _MaxTag; }
            set { _MaxTag = value; }
        }
        /// <summary>
        /// 格式化为byte数组
        /// </summary>
        public byte[] ToArray()
        {
            // Writes 28 bytes in a fixed order, and AddRange reads that same order. Adding,
            // removing or moving a field here without the same change in AddRange shifts every
            // later field. For example, inserting a byte after Buzzer would make AddRange read it
            // as Area.
            List<byte> list = new List<byte>();
            list.Add(_PowerSize); //功率大小
            list.Add(_HoppingEnable); //是否跳频
            list.Add(_FixedFreq);//固定频率
            list.Add(_Hopping1);//跳频频率
            list.Add(_Hopping2);
            list.Add(_Hopping3);
            list.Add(_Hopping4);
            list.Add(_Hopping5);
            list.Add(_Hopping6);
            list.Add(_WorkMode);//工作牵式
            list.Add(_ReadInterval);//缩短读卡间隔时间
            list.Add(_Trigger);//触发识读方式
            list.Add(_OutputMode);//输出方式
            list.Add(_ByteOffset);//字节偏移量
            list.Add(_OutInterval);//韦根输出间隔
            list.Add(_PulseWidth);//脉冲宽度
            list.Add(_PulsePeriod);//脉冲周期
            list.Add(_Antenna);//启用天线
            list.Add(_CardType);//卡类型
            list.Add(_SameIDinterval);//相同卡号间隔
            list.Add(_Buzzer);//蜂鸣器
            list.Add(_Area);//读取卡区
            list.Add(_StartWord);//起始块
            list.Add(_Length);//读取块长度
            list.Add(_Encrypt);//是否启用密码验证
            // Only the low 16 bits of the int are written, high byte first. For example, 0x1234
            // becomes 0x12 then 0x34. Any bits above 16 are not written, so they cannot come back
            // through AddRange.
            list.Add((byte)(_Password >> 8));//密码高字节_right_u8
            list.Add((byte)_Password);     //密码低字节_low_u8
            list.Add(_MaxTag);//最大读取卡数量
            return list.ToArray();
        }
        /// <summary>
        /// 解析参数
        /// </summary>
        public bool AddRange(byte[] data)
        {
            // Reads the fields in ToArray's order and needs at least 28 bytes; any extra bytes are
            // ignored. A null or short array throws inside the try, so the method logs the
            // exception and returns false. Fields read before the failure keep their new values,
            // with no rollback. For example, a 10-byte array updates PowerSize through WorkMode,
            // then fails on ReadInterval.
            int i = 0;
            try
            {
                _PowerSize = data[i++];
                // A byte is never negative, so only the upper bound has an effect. For example, 35
                // becomes 30, while 0 through 30 are kept as received.
                if (_PowerSize < 0 || _PowerSize > 30) _PowerSize = 30;
                _HoppingEnable = data[i++];
                // Any value other than 0 or 1 becomes 1.
                if (_HoppingEnable < 0 || _HoppingEnable > 1) _HoppingEnable = 1;
                _FixedFreq = data[i++];
                // A channel above 200 falls back to 111. ToArray does no such check, so a property
                // set to 250 is sent as 250.
                if (_FixedFreq < 0 || _FixedFreq > 200) _FixedFreq = 111;
                _Hopping1 = data[i++];
                // Each hopping channel has its own fallback (85, 96, 111, 120, 126, 131). These
                // are not the constructor's values, so an out-of-range channel 1 parses to 85, not
                // 84.
                if (_Hopping1 < 0 || _Hopping1 > 200) _Hopping1 = 85;
                _Hopping2 = data[i++];
                if (_Hopping2 < 0 || _Hopping2 > 200) _Hopping2 = 96;
                _Hopping3 = data[i++];
                if (_Hopping3 < 0 || _Hopping3 > 200) _Hopping3 = 111;
                _Hopping4 = data[i++];
                if (_Hopping4 < 0 || _Hopping4 > 200) _Hopping4 = 120;
                _Hopping5 = data[i++];
                if (_Hopping5 < 0 || _Hopping5 > 200) _Hopping5 = 126;
                _Hopping6 = data[i++];
                if (_Hopping6 < 0 || _Hopping6 > 200) _Hopping6 = 131;
                _WorkMode = data[i++];
                // Values outside 1 to 3 fall back to 2. For example, 0 becomes 2.
                if (_WorkMode < 1 || _WorkMode > 3) _WorkMode = 2;
                _ReadInterval = data[i++];
                // Values below 5 become 10. The upper test cannot be true for a byte, so 5 through
                // 255 are kept. For example, 3 becomes 10.
                if (_ReadInterval < 5 || _ReadInterval > 255) _ReadInterval = 10;
                _Trigger = data[i++];
                // Values from 3 to 255 fall back to 0.
                if (_Trigger > 2) _Trigger = 0;
                _OutputMode = data[i++];
                // 0 or anything above 7 falls back to 6.
                if (_OutputMode < 1 || _OutputMode > 7) _OutputMode = 6;
                _ByteOffset = data[i++];
                // An offset above 64 falls back to 0.
                if (_ByteOffset < 0 || _ByteOffset > 64) _ByteOffset = 0;
                // The output interval and both pulse timings are taken exactly as received, with
                // no range check.
                _OutInterval = data[i++];
                _PulseWidth = data[i++];
                _PulsePeriod = data[i++];
                _Antenna = data[i++];
                // 0 or anything above 15 falls back to 1, so some combination of the four low bits
                // always remains set. For example, 0x05 is kept and means bits 0 and 2.
                if (_Antenna <= 0 || _Antenna > 15) _Antenna = 1;
                _CardType = data[i++];
                // Only these five exact values pass; 17 is 16 | 1, which sets bits 0 and 4
                // together. Any other combination, such as 48, falls back to 16.
                if (_CardType != 1 && _CardType != 16 && _CardType != 32 && _CardType != 64 && _CardType != 17) _CardType = 16;
                // Stored without a range check.
                _SameIDinterval = data[i++];
                _Buzzer = data[i++];
                // Anything above 1 becomes 1.
                if (_Buzzer < 0 || _Buzzer > 1) _Buzzer = 1;
                _Area = data[i++];
                // Values outside 1 to 3 fall back to 2.
                if (_Area < 1 || _Area > 3) _Area = 2;
                _StartWord = data[i++];
                // Values above 7 fall back to 2, which is not the constructor's default of 0.
                if (_StartWord < 0 || _StartWord > 7) _StartWord = 2;
                _Length = data[i++];
                // Values outside 1 to 8 fall back to 2.
                if (_Length < 1 || _Length > 8) _Length = 2;
                _Encrypt = data[i++];
                // Anything above 1 becomes 0, which turns password checking off.
                if (_Encrypt < 0 || _Encrypt > 1) _Encrypt = 0;
                // C# evaluates the operands left to right, so the first byte read is the high
                // byte, matching ToArray. The result lies in 0 to 65535. For example, 0x12, 0x34
                // gives 4660.
                _Password = data[i++] * 256 + data[i++];
                _MaxTag = data[i++];
                // Values outside 10 to 64 fall back to 32.
                if (_MaxTag < 10 || _MaxTag > 64) _MaxTag = 32;
                return true;
            }
            catch (Exception e)
            {
                // The exception text only goes to the console; the caller learns of the failure
                // solely through the false return.
                Console.WriteLine(e.ToString());
            }
            return false;
        }

        public override string ToString()
        {
            // Returns object's default, which is the full type name, not any parameter value.
            return base.ToString();
        }
        /// <summary>
        /// Every default here passes AddRange's checks, so a new instance sent through ToArray and
        /// then AddRange comes back unchanged. Several defaults are not the fallbacks AddRange uses
        /// for rejected values.
        /// </summary>
        public PBasicParameters()
        {
            _PowerSize = 30; //功率大小
            _HoppingEnable = 1; //是否跳频
            _FixedFreq = 110;//固定频率
            _Hopping1 = 84;//跳频频率
            _Hopping2 = 93;
            _Hopping3 = 102;
            _Hopping4 = 110;
            _Hopping5 = 119;
            _Hopping6 = 130;
            _WorkMode = 2;//工作牵式
            _ReadInterval = 10;//缩短读卡间隔时间
            _Trigger = 0;//触发识读方式
            _OutputMode = 6;//输出方式
            _ByteOffset = 0;//字节偏移量
            _OutInterval = 30;//韦根输出间隔
            _PulseWidth = 10;//脉冲宽度
            _PulsePeriod = 15;//脉冲周期
            _Antenna = 1;//启用天线
            _CardType = 16;//卡类型
            _SameIDinterval = 1;//相同卡号间隔
            _Buzzer = 1;//蜂鸣器
            _Area = 2;//读取卡区
            _StartWord = 0;//起始块
            _Length = 2;//读取块长度
            _Encrypt = 0;//是否启用密码验证
            _Password = 0;
            _MaxTag = 32;//最大读取卡数量
        }

        public object Clone()
        {
            // All fields are value types, so the memberwise copy shares nothing with the original.
            return this.MemberwiseClone();
        }
    }
    #endregion

    #region 读写器标签数据结构类(T)

    /// <summary>
    /// 标签数据结构类
    /// </summary>
    public class CardParameters : ICloneable
    {
        /// <summary>
        /// Holds one tag reading. The DataBytes and DataString setters keep those two views of the
        /// tag data in step; the other fields are plain storage.
        /// </summary>
        private int _Id;
        private string _Name;
        /// <summary>
        /// Not set by either constructor, so it stays default(DateTime) until assigned.
        /// </summary>
        private DateTime _datetime;
        private int _Address;
        private int _Type;
        private int _Alarm;
        private int _Antenna;
        private int _Count;
        private int _Length;
        private byte[] _DataBytes;
        private string _DataString;

        /// <summary>
        /// 获得或设置标识
        /// </summary>
        public int ID
        {
            get { return _Id; }
            set { _Id = value; }
        }

        /// <summary>
        /// 获得或设置标签
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// 获得或设置时间
        /// </summary>
        public DateTime DateTime
        {
            get { return _datetime; }
            set { _datetime = value; }
        }
        /// <summary>
        /// 获得或设置天线号
        /// </summary> 
        public int Antenna
        {
            get { return _Antenna; }
            set { _Antenna = value; }
        }
        /// <summary>
        /// 获得或设置地址
        /// </summary>
        public int Address
        {
            get { return _Address; }
            set { _Address = value; }
        }
        /// <summary>
        /// 获得或设置卡类型
        /// </summary>
        public int Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
        /// <summary>
        /// 获得或设置状态
        /// </summary>
        public int Alarm
        {
            get { return _Alarm; }
            set { _Alarm = value; }
        }
        /// <summary>
        /// 获得或设置读取次数
        /// </summary>
        public int Count
        {
            get { return _Count; }
            set { _Count = value; }
        }
        /// <summary>
        /// 获得或设置卡数据长度
        /// </summary>
        public int Length
        {
            get { return _Length; }
            set { _Length = value; }
        }
        /// <summary>
        /// 获得或设置卡数据
        /// </summary>
        public byte[] DataBytes
        {
            get { return _DataBytes; }
            set
            {
                // Stores the array reference as given, then derives the hex text from it. If the
                // conversion throws, DataString becomes "" while DataBytes still holds the
                // assigned array.
                _DataBytes = value;
                try
                {
                    _DataString = ByteBuilder.ByteArrayToHexString(DataBytes);
                }
                catch (Exception e)
                {
                    _DataString = "";
                    Console.WriteLine(e.ToString());
                }
            }
        }
        /// <summary>
        /// 获得或设置数据初始化字符串
        /// </summary>
        public string DataString
        {
            get { return _DataString; }
            set
            {
                // Keeps the string exactly as given, even when it cannot be converted. In that
                // case DataBytes becomes an empty array.
                _DataString = value;
                try
                {
                    _DataBytes = ByteBuilder.HexStringToByteArray(value);
                }
                catch (Exception e)
                {
                    _DataBytes = new byte[0];
                    Console.WriteLine(e.ToString());
                }
            }
        }
        /// <summary>
        /// 获得标签名称
        /// </summary>
        public override string ToString()
        {
            // Returns Name as it is, which is "" after the constructors unless Name has been set.
            return Name;
        }
        /// <summary>
        /// 构造一个卡信息实例
        /// </summary>
        public CardParameters()
        {
            // Assigns the field directly, bypassing the DataBytes setter, so _DataString stays
            // null until one of the two data setters runs. Length is not tied to the array: it is
            // 0 here while the array holds one byte.
            _Id = 0;
            _Name = "";
            _Antenna = 1;
            _Address = 0xffff;
            _Type = 0;
            _Alarm = 0;
            _Count = 0;
            _Length = 0;
            _DataBytes = new byte[1];
        }

        /// <summary>
        /// Same defaults as the parameterless constructor except Name, which is stored without a
        /// null check.
        /// </summary>
        public CardParameters(string name)
        {
            _Id = 0;
            _Name = name;
            _Antenna = 1;
            _Address = 0xffff;
            _Type = 0;
            _Alarm = 0;
            _Count = 0;
            _Length = 0;
            _DataBytes = new byte[1];
        }

        public object Clone()
        {
            // A shallow copy: the clone shares the same DataBytes array, so writing an element
            // through one instance shows in the other. Assigning a new array through the setter on
            // one instance does not affect the other.
            return this.MemberwiseClone();
        }
    }
    #endregion

    #region 读写器标签已到达事件参数类
    /// <summary>
    /// 读写器标签已到达事件参数类
    /// </summary>
    public sealed class CardReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// 当前标签到达事件是否是由卡集合到达事件调用
        /// </summary>
        private bool _IsArray;
        /// <summary>
        /// 标签
        /// </summary>
        private CardParameters _Card;
        /// <summary>
        /// 卡集合
        /// </summary>
        private List<CardParameters> _Cards;

        /// <summary>
        /// 获得或设置是否是由卡集合到达事件调用
        /// </summary>
        public bool IsArray
        {
            // Tells handlers which member carries data. The constructors set exactly one of Card
            // or Cards and leave the other null.
            get { return _IsArray; }
            set { _IsArray = value; }
        }

        /// <summary>
        /// 获得或设置标签
        /// </summary>
        public CardParameters Card
        {
            get { return _Card; }
            set { _Card = value; }
        }

        /// <summary>
        /// 获得或设置卡集合
        /// </summary>
        public List<CardParameters> Cards
        {
            get { return _Cards; }
            set { _Cards = value; }
        }

        /// <summary>
        /// 使用标签信息构造标签到达事件参数
        /// </summary>
        /// <param name="value">标签信息</param>
        public CardReceivedEventArgs(CardParameters value)
        {
            // The single-tag form leaves Cards null.
            this.Card = value;
            IsArray = false;
        }

        /// <summary>
        /// 使用卡集合构造标签到达事件实例
        /// </summary>
        /// <param name="value">卡集合</param>
        public CardReceivedEventArgs(List<CardParameters> value)
        {
            // Stores the list reference itself, so changes a handler makes to the list are seen by
            // everyone holding it.
            this.Cards = value;
            IsArray = true;
        }
    }
    #endregion

    #region 读写器命令结构类(C)

    /// <summary>
    /// 读写器命令结构类
    /// </summary>
    public class CommandParameters : ICloneable
    {
        /// <summary>
        /// 命令名称
        /// </summary>
        private string _Name;
        /// <summary>
        /// 命令地址
        /// </summary>
        private int _Address;
        /// <summary>
        /// 命令码(CID1+CID2)
        /// </summary>
        private int _CID;
        /// <summary>
        /// 命令大类
        /// </summary>
        private int _CID1;
        /// <summary>
        /// 命令小类
        /// </summary>
        private int _CID2;
        /// <summary>
        /// 返回码
        /// </summary>
        private int _RTN;
        /// <summary>
        /// 计数值
        /// </summary>
        private int _Count;
        /// <summary>
        /// 命令长度
        /// </summary>
        private int _Length;
        /// <summary>
        /// 命令数据长度
        /// </summary>
        private int _DataLength;
        /// <summary>
        /// 命令数字节数据
        /// </summary>
        private byte[] _DataBytes;

        /// <summary>
        /// 命令名称
        /// </summary>
        public string Name
        {
            // A plain command record. Apart from DataString, no member computes one field from
            // another.
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// 命令地址
        /// </summary>
        public int Address
        {
            get { return _Address; }
            set { _Address = value; }
        }
        /// <summary>
        /// 命令码(CID1+CID2)
        /// </summary>
        public int CID
        {
            // CID, CID1 and CID2 are separate fields; setting CID1 or CID2 does not update CID,
            // and setting CID does not update them.
            get { return _CID; }
            set { _CID = value; }
        }
        /// <summary>
        /// 命令大类
        /// </summary>
        public int CID1
        {
            get { return _CID1; }
            set { _CID1 = value; }
        }
        /// <summary>
        /// 命令小类
        /// </summary>
        public int CID2
        {
            get { return _CID2; }
            set { _CID2 = value; }
        }
        /// <summary>
        /// 返回码
        /// </summary>
        public int RTN
        {
            get { return _RTN; }
            set { _RTN = value; }
        }
        /// <summary>
        /// 计数值
        /// </summary>
        public int Count
        {
            get { return _Count; }
            set { _Count = value; }
        }
        /// <summary>
        /// 命令长度
        /// </summary>
        public int Length
        {
            // Neither Length nor DataLength is computed from DataBytes, so the caller must keep
            // them consistent with the data.
            get { return _Length; }
            set { _Length = value; }
        }
        /// <summary>
        /// 命令数据长度
        /// </summary>
        public int DataLength
        {
            get { return _DataLength; }
            set { _DataLength = value; }
        }
        /// <summary>
        /// 命令数据字节数组
        /// </summary>
        public byte[] DataBytes
        {
            get { return _DataBytes; }
            set { _DataBytes = value; }
        }
        /// <summary>
        /// 命令数据16进制字符串
        /// </summary>
        public string DataString
        {
            // Has no backing field: each get converts the current DataBytes, and each set replaces
            // DataBytes, so the two views cannot drift apart. Unlike CardParameters, exceptions
            // from ByteBuilder are not caught here and reach the caller.
            get { return ByteBuilder.ByteArrayToHexString(DataBytes); }
            set { DataBytes = ByteBuilder.HexStringToByteArray(value); }
        }

        /// <summary>
        /// 命令名称
        /// </summary>
        /// <returns>命令名称</returns>
        public override string ToString()
        {
            return Name;
        }
        /// <summary>
        /// 命令构造函数
        /// </summary>
        public CommandParameters()
        {
            // Neither constructor sets DataBytes, so it starts as null.
            Name = "";
        }
        /// <summary>
        /// 命令构造函数
        /// </summary>
        public CommandParameters(string name)
        {
            // Debug.Assert only runs in debug builds; a release build accepts a null name.
            System.Diagnostics.Debug.Assert(name != null);
            Name = name;
        }

        public object Clone()
        {
            // A shallow copy: the clone shares the same DataBytes array as the original.
            return this.MemberwiseClone();
        }
    }
    #endregion

    #region 读写器命令到达事件参数类
    /// <summary>
    /// 读写器命令到达事件参数类
    /// </summary>
    public sealed class CommandReceivedEventArgs : EventArgs
    {
        private CommandParameters _Command;

        public CommandParameters Command
        {
            get { return _Command; }
            set { _Command = value; }
        }

        public CommandReceivedEventArgs(CommandParameters value)
        {
            // Wraps the given command reference, so handlers see and can change the same object
            // the sender holds.
            this.Command = value;
        }
    }
    #endregion

    #region 读写器环境结构类(D)

    /// <summary>
    /// 读写器环境结构类
    /// </summary>
    public class DeviceParameters : ICloneable
    {
        /// <summary>
        /// 版本号
        /// </summary>
        private string _Version;
        /// <summary>
        /// 通讯地址
        /// </summary>
        private int _Address;
        /// <summary>
        /// 读写器类型
        /// </summary>
        private int _Ver;
        /// <summary>
        /// 硬件版本
        /// </summary>
        private string _Type;
        private int _Update;

        /// <summary>
        /// 版本号
        /// </summary>
        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }
        /// <summary>
        /// 通讯地址
        /// </summary>
        public int Address
        {
            get { return _Address; }
            set { _Address = value; }
        }
        /// <summary>
        /// 读写器类型
        /// </summary>
        public int Ver
        {
            get { return _Ver; }
            set { _Ver = value; }
        }
        /// <summary>
        /// 硬件版本
        /// </summary>
        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
        public int Update
        {
            get { return _Update; }
            set { _Update = value; }
        }
        /// <summary>
        /// Returns Version, which is "" until it is set.
        /// </summary>
        public override string ToString()
        {
            return Version;
        }
        public DeviceParameters()
        {
            Version = "";
            Address = 0;
            Ver = 0;
            Type = "";
            Update = 0;
        }
        /// <summary>
        /// Identical to the parameterless constructor except that it stores the given address.
        /// </summary>
        public DeviceParameters(int address)
        {
            Version = "";
            Address = address;
            Ver = 0;
            Type = "";
            Update = 0;
        }

        public object Clone()
        {
            // Strings are immutable and the other fields are ints, so the memberwise copy behaves
            // as an independent instance.
            return this.MemberwiseClone();
        }
    }
    #endregion


    #region 读写器基本参数设置结构类(A)

    /// <summary>
    /// 读写器基本参数设置结构类
    /// </summary>
    public class ABasicParameters : ICloneable
    {
        /// <summary>
        /// 功率大小(10到30)
        /// </summary>
        private byte _PowerSize;

        /// <summary>
        /// 保留
        /// </summary>
        private byte _Reserve;

        /// <summary>
        /// 相同卡号输出间隔(单位秒) 
        /// </summary> 
        private byte _SameIDinterval;

        /// <summary>
        /// 工作牵式(0：指令模式，1：触发模式，2：自动模式)
        /// </summary>
        private byte _WorkMode;

        /// <summary>
        /// 输出方式(0：PC,1：韦根)
        /// </summary> 
        private byte _OutputMode;

        /// <summary>
        /// 字节偏移量(韦根转换byte偏移量) 
        /// </summary>
        private byte _ByteOffset;

        /// <summary>
        /// 韦根输出间隔，总线输出间隔（*10ms）
        /// </summary> 
        private byte _OutInterval;

        /// <summary>
        /// 韦根脉冲宽度（单位 10 微秒） 
        /// </summary> 
        private byte _PulseWidth;

        /// <summary>
        /// 韦根脉冲周期（单位 10 微秒） 
        /// </summary>
        private byte _PulsePeriod;

        /// <summary>
        /// 接收IDlength
        /// </summary>
        private byte _RcvIDLength;

        /// <summary>
        /// 密码
        /// </summary> 
        private byte[] _Password;

        /// <summary>
        /// 蜂鸣器(0:不开,1:打开)
        /// </summary> 
        private byte _Buzzer;

        /// <summary>
        /// 保留
        /// </summary> 
        private byte[] _Reserve2;

        /// <summary>
        /// 获得或设置功率大小
        /// </summary>
        public byte PowerSize
        {
            // Unlike PBasicParameters, this class does not range-check anything it parses, and its
            // password and trailing reserved bytes are arrays whose lengths decide the serialized
            // layout.
            get { return _PowerSize; }
            set { _PowerSize = value; }
        }

        public byte Reserve
        {
            get { return _Reserve; }
            set { _Reserve = value; }
        }

        /// <summary>
        /// 获得或设置相同卡号输出间隔
        /// </summary>
        public byte SameIDinterval
        {
            get { return _SameIDinterval; }
            set { _SameIDinterval = value; }
        }

        /// <summary>
        /// 获得或设置工作牵式
        /// </summary>
        public byte WorkMode
        {
            get { return _WorkMode; }
            set { _WorkMode = value; }
        }

        /// <summary>
        /// 获得或设置输出方式
        /// </summary>
        public byte OutputMode
        {
            get { return _OutputMode; }
            set { _OutputMode = value; }
        }
        /// <summary>
        /// 获得或设置字节偏移量
        /// </summary>
        public byte ByteOffset
        {
            get { return _ByteOffset; }
            set { _ByteOffset = value; }
        }
        /// <summary>
        /// 获得或设置韦根输出间隔
        /// </summary>
        public byte OutInterval
        {
            get { return _OutInterval; }
            set { _OutInterval = value; }
        }
        /// <summary>
        /// 获得或设置脉冲宽度
        /// </summary>
        public byte PulseWidth
        {
            get { return _PulseWidth; }
            set { _PulseWidth = value; }
        }
        /// <summary>
        /// 获得或设置脉冲周期
        /// </summary>
        public byte PulsePeriod
        {
            get { return _PulsePeriod; }
            set { _PulsePeriod = value; }
        }
        /// <summary>
        /// 获得或设置接收iD length
        /// </summary>
        public byte RcvIDLength
        {
            get { return _RcvIDLength; }
            set { _RcvIDLength = value; }
        }

        /// <summary>
        /// 获得或设置密码
        /// </summary>
        public byte[] Password
        {
            get { return _Password; }
            set { _Password = value; }
        }
        /// <summary>
        /// 获得或设置蜂鸣器
        /// </summary>
        public byte Buzzer
        {
            get { return _Buzzer; }
            set { _Buzzer = value; }
        }

        /// <summary>
        /// 获得或设置预留2
        /// </summary>
        public byte[] Reserve2
        {
            get { return _Reserve2; }
            set { _Reserve2 = value; }
        }

        /// <summary>
        /// 格式化为byte数组
        /// </summary>
        public byte[] ToArray()
        {
            // Writes ten single bytes, then the whole Password array, Buzzer and the whole
            // Reserve2 array. With the constructor's 5- and 2-byte arrays this gives 18 bytes.
            // Arrays of other lengths assigned through the properties change the total and shift
            // Buzzer. AddRange always reads exactly 5 and 2 bytes, so only those lengths survive a
            // round trip.
            List<byte> list = new List<byte>();
            list.Add(_PowerSize); //功率大小
            list.Add(_Reserve);
            list.Add(_SameIDinterval);//相同卡号间隔
            list.Add(_WorkMode);//工作牵式
            list.Add(_OutputMode);//输出方式
            list.Add(_ByteOffset);//字节偏移量
            list.Add(_OutInterval);//韦根输出间隔
            list.Add(_PulseWidth);//脉冲宽度
            list.Add(_PulsePeriod);//脉冲周期
            list.Add(_RcvIDLength);
            // Both arrays must be non-null here, because List.AddRange throws on a null
            // collection.
            list.AddRange(_Password);//密码
            list.Add(_Buzzer);//蜂鸣器
            list.AddRange(_Reserve2);//预留2
            return list.ToArray();
        }

        /// <summary>
        /// 解析参数
        /// </summary>
        /// <param name="data">命令附带的数据字节</param>
        /// <returns>解析成功返回真</returns>
        public bool AddRange(byte[] data)
        {
            // Needs at least 18 bytes and stores every value exactly as received. On a null or
            // short array the exception is logged and false is returned. Fields read before the
            // failure keep their new values, and a freshly allocated Password or Reserve2 array
            // may be only partly filled, with zeros in the rest.
            int i = 0;
            try
            {
                _PowerSize = data[i++];
                _Reserve = data[i++];
                _SameIDinterval = data[i++];//相同卡号间隔
                _WorkMode = data[i++];//工作牵式
                _OutputMode = data[i++];//输出方式
                _ByteOffset = data[i++];//字节偏移量
                _OutInterval = data[i++];//韦根输出间隔
                _PulseWidth = data[i++];//脉冲宽度
                _PulsePeriod = data[i++];//脉冲周期
                _RcvIDLength = data[i++];//接收iD length
                // A new array is allocated instead of writing into the current one, so an array
                // obtained earlier through the property, or shared with another holder, is left
                // unchanged.
                _Password = new byte[5];//密码
                _Password[0] = data[i++];
                _Password[1] = data[i++];
                _Password[2] = data[i++];
                _Password[3] = data[i++];
                _Password[4] = data[i++];
                _Buzzer = data[i++];//蜂鸣器
                _Reserve2 = new byte[2];//预留
                _Reserve2[0] = data[i++];
                _Reserve2[1] = data[i++];
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            return false;
        }

        /// <summary>
        /// 返回类型名称
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }
        /// <summary>
        /// 构造A型协议对象
        /// </summary>
        public ABasicParameters()
        {
            // Starts with power 0 and an all-zero 5-byte password, unlike the P layout's default
            // of 30.
            _PowerSize = 0; //功率大小
            _Reserve = 1; //保留
            _SameIDinterval = 20;//相同卡号间隔
            _WorkMode = 0;//工作牵式
            _OutputMode = 0;//输出方式
            _ByteOffset = 0;//字节偏移量
            _OutInterval = 30;//韦根输出间隔
            _PulseWidth = 10;//脉冲宽度
            _PulsePeriod = 15;//脉冲周期
            _RcvIDLength = 4;//接收iD length
            _Password = new byte[5];//密码
            _Buzzer = 1;//蜂鸣器
            _Reserve2 = new byte[2];//预留
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns>克隆体</returns>
        public object Clone()
        {
            // Copies both arrays so the clone shares nothing with the original. Both arrays must
            // be non-null, or Clone throws.
            ABasicParameters copy = (ABasicParameters)this.MemberwiseClone();
            copy._Password = (byte[])_Password.Clone();
            copy._Reserve2 = (byte[])_Reserve2.Clone();
            return copy;
        }
    }
    #endregion

    /// <summary>
    /// 标签到达事件处理委托
    /// </summary>
    public delegate void CardReceivedEventHandler(object sender, CardReceivedEventArgs e);

    /// <summary>
    /// 卡集合到达事件处理委托
    /// </summary>
    public delegate void CardsReceivedEventHandler(object sender, CardReceivedEventArgs e);

    /// <summary>
    /// 命令到达事件处理委托
    /// </summary>
    public delegate void CommandReceivedEventHandler(object sender, CommandReceivedEventArgs e);
}
