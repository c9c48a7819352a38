using System;
using System.IO;
using System.Xml;
using CommunicationServer.Protocols;
using CommunicationServer.Protocols.Interfaces;

/// <summary>
/// Frames a file (default: this program) and a terminal-info command that asks for the listing of the file's folder, as
/// the panel's transfer protocol sends them, reads both frames back through the library's receive loop and prints the
/// file that arrived and the panel's answers.
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        string path = Path.GetFullPath(args.Length > 0 ? args[0] : typeof(Program).Assembly.Location);
        if (!File.Exists(path))
        {
            Console.Error.WriteLine($"File not found: {path}");
            return 1;
        }

        var request = new XmlDocument();
        // The Name attribute is set in code rather than in the literal, so characters such as
        // quotes or ampersands in the path are escaped by SetAttribute.
        request.LoadXml("<CommandRoot Type='TerminalInfo'><DirectoryInfo Type='DirectoryInfo'><Drive/></DirectoryInfo></CommandRoot>");
        ((XmlElement)request.SelectSingleNode("//Drive")).SetAttribute("Name", Path.GetDirectoryName(path));

        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        // The file frame is written before the command. Both go into one stream, which is read
        // back in the same order.
        foreach (ITransferObject frame in new ITransferObject[] { new TransferMemoryStreamFile(path), new Command(request) })
        {
            frame.Send(writer);
        }

        // The stream is rewound so reading starts at the first frame instead of at the end.
        stream.Position = 0;

        new Receiver().Receive(stream);
        return 0;
    }

    private sealed class Receiver : MessageReceiverBase
    {
        public Receiver()
        {
            ITransferServerService service = this;
            service.MessageReceived += (sender, e) => Print(e.transferObject);
            service.Error += (sender, e) =>
            {
                // End-of-stream errors are not printed, because the stream simply ends after the
                // two frames.
                if (!(e.Error is EndOfStreamException))
                {
                    Console.Error.WriteLine(e.Error.Message);
                }
            };
        }

        public void Receive(Stream stream)
        {
            ReceiveMessage(stream);
        }

        private static void Print(ITransferObject message)
        {
            if (message is ITransferMemoryStreamFile file)
            {
                Console.WriteLine($"File {file.Name}: {file.FileInMemory.Length} bytes");
            }

            Console.WriteLine($"Answer: {message.Xml.OuterXml}");
        }
    }
}
