/*
 * Sends transfer-protocol frames (files, in-memory files and XML commands) and feeds their bytes
 * to a MessageReceiverBase subclass that collects the received objects and the reported errors.
 * Most tests go through Transfer, which opens a loopback TCP pair, writes the frame from the
 * client side, closes that direction and lets the receive loop run on the server stream until the
 * stream ends. The truncated-frame and unknown-frame tests give memory streams to the receiver
 * directly. Each test gets its own temporary folder for source and target files, removed on
 * dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using CommunicationServer.Protocols;
using CommunicationServer.Protocols.Interfaces;
using Xunit;

namespace Protocols.Tests
{
    /// <summary>
    /// The panel transfer protocol: frames sent by the library's own classes over a loopback TCP connection and read
    /// back by its receive loop.
    /// </summary>
    public sealed class TransferProtocolTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test instance; xUnit creates a new instance for each test and calls
        /// Dispose after it, so tests never share files.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public TransferProtocolTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void FileFrameArrivesInMemory()
        {
            string path = Path.Combine(m_Folder, "data.bin");
            File.WriteAllText(path, "a+b");

            var received = (ITransferMemoryStreamFile)Transfer(new TransferMemoryStreamFile(path)).Messages[0];

            Assert.Equal("data.bin", received.Name);
            Assert.Equal("a+b", Encoding.UTF8.GetString(received.FileInMemory.ToArray()));
            // The received object carries the reply the receiver built, and the parser reads the
            // file name back from its success part.
            XmlDocument reply = received.Xml;
            Assert.Equal("data.bin", new CommandParser(ref reply).Success);
        }

        [Fact]
        public void FileFrameReplacesTheFileInTheTargetFolder()
        {
            string target = Directory.CreateDirectory(Path.Combine(m_Folder, "target")).FullName;
            File.WriteAllText(Path.Combine(target, "data.bin"), "old");
            string path = Path.Combine(m_Folder, "data.bin");
            File.WriteAllText(path, "a+b");

            XmlDocument reply = Transfer(new TransferFile(path, target)).Messages[0].Xml;

            Assert.Equal("data.bin", new CommandParser(ref reply).Success);
            Assert.Equal("a+b", File.ReadAllText(Path.Combine(target, "data.bin")));
        }

        [Fact]
        public void TruncatedFileFrameIsAnsweredAsFailedAndKeepsTheOldFile()
        {
            string target = Directory.CreateDirectory(Path.Combine(m_Folder, "target")).FullName;
            File.WriteAllText(Path.Combine(target, "data.bin"), "old");
            string path = Path.Combine(m_Folder, "data.bin");
            File.WriteAllBytes(path, new byte[1000]);
            // The frame is written to memory rather than to a socket so it can be cut short: the
            // 1000-byte file leaves the frame 500 bytes short of its end.
            var frame = new MemoryStream();
            ((ITransferObject)new TransferFile(path, target)).Send(new BinaryWriter(frame));

            var receiver = new Receiver();
            receiver.Receive(new MemoryStream(frame.ToArray(), 0, (int)frame.Length - 500));

            XmlDocument reply = receiver.Messages[0].Xml;
            Assert.Equal("data.bin", new CommandParser(ref reply).Error);
            // Afterwards the target holds only the old file, so a failed frame leaves no partly
            // written or extra file beside it.
            Assert.Equal(new[] { "data.bin" }, Directory.GetFiles(target).Select(Path.GetFileName));
            Assert.Equal("old", File.ReadAllText(Path.Combine(target, "data.bin")));

            var memoryFrame = new MemoryStream();
            ((ITransferObject)new TransferMemoryStreamFile(path)).Send(new BinaryWriter(memoryFrame));
            // The same receiver is reused and its lists keep growing, so the second reply is at
            // index 1.
            receiver.Receive(new MemoryStream(memoryFrame.ToArray(), 0, (int)memoryFrame.Length - 500));
            reply = receiver.Messages[1].Xml;
            Assert.Equal("data.bin", new CommandParser(ref reply).Error);
        }

        [Fact]
        public void TerminalInfoCommandListsTheRequestedFolder()
        {
            Directory.CreateDirectory(Path.Combine(m_Folder, "sub"));
            File.WriteAllText(Path.Combine(m_Folder, "a.txt"), "a");
            File.WriteAllText(Path.Combine(m_Folder, "sub", "b.txt"), "b");

            // The Drive element names the test folder; the reply lists its files as File elements
            // whose Type attribute is the file name, and it puts subfolders in nested Directory
            // elements.
            XmlDocument reply = Transfer(Request("TerminalInfo", "<DirectoryInfo Type='DirectoryInfo'><Drive Name='" + m_Folder + "'/></DirectoryInfo>"))
                .Messages[0].Xml;

            Assert.Equal("TerminalInfo", reply.DocumentElement.GetAttribute("ResponseType"));
            var a = (XmlElement)reply.SelectSingleNode("//Drive/File[@Type='a.txt']");
            // Write times are compared in the sortable "s" format, to the second.
            Assert.Equal(File.GetLastWriteTime(Path.Combine(m_Folder, "a.txt")).ToString("s"), a.GetAttribute("LastWriteTime"));
            Assert.NotNull(reply.SelectSingleNode("//Drive/Directory/File[@Type='b.txt']"));
        }

        [Fact]
        public void CommandWithUnhandledTypeIsAnsweredAsUnknown()
        {
            XmlDocument reply = Transfer(Request("FileTransfer", string.Empty)).Messages[0].Xml;

            Assert.Equal("Unknown command", new CommandParser(ref reply).Error);
        }

        [Fact]
        public void TransferReadyIsAnsweredOffWindowsCe()
        {
            XmlDocument reply = Transfer(Request("TransferReady", string.Empty)).Messages[0].Xml;

            Assert.Equal("TransferReady", reply.DocumentElement.GetAttribute("ResponseType"));
        }

        [Fact]
        public void UnknownFrameIsReportedAndTheLoopEndsWithTheStream()
        {
            var receiver = new Receiver();
            // Four bytes holding only an integer the receiver does not know as a frame type; the
            // test expects no message, exactly four errors with an InvalidOperationException
            // first, and Receive returning once the stream runs out.
            receiver.Receive(new MemoryStream(BitConverter.GetBytes(99)));

            Assert.Empty(receiver.Messages);
            Assert.IsType<InvalidOperationException>(receiver.Errors[0]);
            Assert.Equal(4, receiver.Errors.Count);
        }

        private static Command Request(string type, string content)
        {
            var document = new XmlDocument();
            // Type and content are concatenated into the XML without escaping, so they must
            // already be well-formed markup.
            document.LoadXml("<CommandRoot Type='" + type + "'>" + content + "</CommandRoot>");
            return new Command(document);
        }

        private static Receiver Transfer(ITransferObject message)
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    using (TcpClient server = listener.AcceptTcpClient())
                    {
                        message.Send(new BinaryWriter(client.GetStream()));
                        // Shutting down the send direction marks the end of the stream, which lets
                        // the synchronous receive loop return instead of waiting for more data.
                        client.Client.Shutdown(SocketShutdown.Send);
                        var receiver = new Receiver();
                        receiver.Receive(server.GetStream());
                        // IOException errors are tolerated; any other reported error fails the
                        // test.
                        Assert.Empty(receiver.Errors.FindAll(e => !(e is IOException)));
                        return receiver;
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// Exposes the protected ReceiveMessage and records, in order, what the receiver raises.
        /// </summary>
        private sealed class Receiver : MessageReceiverBase
        {
            public readonly List<ITransferObject> Messages = new List<ITransferObject>();
            public readonly List<Exception> Errors = new List<Exception>();

            public Receiver()
            {
                // The events are subscribed through the ITransferServerService interface that the
                // base class implements.
                ITransferServerService service = this;
                service.MessageReceived += (sender, e) => Messages.Add(e.transferObject);
                service.Error += (sender, e) => Errors.Add(e.Error);
            }

            public void Receive(Stream stream)
            {
                ReceiveMessage(stream);
            }
        }
    }
}
