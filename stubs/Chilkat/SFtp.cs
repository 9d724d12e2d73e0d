// Stand-in for Chilkat.SFtp, Chilkat's commercial SFTP component, which no registry serves here.
// It holds only the members the launcher calls and hands the work on to SSH.NET.
using System;
using System.IO;
using System.Net.Sockets;
using Renci.SshNet;

namespace Chilkat
{
    public class SFtp
    {
        private string hostname;
        private int port;
        private SftpClient client;

        public int ConnectTimeoutMs { get; set; }

        public int IdleTimeoutMs { get; set; }

        public string LastErrorText { get; private set; } = "";

        public bool UnlockComponent(string unlockCode)
        {
            // Always fails in this stub, unlike Chilkat, where a valid unlock code makes this
            // return true.
            return Fail("This stand-in holds no unlock code and unlocks nothing.");
        }

        /// <summary>
        /// Only checks that a TCP connection opens within ConnectTimeoutMs and then drops it,
        /// unlike Chilkat, which opens the SSH session here; this stub makes the SSH connection in
        /// AuthenticatePw.
        /// </summary>
        public bool Connect(string hostname, int port)
        {
            try
            {
                using (TcpClient tcp = new TcpClient())
                {
                    if (!tcp.ConnectAsync(hostname, port).Wait(ConnectTimeoutMs))
                    {
                        return Fail("No answer from " + hostname + ":" + port);
                    }
                }
                this.hostname = hostname;
                this.port = port;
                return true;
            }
            catch (Exception ex)
            {
                return Fail(ex.GetBaseException().Message);
            }
        }

        public bool AuthenticatePw(string login, string password)
        {
            if (hostname == null)
            {
                return Fail("Not connected.");
            }
            try
            {
                client = new SftpClient(hostname, port, login, password);
                client.ConnectionInfo.Timeout = TimeSpan.FromMilliseconds(ConnectTimeoutMs);
                client.OperationTimeout = TimeSpan.FromMilliseconds(IdleTimeoutMs);
                client.Connect();
                return true;
            }
            catch (Exception ex)
            {
                client = null;
                return Fail(ex.Message);
            }
        }

        public bool InitializeSftp()
        {
            if (client == null || !client.IsConnected)
            {
                return Fail("Not authenticated.");
            }
            return true;
        }

        public bool DownloadFileByName(string remoteFilePath, string localFilePath)
        {
            if (!InitializeSftp())
            {
                return false;
            }
            try
            {
                using (FileStream stream = File.Create(localFilePath))
                {
                    client.DownloadFile(remoteFilePath, stream);
                }
                return true;
            }
            catch (Exception ex)
            {
                if (File.Exists(localFilePath))
                {
                    File.Delete(localFilePath);
                }
                return Fail(ex.Message);
            }
        }

        private bool Fail(string errorText)
        {
            LastErrorText = errorText;
            return false;
        }
    }
}
