/*
 * Plays short note sequences through the first MIDI output on a background worker. SetSong turns
 * raw byte pairs into one of 16 song slots, PlaySong starts the worker on a slot unless a song is
 * already playing, and the worker's completion clears the Playing flag. PlayNote and Close both
 * lock the worker object, so the device is not disposed while a note message is being sent.
 * InitializeMusic has to run before any other call.
 */
namespace Roomba_Simulator
{
    using System.ComponentModel;
    using Sanford.Multimedia.Midi;

    static class Music
    {
        private struct SongNote
        {
            public SongNote(int Number, int Duration)
            {
                this.NoteNumber = Number;
                this.NoteDuration = Duration;
            }
            public int NoteNumber;
            public int NoteDuration;
        }

        private static OutputDevice Mididevice;
        private static BackgroundWorker SongPlayer;
        /// <summary>
        /// Each slot is null until SetSong fills it, so playing or listing a slot needs a prior
        /// SetSong.
        /// </summary>
        private static SongNote[][] Songs = new SongNote[16][];
        private static bool Playing = false;
        private static byte SelectedSong = 0;

        public static bool SongPlaying
        {
            get { return Playing; }
        }
        public static byte CurrentSelectedSong
        {
            get { return SelectedSong; }
        }

        public static void InitializeMusic()
        {
            Mididevice = new OutputDevice(0);
            // Selects program 0 on channel 0, the channel every note uses.
            Mididevice.Send(new ChannelMessage(ChannelCommand.ProgramChange, 0, 0));

            SongPlayer = new BackgroundWorker();
            SongPlayer.WorkerReportsProgress = false;
            SongPlayer.WorkerSupportsCancellation = true;
            SongPlayer.DoWork += new DoWorkEventHandler(SongPlayer_DoWork);
            SongPlayer.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SongPlayer_RunWorkerCompleted);
        }
        static void SongPlayer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Music.Playing = false;
        }
        static void SongPlayer_DoWork(object sender, DoWorkEventArgs e)
        {
            for (int i = 0; i < Songs[SelectedSong].Length; i++)
            {
                // Cancellation is checked only between notes, so a cancelled song stops after its
                // current note.
                if (SongPlayer.CancellationPending) return;
                PlayNote(Songs[SelectedSong][i]);
            }
        }

        public static void Close()
        {
            if (SongPlayer.IsBusy)
            {
                SongPlayer.CancelAsync();
            }
            lock (SongPlayer) //not while a note is being sent
            {
                if (Mididevice != null)
                {
                    Mididevice.Dispose();
                    Mididevice = null;
                }
            }
        }

        /// <summary>
        /// Holds the note between a full-velocity NoteOn and a NoteOff; note numbers of 30 or less
        /// send nothing but still wait, acting as rests. The sleep sits outside the locks so Close
        /// can dispose the device meanwhile, which is why the null check repeats.
        /// </summary>
        private static void PlayNote(SongNote Note)
        {
            lock (SongPlayer)
                if (Note.NoteNumber>30 && Mididevice != null)
                    Mididevice.Send(new ChannelMessage(ChannelCommand.NoteOn, 0, Note.NoteNumber, 127));
            System.Threading.Thread.Sleep(Note.NoteDuration);
            lock (SongPlayer)
                if (Note.NoteNumber > 30 && Mididevice != null) //closed meanwhile
                    Mididevice.Send(new ChannelMessage(ChannelCommand.NoteOff, 0, Note.NoteNumber, 0));
        }

        public static void SetSong(int SongIndex, byte[] Notes)
        {
            // Bytes come in pairs of note number and duration, and an odd trailing byte is
            // dropped; each duration unit is 15.625 ms, so a byte of 64 lasts 1000 ms.
            SongNote[] NewSong = new SongNote[Notes.Length / 2];
            for (int i = 0; i < NewSong.Length; i++)
            {
                NewSong[i]=new SongNote(Notes[2 * i], (int)(Notes[2 * i + 1]*15.625f));
            }
            Songs[SongIndex] = NewSong;
        }

        public static void PlaySong(byte SongIndex)
        {
            if (!Playing)
            {
                // Setting the flag before starting the worker stops a second call from starting
                // another; RunWorkerCompleted clears it.
                Playing = true;
                SelectedSong = SongIndex;
                SongPlayer.RunWorkerAsync();
            }
        }

        public static string GetNoteName(int NoteNumber)
        {
            // Dividing by 12 gives the octave and the remainder picks the name: 60 gives index 0,
            // octave 5, so "C5".
            int Octave = NoteNumber / 12;
            int NoteIndex = NoteNumber % 12;
            string NoteName = "";
            switch (NoteIndex)
            {
                case 0: NoteName = "C"; break;
                case 1: NoteName = "C#"; break;
                case 2: NoteName = "D"; break;
                case 3: NoteName = "D#"; break;
                case 4: NoteName = "E"; break;
                case 5: NoteName = "F"; break;
                case 6: NoteName = "F#"; break;
                case 7: NoteName = "G"; break;
                case 8: NoteName = "G#"; break;
                case 9: NoteName = "A"; break;
                case 10: NoteName = "A#"; break;
                case 11: NoteName = "B"; break;
            }
            NoteName = NoteName + Octave.ToString();
            return NoteName;
        }

        public static string GetSongString(int SongNumber)
        {
            string S = "";
            for (int i = 0; i < Songs[SongNumber].Length; i++)
            {
                S = S + " " + Music.GetNoteName(Songs[SongNumber][i].NoteNumber);
                S = S + " " + Songs[SongNumber][i].NoteDuration.ToString() + "ms";
            }
            return S;
        }
    }
}
