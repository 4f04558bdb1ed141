// Stand-in for the QS12 two-channel wind sensor, a device that is not rebuilt here. It opens the
// serial port named on its command line at 9600 baud, 8 data bits, no parity and one stop bit.
// Standard input gives the readings, one line "<ch1 speed> <ch1 direction> <ch2 speed>
// <ch2 direction>" (speed in km/hr, direction in degrees, "-" for no reading). After QS12-START it
// sends one frame a second from the latest line, and QS12-STOP ends the stream.
using System;
using System.IO.Ports;
using System.Threading;

if (args.Length != 1)
{
    Console.WriteLine("usage: QS12Sensor <port>");
    return 1;
}

SerialPort port = new SerialPort(args[0], 9600, Parity.None, 8, StopBits.One);
port.NewLine = "\n";
port.Open();

// A frame is 20 values, channel 1's ten then channel 2's ten: value 0 the speed, value 6 the
// direction, the others left empty.
string[] values = new string[20];
string frame = string.Join(",", values);
bool sending = false;

Thread commands = new Thread(() =>
{
    while (true)
    {
        string command = port.ReadLine().Trim();
        Console.WriteLine("received: " + command);
        if (command == "QS12-START")
        {
            sending = true;
        }
        else if (command == "QS12-STOP")
        {
            sending = false;
        }
    }
});
commands.IsBackground = true;
commands.Start();

Thread readings = new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        string[] fields = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (fields.Length != 4)
        {
            Console.WriteLine("expected: <ch1 speed> <ch1 direction> <ch2 speed> <ch2 direction>");
            continue;
        }
        values[0] = fields[0] == "-" ? "" : fields[0];
        values[6] = fields[1] == "-" ? "" : fields[1];
        values[10] = fields[2] == "-" ? "" : fields[2];
        values[16] = fields[3] == "-" ? "" : fields[3];
        frame = string.Join(",", values);
    }
});
readings.IsBackground = true;
readings.Start();

while (true)
{
    Thread.Sleep(1000);
    if (sending)
    {
        string sent = frame;
        port.Write(sent + "\r\n");
        Console.WriteLine("sent: " + sent);
    }
}
