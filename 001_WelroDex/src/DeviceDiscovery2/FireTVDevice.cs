/*
 * Builds a device record from an mDNS service announcement and answers reachability, URL and
 * session questions for it. FromAnnouncement picks an address from the announcement and reads its
 * TXT key=value entries for id, name, secure port, flag and service. It then calls the constructor
 * and sets hostName, status, isSecure, localAddress and securePort directly on the new object.
 * CreateUriBuilder, ShutdownApp, IsAppLaunched and CreateSession target the secure port when
 * isSecure is set, and the plain port otherwise. Equals compares by UUID when both sides have one,
 * and otherwise by name, address, port and status.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Tmds.MDns;

namespace DeviceDiscovery2
{
    using System;
    using System.Net;
    using WelroDex;

    internal partial class FireTVDevice : MDnsDevice
    {
        private string uuid;
        private int port;
        private int securePort;
        private string ipAddress;
        private string hostName;
        private string name;
        private System.Uri baseUrl;
        private bool isSecure;
        private DeviceStatus status;
        private IPAddress localAddress;

        public bool GetIsSecure() => isSecure;

        public IPAddress GetLocalAddress() => localAddress;

        public int GetSecurePort() => securePort;

        public override string Name => name;

        public override string IPAddress => ipAddress;

        public string GetHostName() => hostName;

        public override System.Drawing.Image Icon => null;

        public override System.Uri BaseURL => baseUrl;

        public override string UUID => uuid;

        public override int Port => port;

        public override bool HasVolumeControl => false;

        public FireTVDevice(
            string uuid,
            string ip,
            int port,
            string name
        )
        {
            // Status stays Unknown until SetStatus runs; FromAnnouncement calls it right after
            // construction.
            status = DeviceStatus.Unknown;
            this.uuid = uuid;

            this.ipAddress = ip;
            // The host name starts as the IP text; FromAnnouncement replaces it with the IPv6
            // address whenever one was announced.
            this.hostName = this.ipAddress;
            this.port = port;
            // The secure port defaults to the plain port, so a secure device with no numeric "did"
            // entry is reached on the same port.
            this.securePort = this.port;
            this.name = name;

            this.isSecure = false;
            this.baseUrl = null;
            this.localAddress = null;
    System.Uri.TryCreate("http://" + this.ipAddress + ":" + port, UriKind.Absolute, out this.baseUrl);
 
}

        /// <summary>
        /// Matches the announcement's interface Id against the local interfaces and returns the
        /// first IPv4 unicast address of the match, or null when nothing matches or an exception is
        /// logged.
        /// </summary>
        private static IPAddress FindLocalAddress(ServiceAnnouncementEventArgs args)
        {
            try
            {
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface netInt in interfaces)
                {
                    // Interfaces with a blank Id are skipped, so they can never match.
                    if (!string.IsNullOrWhiteSpace(netInt.Id) && netInt.Id.Equals(args.Announcement.NetworkInterface.Id))
                    {
                        foreach (UnicastIPAddressInformation addressInfo in netInt.GetIPProperties().UnicastAddresses)
                        {
                            if (addressInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                return addressInfo.Address;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Diagnostics2.Logger.Write2("qR㣻侖\u001cイ桻喰擡湐㘴淇ὥ穬䠦拺牠警稇街޲ۦƷ" + e.Message);
            }

            return null;
        }

        /// <summary>
        /// Returns null when the announcement yields no usable address or when any step throws; the
        /// exception is logged, not rethrown.
        /// </summary>
        public static FireTVDevice FromAnnouncement(ServiceAnnouncementEventArgs args)
        {
            FireTVDevice fireTv = null;
            try
            {
                // The dotless host name is only a fallback: any announced IPv4 address overwrites
                // it, for example "tv.local" becomes "tvlocal" unless an IPv4 address follows.
                string ip = !string.IsNullOrWhiteSpace(args.Announcement.Hostname)
                    ? args.Announcement.Hostname.Replace(".", string.Empty)
                    : string.Empty;
                string v6Ip = string.Empty;
                if (args.Announcement.Addresses != null)
                {
                    // Within each address family the last address in the list wins.
                    foreach (IPAddress addr in args.Announcement.Addresses)
                    {
                        if (addr.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ip = addr.ToString();
                        }
                        else if (addr.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            v6Ip = addr.ToString();
                        }
                    }
                }

                // The IPv6 address is used only when the host name was blank and no IPv4 address
                // was announced.
                if (string.IsNullOrWhiteSpace(ip))
                {
                    ip = v6Ip;
                }

                if (!string.IsNullOrWhiteSpace(ip))
                {
                    bool encrypted = false;
                    // A fresh random GUID is the default for both name and uuid, so two
                    // announcements without an "id" entry get different UUIDs and compare unequal
                    // in Equals.
                    Guid guid = Guid.NewGuid();
                    string name = guid.ToString().Replace(".", "").Trim().ToUpper();
                    string uuid = name;
                    // Used when no "services" entry is present; it matches none of SetStatus's
                    // case labels, so status becomes Unknown.
                    string appId = "46AD2AB1";
                    string ssl = string.Empty;
                    if (args.Announcement.Txt != null && args.Announcement.Txt.Count > 0)
                    {
                        string debugStr = string.Empty;
                        foreach (string txt in args.Announcement.Txt)
                        {
                            // RemoveEmptyEntries means "id=" splits to one part and "a=b=c" to
                            // three, so both are skipped; "id=abc" gives ["id", "abc"].
                            string[] keypair = txt.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                            if (keypair != null && keypair.Length == 2)
                            {
                                // Only the "id" key is compared case-insensitively; the other keys
                                // must match exactly.
                                if (keypair[0].ToLower().Equals("id") && !string.IsNullOrWhiteSpace(keypair[1]))
                                {
                                    uuid = keypair[1].Trim();
                                }
                                else if (keypair[0].Equals("did") && !string.IsNullOrWhiteSpace(keypair[1]))
                                {
                                    // The "did" value is parsed as the secure port further down.
                                    ssl = keypair[1].Trim();
                                }
                                else if (keypair[0].Equals("model") && !string.IsNullOrWhiteSpace(keypair[1]))
                                {
                                    name = keypair[1].Trim();
                                }
                                else if (keypair[0].Equals("__f??") && keypair[1].Equals("√"))
                                {
                                    encrypted = true;
                                }
                                else if (keypair[0].Equals("services") && !string.IsNullOrWhiteSpace(keypair[1]))
                                {
                                    appId = keypair[1].Trim();
                                }
                            }

                            // Every TXT entry is added to the logged text, whether it was parsed
                            // or not.
                            debugStr += (txt + "\n");
                        }
                        Diagnostics2.Logger.Write2("䪏㡯苑せ捳≘\"" + debugStr.TrimEnd() + "") ;
                    }
                    else
                    {
                        Diagnostics2.Logger.Write2("䪏㡯苑せ捳≘牀慵瑮ⓑデ磳畹晥捡\ud8bead実紡洩");
                    }

                    Diagnostics2.Logger.Write2("— UUID: " + uuid + "   IP: " + ip + "   IP6: " + v6Ip + ", Port: " + args.Announcement.Port + ", Name: " + name + ", Encrypted: " + encrypted + ", Appid: " + appId + "");
                    // The constructor sets only the basic fields; the lines after it overwrite
                    // hostName, status, isSecure, localAddress and possibly securePort.
                    fireTv = new FireTVDevice(uuid, ip, args.Announcement.Port, name);
                    if (!string.IsNullOrWhiteSpace(v6Ip))
                    {
                        fireTv.hostName = v6Ip;
                    }

                    fireTv.SetStatus(appId);
                    fireTv.isSecure = encrypted;
                    fireTv.localAddress = FindLocalAddress(args);
                    if (!string.IsNullOrWhiteSpace(ssl))
                    {
                        int sslPort = 0;
                        // A non-numeric "did" value leaves securePort equal to the announced port.
                        if (int.TryParse(ssl, out sslPort))
                        {
                            fireTv.securePort = sslPort;
                        }
                    }
                }
                else
                {
                    Diagnostics2.Logger.Write2("åツ鐐䛭៺㪶    䀶偯Ý잷湙㋋\uf7c9䒩때䴣돨爫㷈ㅙ失םᴍ㴼");
                }
            }
            catch (Exception e)
            {
                Diagnostics2.Logger.Write2("瀄ť𤺎驙⣹峛㿤耄㍝鐳䈵ᣗ稟猙⪟Ὂぺ댌對㮠獮੿レ鋆䦳餤ꏲ呑ꖆ콿睲㇙㭆恩ꬠ宵\ue477莛揓搥㵑⻒"+ e.Message);
            }

            return fireTv;
        }

        /// <summary>
        /// Tries a TCP connect and waits up to 4000 ms. It returns whether the socket ended up
        /// connected, and false on any exception, such as an IPAddress text that Parse rejects.
        /// </summary>
        public static bool IsReachable(FireTVDevice device)
        {
            Socket sock = null;
            try
            {
                IPEndPoint ep = new IPEndPoint(System.Net.IPAddress.Parse(device.IPAddress), device.Port);
                sock = new Socket(ep.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                var result = sock.BeginConnect(ep.Address, device.Port, null, null);
                // The wait result is ignored; sock.Connected reports the outcome, and the finally
                // block disposes the socket whether or not the connect finished.
                result.AsyncWaitHandle.WaitOne(4000, true);
                return sock.Connected;
            }
            catch (Exception e)
            {
                // ignore
            }
            finally
            {
                if (sock != null)
                {
                    sock.Dispose();
                }
            }

            return false;
        }

        /// <summary>
        /// Maps the announced service string to a status value; any string not listed, including
        /// null, falls to Unknown.
        /// </summary>
        protected void SetStatus(string appId)
        {
            switch (appId) {
    case "√": this.status = DeviceStatus.Service1; break;
    case "\uca06\ud659\u7235": this.status = DeviceStatus.Service2; break;
    case "\uca06\ud659\u7230": this.status = DeviceStatus.Service3; break;
    case "\uca06\ud659\u7231": this.status = DeviceStatus.Service4; break;
    case "\uca06\ud659\\u7st3": this.status = DeviceStatus.Service5; break;
    case "\uca06\ud659\u7465": this.status = DeviceStatus.Service6; break;
    case "\uca06\ud659\u7173": this.status = DeviceStatus.Service7; break;
    case "\uca06\ud659\u7172": this.status = DeviceStatus.Service8; break;
    default: this.status = DeviceStatus.Unknown; break;
}
        }

        /// <summary>
        /// UriBuilder defaults to the http scheme; the host is the IP text, not hostName.
        /// </summary>
        private System.UriBuilder CreateUriBuilder()
        {
            return new System.UriBuilder
            {
                Host = IPAddress,
                Port = isSecure ? GetSecurePort() : Port
            };
        }

        public void ShutdownApp(string apiUrl)
        {
            AmazonFireTVSession.ShutdownFlingApp(CreateUriBuilder().Uri, apiUrl);
        }

        public bool IsAppLaunched()
        {
            var u = CreateUriBuilder();
            // The host and port come from the same builder that ShutdownApp uses, so both calls
            // address the same endpoint.
            return AmazonFireTVSession.IsFlingAppLaunched(u.Host, u.Port, this.uuid);
        }

        public string BuildUrl(string host, int port)
        {
            string url = null;
            try
            {
                System.UriBuilder u = new System.UriBuilder("https", host, port,
                    BaseURL.AbsolutePath, BaseURL.Query);
                url = u.Uri.ToString();
            }
            catch (ApplicationException e)
            {
                Diagnostics2.Logger.Write2("φ䊎ᶐꕒ㠔ꐖ㌘⋚扜ၞߠ探䯤\ue526慨ʪ掬኱ᠱ捵\ue379ꦻ㨽" + e.Message);
            }
            catch (Exception e)
            {
                Diagnostics2.Logger.Write2("φ䊎ᶐꕒ㠔ꐖ㌘⋚扜ၞߠ探䯤\ue526慨ʪ掬኱ᠱ捵\ue379ꦻ㨽" + e.ToString());
            }

            return url;
        }

        /// <summary>
        /// Both parameters are unused: the session always gets the fixed app id below, and security
        /// follows the device's own isSecure.
        /// </summary>
        public override CastSession CreateSession(string appId, bool secure)
        {
            System.UriBuilder builder = new System.UriBuilder
            {
                Host = IPAddress,
                Port = isSecure ? GetSecurePort() : Port
            };
            return new AmazonFireTVSession(
                new System.Uri(builder.Uri.ToString()), "CC1AD845"
            );
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is FireTVDevice))
            {
                return false;
            }

            FireTVDevice ftv = obj as FireTVDevice;
            // A UUID takes precedence, so devices with equal UUIDs are equal even when their
            // addresses or names differ.
            if (!string.IsNullOrWhiteSpace(UUID) && !string.IsNullOrWhiteSpace(ftv.UUID))
            {
                return UUID.Equals(ftv.UUID);
            }

            return Name.Equals(ftv.Name) && IPAddress.Equals(ftv.IPAddress) &&
                   Port.Equals(ftv.Port) && status == ftv.status;
        }

        /// <summary>
        /// One hash for all, so that devices that are Equal, by UUID or by the other fields, always
        /// hash alike in sets and dictionaries.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
