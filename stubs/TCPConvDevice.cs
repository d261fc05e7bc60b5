// Stand-in for the TCPConv 2 devices on the LAN, which are hardware and are not rebuilt here.
// Arguments: NAME@ADDRESS ... It listens on UDP port 7000 on all addresses and answers each search
// message "TWN12345" with "TCPConv12345:NAME" from each ADDRESS to the sender's address, port 7001.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

class TCPConvDevice
{
    static void Main(string[] args)
    {
        UdpClient search = new UdpClient(7000);
        while (true)
        {
            IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
            string message = Encoding.ASCII.GetString(search.Receive(ref sender));
            Console.WriteLine("{0} from {1}", message, sender);
            if (message != "TWN12345")
                continue;
            foreach (string device in args)
            {
                string[] nameAndAddress = device.Split('@');
                using (UdpClient reply = new UdpClient(new IPEndPoint(IPAddress.Parse(nameAndAddress[1]), 0)))
                {
                    byte[] answer = Encoding.ASCII.GetBytes("TCPConv12345:" + nameAndAddress[0]);
                    reply.Send(answer, answer.Length, new IPEndPoint(sender.Address, 7001));
                }
            }
        }
    }
}
