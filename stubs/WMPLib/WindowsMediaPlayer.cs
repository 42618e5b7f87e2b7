// Stand-in for WMPLib (the Windows Media Player COM interop), used only to read the length of an
// audio file. NAudio.Core reads it from the file itself (WAV, and MP3 by its frame headers), so it
// also works where Windows Media Player is absent.
using System;
using System.IO;
using System.Threading;
using NAudio.Wave;

namespace WMPLib
{
    public interface IWMPMedia
    {
        /// <summary>
        /// The length as "mm:ss" in whole seconds, minutes not wrapped into hours ("65:02").
        /// </summary>
        string durationString { get; }
    }

    public class WindowsMediaPlayer
    {
        /// <summary>
        /// Reads the length of the audio file at strPath; a file that cannot be read as WAV or MP3
        /// throws.
        /// </summary>
        public IWMPMedia newMedia(string strPath)
        {
            TimeSpan objDuration;
            if (Path.GetExtension(strPath).Equals(".mp3", StringComparison.OrdinalIgnoreCase))
            {
                using (Mp3FileReaderBase objReader = new Mp3FileReaderBase(strPath, objFormat => new LengthOnlyDecompressor(objFormat)))
                {
                    // A VBR file without a Xing header only has an estimated length until its frames are counted.
                    objReader.EnsureExactLengthAsync(CancellationToken.None).GetAwaiter().GetResult();
                    objDuration = objReader.TotalTime;
                }
            }
            else
            {
                using (WaveFileReader objReader = new WaveFileReader(strPath))
                {
                    objDuration = objReader.TotalTime;
                }
            }

            int iSeconds = (int)Math.Round(objDuration.TotalSeconds);
            return new WMPMedia((iSeconds / 60).ToString("00") + ":" + (iSeconds % 60).ToString("00"));
        }

        private class WMPMedia : IWMPMedia
        {
            public WMPMedia(string strDuration)
            {
                durationString = strDuration;
            }

            public string durationString { get; private set; }
        }

        /// <summary>
        /// NAudio.Core has no MP3 decoder; the reader only needs the PCM format it would give
        /// (16-bit, the file's rate and channels) to turn the frame count into a length.
        /// </summary>
        private class LengthOnlyDecompressor : IMp3FrameDecompressor
        {
            public LengthOnlyDecompressor(WaveFormat objMp3Format)
            {
                OutputFormat = new WaveFormat(objMp3Format.SampleRate, 16, objMp3Format.Channels);
            }

            public WaveFormat OutputFormat { get; private set; }

            public int DecompressFrame(Mp3Frame frame, byte[] dest, int destOffset)
            {
                throw new NotSupportedException();
            }

            public int DecompressFrame(Mp3Frame frame, Span<byte> dest)
            {
                throw new NotSupportedException();
            }

            public void Reset()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
