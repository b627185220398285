/*
 * Describes a proxy server on the Rebex Proxy base class, built from one colon-separated address
 * string or from separate host, port and credential arguments. Each constructor also saves a text
 * form of its input, which ToString returns unchanged, and the Parse methods only forward to the
 * matching constructor.
 */
using System;
using System.Linq;
using Rebex.Net;

namespace GalneNex
{
    public class ProxyClient: Proxy
    {
        public ProxyType Type
        {
            // The cast is by numeric value, so this enum and the Rebex one must give each proxy
            // type the same number.
            get { return (ProxyType)ProxyType; }
            set { ProxyType = (Rebex.Net.ProxyType)value; }
        }

        /// <summary>
        /// Hides the base member with this library's enum type and stores the value through the
        /// base AuthenticationMethod by numeric cast.
        /// </summary>
        public new ProxyAuthentication Authentication
        {
            get { return (ProxyAuthentication)AuthenticationMethod; }
            set { AuthenticationMethod = (Rebex.Net.ProxyAuthentication)value; }
        }

        private string proxy = string.Empty;

        public ProxyClient(ProxyType type, string address)
        {
            Type = type;
            this.proxy = address;
            string[] arg = address.Split(':');
            this.Host = arg[0];
            this.Port = Convert.ToInt32(arg[1]);
            if (arg.Count() > 2)
            {
                //需要身份验证
                this.UserName = arg[2];
                this.Password = arg[3];
            }
        }

        public ProxyClient(ProxyType type, string host, int port)
        {
            Type = type;
            this.Host = host;
            this.Port = port;
            this.proxy = string.Format("{0}:{1}", host, port);
        }

        public ProxyClient(ProxyType type, string host, int port, string username, string password)
        {
            Type = type;
            this.Host = host;
            this.Port = port;
            this.UserName = username;
            this.Password = password;
            this.proxy = string.Format("{0}:{1}:{2}:{3}", host, port, username, password);
        }

        public static ProxyClient Parse(ProxyType type, string address)
        {
            ProxyClient proxy = new ProxyClient(type, address);
            return proxy;
        }

        public static ProxyClient Parse(ProxyType type, string host, int port)
        {
            ProxyClient proxy = new ProxyClient(type, host, port);
            return proxy;
        }

        public static ProxyClient Parse(ProxyType type, string host, int port, string username, string password)
        {
            ProxyClient proxy = new ProxyClient(type, host, port, username, password);
            return proxy;
        }

        public override string ToString()
        {
            string proxy = this.proxy;
            return proxy;
        }
    }
}
