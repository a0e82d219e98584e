// A stand-in for Sanford.Multimedia.Midi, which is not available here and drives a MIDI device:
// the output device writes each message it is sent as one line on standard output.
using System;

namespace Sanford.Multimedia.Midi
{
    /// <summary>
    /// The channel commands the simulator sends.
    /// </summary>
    public enum ChannelCommand
    {
        NoteOff = 0x80,
        NoteOn = 0x90,
        ProgramChange = 0xC0
    }

    /// <summary>
    /// A MIDI channel message: a command on a channel with up to two data bytes.
    /// </summary>
    public class ChannelMessage
    {
        public ChannelCommand Command { get; private set; }
        public int MidiChannel { get; private set; }
        public int Data1 { get; private set; }
        public int Data2 { get; private set; }

        public ChannelMessage(ChannelCommand Command, int MidiChannel, int Data1)
            : this(Command, MidiChannel, Data1, 0)
        {
        }

        public ChannelMessage(ChannelCommand Command, int MidiChannel, int Data1, int Data2)
        {
            this.Command = Command;
            this.MidiChannel = MidiChannel;
            this.Data1 = Data1;
            this.Data2 = Data2;
        }
    }

    /// <summary>
    /// A MIDI output device that prints what it is sent, e.g. "MIDI NoteOn 0 72 127".
    /// </summary>
    public class OutputDevice : IDisposable
    {
        public OutputDevice(int DeviceID)
        {
        }

        public void Send(ChannelMessage Message)
        {
            Console.WriteLine("MIDI {0} {1} {2} {3}", Message.Command, Message.MidiChannel, Message.Data1, Message.Data2);
        }

        public void Dispose()
        {
        }
    }
}
