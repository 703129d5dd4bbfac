/*
 * Declares Thrift-style contracts: comparison against any object, reading an enum's integer value,
 * access to a client's input and output protocols, and a factory that builds such a client from
 * either one protocol or two. The factory's type parameter is constrained to TInterfaces, so every
 * client it returns exposes both protocol accessors.
 */
using System.Windows.Forms;
using System.Security.Policy;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Timers;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace WelroDex.castlib.AmazonFireTV.Transport
{
    public interface TComparable
    {
        int CompareTo(object obj);
    }
    public interface TEnum
    {
        int GetValue();
    }
    public interface TInterfaces
    {
        Thrift.Protocol.TProtocol getInputProtocol();
        Thrift.Protocol.TProtocol getOutputProtocol();
    }
    public interface TServiceClientFactory<T> where T : TInterfaces
    {
        T getClient(Thrift.Protocol.TProtocol paramTProtocol);
        T getClient(Thrift.Protocol.TProtocol paramTProtocol1, Thrift.Protocol.TProtocol paramTProtocol2);
    }
}
