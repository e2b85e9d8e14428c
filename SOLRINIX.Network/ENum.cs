/*
 * Mode and state values; NetState is a flags enum, so each state is a distinct bit and states
 * combine with bitwise OR.
 */
using System;

namespace SOLRINIX.Network {
    #region NetMode
    /// <summary>
    /// 运行模式  服务器端或客户端  
    /// </summary>
    public enum NetMode : int {
        TCP_CLIENT = 0,
        TCP_SERVER,
        UDP_CLIENT,
        UDP_SERVER,
    }
    #endregion

    #region NetState
    /// <summary>
    /// Net状态
    /// </summary>
    [Flags]
    public enum NetState : int {
        /// <summary>
        /// Non is zero, the value with no flags set; for example, Connected | Listen gives 1 + 64 =
        /// 65.
        /// </summary>
        Non = 0,
        Connected = 1,
        ReConnected = 1 << 1,
        DisConnected = 1 << 2,
        ErrorConnected = 1 << 3,
        ExceptionDis = 1 << 4,
        ErrorComm = 1 << 5,
        Listen = 1 << 6,
        Accept = 1 << 7,
        FullServer = 1 << 8,
        Received = 1 << 9
    }
    #endregion

}
