/*
 * Callback signatures: state changes carry the local endpoint, received data carries the sender's
 * endpoint.
 */
using System.Net;

namespace SOLRINIX.Network {
    /// <summary>
    /// 网络事件处回调函数
    /// </summary>
    public delegate void NetEventHandler(object sender, NetEventArgs e);
    public delegate void StateReceivedEventHandler(IPEndPoint iep, NetState state);
    public delegate void DataReceivedEventHandler(IPEndPoint iep, byte[] data);

}
